/*
 * Declares the BIOS setting operations: reading status and current settings JSON, and writing
 * settings together with password and signing-key changes. It also covers resetting to defaults,
 * migration, error-text lookup and checking password strength. Each returns an int status code,
 * with other results passed through out and ref parameters.
 */
using actgui.Kernel.Enumeration;

namespace actgui.Interfaces {
    public interface IActFunctionManager {
        int GetBiosSettingStatus(out bool isEnrolled, out bool isSettedPassword, out bool isMigrationNeeded,
            out uint actVersionFirst, out uint actVersionSecond, ref string settingJsonStr);

        int UpdateAllSetting(bool isSetBiosConfiguration, string biosSettingJsonFile,
            ESettingPasswordType settingPasswordType, string currentPassword, string newPassword,
            ESettingSigningKeyType settingSigningKeyType, string privateKeyFile, string privateKeyPW,
            string publicKeyFile);

        int ResetBiosDefault(string password);

        int MigrationAct(string password);

        int GetActErrorString(int code, ref string errorString);

        int IsBiosPasswordStrengthEnabled(out bool isEnabled);
    }
}
