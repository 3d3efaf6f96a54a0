/*
 * Gives UI code machine details and non-blocking access to the BIOS operations of
 * IActFunctionManager. Machine details come from IInfrastructure and are cached per type for the
 * lifetime of the instance. Each async method runs the blocking manager call on the thread pool
 * with Task.Run and reads its out values through captured locals. If the call throws, the
 * exception is logged and the method returns -1 with default values rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using actgui.Interfaces;
using CCSharpUtils.Infrastructure;
using actgui.Kernel.Enumeration;
using actgui.Models.Interfaces;
using NLog;

namespace actgui.Models
{
    public class MachineInfoModel : IMachineInfo
    {
        private readonly static ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IInfrastructure _infrastructure;
        private readonly IActFunctionManager _actFunctionManager; 
        /// <summary>
        /// Holds only successful lookups. An infrastructure call that throws stores nothing, so the
        /// next request for that type tries again.
        /// </summary>
        private Dictionary<MachineInfoType, string> _machineInfoRecord = new Dictionary<MachineInfoType, string>();

        public MachineInfoModel(IInfrastructure infrastructure, IActFunctionManager actFunctionManager)
        {
            _infrastructure = infrastructure;
            _actFunctionManager = actFunctionManager;
        }

        /// <summary>
        /// ModelName joins the primary and secondary names with an underscore, so A and B give A_B.
        /// A type with no case adds no entry, so the final indexer throws KeyNotFoundException,
        /// which the catch turns into an empty string.
        /// </summary>
        public string GetMachineInfo(MachineInfoType type)
        {
            try
            {
                if (_machineInfoRecord.ContainsKey(type))
                {
                    return _machineInfoRecord[type];
                }

                switch (type)
                {
                    case MachineInfoType.ModelName:
                        _machineInfoRecord[type] = _infrastructure.GetDevicePrimaryModelName() + "_" + _infrastructure.GetDeviceSecondModelName();
                        break;
                    case MachineInfoType.BIOSVersion:
                        _machineInfoRecord[type] = _infrastructure.GetBiosInformation("SMBIOSBIOSVersion");
                        break;
                    case MachineInfoType.HardwareNumber:
                        _machineInfoRecord[type] = _infrastructure.GetBiosInformation("SerialNumber");
                        break;
                    default:
                        break;
                }
                return _machineInfoRecord[type];
            }
            catch(Exception ex)
            {
                _logger.Error("GetMachineInfo exception: {0}", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Get system BIOS Setting information, and wrapping message by abscs
        /// </summary>
        /// <returns></returns>
        public async Task<(int ret, bool isEnrolled, bool isSettedPassword, bool isMigrationNeeded, UInt32 actVersionFirst, UInt32 actVersionSecond, string settingJsonStr)> GetBiosSettingStatusAsync()
        {
            // The locals start at the same defaults the manager assigns, so a thrown exception
            // still yields -1 with false, zero and empty values.
            var isEnrolled = false;
            var isSetPassword = false;
            var isMigrationNeeded = false;
            UInt32 actVersionFirst = 0;
            UInt32 actVersionSecond = 0;
            string settingJsonStr = string.Empty;
            int ret = -1;
            try
            {
                // The out and ref arguments are captured locals. Their values are read only after
                // the await, once the worker call has finished.
                ret = await Task.Run(() =>
                {
                    return _actFunctionManager.GetBiosSettingStatus(
                        out isEnrolled,
                        out isSetPassword,
                        out isMigrationNeeded,
                        out actVersionFirst,
                        out actVersionSecond,
                        ref settingJsonStr);
                });
            }
            catch (Exception ex)
            {
                _logger.Error("GetBiosSettingStatusAsync exception: {0}", ex.Message);
            }
            return (ret, isEnrolled, isSetPassword, isMigrationNeeded, actVersionFirst, actVersionSecond, settingJsonStr);

        }

        /// <summary>
        /// Forwards every argument unchanged to UpdateAllSetting on a worker thread and returns its
        /// code, or -1 if the call throws.
        /// </summary>
        public async Task<int> UpdateAllSettingAsync(bool isSetBiosConfiguration, string biosSettingJsonFile, ESettingPasswordType settingPasswordType, string currentPassword, string newPassword,
            ESettingSigningKeyType settingSigningKeyType, string privateKeyFile, string privateKeyPW, string publicKeyFile)
        {
            var ret = -1;
            try
            {
                ret = await Task.Run(() =>
                {
                    return _actFunctionManager.UpdateAllSetting(
                        isSetBiosConfiguration,
                        biosSettingJsonFile,
                        settingPasswordType,
                        currentPassword,
                        newPassword,
                        settingSigningKeyType,
                        privateKeyFile,
                        privateKeyPW,
                        publicKeyFile);
                });
            }
            catch (Exception ex)
            {
                _logger.Error("GetBiosSettingStatusAsync exception: {0}", ex.Message);
            }
            return ret;

        }

        /// <summary>
        /// Runs the reset on a worker thread and returns its code, or -1 if it throws.
        /// </summary>
        public async Task<int> ResetBiosDefaultAsync(string password)
        {
            var rt = -1;
            try
            {
                rt = await Task.Run(() =>
                {
                    return _actFunctionManager.ResetBiosDefault(password);
                });
            }
            catch (Exception ex)
            {
                _logger.Error("ResetBiosDefaultAsync exception: {0}", ex.Message);
            }
            return rt;
        }

        /// <summary>
        /// Runs the migration on a worker thread and returns its code, or -1 if it throws.
        /// </summary>
        public async Task<int> MigrationActAsync(string password)
        {
            var rt = -1;
            try
            {
                rt = await Task.Run(() =>
                {
                    return _actFunctionManager.MigrationAct(password);
                });
            }
            catch (Exception ex)
            {
                _logger.Error("MigrationActAsync exception: {0}", ex.Message);
            }
            return rt;
        }
        /// <summary>
        /// Returns only the text. A non-success code is raised as an exception, logged, and the
        /// string is returned as it stands, which is empty when initialization failed.
        /// </summary>
        public async Task<string> GetActErrorString(int code)
        {
            int ret = -1;
            var errorString = "";
            try
            {
                ret = await Task.Run(() =>
                {
                    return _actFunctionManager.GetActErrorString(code, ref errorString);
                });
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    throw new Exception($"GetActErrorString return error code: {ret}");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetActErrorString exception: {0}", ex.Message);
            }
            return errorString;
        }
        /// <summary>
        /// Returns the manager's code together with the flag. Every failure path in the manager
        /// leaves the flag false.
        /// </summary>
        public async Task<(int ret, bool isEnabled)> IsBiosPasswordStrengthEnabledAsync()
        {
            var isEnabled = false;
            var rt = -1;
            try
            {
                rt = await Task.Run(() =>
                {
                    return _actFunctionManager.IsBiosPasswordStrengthEnabled(out isEnabled);
                });
            }
            catch (Exception ex)
            {
                _logger.Error("IsBiosPasswordStrengthEnabledAsync exception: {0}", ex.Message);
            }
            return (rt, isEnabled);
        }
    }
}
