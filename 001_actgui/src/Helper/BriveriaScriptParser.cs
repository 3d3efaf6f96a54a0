/*
 * Builds the deployment zip for a BIOS export. It clears a temp folder and fills it with the
 * edited config JSON, act.exe, abs.dll, install.bat and README.md, then generates two PowerShell
 * install scripts and zips the folder. Each script is made by placing a block of generated
 * $variable assignments, taken from ExportParams, next to fixed template files from the scripts
 * folder. Along the way, external helpers compute a base64 password value from the signing private
 * key, sign config.json and encrypt it with the BIOS passwords. The steps run in a fixed order,
 * and most failures log and return false, leaving the temp folder partly filled.
 */
using actgui.Kernel.Enumeration;
using actgui.Kernel.Parameter;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;

namespace actgui.Helper
{
    /// <summary>
    /// All state is static, and every export reuses the single AppParameter.ExportTempFolder, which
    /// is deleted at the start of each call.
    /// </summary>
    public static class BriveriaScriptParser
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Both key variables get a fresh 35-character random value on every export, written into
        /// both generated scripts.
        /// </summary>
        private static string _variable_biosAdminPasswordSetDoneKey = "passwordSetDoneKey";
        private static string _variable_scriptExecutionDoneKey = "scriptExecutionDoneKey";
        /// <summary>
        /// These are the names of the PowerShell variables written into the generated block; each
        /// becomes a line such as $name = $True or $name = $False.
        /// </summary>
        private static string _variable_funtcionPassword = "ModifyBiosAdminPassword";
        private static string _variable_funtcionEnrool = "ModifyBiosEnrollKey";
        private static string _variable_funtcionSetting = "ModifyBiosConfiguration";
        private static string _variable_passwordOption = "passwordOption";
        private static string _variable_biosOldPassword = "biosOldPassword";
        private static string _variable_biosNewPassword = "biosNewPassword";
        private static string _variable_enrolled = "enrolled";
        private static string _variable_pwdBase64 = "pwdBase64";
        private static string _variable_enrollOption = "enrollOption";
        /// <summary>
        /// PowerShell boolean literals, emitted as they stand into the script lines.
        /// </summary>
        private static string _trueValue = "$True";
        private static string _falseValue = "$False";
        private static string _separateStr = "[_sepe]";
        /// <summary>
        /// install.ps1 is install_pre.txt, then the generated block, then install.txt;
        /// install_3x.ps1 is the generated block followed by install_3x.txt.
        /// </summary>
        private static string _script4BaseFilePath = Path.Combine(AppParameter.ScriptFolderPath, "install.txt");
        private static string _script4PreFilePath = Path.Combine(AppParameter.ScriptFolderPath, "install_pre.txt");
        private static string _script3BaseFilePath = Path.Combine(AppParameter.ScriptFolderPath, "install_3x.txt");

        /// <summary>
        /// Returns true only when every step, including writing the zip, completes; an existing
        /// file at saveZipFilePath is replaced.
        /// </summary>
        public static bool CreateExportZip(string modifiedJsonString, string saveZipFilePath, ExportParams exportParams)
        {
            bool ret = false;
            string configSaveName = "config.json";

            try
            {
                // Deleting the whole folder keeps files from an earlier export, such as a
                // public_key.pem, out of this zip.
                if (Directory.Exists(AppParameter.ExportTempFolder))
                {
                    Directory.Delete(AppParameter.ExportTempFolder, true);
                }

                Directory.CreateDirectory(AppParameter.ExportTempFolder);
            }
            catch (Exception ex)
            {
                _logger.Error("CreateDirectory failed: " + ex.Message);
                return ret;
            }

            try
            {
                string configFilePath = Path.Combine(AppParameter.ExportTempFolder, configSaveName);
                // The config is written first because the signing and encryption steps below are
                // given the temp folder and the name config.json, not the JSON text.
                File.WriteAllText(configFilePath, modifiedJsonString);

                // A failure in any of these copies is caught by the outer handler, which logs the
                // full exception and returns false.
                File.Copy(AppParameter.ActFilePath, Path.Combine(AppParameter.ExportTempFolder, @"act.exe"), true);
                File.Copy(AppParameter.AbsFilePath, Path.Combine(AppParameter.ExportTempFolder, @"abs.dll"), true);
                File.Copy(Path.Combine(AppParameter.ScriptFolderPath, @"install.bat"), Path.Combine(AppParameter.ExportTempFolder, @"install.bat"), true);
                File.Copy(Path.Combine(AppParameter.ScriptFolderPath, @"README.md"), Path.Combine(AppParameter.ExportTempFolder, @"README.md"), true);


                List<string> passwordFuncLines = new List<string>();

                // Worked example: with PasswordType Change, SigningKeyType Revoke, no
                // configuration change and no key file, the block ends with
                // $ModifyBiosAdminPassword = $True, $ModifyBiosEnrollKey = $True,
                // $ModifyBiosConfiguration = $False, $passwordOption = 1, $enrolled = $False,
                // $pwdBase64 = "" and $enrollOption = 1.
                passwordFuncLines.Add(@"$" + _variable_biosAdminPasswordSetDoneKey + @" = """ + Utility.GenerateRandomString(35) + @"""");
                Thread.Sleep(20);
                passwordFuncLines.Add(@"$" + _variable_scriptExecutionDoneKey + @" = """ + Utility.GenerateRandomString(35) + @"""");

                // The flag follows PasswordType alone; the ModifyBiosAdminPassword property is not
                // consulted.
                if (exportParams.PasswordType != ESettingPasswordType.Skip)
                {
                    passwordFuncLines.Add(@"$" + _variable_funtcionPassword + @" = " + _trueValue);
                }
                else
                {
                    passwordFuncLines.Add(@"$" + _variable_funtcionPassword + @" = " + _falseValue);
                }

                if (exportParams.SigningKeyType != ESettingSigningKeyType.Skip)
                {
                    passwordFuncLines.Add(@"$" + _variable_funtcionEnrool + @" = " + _trueValue);
                }
                else
                {
                    passwordFuncLines.Add(@"$" + _variable_funtcionEnrool + @" = " + _falseValue);
                }

                passwordFuncLines.Add(@"$" + _variable_funtcionSetting + @" = " + (exportParams.ModifyBiosConfiguration ? _trueValue : _falseValue));

                // These defaults stay in effect when PasswordType is Skip: option 0, enrolled
                // $False and an empty base64 string.
                string passwordOptionString = @"$" + _variable_passwordOption + @" = 0";
                string enrolledString = @"$" + _variable_enrolled + @" = " + _falseValue;
                string pwdString = @"$" + _variable_pwdBase64 + @" = """"";

                string currentPwd = "";

                if (exportParams.PasswordType != ESettingPasswordType.Skip)
                {
                    // New maps to 0 and Change to 1, both using BiosNewPassword, while Clear maps
                    // to 2 with an empty password; any other value keeps option 0 and an empty
                    // password.
                    switch (exportParams.PasswordType)
                    {
                        case ESettingPasswordType.New:
                            passwordOptionString = @"$" + _variable_passwordOption + @" = 0";
                            currentPwd = exportParams.BiosNewPassword;
                            break;
                        case ESettingPasswordType.Change:
                            passwordOptionString = @"$" + _variable_passwordOption + @" = 1";
                            currentPwd = exportParams.BiosNewPassword;
                            break;
                        case ESettingPasswordType.Clear:
                            passwordOptionString = @"$" + _variable_passwordOption + @" = 2";
                            currentPwd = @"";
                            break;
                        default:
                            break;
                    }


                    // The base64 password is produced only when a password action is chosen and
                    // the signing private key file exists.
                    if (!string.IsNullOrEmpty(exportParams.SigningPrivateKeyFilePath) && File.Exists(exportParams.SigningPrivateKeyFilePath))
                    {
                        // enrolled becomes $True as soon as the key file exists, even if the
                        // script below returns false, in which case $pwdBase64 stays "".
                        enrolledString = @"$" + _variable_enrolled + @" = " + _trueValue;
                        try
                        {
                            var hasPassword = !string.IsNullOrEmpty(exportParams.SigningPrivateKeyFilePassword);

                            // The private key is copied into the script folder under a fixed name
                            // so the script can be pointed at it by file name; it is deleted again
                            // after the computation.
                            var publicKeyFileName = @"prikey.pem";
                            // A key password selects the script variant that also takes that
                            // password.
                            var scriptFileName = hasPassword? @"calculate_base_pkeypwd.ps1": @"calculate_base64.ps1";
                            File.Copy(exportParams.SigningPrivateKeyFilePath, Path.Combine(AppParameter.ScriptFolderPath, publicKeyFileName), true);

                            string resultBase64;
                            if (hasPassword)
                            {
                                if (Utility.RunPasswordBase64ScriptWithKeyPassword(AppParameter.ScriptFolderPath, scriptFileName,
                                                                publicKeyFileName, currentPwd, exportParams.SigningPrivateKeyFilePassword, out resultBase64))
                                {
                                    pwdString = @"$" + _variable_pwdBase64 + @" = """ + resultBase64 + @"""";
                                }
                            }
                            else
                            {
                                if (Utility.RunPasswordBase64Script(AppParameter.ScriptFolderPath, scriptFileName,
                                                                publicKeyFileName, currentPwd, out resultBase64))
                                {
                                    pwdString = @"$" + _variable_pwdBase64 + @" = """ + resultBase64 + @"""";
                                }
                            }


                            File.Delete(Path.Combine(AppParameter.ScriptFolderPath, publicKeyFileName));
                        }
                        catch (Exception ex)
                        {
                            // Any exception while computing the base64 value aborts the whole
                            // export.
                            _logger.Error("create base64 failed: " + ex.Message);
                            return ret;
                        }
                    }
                }

                passwordFuncLines.Add(passwordOptionString);
                passwordFuncLines.Add(enrolledString);
                passwordFuncLines.Add(pwdString);

                // Revoke sets option 1 and ships no key; any other non-Skip type sets option 0 and
                // copies the enrollment public key.
                string enrollOptionString = @"$" + _variable_enrollOption + @" = 0";
                bool copyPublicKey = false;

                if (exportParams.SigningKeyType != ESettingSigningKeyType.Skip)
                {
                    switch (exportParams.SigningKeyType)
                    {
                        case ESettingSigningKeyType.Revoke:
                            enrollOptionString = @"$" + _variable_enrollOption + @" = 1";
                            break;
                        default:
                            enrollOptionString = @"$" + _variable_enrollOption + @" = 0";
                            copyPublicKey = true;
                            break;
                    }
                }

                passwordFuncLines.Add(enrollOptionString);


                if (copyPublicKey)
                {
                    _logger.Info("publicKeyFilePath = " + exportParams.EnrollPublicKeyFilePath);

                    // If the path is empty or the file is missing, the copy is skipped silently
                    // and the zip has no public_key.pem.
                    if (!string.IsNullOrEmpty(exportParams.EnrollPublicKeyFilePath) && File.Exists(exportParams.EnrollPublicKeyFilePath))
                    {
                        try
                        {
                            string targetFileName = @"public_key.pem";
                            File.Copy(exportParams.EnrollPublicKeyFilePath,
                                     Path.Combine(AppParameter.ExportTempFolder, targetFileName), true);
                            
                            _logger.Info("Copied public key to export folder: " + targetFileName);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("copy public key failed: " + ex.Message);
                            return ret;
                        }
                    }
                }


                try
                {
                    // Signing needs the configuration flag and a non-empty private key path; it
                    // does not depend on PasswordType.
                    if (exportParams.ModifyBiosConfiguration && File.Exists(configFilePath))
                    {
                        string signPrivateKeyPath = "";
                        string signPrivateKeyPassword = "";

                        signPrivateKeyPath = exportParams.SigningPrivateKeyFilePath;
                        signPrivateKeyPassword = exportParams.SigningPrivateKeyFilePassword;

                        if (!string.IsNullOrEmpty(signPrivateKeyPath))
                        {
                            _logger.Info("setting file Path = " + configFilePath);

                            _logger.Info("Sign setting file");
                            _logger.Info("sign key Path = " + signPrivateKeyPath);

                            // A false result is only logged, so the export continues with
                            // config.json as the signer left it.
                            if(!Utility.RunActSignSettingFileProcess(AppParameter.ExportTempFolder, signPrivateKeyPath, signPrivateKeyPassword, configSaveName))
                            {
                                _logger.Error("act Sign setting file fail");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Sign setting file failed:" + ex.Message);
                    return ret;
                }

                try
                {
                    // Encryption runs when either password is non-empty; for example, Clear with a
                    // current password set still encrypts.
                    if (!string.IsNullOrEmpty(exportParams.BiosCurrentPassword) || !string.IsNullOrEmpty(exportParams.BiosNewPassword))
                    {
                        if(!Utility.RunActEncryptSettingFileProcess(AppParameter.ExportTempFolder, exportParams.BiosCurrentPassword, exportParams.BiosNewPassword, configSaveName))
                        {
                            _logger.Error("act encrypt setting file fail");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Sign setting file failed:" + ex.Message);
                    return ret;
                }


                try
                {
                    List<string> final = new List<string>();
                    string[] pre = File.ReadAllLines(_script4PreFilePath);
                    string[] mid = File.ReadAllLines(_script4BaseFilePath);

                    final.AddRange(pre);
                    final.AddRange(passwordFuncLines);
                    final.AddRange(mid);

                    File.WriteAllLines(Path.Combine(AppParameter.ExportTempFolder, @"install.ps1"), final);

                    // ToList makes a separate copy for the 3x script, which gets no pre-template
                    // lines.
                    List<string> final3 = passwordFuncLines.ToList();
                    string[] after = File.ReadAllLines(_script3BaseFilePath);
                                    
                    final3.AddRange(after);
                    File.WriteAllLines(Path.Combine(AppParameter.ExportTempFolder, @"install_3x.ps1"), final3);
                }
                catch (Exception ex)
                {
                    _logger.Error("create script file failed:" + ex.Message);
                    return ret;
                }


                try
                {
                    // ZipFile.CreateFromDirectory throws if the destination file already exists,
                    // so any old zip is removed first.
                    if (File.Exists(saveZipFilePath))
                    {
                        File.Delete(saveZipFilePath);
                    }

                    // With includeBaseDirectory false, the files sit at the root of the archive.
                    ZipFile.CreateFromDirectory(AppParameter.ExportTempFolder, saveZipFilePath,
                        CompressionLevel.Fastest, false);
                }
                catch (Exception ex)
                {
                    _logger.Error("create script file failed:" + ex.Message);
                    return ret;
                }

                ret = true;
            }
            catch (Exception ex)
            {
                // This handler also covers the file copies and block building that have no inner
                // try.
                _logger.Error("CreateExportZip failed: " + ex.ToString());
            }
            return ret;
        }
    }
}
