/*
 * Drives the native abscs.ABSCSWrapper for BIOS password, enrollment and settings work. Each
 * public method opens a wrapper session with AbsInitialize, runs one or more wrapper calls, and
 * closes the session with AbsFinalize in a finally block. Each returns an int code:
 * ErrorCode.ACTSUCCESS means success, a wrapper code is passed through unchanged, and -1 marks a
 * locally refused request or a caught exception. GetBiosSettingStatus reads enrollment mode,
 * interface version, migration need, admin password state and the current settings JSON.
 * UpdateAllSetting reads the same enrollment and password state, then picks a sequence of
 * password, signing key and settings steps from the requested combination and the interface major
 * version. The private helpers each wrap one wrapper call, log a non-success code and return it,
 * and expect a session already opened by their caller.
 */
using actgui.Interfaces;
using actgui.Kernel.Parameter;
using actgui.Kernel.Enumeration;
using Microsoft.Win32;
using NLog;
using System;
using System.IO;

namespace actgui.Managers
{
    public class ActFunctionManager : IActFunctionManager
    {
        private readonly static ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One wrapper instance is reused by every call on this manager. Its session is opened and
        /// closed inside each public method, and the private helpers below are only called between
        /// those two points.
        /// </summary>
        private abscs.ABSCSWrapper _abs;
        public ActFunctionManager()
        {
            _abs = new abscs.ABSCSWrapper();
        }
        /// <summary>
        /// Fills the outputs in a fixed order and stops at the first non-success code, returning
        /// it: enrollment and interface version first, then migration need, then admin password
        /// status, then the settings JSON. Outputs not yet reached keep the defaults assigned
        /// below, so on failure a caller sees false, zero or an empty string for every later value.
        /// </summary>
        public int GetBiosSettingStatus(out bool isEnrolled, out bool isSettedPassword, out bool isMigrationNeeded, out UInt32 actVersionFirst, out UInt32 actVersionSecond, ref string settingJsonStr)
        {
            isEnrolled = false;
            isSettedPassword = false;
            isMigrationNeeded = false;
            actVersionFirst = 0;
            actVersionSecond = 0;
            settingJsonStr = string.Empty;
            // Records whether a session was actually opened, so the finally block finalizes only
            // after a successful initialization.
            var isInitSuccess = false;
            int ret = -1;
            try
            {
                ret = _abs.AbsInitialize();
                isInitSuccess = ret == (int)ErrorCode.ACTSUCCESS;
                if (!isInitSuccess)
                {
                    _logger.Warn("ABSCSWrapper initialization failed");
                    return ret;
                }
                UInt32 versionFirst;
                UInt32 versionSecond;
                ret = IsEnrolled(out isEnrolled, out versionFirst, out versionSecond);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    return ret;
                }
                // The migration check yields a bool with no result code, so it cannot end the
                // sequence early; an exception from it still reaches the catch block.
                isMigrationNeeded = TryIsMigrationNeeded();
                // The version outputs are copied only after IsEnrolled succeeds, so a failed mode
                // or capability read leaves both at 0.
                actVersionFirst = versionFirst;
                actVersionSecond = versionSecond;

                ret = IsSettedPassword(out isSettedPassword);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    return ret;
                }
                // A thrown exception is logged and the method then returns -1.
                ret = GetBiosSettingJson(ref settingJsonStr);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    return ret;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("TryGetBiosSettingStatus exception: {0}", ex.Message);
                ret = -1;
            }
            finally
            {
                // A failed finalization is only logged and never replaces ret, so the caller still
                // gets the code of the work itself.
                if (isInitSuccess && _abs.AbsFinalize() != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper finalize failed");
                }
            }
            return ret;
        }

        
        /// <summary>
        /// Applies one requested combination of password action, signing key action and optional
        /// settings file. It returns the code of the last step that ran, or -1 when the combination
        /// is refused or a required input is missing. currentPassword authorizes changes when an
        /// admin password exists. privateKeyFile and privateKeyPW sign the settings file or the new
        /// password on an enrolled device, and publicKeyFile is the key enrolled by Add.
        /// </summary>
        public int UpdateAllSetting(bool isSetBiosConfiguration, string biosSettingJsonFile, ESettingPasswordType settingPasswordType, string currentPassword, string newPassword,
            ESettingSigningKeyType settingSigningKeyType, string privateKeyFile, string privateKeyPW, string publicKeyFile)
        {
            _logger.Debug($"isSetBiosConfiguration:{isSetBiosConfiguration}");
            _logger.Debug($"biosSettingJsonFile:" + biosSettingJsonFile);
            _logger.Debug($"settingPasswordType:{settingPasswordType}");
            // Secret values are logged only as *** when present and as an empty string when
            // absent, so no password text reaches the log.
            _logger.Debug($"currentPassword:" + (string.IsNullOrEmpty(currentPassword) ? "" : "***"));
            _logger.Debug($"newPassword:" + (string.IsNullOrEmpty(newPassword) ? "" : "***"));
            _logger.Debug($"settingSigningKeyType:{settingSigningKeyType}");
            _logger.Debug($"privateKeyFile:" + privateKeyFile);
            _logger.Debug($"privateKeyPW:" + (string.IsNullOrEmpty(privateKeyPW) ? "" : "***"));
            _logger.Debug($"publicKeyFile:" + publicKeyFile);
            bool enrolled = false;
            bool isSetPassward = false;
            UInt32 actVersionFirst = 0;
            UInt32 actVersionSecond = 0;
            int ret = -1;
                        
            // A missing settings file is rejected before the try block, so this early return skips
            // both report generation and finalization.
            if (isSetBiosConfiguration && !File.Exists(biosSettingJsonFile))
            {
                _logger.Warn($"Fail! biosSettingJsonStr not exist");
                return ret;
            }
            try
            {
                ret = _abs.AbsInitialize();
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper initial failed");
                    return ret;
                }

                // Enrollment and interface major version from this call choose the branch below.
                // The password status read next gates the enroll and revoke steps on major version
                // 4 and above.
                ret = IsEnrolled(out enrolled, out actVersionFirst, out actVersionSecond);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    return ret;
                }
                ret = IsSettedPassword(out isSetPassward);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    return ret;
                }
                // A refused combination leaves this -1, not the success code of the checks above.
                ret = -1;
                // Major version below 4 allows no signing key operations: Add and Revoke are
                // refused for every password action, and settings are applied with the plain
                // current password only.
                if (actVersionFirst < 4)
                {
                    switch (settingPasswordType)
                    {
                        case ESettingPasswordType.New:
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                case ESettingSigningKeyType.Revoke:
                                    _logger.Warn("Fail! Invalid setting");
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    // On these older interfaces, creating a first password cannot
                                    // be combined with a settings file, so New succeeds only when
                                    // no settings file was requested.
                                    if (isSetBiosConfiguration)
                                    {
                                        _logger.Warn("Fail! Invalid setting");
                                        break;
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(newPassword))
                                        {
                                            _logger.Warn($"Fail! new password is empty");
                                            break;
                                        }
                                        ret = CreateBiosPassword(newPassword);
                                        break;
                                    }
                            }
                            break;
                        case ESettingPasswordType.Change:
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                case ESettingSigningKeyType.Revoke:
                                    _logger.Warn("Fail! Invalid setting");
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    if (string.IsNullOrEmpty(newPassword))
                                    {
                                        _logger.Warn($"Fail! new password is empty");
                                        break;
                                    }
                                    // Settings are written first, while currentPassword is still
                                    // the admin password in effect. If they fail, the password is
                                    // left unchanged.
                                    ret = isSetBiosConfiguration ? SetBIOSSetting(currentPassword, biosSettingJsonFile) : (int)ErrorCode.ACTSUCCESS;
                                    if (ret != (int)ErrorCode.ACTSUCCESS)
                                    {
                                        break;
                                    }
                                    ret = RenewAdminPassword(currentPassword, newPassword);
                                    break;
                            }
                            break;
                        case ESettingPasswordType.Clear:
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                case ESettingSigningKeyType.Revoke:
                                    _logger.Warn("Fail! Invalid setting");
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    // Settings go first with the current password, and the
                                    // password is cleared only if they succeed.
                                    ret = isSetBiosConfiguration ? SetBIOSSetting(currentPassword, biosSettingJsonFile) : (int)ErrorCode.ACTSUCCESS;
                                    if (ret != (int)ErrorCode.ACTSUCCESS)
                                    {
                                        break;
                                    }
                                    ret = ClearPassword(currentPassword);
                                    break;
                            }
                            break;
                        case ESettingPasswordType.Skip:
                        default:
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                case ESettingSigningKeyType.Revoke:
                                    _logger.Warn("Fail! Invalid setting");
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    // With both actions set to Skip there is nothing to do unless
                                    // a settings file was requested, so that case alone is
                                    // refused.
                                    if (!isSetBiosConfiguration)
                                    {
                                        _logger.Warn("Fail! Invalid setting");
                                        break;
                                    }
                                    ret = SetBIOSSetting(currentPassword, biosSettingJsonFile);
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    // Major version 4 and above: on an enrolled device, settings and password
                    // renewal must be signed, and enroll or revoke steps can be run before or
                    // after the password and settings steps.
                    switch (settingPasswordType)
                    {
                        case ESettingPasswordType.New:
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                case ESettingSigningKeyType.Revoke:
                                    _logger.Warn("Fail! Invalid setting");
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    if (string.IsNullOrEmpty(newPassword))
                                    {
                                        _logger.Warn($"Fail! new password is empty");
                                        break;
                                    }
                                    // No admin password exists yet, so the settings file is
                                    // applied with a null password before the new password is
                                    // created.
                                    ret = isSetBiosConfiguration ? SetBIOSSetting(null, biosSettingJsonFile) : (int)ErrorCode.ACTSUCCESS;
                                    if (ret == (int)ErrorCode.ACTSUCCESS)
                                    {
                                        ret = CreateBiosPassword(newPassword);
                                    }
                                    break;
                            }
                            break;
                        case ESettingPasswordType.Change:
                            // The new password is checked before the key action, so an empty one
                            // is refused even when Revoke was requested.
                            if (string.IsNullOrEmpty(newPassword))
                            {
                                _logger.Warn($"Fail! new password is empty");
                                break;
                            }
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                    _logger.Warn("Fail! Invalid setting");
                                    break;
                                case ESettingSigningKeyType.Revoke:
                                    // Enrollment is revoked first, and the settings and renewal
                                    // steps that follow use the plain current password rather than
                                    // a signature. A failed revoke stops the sequence with its
                                    // code.
                                    ret = RevokeEnrollment(currentPassword);
                                    if (ret == (int)ErrorCode.ACTSUCCESS)
                                    {
                                        if (isSetBiosConfiguration)
                                        {
                                            ret = SetBIOSSetting(currentPassword, biosSettingJsonFile);
                                        }

                                        if (ret == (int)ErrorCode.ACTSUCCESS)
                                        {
                                            ret = RenewAdminPassword(currentPassword, newPassword);
                                        }
                                    }
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    // On an enrolled device both the settings file and the new
                                    // password are signed with the private key. A private key file
                                    // is therefore required even when no settings file was given.
                                    if (enrolled)
                                    {
                                        if (string.IsNullOrEmpty(privateKeyFile))
                                        {
                                            _logger.Warn($"Fail! privateKeyFile is empty");
                                            break;
                                        }
                                        ret = isSetBiosConfiguration ? SetBIOSSettingWithCredential(privateKeyFile, privateKeyPW, biosSettingJsonFile) : (int)ErrorCode.ACTSUCCESS;
                                        if (ret == (int)ErrorCode.ACTSUCCESS)
                                        {
                                            ret = RenewAdminPasswordWithSignature(currentPassword, newPassword, privateKeyFile, privateKeyPW);
                                        }
                                    }
                                    else
                                    {
                                        ret = isSetBiosConfiguration ? SetBIOSSetting(currentPassword, biosSettingJsonFile) : (int)ErrorCode.ACTSUCCESS;
                                        if (ret == (int)ErrorCode.ACTSUCCESS)
                                        {
                                            ret = RenewAdminPassword(currentPassword, newPassword);
                                        }
                                    }
                                    break;
                            }
                            break;
                        case ESettingPasswordType.Clear:
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                    _logger.Warn("Fail! Invalid setting");
                                    break;
                                case ESettingSigningKeyType.Revoke:
                                    // Same order as Change with Revoke: revoke enrollment,
                                    // optionally apply settings with the current password, then
                                    // clear the password, each step running only if the previous
                                    // one succeeded.
                                    ret = RevokeEnrollment(currentPassword);
                                    if (ret == (int)ErrorCode.ACTSUCCESS)
                                    {
                                        if (isSetBiosConfiguration)
                                        {
                                            ret = SetBIOSSetting(currentPassword, biosSettingJsonFile);
                                        }

                                        if (ret == (int)ErrorCode.ACTSUCCESS)
                                        {
                                            ret = ClearPassword(currentPassword);
                                        }
                                    }
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    // Clearing on an enrolled device revokes enrollment first even
                                    // though Revoke was not requested. Settings and the clear then
                                    // follow with the plain current password.
                                    if (enrolled)
                                    {
                                        ret = RevokeEnrollment(currentPassword);
                                        if (ret == (int)ErrorCode.ACTSUCCESS)
                                        {
                                            if (isSetBiosConfiguration)
                                            {
                                                ret = SetBIOSSetting(currentPassword, biosSettingJsonFile);
                                            }

                                            if (ret == (int)ErrorCode.ACTSUCCESS)
                                            {
                                                ret = ClearPassword(currentPassword);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ret = isSetBiosConfiguration ? SetBIOSSetting(currentPassword, biosSettingJsonFile) : (int)ErrorCode.ACTSUCCESS;

                                        if (ret == (int)ErrorCode.ACTSUCCESS)
                                        {
                                            ret = ClearPassword(currentPassword);
                                        }
                                    }
                                    break;
                            }
                            break;
                        case ESettingPasswordType.Skip:
                        default:
                            switch (settingSigningKeyType)
                            {
                                case ESettingSigningKeyType.Add:
                                    // Enrolling needs a public key file and an existing admin
                                    // password. A settings file, if requested, is applied only
                                    // after enrollment succeeds, and it is signed with the private
                                    // key.
                                    if (string.IsNullOrEmpty(publicKeyFile))
                                    {
                                        _logger.Warn($"Fail! publicKeyFile is empty");
                                        break;
                                    }
                                    if (!isSetPassward)
                                    {
                                        _logger.Warn($"Fail! Device must have a BIOS password set ");
                                        break;
                                    }
                                    ret = EnrollDevice(currentPassword, publicKeyFile);
                                    if (ret != (int)ErrorCode.ACTSUCCESS || !isSetBiosConfiguration)
                                    {
                                        break;
                                    }
                                    ret = SetBIOSSettingWithCredential(privateKeyFile, privateKeyPW, biosSettingJsonFile);
                                    break;
                                case ESettingSigningKeyType.Revoke:
                                    // Revoking also requires an existing admin password. The
                                    // optional settings file is applied afterwards with the plain
                                    // current password.
                                    if (!isSetPassward)
                                    {
                                        _logger.Warn($"Fail! Device must have a BIOS password set ");
                                        break;
                                    }
                                    ret = RevokeEnrollment(currentPassword);
                                    if (ret != (int)ErrorCode.ACTSUCCESS || !isSetBiosConfiguration)
                                    {
                                        break;
                                    }
                                    ret = SetBIOSSetting(currentPassword, biosSettingJsonFile);
                                    break;
                                case ESettingSigningKeyType.Skip:
                                default:
                                    // A settings-only update picks its credential from device
                                    // state. Without a password it uses null. With a password but
                                    // no enrollment it uses currentPassword. On an enrolled device
                                    // it signs the file with the private key.
                                    if (!isSetBiosConfiguration)
                                    {
                                        _logger.Warn("Fail! Invalid setting");
                                        break;
                                    }
                                    else if (!isSetPassward)
                                    {
                                        ret = SetBIOSSetting(null, biosSettingJsonFile);
                                        break;
                                    }
                                    else if (isSetPassward && !enrolled)
                                    {
                                        ret = SetBIOSSetting(currentPassword, biosSettingJsonFile);
                                        break;
                                    }
                                    else
                                    {
                                        ret = SetBIOSSettingWithCredential(privateKeyFile, privateKeyPW, biosSettingJsonFile);
                                        break;
                                    }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("UpdateAllSetting exception: {0}", ex.Message);
                ret = -1;
            }
            finally
            {
                // The report is generated on every exit from the try block, including a failed
                // initialization and a refused combination. Its failure is only logged and leaves
                // ret as the method's result.
                var ret2 = GenerateReportFile(AppParameter.BiosSetResultReportPath);
                if (ret2 != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn($"GenerateReportFile Fail! Error code: {ret2}");
                }
                if (_abs.AbsFinalize() != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper finalize failed");
                }
            }
            return ret;
        }

        /// <summary>
        /// Opens a session, asks the wrapper to reset BIOS settings with the given password, and
        /// returns that call's code. A failed initialization returns its own code and an exception
        /// returns -1. The session is finalized on every exit from the try block.
        /// </summary>
        public int ResetBiosDefault(string password)
        {
            var ret = -1;
            try
            {
                ret = _abs.AbsInitialize();
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper initial failed:{0}", ret);
                    return ret;
                }

                ret = _abs.ResetBiosSettings(password);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper ResetBiosSettings failed:{0}", ret);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("ResetBiosDefault exception:{0}", ex.Message);
                ret = -1;
            }
            finally
            {
                if (_abs.AbsFinalize() != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper finalize failed");
                }
            }
            return ret;
        }

        /// <summary>
        /// Same session pattern as ResetBiosDefault, but runs the wrapper's migration call with the
        /// given password.
        /// </summary>
        public int MigrationAct(string password)
        {
            var ret = -1;
            try
            {
                ret = _abs.AbsInitialize();
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper initial failed:{0}", ret);
                    return ret;
                }

                ret = _abs.MigrationActBiosInterface(password);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper MigrationActBiosInterface failed:{0}", ret);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("MigrationAct exception:{0}", ex.Message);
                ret = -1;
            }
            finally
            {
                if (_abs.AbsFinalize() != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper finalize failed");
                }
            }
            return ret;
        }

        /// <summary>
        /// Looks up the wrapper's text for code. errorString is assigned only after a successful
        /// initialization. The returned value is the initialization code, or -1 on an exception.
        /// </summary>
        public int GetActErrorString(int code, ref string errorString)
        {
            var ret = -1;
            try
            {
                ret = _abs.AbsInitialize();
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper initial failed:{0}", ret);
                    return ret;
                }
                errorString = _abs.GetActErrorString(code);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper GetActErrorStringBiosInterface failed:{0}", ret);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("GetActErrorString exception:{0}", ex.Message);
                ret = -1;
            }
            finally
            {
                if (_abs.AbsFinalize() != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper finalize failed");
                }
            }
            return ret;
        }
        
        /// <summary>
        /// The wrapper reports the strength setting as a bool with no result code, so the returned
        /// code reflects only initialization or an exception. isEnabled stays false in both failure
        /// cases.
        /// </summary>
        public int IsBiosPasswordStrengthEnabled(out bool isEnabled)
        {
            isEnabled = false;
            var ret = -1;
            try
            {
                ret = _abs.AbsInitialize();
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper initial failed:{0}", ret);
                    return ret;
                }

                isEnabled = _abs.IsBiosPasswordStrengthEnabled();
            }
            catch (Exception ex)
            {
                _logger.Warn("IsBiosPasswordStrengthEnabled exception:{0}", ex.Message);
                ret = -1;
            }
            finally
            {
                if (_abs.AbsFinalize() != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper finalize failed");
                }
            }
            return ret;
        }

        #region private method
        /// <summary>
        /// Reads the current mode and the platform interface version. It returns the first
        /// non-success code, or otherwise the capability call's success code. Only T_ENROLL_MODE
        /// sets isEnrolled; every other mode leaves it false.
        /// </summary>
        private int IsEnrolled(out bool isEnrolled, out UInt32 versionFirst, out UInt32 versionSecond)
        {
            isEnrolled = false;
            versionFirst = 0;
            versionSecond = 0;
            int mode = -1;
            int ret2 = _abs.GetActMode(ref mode);
            if (ret2 != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! GetActMode ret:{ret2}");
                return ret2;
            }
            
            UInt32 interfaceVersion = 0;
            UInt32 platformCapability = 0;
            var GetPlatCapability = _abs.GetPlatformCapability(ref interfaceVersion, ref platformCapability);
            if (GetPlatCapability != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! GetPlatformCapability ret:{GetPlatCapability}");
                return GetPlatCapability;
            }

            // The major version sits in the upper 16 bits and the minor version in the lower 16.
            // For example, 0x00040002 yields 4 and 2, which UpdateAllSetting compares with 4.
            versionFirst = interfaceVersion >> 16;
            versionSecond = interfaceVersion & 0xFFFF;
            _logger.Info("interface version: {0}.{1}", versionFirst, versionSecond);

            switch (mode)
            {
                case (int)actMode.T_NORMAL_MODE:
                    // Normal mode is logged as Default on major version 4 or above and as Limited
                    // below. In both cases isEnrolled stays false.
                    if ((interfaceVersion >> 16) >= 4)
                    {
                        _logger.Info("Default Mode");
                    }
                    else
                    {
                        _logger.Info("Limited Mode");
                    }

                    break;
                case (int)actMode.T_PROTECT_MODE:
                    _logger.Info("Protected Mode");
                    break;
                case (int)actMode.T_MDM_MODE:
                    _logger.Info("MDM Mode");
                    break;
                case (int)actMode.T_ENROLL_MODE:
                    _logger.Info("Enroll Mode");
                    isEnrolled = true;
                    break;
                default:
                    break;
            }
            return GetPlatCapability;
        }

        /// <summary>
        /// Only EPasswordStatus_SettingExist counts as set; every other status value leaves the
        /// flag false. The wrapper's code is returned unchanged, so a failed read stops the
        /// caller's sequence.
        /// </summary>
        private int IsSettedPassword(out bool isSettedPassword)
        {
            isSettedPassword = false;
            int status = -1;
            int ret = _abs.GetBiosAdminPasswordStatus(ref status);
            if (ret == (int)ErrorCode.ACTSUCCESS)
            {
                if (status == (int)PasswordStatus.EPasswordStatus_SettingEmpty)
                {
                    _logger.Info("BIOS Admin Password is not set");
                }
                else if (status == (int)PasswordStatus.EPasswordStatus_SettingExist)
                {
                    isSettedPassword = true;
                    _logger.Info("BIOS Admin Password is set");
                }
            }
            else
            {
                _logger.Warn($"Fail! GetBiosAdminPasswordStatus ret:{ret}");
            }
            return ret;
        }

        /// <summary>
        /// Takes the bool straight from the wrapper and writes the outcome to the console rather
        /// than to the logger.
        /// </summary>
        private bool TryIsMigrationNeeded()
        {
            var isNeeded = false;
            var ret = _abs.CheckMigrationActBiosInterface();
            if (ret) 
            {
                isNeeded = true;
                Console.WriteLine("Migration is needed");
            }
            else
            {
                 Console.WriteLine("Migration is not needed");
            }

            return isNeeded;
        }

        /// <summary>
        /// Requests all current settings with the match-all pattern * and returns the text through
        /// settingJsonStr. On success the whole JSON is logged at Info level.
        /// </summary>
        private int GetBiosSettingJson(ref string settingJsonStr)
        {
            const string patternStr = @"*";
            int ret = _abs.MdmGetBiosSettingBufferedString(
                (int)BiosSettingAttributes.GET_ALL_CURRENT_SETTINGS, patternStr, ref settingJsonStr);
            if (ret == (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Info(settingJsonStr);
            }
            else
            {
                _logger.Warn("Fail! GetBiosSettingBufferedString ret:{0}", ret);
            }
            return ret;
        }

        /// <summary>
        /// Passes a fixed file name together with the new password to the wrapper and returns its
        /// code.
        /// </summary>
        private int CreateBiosPassword(string newPassword)
        {
            var ret = _abs.CreateAdminPasswordFile("ccbusw.bin", newPassword);
            if (ret != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! CreateAdminPasswordFile ret:{ret}");
            }

            return ret;
        }

        /// <summary>
        /// Signs newPassword with the private key and its passphrase through
        /// Utility.TryGetStrSignature, then passes the signature with both passwords to the
        /// wrapper. If signing fails, the wrapper is not called and -1 is returned.
        /// </summary>
        private int RenewAdminPasswordWithSignature(string oldPassword, string newPassword, string privateKey, string privateKeyPW)
        {            
            var ret = -1;
            string signString = "";
            if (Utility.TryGetStrSignature(privateKey, privateKeyPW, newPassword, out signString))
            {
                ret = _abs.RenewAdminPassword(oldPassword, newPassword, signString);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn($"Fail! RenewAdminPasswordWithSignature ret:{ret}");
                }
            }
            else
            {
                _logger.Warn("RunPasswordBase64Script Fail!");
            }

            return ret;
        }

        private int RenewAdminPassword(string oldPassword, string newPassword)
        {
            var ret = _abs.RenewAdminPassword(oldPassword, newPassword);
            if (ret != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! RenewAdminPassword ret:{ret}");
            }

            return ret;
        }

        private int ClearPassword(string password)
        {
            var ret = _abs.ClearAdminPassword(password);
            if (ret != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! ClearAdminPassword ret:{ret}");
            }

            return ret;
        }

        private int EnrollDevice(string password, string pubkeyfile)
        {
            var ret = _abs.EnrollDevice(password, pubkeyfile);
            if (ret != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! EnrollDevice ret:{ret}");
            }

            return ret;
        }

        private int RevokeEnrollment(string password)
        {
            var ret = _abs.RevokeEnrollment(password);
            if (ret != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! RevokeEnrollment ret:{ret}");
            }

            return ret;
        }

        /// <summary>
        /// credential is the private key file and password is its passphrase. The settings file is
        /// signed into a separate file, and that signed file is then applied with no admin
        /// password. For an absolute input such as C:\cfg\set.json, Path.Combine returns its rooted
        /// second argument, so the signed file is C:\cfg\set.json_sign.json. A signing failure
        /// returns before anything is applied.
        /// </summary>
        private int SetBIOSSettingWithCredential(string credential, string password, string settFilePath)
        {
            var settFilePath_sign = Path.Combine(Path.GetDirectoryName(settFilePath), settFilePath + "_sign.json");

            var ret = _abs.SignConfigFile(settFilePath, credential, password, settFilePath_sign);
            if (ret != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! SignConfigFile ret:{ret}");
                return ret;
            }
            
            ret = _abs.SetBiosSetting((int)BiosSettingAttributes.GET_ALL_CURRENT_SETTINGS
                                , null,
                                null,
                                settFilePath_sign);
            if (ret != (int)ErrorCode.ACTSUCCESS)
            {
                _logger.Warn($"Fail! SetBIOSSetting ret:{ret}");
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Applies a settings file with the given admin password, or with null when no password
        /// exists. An exception from the wrapper call is swallowed without logging and leaves ret
        /// at -1, so callers see a code instead of an exception.
        /// </summary>
        private int SetBIOSSetting(string password, string settFilePath)
        {
            var ret = -1;
            try
            {
                const int getAll = (int)BiosSettingAttributes.GET_ALL_CURRENT_SETTINGS;
                ret = _abs.SetBiosSetting(getAll, null, password, settFilePath);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn($"Fail! SetBIOSSetting ret:{ret}");
                }
            }
            catch
            {

            }
            return ret;
        }

        /// <summary>
        /// Asks the wrapper to write the result report to reportFilePath. A wrapper failure or an
        /// exception is logged and returned as a code, never thrown.
        /// </summary>
        private int GenerateReportFile(string reportFilePath)
        {
            int ret = -1;
            try
            {
                ret = _abs.GenerateReportFile(reportFilePath);
                if (ret != (int)ErrorCode.ACTSUCCESS)
                {
                    _logger.Warn("ABSCSWrapper GenerateReportFileBiosInterface failed:{0}", ret);
                }
            }
            catch(Exception ex)
            {
                _logger.Warn("GenerateReportFile exception:{0}", ex.Message);
            }
            return ret;
        }

        #endregion private method
    }
}
