/*
 * Carries the user's export choices into BriveriaScriptParser.CreateExportZip: the password and
 * signing-key actions, whether to change BIOS configuration, and the passwords and key file paths
 * those actions need. Action types default to Skip and the flags to false, so an untouched
 * instance selects no password, key or configuration change.
 */
using actgui.Kernel.Enumeration;

namespace actgui.Helper
{
    public class ExportParams
    {
        public bool ModifyBiosAdminPassword { get; set; } = false;
        public bool ModifyBiosEnrollKey { get; set; } = false;
        public bool ModifyBiosConfiguration { get; set; } = false;
        public string BiosOldPassword { get; set; }
        public string BiosNewPassword { get; set; }
        public string BiosCurrentPassword { get;set; }

        public ESettingPasswordType PasswordType { get; set; } = ESettingPasswordType.Skip;
        public ESettingSigningKeyType SigningKeyType { get; set; } = ESettingSigningKeyType.Skip;
        public string SigningPrivateKeyFilePath { get;set; }
        public string SigningPrivateKeyFilePassword { get; set; }
        public string EnrollPublicKeyFilePath { get; set; }

    }
}
