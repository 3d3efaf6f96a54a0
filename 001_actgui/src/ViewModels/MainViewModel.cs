using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using actgui.Helper;
using actgui.Kernel.Enumeration;
using actgui.Kernel.Extension;
using actgui.Kernel.Parameter;
using actgui.Models;
using actgui.Models.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using WpfUILib.UI.Service.Dialog;

namespace actgui.ViewModels
{
    /// <summary>
    /// The main page: machine facts and firmware status, the settings list with its category
    /// filter, and the import, apply, reset and export jobs. File and folder dialogs stay in the
    /// page, which hands the chosen paths to the methods here.
    /// </summary>
    public class MainViewModel : ObservableRecipient
    {
        private const string OpensslFileName = "openssl.exe";

        private readonly IMachineInfo _machineInfo;

        private readonly IDialogService _dialogService;

        private readonly INavigationService _navigationService;

        private bool _isInitialized;

        private string _actJson;

        private string _modelName;

        private string _biosVersion;

        private string _serialNumber;

        private string _mode;

        private string _interfaceVersion;

        private string _passwordState;

        private bool _isEnrolled;

        private bool _isPasswordSet;

        private bool _isPasswordStrengthEnabled;

        private string _selectedCategory = Category.All.GetDescriptionText();

        public MainViewModel(IMachineInfo machineInfo, IDialogService dialogService, INavigationService navigationService)
        {
            this._machineInfo = machineInfo;
            this._dialogService = dialogService;
            this._navigationService = navigationService;
            this.ApplyCommand = new AsyncRelayCommand(this.ApplyAsync);
            this.ResetCommand = new AsyncRelayCommand(this.ResetAsync);
            this.SaveCommand = new RelayCommand(this.SaveEdits);
            this.SettingsCommand = new RelayCommand(this.OpenSettingsPage);
        }

        /// <summary>
        /// Raised when the window should close: after an edit-mode save started with -s.
        /// </summary>
        public event EventHandler CloseRequested;

        public IAsyncRelayCommand ApplyCommand { get; }

        public IAsyncRelayCommand ResetCommand { get; }

        public IRelayCommand SaveCommand { get; }

        public IRelayCommand SettingsCommand { get; }

        public ObservableCollection<SettingViewModel> Settings { get; } = new ObservableCollection<SettingViewModel>();

        public ObservableCollection<string> Categories { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Started with --input: the settings come from the files and Save writes the edits.
        /// </summary>
        public bool IsEditMode => AppArguments.InputPathList.Count > 0;

        public string ModelName
        {
            get => this._modelName;

            set => this.SetProperty(ref this._modelName, value);
        }

        public string BiosVersion
        {
            get => this._biosVersion;

            set => this.SetProperty(ref this._biosVersion, value);
        }

        public string SerialNumber
        {
            get => this._serialNumber;

            set => this.SetProperty(ref this._serialNumber, value);
        }

        public string Mode
        {
            get => this._mode;

            set => this.SetProperty(ref this._mode, value);
        }

        public string InterfaceVersion
        {
            get => this._interfaceVersion;

            set => this.SetProperty(ref this._interfaceVersion, value);
        }

        public string PasswordState
        {
            get => this._passwordState;

            set => this.SetProperty(ref this._passwordState, value);
        }

        public bool IsEnrolled
        {
            get => this._isEnrolled;

            set => this.SetProperty(ref this._isEnrolled, value);
        }

        public bool IsPasswordSet
        {
            get => this._isPasswordSet;

            set => this.SetProperty(ref this._isPasswordSet, value);
        }

        public bool IsPasswordStrengthEnabled
        {
            get => this._isPasswordStrengthEnabled;

            set => this.SetProperty(ref this._isPasswordStrengthEnabled, value);
        }

        public string SelectedCategory
        {
            get => this._selectedCategory;

            set
            {
                if (this.SetProperty(ref this._selectedCategory, value))
                {
                    this.OnPropertyChanged(nameof(this.FilteredSettings));
                }
            }
        }

        /// <summary>
        /// The settings of the chosen category, in page order and then in their own order.
        /// </summary>
        public IEnumerable<SettingViewModel> FilteredSettings
        {
            get
            {
                var category = (this.SelectedCategory ?? string.Empty).ConvertDescriptionBackToCategory();
                return this.Settings
                    .Where(x => this.SelectedCategory == Category.All.GetDescriptionText() || x.Category == category)
                    .OrderBy(x => GetCategoryOrdering(x.Category))
                    .ThenBy(x => x.Ordering)
                    .ToList();
            }
        }

        /// <summary>
        /// Loads once: the --input files in edit mode, else this PC's firmware.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (this._isInitialized)
            {
                return;
            }

            this._isInitialized = true;
            this.ModelName = this._machineInfo.GetMachineInfo(MachineInfoType.ModelName);
            this.BiosVersion = this._machineInfo.GetMachineInfo(MachineInfoType.BIOSVersion);
            this.SerialNumber = this._machineInfo.GetMachineInfo(MachineInfoType.HardwareNumber);
            if (this.IsEditMode)
            {
                this.Import(AppArguments.InputPathList.ToArray());
                return;
            }

            await this.LoadFirmwareAsync();
        }

        /// <summary>
        /// Reads the firmware's status and settings; runs the migration first when it is needed.
        /// </summary>
        public async Task LoadFirmwareAsync()
        {
            var status = await this._machineInfo.GetBiosSettingStatusAsync();
            if (status.ret == (int)ErrorCode.ACTSUCCESS && status.isMigrationNeeded)
            {
                var message = this.Ask(MessengerDialogService.ShowMigrationDialogToken, "Migration",
                    "The BIOS interface must be migrated. Enter the BIOS admin password when one is set.");
                if (message.Result)
                {
                    var ret = await this._machineInfo.MigrationActAsync(message.Input);
                    if (ret != (int)ErrorCode.ACTSUCCESS)
                    {
                        await this.ShowErrorAsync(ret);
                        return;
                    }

                    status = await this._machineInfo.GetBiosSettingStatusAsync();
                }
            }

            if (status.ret != (int)ErrorCode.ACTSUCCESS)
            {
                await this.ShowErrorAsync(status.ret);
                return;
            }

            this.IsEnrolled = status.isEnrolled;
            this.IsPasswordSet = status.isSettedPassword;
            this.Mode = (status.isEnrolled ? PermissionType.EnrolledMode
                : status.isSettedPassword ? PermissionType.ProtectedMode : PermissionType.DefaultMode).GetDescriptionText();
            this.InterfaceVersion = $"{status.actVersionFirst}.{status.actVersionSecond}";
            this.PasswordState = status.isSettedPassword ? "Set" : "Not set";
            this._actJson = status.settingJsonStr;
            this.SetSettings(ConfigConvertHelper.ImportJson(status.settingJsonStr));
            var strength = await this._machineInfo.IsBiosPasswordStrengthEnabledAsync();
            this.IsPasswordStrengthEnabled = strength.ret == (int)ErrorCode.ACTSUCCESS && strength.isEnabled;
        }

        /// <summary>
        /// Reads ACT, WCTS (merged, with the "_edited.json" overlay beside the first file) or
        /// extended IM files into the list.
        /// </summary>
        public void Import(params string[] paths)
        {
            if (paths is not { Length: > 0 })
            {
                return;
            }

            AppArguments.InputPath = paths[0];
            var jsonString = string.Empty;
            var settings = ConfigConvertHelper.ImportJsonFromFile(ref jsonString, paths);
            if (settings.Count == 0)
            {
                this.ShowAlert("No setting could be read from " + string.Join(", ", paths.Select(Path.GetFileName)) + ".");
                return;
            }

            var token = JToken.Parse(jsonString);
            if (token is JObject obj && obj.ContainsKey("act_spec"))
            {
                this.ModelName = ConfigConvertHelper.GetModelNameFromWCTS(jsonString);
            }
            else if (token is JObject act && act.ContainsKey("DMI") && act.ContainsKey("root"))
            {
                this._actJson = jsonString;
            }

            this.SetSettings(settings);
        }

        /// <summary>
        /// Applies the selected settings, the admin password and the signing key to this PC.
        /// </summary>
        public async Task ApplyAsync()
        {
            var selected = this.Settings.Where(x => x.IsSelected).ToList();
            if (selected.Count == 0)
            {
                this.ShowAlert("Select the settings to apply.");
                return;
            }

            if (!this.Ask(MessengerDialogService.ShowConfirmationDialogToken, "Apply to this PC",
                    "These settings will be applied:", selected.Select(DescribeSetting)).Result)
            {
                return;
            }

            var currentPassword = string.Empty;
            if (this.IsPasswordSet && !this.AskPassword(out currentPassword))
            {
                return;
            }

            var passwordRow = this.Settings.FirstOrDefault(x => x.OptionType == OptionType.BiosAdminPassword);
            var newPassword = passwordRow?.NewPassword ?? string.Empty;
            var passwordType = passwordRow?.IsSelected != true ? ESettingPasswordType.Skip
                : string.IsNullOrEmpty(newPassword) ? ESettingPasswordType.Clear
                : this.IsPasswordSet ? ESettingPasswordType.Change : ESettingPasswordType.New;
            if ((passwordType == ESettingPasswordType.New || passwordType == ESettingPasswordType.Change)
                && (await this._machineInfo.IsBiosPasswordStrengthEnabledAsync()).isEnabled
                && !PasswordStrengthHelper.IsPasswordStrong(newPassword))
            {
                this.ShowAlert("The new password must have at least 8 characters with upper and lower case letters, digits and symbols.");
                return;
            }

            var certificateRow = this.Settings.FirstOrDefault(x => x.OptionType == OptionType.Certificate);
            var keyType = certificateRow?.IsSelected != true ? ESettingSigningKeyType.Skip
                : string.IsNullOrEmpty(certificateRow.KeyFilePath) ? ESettingSigningKeyType.Revoke : ESettingSigningKeyType.Add;
            var privateKeyFile = keyType == ESettingSigningKeyType.Add || this.IsEnrolled ? certificateRow?.KeyFilePath : null;
            var privateKeyPassword = string.Empty;
            var publicKeyFile = string.Empty;
            if (!string.IsNullOrEmpty(privateKeyFile))
            {
                if (!this.CheckPrivateKey(privateKeyFile, out privateKeyPassword))
                {
                    return;
                }

                if (keyType == ESettingSigningKeyType.Add)
                {
                    publicKeyFile = CreatePublicKey(privateKeyFile, privateKeyPassword);
                    var publicKey = File.Exists(publicKeyFile) ? File.ReadAllText(publicKeyFile) : string.Empty;
                    if (!this.Ask(MessengerDialogService.ShowCertificateInfoDialogToken, "Enroll this public key?", publicKey).Result)
                    {
                        return;
                    }
                }
            }

            var isSetConfiguration = this.HasSelectedConfiguration();
            var configFile = Path.Combine(AppParameter.AppDataFolder, "config.json");
            if (isSetConfiguration)
            {
                if (this._actJson == null)
                {
                    this.ShowAlert("These settings can only be applied after the BIOS settings of this PC are loaded.");
                    return;
                }

                File.WriteAllText(configFile, this.ExportActJson(true, null));
            }

            var result = await this._machineInfo.UpdateAllSettingAsync(isSetConfiguration, configFile, passwordType, currentPassword,
                newPassword, keyType, privateKeyFile, privateKeyPassword, publicKeyFile);
            if (result != (int)ErrorCode.ACTSUCCESS)
            {
                await this.ShowErrorAsync(result);
                return;
            }

            var report = File.Exists(AppParameter.BiosSetResultReportPath)
                ? JArray.Parse(File.ReadAllText(AppParameter.BiosSetResultReportPath)).Select(x => x.ToString()).ToList()
                : new List<string>();
            await this.LoadFirmwareAsync();
            if (this.Ask(MessengerDialogService.ShowResultReportDialogToken, "Settings applied",
                    "Restart the PC now to complete the changes?", report).Result)
            {
                WindowsShutdownHelper.Restart();
            }
        }

        /// <summary>
        /// Restores the firmware's default settings and reads them again.
        /// </summary>
        public async Task ResetAsync()
        {
            if (!this.Ask(MessengerDialogService.ShowConfirmationDialogToken, "Reset to defaults",
                    "All BIOS settings will be restored to their defaults.").Result)
            {
                return;
            }

            var password = string.Empty;
            if (this.IsPasswordSet && !this.AskPassword(out password))
            {
                return;
            }

            var result = await this._machineInfo.ResetBiosDefaultAsync(password);
            if (result != (int)ErrorCode.ACTSUCCESS)
            {
                await this.ShowErrorAsync(result);
                return;
            }

            await this.LoadFirmwareAsync();
        }

        /// <summary>
        /// Writes the settings to a file as IM (1), extended IM (2) or ACT (3), the save dialog's
        /// filter index, with the policy that ExportOptionsMessagebox asks for.
        /// </summary>
        public void ExportFile(string path, int formatIndex)
        {
            if (formatIndex == 3 && this._actJson == null)
            {
                this.ShowAlert("The ACT format needs the BIOS settings of this PC or an imported ACT file.");
                return;
            }

            var isMandatory = this.Ask(MessengerDialogService.ShowExportOptionsDialogToken, "Export",
                "Apply these settings as a mandatory (full) policy? Choose Cancel for a partial policy.").Result;
            var settings = this.Settings.ToList();
            var text = formatIndex switch
            {
                2 => ConfigConvertHelper.ExportExtendIMFormat(settings, true, isMandatory),
                3 => this.ExportActJson(true, isMandatory),
                _ => ConfigConvertHelper.ExportIMFormat(settings, true, isMandatory, true).ToString(),
            };
            File.WriteAllText(path, text);
            if (this.Ask(MessengerDialogService.ShowOpenFileDialogToken, "Export", "Open the folder of " + Path.GetFileName(path) + "?").Result)
            {
                Process.Start(new ProcessStartInfo(Path.GetDirectoryName(Path.GetFullPath(path))) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Edit mode: writes the edits as IM to the --output file (under --folderpath when relative)
        /// and beside the input, where the next start reads them back.
        /// </summary>
        public void SaveEdits()
        {
            var text = ConfigConvertHelper.ExportIMFormat(this.Settings.ToList(), true, false, false).ToString();
            if (!string.IsNullOrEmpty(AppArguments.OutputPath))
            {
                var outputPath = Path.IsPathRooted(AppArguments.OutputPath) || string.IsNullOrEmpty(AppArguments.FolderPath)
                    ? AppArguments.OutputPath
                    : Path.Combine(AppArguments.FolderPath, AppArguments.OutputPath);
                File.WriteAllText(outputPath, text);
            }

            File.WriteAllText(AppArguments.EditedPath, text);
            if (AppArguments.IsSCCM)
            {
                this.CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the deployment package for other PCs from the selected settings.
        /// </summary>
        public void ExportPackage(string zipPath)
        {
            var exportParams = new ExportParams();
            var passwordRow = this.Settings.FirstOrDefault(x => x.OptionType == OptionType.BiosAdminPassword && x.IsSelected);
            if (passwordRow != null)
            {
                var message = this.Ask(MessengerDialogService.ShowPasswordSetDialogToken, "BIOS admin password",
                    "Create a new password on the target PCs, or change their password?");
                if (!message.Result)
                {
                    return;
                }

                exportParams.ModifyBiosAdminPassword = true;
                exportParams.BiosNewPassword = passwordRow.NewPassword;
                exportParams.PasswordType = message.Option == 0 ? ESettingPasswordType.New
                    : string.IsNullOrEmpty(passwordRow.NewPassword) ? ESettingPasswordType.Clear : ESettingPasswordType.Change;
                if (message.Option != 0)
                {
                    exportParams.BiosOldPassword = message.Input;
                    exportParams.BiosCurrentPassword = message.Input;
                }
            }

            var certificateRow = this.Settings.FirstOrDefault(x => x.OptionType == OptionType.Certificate);
            var target = this.Ask(MessengerDialogService.ShowTargetCertificateStatusDialogToken, "Signing key",
                "Is a signing key enrolled on the target PCs? Their configuration must then be signed with its private key.");
            if (!target.Result)
            {
                return;
            }

            var keyFile = certificateRow?.KeyFilePath;
            var keyPassword = string.Empty;
            if (!string.IsNullOrEmpty(keyFile) && (certificateRow.IsSelected || target.Option == 1) && !this.CheckPrivateKey(keyFile, out keyPassword))
            {
                return;
            }

            if (certificateRow?.IsSelected == true)
            {
                exportParams.ModifyBiosEnrollKey = true;
                exportParams.SigningKeyType = string.IsNullOrEmpty(keyFile) ? ESettingSigningKeyType.Revoke : ESettingSigningKeyType.Add;
                exportParams.EnrollPublicKeyFilePath = string.IsNullOrEmpty(keyFile) ? null : CreatePublicKey(keyFile, keyPassword);
            }

            // install.ps1 enrolls an added key before it applies the settings, so they are signed with that key.
            if (target.Option == 1 || exportParams.SigningKeyType == ESettingSigningKeyType.Add)
            {
                exportParams.SigningPrivateKeyFilePath = keyFile;
                exportParams.SigningPrivateKeyFilePassword = keyPassword;
            }

            exportParams.ModifyBiosConfiguration = this.HasSelectedConfiguration();
            var json = this._actJson != null ? this.ExportActJson(true, null) : "{}";
            if (BriveriaScriptParser.CreateExportZip(json, zipPath, exportParams))
            {
                this.Ask(MessengerDialogService.ShowMessageToken, "Export package", "The package was saved to " + zipPath + ".");
            }
            else
            {
                this.ShowAlert("The package could not be created.");
            }
        }

        private static string DescribeSetting(SettingViewModel setting)
        {
            return setting.OptionType switch
            {
                OptionType.BiosAdminPassword => setting.Name,
                OptionType.Certificate => setting.Name + ": " + (string.IsNullOrEmpty(setting.KeyFilePath) ? "revoke" : Path.GetFileName(setting.KeyFilePath)),
                OptionType.UploadBase64 => setting.Name + ": " + (setting.SelectedOption == AppParameter.BootLogoDefaultName ? setting.SelectedOption : "image"),
                _ => setting.Name + ": " + setting.SelectedOption,
            };
        }

        private static int GetCategoryOrdering(Category category)
        {
            return ConfigConvertHelper.CategoryOrderingDictionary.TryGetValue(category.GetDescriptionText(), out var ordering) ? ordering : int.MaxValue;
        }

        /// <summary>
        /// Whether a selected row goes into the configuration file; the password and key rows don't.
        /// </summary>
        private bool HasSelectedConfiguration()
        {
            return this.Settings.Any(x => x.IsSelected
                && x.OptionType != OptionType.BiosAdminPassword && x.OptionType != OptionType.Certificate);
        }

        private void SetSettings(IEnumerable<SettingViewModel> settings)
        {
            this.Settings.Clear();
            foreach (var setting in settings)
            {
                this.Settings.Add(setting);
            }

            this.Categories.Clear();
            this.Categories.Add(Category.All.GetDescriptionText());
            foreach (var category in this.Settings.Select(x => x.Category).Distinct().OrderBy(GetCategoryOrdering))
            {
                this.Categories.Add(category.GetDescriptionText());
            }

            this.SelectedCategory = Category.All.GetDescriptionText();
            this.OnPropertyChanged(nameof(this.FilteredSettings));
        }

        private string ExportActJson(bool isExportSelectedOnly, bool? isExportMandatory)
        {
            var document = JObject.Parse(this._actJson);
            var questions = document.SelectTokens("$.root.page[*].question[*]").ToList();
            return ConfigConvertHelper.ExportACTFormat(document, questions, this.Settings.ToList(), isExportSelectedOnly, isExportMandatory);
        }

        /// <summary>
        /// Asks the key's password when the key is encrypted, then checks the key with openssl.
        /// </summary>
        private bool CheckPrivateKey(string privateKeyFile, out string privateKeyPassword)
        {
            privateKeyPassword = string.Empty;
            if (Utility.IsEncryptedKey(privateKeyFile))
            {
                var message = this.Ask(MessengerDialogService.ShowSignkeyPasswordDialogToken, "Signing key", "Enter the password of the private key.");
                if (!message.Result)
                {
                    return false;
                }

                privateKeyPassword = message.Input;
            }

            if (!Utility.RunOpensslCheckKey(AppParameter.AssemblyPath, OpensslFileName, privateKeyFile, privateKeyPassword))
            {
                this.ShowAlert("The private key or its password is not valid.");
                return false;
            }

            return true;
        }

        private static string CreatePublicKey(string privateKeyFile, string privateKeyPassword)
        {
            var publicKeyFile = Path.Combine(AppParameter.AppDataFolder, "public_key.pem");
            File.Delete(publicKeyFile);
            Utility.RunOpensslPublicKey(AppParameter.AssemblyPath, OpensslFileName, privateKeyFile, privateKeyPassword, publicKeyFile);
            return publicKeyFile;
        }

        private bool AskPassword(out string password)
        {
            var message = this.Ask(MessengerDialogService.ShowPasswordDialogToken, "BIOS admin password", "Enter the current BIOS admin password.");
            password = message.Input ?? string.Empty;
            return message.Result;
        }

        private DialogMessage Ask(string token, string title, string content, IEnumerable<string> items = null)
        {
            var message = new DialogMessage(title, content, items);
            this._dialogService.ShowMessage(message, token);
            return message;
        }

        private void ShowAlert(string text)
        {
            this.Ask(MessengerDialogService.ShowAlertMessageToken, "Error", text);
        }

        private async Task ShowErrorAsync(int code)
        {
            this.ShowAlert(await this._machineInfo.GetActErrorString(code));
        }

        private void OpenSettingsPage()
        {
            this._navigationService.NavigateTo(new Uri("Views/SettingsPage.xaml", UriKind.Relative), new CultureInfo(CultureInfo.CurrentCulture.Name));
        }
    }
}
