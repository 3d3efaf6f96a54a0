/*
 * Implements IActFunctionManager with canned results and no firmware access: every method returns
 * 0. The status query reports an enrolled machine with a password set, no migration needed and
 * version 4.0. Its settings JSON is read from a file under testFile. Error lookups always yield
 * the same fixed text.
 */
using System.IO;
using actgui.Interfaces;
using actgui.Kernel.Enumeration;

namespace actgui.Fake {
    public class FakeActFunctionManager : IActFunctionManager {
        public int GetActErrorString(int code, ref string errorString) {
            errorString = "fake err";
            return 0;
        }

        public int GetBiosSettingStatus(out bool isEnrolled, out bool isSettedPassword, out bool isMigrationNeeded,
            out uint actVersionFirst, out uint actVersionSecond, ref string settingJsonStr) {
            isSettedPassword = true;
            isEnrolled = true;
            isMigrationNeeded = false;
            actVersionFirst = 4;
            actVersionSecond = 0;
            // File.ReadAllText resolves this relative path against the current directory and
            // throws if the file is missing, since nothing in this method catches it.
            settingJsonStr = File.ReadAllText("testFile\\B9403CVA.json");
            return 0;
        }

        public int IsBiosPasswordStrengthEnabled(out bool isEnabled) {
            isEnabled = true;
            return 0;
        }

        public int MigrationAct(string password) {
            return 0;
        }

        public int ResetBiosDefault(string password) {
            return 0;
        }

        public int UpdateAllSetting(bool isSetBiosConfiguration, string biosSettingJsonFile,
            ESettingPasswordType settingPasswordType, string currentPassword, string newPassword,
            ESettingSigningKeyType settingSigningKeyType, string privateKeyFile, string privateKeyPW,
            string publicKeyFile) {
            return 0;
        }
    }
}
