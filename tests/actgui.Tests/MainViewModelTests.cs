using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using actgui.Kernel.Enumeration;
using actgui.Models;
using actgui.ViewModels;
using Xunit;

namespace actgui.Tests
{
    public class MainViewModelTests
    {
        private const string AdminPassword = "Admin#123";

        private static SettingViewModel Row(MainViewModel viewModel, string name) => viewModel.Settings.First(x => x.Name == name);

        private static SettingViewModel Row(MainViewModel viewModel, OptionType type) => viewModel.Settings.First(x => x.OptionType == type);

        [Fact]
        public async Task LoadShowsMachineStatusAndSettings()
        {
            using var firmware = new Firmware();
            var viewModel = new Dialogs().CreateViewModel();

            await viewModel.InitializeAsync();

            Assert.Equal("B9403_CVA", viewModel.ModelName);
            Assert.Equal("SN0001", viewModel.SerialNumber);
            Assert.Equal("Default Mode", viewModel.Mode);
            Assert.Equal("4.0", viewModel.InterfaceVersion);
            Assert.Equal("Not set", viewModel.PasswordState);
            Assert.Equal("Enabled", Row(viewModel, "Wake on LAN").SelectedOption);
            Assert.Equal(new[] { "All", "Advanced", "Boot", "Security", "Optional Settings" }, viewModel.Categories);
            viewModel.SelectedCategory = "Optional Settings";
            Assert.Equal("Change Boot Logo", Assert.Single(viewModel.FilteredSettings).Name);
        }

        [Fact]
        public void ImportMergesWctsFilesWithTheEditedOverlay()
        {
            using var firmware = new Firmware();
            var folder = TestFiles.NewFolder();
            var spec = TestFiles.Write(folder, "spec.json", TestFiles.Wcts);
            var more = TestFiles.Write(folder, "more.json", TestFiles.Wcts.Replace("Fan Mode", "Fan Curve"));
            TestFiles.Write(folder, "spec_edited.json", @"{""Data"":[{""item_string"":""fan mode"",""option_type"":""ENUMERATION"",""value"":""Quiet""}]}");
            var viewModel = new Dialogs().CreateViewModel();

            viewModel.Import(spec, more);

            Assert.Equal("M1", viewModel.ModelName);
            Assert.Equal(new[] { "Fan Mode", "Fan Curve" }, viewModel.Settings.Select(x => x.Name));
            Assert.True(Row(viewModel, "Fan Mode").IsSelected);
            Assert.Equal("Quiet", Row(viewModel, "Fan Mode").SelectedOption);
            Assert.False(Row(viewModel, "Fan Curve").IsSelected);
        }

        [Fact]
        public async Task FailingFirmwareCodeShowsTheWrappersErrorText()
        {
            using var firmware = new Firmware(state => state.Remove("settings"));
            var dialogs = new Dialogs();

            await dialogs.CreateViewModel().InitializeAsync();

            Assert.Equal("No settings in the state", dialogs.Last(MessengerDialogService.ShowAlertMessageToken).Content);
        }

        [Fact]
        public async Task MigrationRunsWithThePasswordAndReadsTheStatusAgain()
        {
            using var firmware = new Firmware(state => { state["migrationNeeded"] = true; state["adminPassword"] = AdminPassword; });
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowMigrationDialogToken, true, AdminPassword);
            var viewModel = dialogs.CreateViewModel();

            await viewModel.InitializeAsync();

            Assert.False((bool)firmware.State["migrationNeeded"]);
            Assert.Equal("Protected Mode", viewModel.Mode);
            Assert.NotEmpty(viewModel.Settings);
        }

        [Fact]
        public async Task BootPriorityNumbersRebuildTheVectorValue()
        {
            using var firmware = new Firmware();
            var viewModel = new Dialogs().CreateViewModel();
            await viewModel.InitializeAsync();
            var boot = Row(viewModel, OptionType.StringVector);

            boot.BootPriorities.Single(x => x.Name == "Network PXE").Priority = boot.PriorityNumbers[0];

            Assert.Equal("Network PXE,USB HDD,Windows Boot Manager", boot.SelectedOption);
            Assert.Equal(3, boot.BootPriorities.Single(x => x.Name == "Windows Boot Manager").Priority.Number);
        }

        [Fact]
        public async Task ApplyWritesTheChangedOptionAndTheNewPassword()
        {
            using var firmware = new Firmware();
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowConfirmationDialogToken, true);
            var viewModel = dialogs.CreateViewModel();
            await viewModel.InitializeAsync();
            Row(viewModel, "Wake on LAN").SelectedOption = "Disabled";
            Row(viewModel, "Wake on LAN").IsSelected = true;
            Row(viewModel, OptionType.BiosAdminPassword).NewPassword = AdminPassword;
            Row(viewModel, OptionType.BiosAdminPassword).IsSelected = true;

            await viewModel.ApplyAsync();

            Assert.Equal("Disable", firmware.Current("Wake on LAN"));
            Assert.Equal(AdminPassword, (string)firmware.State["adminPassword"]);
            Assert.Contains("Wake on LAN: Disabled", dialogs.Last(MessengerDialogService.ShowConfirmationDialogToken).Items);
            var report = dialogs.Last(MessengerDialogService.ShowResultReportDialogToken).Items.ToList();
            Assert.Contains("Wake on LAN: Enable -> Disable", report);
            Assert.Contains("BIOS Admin Password: set", report);
            Assert.Equal("Set", viewModel.PasswordState);
        }

        [Fact]
        public async Task ApplyRefusesAWrongPasswordOrAWeakNewOne()
        {
            using var firmware = new Firmware(state => { state["adminPassword"] = AdminPassword; state["passwordStrengthEnabled"] = true; });
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowConfirmationDialogToken, true)
                .Answer(MessengerDialogService.ShowPasswordDialogToken, true, "wrong");
            var viewModel = dialogs.CreateViewModel();
            await viewModel.InitializeAsync();
            Row(viewModel, "Wake on LAN").SelectedOption = "Disabled";
            Row(viewModel, "Wake on LAN").IsSelected = true;

            await viewModel.ApplyAsync();

            Assert.Equal("Wrong password", dialogs.Last(MessengerDialogService.ShowAlertMessageToken).Content);
            Assert.Equal("Enable", firmware.Current("Wake on LAN"));

            Row(viewModel, OptionType.BiosAdminPassword).NewPassword = "weakpass";
            Row(viewModel, OptionType.BiosAdminPassword).IsSelected = true;
            dialogs.Answer(MessengerDialogService.ShowPasswordDialogToken, true, AdminPassword);
            await viewModel.ApplyAsync();

            Assert.StartsWith("The new password must", dialogs.Last(MessengerDialogService.ShowAlertMessageToken).Content);
            Assert.Equal(AdminPassword, (string)firmware.State["adminPassword"]);
            Assert.Equal("Enable", firmware.Current("Wake on LAN"));
        }

        [Fact]
        public async Task EnrolledKeySignsTheNextChange()
        {
            using var firmware = new Firmware(state => state["adminPassword"] = AdminPassword);
            using var rsa = RSA.Create(2048);
            var keyFile = TestFiles.Write(TestFiles.NewFolder(), "key.pem", rsa.ExportRSAPrivateKeyPem());
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowConfirmationDialogToken, true)
                .Answer(MessengerDialogService.ShowPasswordDialogToken, true, AdminPassword)
                .Answer(MessengerDialogService.ShowCertificateInfoDialogToken, true);
            var viewModel = dialogs.CreateViewModel();
            await viewModel.InitializeAsync();
            Row(viewModel, OptionType.Certificate).KeyFilePath = keyFile;
            Row(viewModel, OptionType.Certificate).IsSelected = true;

            await viewModel.ApplyAsync();

            Assert.Contains("BEGIN PUBLIC KEY", dialogs.Last(MessengerDialogService.ShowCertificateInfoDialogToken).Content);
            Assert.Equal((int)actMode.T_ENROLL_MODE, (int)firmware.State["mode"]);
            Assert.Equal("Enrolled Mode", viewModel.Mode);

            Row(viewModel, "Fan Mode").SelectedOption = "Quiet";
            Row(viewModel, "Fan Mode").IsSelected = true;
            Row(viewModel, OptionType.Certificate).KeyFilePath = keyFile;
            await viewModel.ApplyAsync();

            Assert.Equal("Quiet", firmware.Current("Fan Mode"));
            Assert.Null(dialogs.Last(MessengerDialogService.ShowAlertMessageToken));
        }

        [Fact]
        public async Task ResetRestoresTheDefaults()
        {
            using var firmware = new Firmware(state => Firmware.SetCurrent(state, "Wake on LAN", "Disable"));
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowConfirmationDialogToken, true);
            var viewModel = dialogs.CreateViewModel();
            await viewModel.InitializeAsync();
            Assert.Equal("Disabled", Row(viewModel, "Wake on LAN").SelectedOption);

            await viewModel.ResetAsync();

            Assert.Equal("Enable", firmware.Current("Wake on LAN"));
            Assert.Equal("Enabled", Row(viewModel, "Wake on LAN").SelectedOption);
        }
    }
}
