using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using actgui.Helper;
using actgui.Kernel.Enumeration;
using actgui.Kernel.Parameter;
using actgui.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace actgui.Tests
{
    public class ExportTests
    {
        [Fact]
        public async Task EachExportFormatIsWrittenAndReadBack()
        {
            using var firmware = new Firmware();
            var dialogs = new Dialogs().Answer(MessengerDialogService.ShowExportOptionsDialogToken, true);
            var viewModel = dialogs.CreateViewModel();
            await viewModel.InitializeAsync();
            var wake = viewModel.Settings.First(x => x.Name == "Wake on LAN");
            wake.SelectedOption = "Disabled";
            wake.IsSelected = true;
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
        public void PackageForAPasswordChangeWithASignedConfiguration()
        {
            var folder = TestFiles.NewFolder();
            using var rsa = RSA.Create(2048);
            var keyFile = TestFiles.Write(folder, "key.pem", rsa.ExportRSAPrivateKeyPem());
            var zipPath = Path.Combine(folder, "package.zip");
            var exportParams = new ExportParams
            {
                ModifyBiosAdminPassword = true,
                ModifyBiosConfiguration = true,
                PasswordType = ESettingPasswordType.Change,
                BiosCurrentPassword = "Old#Pass1",
                BiosNewPassword = "New#Pass2",
                SigningPrivateKeyFilePath = keyFile,
            };

            Assert.True(BriveriaScriptParser.CreateExportZip(@"{""DMI"":{},""root"":{""page"":[]}}", zipPath, exportParams));

            using var zip = ZipFile.OpenRead(zipPath);
            Assert.Subset(zip.Entries.Select(x => x.Name).ToHashSet(),
                new[] { "config.json", "act.exe", "abs.dll", "install.bat", "README.md", "install.ps1", "install_3x.ps1" }.ToHashSet());
            var install = new StreamReader(zip.GetEntry("install.ps1").Open()).ReadToEnd();
            Assert.Contains("$ModifyBiosAdminPassword = $True", install);
            Assert.Contains("$ModifyBiosEnrollKey = $False", install);
            Assert.Contains("$ModifyBiosConfiguration = $True", install);
            Assert.Contains("$passwordOption = 1", install);
            Assert.Contains("$enrollOption = 0", install);
            var config = JObject.Parse(new StreamReader(zip.GetEntry("config.json").Open()).ReadToEnd());
            Assert.NotEmpty((string)config["renewpassword"]);
            Assert.NotEmpty((string)config["config"]["signature"]);
        }
    }
}
