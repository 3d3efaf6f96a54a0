using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using actgui.Kernel.Parameter;
using actgui.Managers;
using actgui.Models;
using actgui.ViewModels;
using CCSharpUtils.Infrastructure;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json.Linq;
using WpfUILib.UI.Service.Dialog;
using Xunit;

// The firmware stand-in's state path and AppArguments are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace actgui.Tests
{
    /// <summary>
    /// A private copy of the firmware stand-in's shipped state, selected through ABSCS_STATE.
    /// </summary>
    internal sealed class Firmware : IDisposable
    {
        public Firmware(Action<JObject> change = null)
        {
            var state = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "abscs-state.json")));
            change?.Invoke(state);
            this.Save(state);
            Environment.SetEnvironmentVariable("ABSCS_STATE", this.StatePath);
            AppArguments.IsSCCM = false;
            AppArguments.FolderPath = null;
            AppArguments.InputPath = null;
            AppArguments.OutputPath = null;
            AppArguments.InputPathList = new List<string>();
        }

        public string StatePath { get; } = Path.Combine(Path.GetTempPath(), "abscs-" + Guid.NewGuid() + ".json");

        public JObject State => JObject.Parse(File.ReadAllText(this.StatePath));

        public void Save(JObject state) => File.WriteAllText(this.StatePath, state.ToString());

        public string Current(string prompt) => (string)this.State.SelectTokens("$.settings.root.page[*].question[*]")
            .First(x => (string)x["@prompt"] == prompt)["@current"];

        public static void SetCurrent(JObject state, string prompt, string value) =>
            state.SelectTokens("$.settings.root.page[*].question[*]").First(x => (string)x["@prompt"] == prompt)["@current"] = value;

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ABSCS_STATE", null);
            File.Delete(this.StatePath);
        }
    }

    /// <summary>
    /// Receivers for every MessengerDialogService token that answer as told and remember what
    /// they were shown.
    /// </summary>
    internal sealed class Dialogs
    {
        private readonly Dictionary<string, (bool Result, string Input, int Option)> _answers = new();

        public Dialogs()
        {
            var tokens = typeof(MessengerDialogService).GetProperties()
                .Where(x => x.Name.EndsWith("Token")).Select(x => (string)x.GetValue(null));
            foreach (var token in tokens)
            {
                this.Messenger.Register<DialogMessage, string>(this, token, (recipient, message) =>
                {
                    this.Shown.Add((token, message));
                    if (this._answers.TryGetValue(token, out var answer))
                    {
                        (message.Result, message.Input, message.Option) = answer;
                    }
                });
            }
        }

        public IMessenger Messenger { get; } = new StrongReferenceMessenger();

        public List<(string Token, DialogMessage Message)> Shown { get; } = new();

        public Dialogs Answer(string token, bool result, string input = null, int option = 0)
        {
            this._answers[token] = (result, input, option);
            return this;
        }

        public DialogMessage Last(string token) => this.Shown.LastOrDefault(x => x.Token == token).Message;

        public MainViewModel CreateViewModel() => new MainViewModel(
            new MachineInfoModel(new TestInfrastructure(), new ActFunctionManager()), new MessengerDialogService(this.Messenger), null);
    }

    internal sealed class TestInfrastructure : IInfrastructure
    {
        public bool IsCertainModel(string[] modelNames) => false;

        public bool IsBriveriaProduct() => true;

        public string GetDeviceModelName() => throw new NotSupportedException();

        public string GetDevicePrimaryModelName() => "B9403";

        public string GetDeviceSecondModelName() => "CVA";

        public string GetBiosInformation(string field) => field == "SerialNumber" ? "SN0001" : "1.02";
    }

    internal static class TestFiles
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "actgui-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Write(string folder, string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        public const string Wcts = @"{""model_name"":""M1"",""act_spec"":[{""item_string"":""Fan Mode"",""group"":""Advanced"",""option_type"":""ENUMERATION"",
            ""help_text"":""Fan"",""available_settings"":{""0"":""Quiet"",""1"":""Balanced""},""default"":""Balanced""}]}";
    }
}
