/*
 * Async form of the IActFunctionManager operations, plus a machine info lookup by MachineInfoType.
 * Methods that use out parameters there return tuples here, with ret carrying the status code.
 * GetActErrorString returns the text directly instead of through a ref parameter.
 */
using System.Threading.Tasks;
using actgui.Kernel.Enumeration;

namespace actgui.Models.Interfaces {
    public interface IMachineInfo {
        string GetMachineInfo(MachineInfoType type);
        Task<(int ret, bool isEnrolled, bool isSettedPassword, bool isMigrationNeeded, uint actVersionFirst, uint actVersionSecond, string settingJsonStr)> GetBiosSettingStatusAsync();

        Task<int> UpdateAllSettingAsync(bool isSetBiosConfiguration, string biosSettingJsonFile,
            ESettingPasswordType settingPasswordType, string currentPassword, string newPassword,
            ESettingSigningKeyType settingSigningKeyType, string privateKeyFile, string privateKeyPW,
            string publicKeyFile);

        Task<int> ResetBiosDefaultAsync(string password);

        Task<int> MigrationActAsync(string password);

        Task<string> GetActErrorString(int code);

        Task<(int ret, bool isEnabled)> IsBiosPasswordStrengthEnabledAsync();
    }
}
