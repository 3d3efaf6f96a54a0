using System.IO;
using System.Linq;
using actgui.Helper;
using actgui.Kernel.Enumeration;
using actgui.Kernel.Parameter;
using actgui.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace actgui.Tests
{
    public class StartAndImportTests
    {
        [Fact]
        public void CommandLineFillsAppArguments()
        {
            using var firmware = new Firmware();
            AppArguments.Parse(new[] { "-s", "--folderpath", "/tmp/out", "--input", "a.json", "--input", "b.json", "--output", "o.json" });

            Assert.True(AppArguments.IsSCCM);
            Assert.Equal("/tmp/out", AppArguments.FolderPath);
            Assert.Equal("a.json", AppArguments.InputPath);
            Assert.Equal(new[] { "a.json", "b.json" }, AppArguments.InputPathList);
            Assert.Equal("o.json", AppArguments.OutputPath);
            Assert.Equal("a_edited.json", AppArguments.EditedPath);
        }

        [Fact]
        public void ImportJsonReadsActWctsAndExtendedIm()
        {
            using var firmware = new Firmware();
            AppArguments.InputPath = Path.Combine(TestFiles.NewFolder(), "spec.json");
            var act = ConfigConvertHelper.ImportJson(@"{""DMI"":{},""root"":{""page"":[{""@prompt"":""Advanced"",""@ordering"":1,""question"":[
                {""@prompt"":""Wake on LAN"",""@type"":""ENUMERATION"",""@current"":""Disable"",""option"":[{""@prompt"":""Enabled"",""#text"":""Enable""},{""@prompt"":""Disabled"",""#text"":""Disable""}]},
                {""@prompt"":""Boot Option Priorities"",""@type"":""STRING_VECTOR"",""@current"":""A,B"",""option"":[{""@prompt"":""First"",""#text"":""A""}]}]}]}}");
            var wcts = ConfigConvertHelper.ImportJson(TestFiles.Wcts);
            var im = ConfigConvertHelper.ImportJson(@"[{""name"":""Wake on LAN"",""group"":""Advanced"",""available_settings"":[""Enabled"",""Disabled""],""value"":""Disabled"",""selected"":true}]");

            Assert.Equal("Disabled", act[0].SelectedOption);
            Assert.Equal(new[] { "Enabled", "Disabled" }, act[0].SettingList);
            Assert.Equal(OptionType.StringVector, act[1].OptionType);
            Assert.Equal("A,B", act[1].SelectedOption);
            Assert.Equal("Balanced", wcts[0].SelectedOption);
            Assert.Equal("1", wcts[0].SettingListWithKey.First(x => x.Value == "Balanced").Key);
            Assert.Equal("Disabled", im[0].SelectedOption);
            Assert.True(im[0].IsSelected);
            Assert.Equal(OptionType.General, im[0].OptionType);
            // A setting without a type string exports without throwing.
            Assert.Equal("", (string)ConfigConvertHelper.ExportIMFormat(im, true, true, false)["Data"][0]["option_type"]);
        }

        [Fact]
        public void ExportActFormatReplacesAnExistingPolicy()
        {
            var document = @"{""DMI"":{},""root"":{""page"":[{""@prompt"":""BriveriaBusinessManager"",""@ordering"":1,""question"":[
                {""@prompt"":""Wake on LAN"",""@type"":""ENUMERATION"",""@current"":""Enable"",""@selected"":true,""@param"":{""policy"":""full""},
                 ""option"":[{""@prompt"":""Enabled"",""#text"":""Enable""},{""@prompt"":""Disabled"",""#text"":""Disable""}]}]}]}}";
            var settings = ConfigConvertHelper.ImportJson(document);
            settings[0].SelectedOption = "Disabled";
            var json = JObject.Parse(document);

            var exported = JObject.Parse(ConfigConvertHelper.ExportACTFormat(json, json.SelectTokens("$.root.page[*].question[*]").ToList(), settings, true, false));

            var question = exported.SelectToken("$.root.page[0].question[0]");
            Assert.Equal("partial", (string)question["@param"]["policy"]);
            Assert.Equal("Disable", (string)question["@current"]);
            Assert.Equal("Optional Settings", (string)exported.SelectToken("$.root.page[0].@prompt"));
        }
    }
}
