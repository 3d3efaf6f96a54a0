using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using abscs;
using actgui.Helper;
using actgui.Kernel.Enumeration;
using actgui.Kernel.Parameter;
using actgui.Models;
using actgui.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace actgui.Tests
{
    public class ExportTests
    {
        private const string AdminPassword = "Admin#123";

        [Fact]
        public async Task EachExportFormatIsWrittenAndReadBack()
        {
            using var firmware = new Firmware();
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowExportOptionsDialogToken, true);
            var viewModel = await ChangeWakeOnLanAsync(dialogs);
            var folder = TestFiles.NewFolder();
            var im = Path.Combine(folder, "im.json");
            var extended = Path.Combine(folder, "extended.json");
            var act = Path.Combine(folder, "act.json");

            viewModel.ExportFile(im, 1);
            viewModel.ExportFile(extended, 2);
            viewModel.ExportFile(act, 3);

            var imItem = Assert.Single(JObject.Parse(File.ReadAllText(im))["Data"]);
            Assert.Equal("Disabled", (string)imItem["value"]);
            Assert.Equal("full", (string)imItem["policy"]);
            var readExtended = Assert.Single(ConfigConvertHelper.ImportJson(File.ReadAllText(extended)));
            Assert.Equal(("Wake on LAN", "Advanced", "Disabled"), (readExtended.Name, readExtended.CategoryString, readExtended.SelectedOption));
            var readAct = ConfigConvertHelper.ImportJson(File.ReadAllText(act));
            Assert.Equal("Disabled", readAct.Single(x => x.Name == "Wake on LAN").SelectedOption);
            Assert.True(readAct.Single(x => x.Name == "Wake on LAN").IsSelected);
            Assert.Equal("full", (string)JObject.Parse(File.ReadAllText(act)).SelectToken("$..question[?(@.@prompt == 'Wake on LAN')].@param.policy"));
            Assert.Equal(3, dialogs.Shown.Count(x => x.Token == MessengerDialogService.ShowOpenFileDialogToken));
        }

        [Fact]
        public async Task EditModeSaveIsRestoredOnTheNextStart()
        {
            using var firmware = new Firmware();
            var folder = TestFiles.NewFolder();
            var spec = TestFiles.Write(folder, "spec.json", TestFiles.Wcts);
            AppArguments.Parse(new[] { "-s", "--folderpath", folder, "--input", spec, "--output", "out.json" });
            var viewModel = new Dialogs().CreateViewModel();
            var closed = false;
            viewModel.CloseRequested += (sender, e) => closed = true;
            await viewModel.InitializeAsync();
            viewModel.Settings[0].SelectedOption = "Quiet";
            viewModel.Settings[0].IsSelected = true;

            viewModel.SaveEdits();

            Assert.True(closed);
            Assert.Equal("0", (string)JObject.Parse(File.ReadAllText(Path.Combine(folder, "out.json")))["Data"][0]["key"]);
            var restarted = new Dialogs().CreateViewModel();
            await restarted.InitializeAsync();
            Assert.Equal("Quiet", restarted.Settings[0].SelectedOption);
            Assert.True(restarted.Settings[0].IsSelected);
        }

        [Fact]
        public async Task PackageThatAddsAKeyCarriesAConfigurationSignedWithIt()
        {
            using var firmware = new Firmware(state => state["adminPassword"] = AdminPassword);
            using var rsa = RSA.Create(2048);
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowTargetCertificateStatusDialogToken, true, option: 0);
            var viewModel = await ChangeWakeOnLanAsync(dialogs);
            var certificate = viewModel.Settings.First(x => x.OptionType == OptionType.Certificate);
            certificate.KeyFilePath = TestFiles.Write(TestFiles.NewFolder(), "key.pem", rsa.ExportRSAPrivateKeyPem());
            certificate.IsSelected = true;

            var package = ExportPackage(viewModel);

            Assert.Contains("$enrollOption = 0", File.ReadAllText(Path.Combine(package, "install.ps1")));
            var abs = new ABSCSWrapper();
            Assert.Equal(0, abs.AbsInitialize());
            Assert.Equal(0, abs.EnrollDevice(AdminPassword, Path.Combine(package, "public_key.pem")));
            Assert.Equal(0, abs.SetBiosSetting(1, null, AdminPassword, Path.Combine(package, "config.json")));
            Assert.Equal(0, abs.AbsFinalize());
            Assert.Equal("Disable", firmware.Current("Wake on LAN"));
        }

        [Fact]
        public async Task PackageThatSetsANewPasswordCarriesAConfigurationTheTargetApplies()
        {
            using var firmware = new Firmware();
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowPasswordSetDialogToken, true, option: 0)
                .Answer(MessengerDialogService.ShowTargetCertificateStatusDialogToken, true, option: 0);
            var viewModel = await ChangeWakeOnLanAsync(dialogs);
            var password = viewModel.Settings.First(x => x.OptionType == OptionType.BiosAdminPassword);
            password.NewPassword = AdminPassword;
            password.IsSelected = true;

            var package = ExportPackage(viewModel);

            Assert.Contains("$passwordOption = 0", File.ReadAllText(Path.Combine(package, "install.ps1")));
            var abs = new ABSCSWrapper();
            Assert.Equal(0, abs.AbsInitialize());
            Assert.Equal(0, abs.SetBiosSetting(1, null, "", Path.Combine(package, "config.json")));
            Assert.Equal(0, abs.AbsFinalize());
            Assert.Equal("Disable", firmware.Current("Wake on LAN"));
        }

        private static async Task<MainViewModel> ChangeWakeOnLanAsync(Dialogs dialogs)
        {
            var viewModel = dialogs.CreateViewModel();
            await viewModel.InitializeAsync();
            var wake = viewModel.Settings.First(x => x.Name == "Wake on LAN");
            wake.SelectedOption = "Disabled";
            wake.IsSelected = true;
            return viewModel;
        }

        /// <summary>Exports the package and unzips it, as the target PC receives it.</summary>
        private static string ExportPackage(MainViewModel viewModel)
        {
            var folder = TestFiles.NewFolder();
            var zipPath = Path.Combine(folder, "package.zip");
            viewModel.ExportPackage(zipPath);
            ZipFile.ExtractToDirectory(zipPath, Path.Combine(folder, "package"));
            return Path.Combine(folder, "package");
        }
    }
}
