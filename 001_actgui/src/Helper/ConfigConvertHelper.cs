/*
 * Converts BIOS setting JSON into SettingViewModel lists and back. Import picks a reader by shape:
 * an object with act_spec goes to the WCTS reader, which merges every passed string. An object
 * with both DMI and root goes to the ACT reader, and any other object or a top-level array is
 * parsed as an extended IM array. Export either writes the view models back into the original ACT
 * JObject or builds new extended-IM or IM JSON. CategoryOrderingDictionary is shared static state,
 * cleared on each import and refilled only by the ACT reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using actgui.Kernel.Enumeration;
using actgui.Kernel.Extension;
using actgui.Kernel.Parameter;
using actgui.Models;
using actgui.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace actgui.Helper {
    public static class ConfigConvertHelper {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Filled only by the ACT reader and cleared at the start of each import, so it reflects
        /// the last ACT import.
        /// </summary>
        public static Dictionary<string, int> CategoryOrderingDictionary { get; set; } = new();

        /// <summary>
        /// Reads every path into a string, hands the first file's text back through jsonStringRef
        /// and passes all texts to ImportJson. With no paths it returns an empty list and leaves
        /// jsonStringRef unchanged. A failed read is logged, leaves jsonStringRef untouched and
        /// also yields an empty list.
        /// </summary>
        public static List<SettingViewModel> ImportJsonFromFile(ref string jsonStringRef, params string[] jsonPathArr) {
            // Cleared here as well as in ImportJson, so the early return for no paths still leaves
            // no ordering from an earlier import.
            CategoryOrderingDictionary.Clear();
            if (jsonPathArr is not { Length: > 0 }) return [];
            try {
                var stringList = new List<string>();
                foreach (var jsonPath in jsonPathArr) {
                    var jsonStr = File.ReadAllText(jsonPath);
                    stringList.Add(jsonStr);
                }
                jsonStringRef = stringList[0];
                return ImportJson(stringList.ToArray());
            }
            catch (Exception ex) {
                _logger.Error("Read File failed: " + ex);
                return [];
            }
        }

        public static List<SettingViewModel> ImportJson(params string[] jsonStringArr) {
            CategoryOrderingDictionary.Clear();
            // Only the first string decides the format. The remaining strings are used only by the
            // WCTS reader, while the ACT and extended IM readers parse just this one.
            var jsonString = jsonStringArr[0];
            if (string.IsNullOrEmpty(jsonString)) return [];
            try {
                var token = JToken.Parse(jsonString);
                if (token.Type == JTokenType.Object) {
                    var obj = token.ToObject<Dictionary<string, object>>();
                    // The order of the checks matters: a document containing act_spec is read as
                    // WCTS even if it also has DMI and root.
                    if (obj.ContainsKey("act_spec")) return ReadFromWCTS(jsonStringArr);
                    if (obj.ContainsKey("DMI") && obj.ContainsKey("root")) return ReadFromACT(jsonString);
                    return ReadFromExtendedIM(jsonString);
                }

                if (token.Type == JTokenType.Array) return ReadFromExtendedIM(jsonString);
                _logger.Error("Unsupported JSON format.");
                return [];
            }
            catch (Exception ex) {
                _logger.Error("Import from json failed: " + ex);
                return [];
            }
        }

        public static string ExportACTFormat(JObject jsonObject, IEnumerable<JToken> questions,
            List<SettingViewModel> originalSettingList, bool isExportSelectedOnly, bool? isExportMandatory) {
            var nodes = jsonObject.SelectTokens("$.root.page[*]");
            foreach (var setting in originalSettingList) {
                if (setting.OptionType == OptionType.BiosAdminPassword ||
                    setting.OptionType == OptionType.Certificate) continue;
                var matchQuestion = questions.FirstOrDefault(x => x["@prompt"]?.ToString() == setting.Name);
                if (matchQuestion == null) continue;
                if (!setting.IsSelected && isExportSelectedOnly) {
                    matchQuestion.Remove();
                    continue;
                }

                matchQuestion["@selected"] = true;
                // Null leaves the existing parameters untouched; a new policy replaces an old
                // "@param".
                if (isExportMandatory != null) {
                    if ((bool)isExportMandatory)
                        matchQuestion["@param"] = new JObject { { "policy", "full" } };
                    else
                        matchQuestion["@param"] = new JObject { { "policy", "partial" } };
                }

                // Underscores are stripped from @type and case is ignored before comparing with
                // the two AppParameter names. Matching questions store the selected value itself
                // in @current.
                if (
                    string.Equals(matchQuestion["@type"]?.ToString().Replace("_", ""),
                        AppParameter.OptionTypeStringVectorName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(matchQuestion["@type"]?.ToString().Replace("_", ""),
                        AppParameter.OptionTypeUploadBase64Name, StringComparison.OrdinalIgnoreCase))
                    matchQuestion["@current"] = setting.SelectedOption.ToString();
                else {
                    // Other questions store the #text of the option whose @prompt equals the
                    // selected option. If several match, the last one wins, and with no match
                    // @current keeps its old value.
                    var options = matchQuestion["option"];
                    if (options != null) {
                        foreach (JToken t in options)
                            if (t["@prompt"]?.ToString() == setting.SelectedOption.ToString()) {
                                var selectedOption = t["#text"]?.ToString();
                                if (selectedOption != null)
                                    matchQuestion["@current"] = selectedOption;
                            }
                    }
                }
            }

            // Pages are walked after the question loop, so pages emptied by the removals above are
            // dropped as well. They are collected first and removed afterwards so the tree is not
            // changed while nodes is being enumerated.
            var removeItems = new List<JToken>();
            foreach (var node in nodes)
                if (node["question"]?.Count() == 0) // remove empty question
                {
                    removeItems.Add(node);
                }
                else {
                    var prompt = node["@prompt"];

                    //only "optional setting" will be revised
                    if (prompt != null)
                        if (string
                            .Join("", prompt.ToString().Where(c => char.IsLetter(c)))
                            .Equals(AppParameter.CategoryOptionalSettingsLegacyName,
                                StringComparison.OrdinalIgnoreCase))
                            node["@prompt"] =
                                CategoryExtensions.GetDescriptionText(Category.OptionalSettings);
                }

            foreach (var ri in removeItems) ri.Remove();
            return jsonObject.ToString();
        }

        /// <summary>
        /// Serializes the non-security settings as an indented JSON array of anonymous objects. The
        /// two branches differ only in whether unselected settings are dropped. IsSelected is
        /// written true in both, and ConfigurationPolicy is full or partial for all entries alike.
        /// </summary>
        public static string ExportExtendIMFormat(List<SettingViewModel> originalSettingList,
            bool isExportSelectedOnly, bool isExportMandatory) {
            var newOriginalSettingList = originalSettingList.Where(setting => setting.OptionType !=
                                                                              OptionType.BiosAdminPassword &&
                                                                              setting.OptionType !=
                                                                              OptionType.Certificate).ToList();
            if (!isExportSelectedOnly)
                return JsonConvert.SerializeObject(newOriginalSettingList.Select(s => new {
                    s.SettingList,
                    Group = s.CategoryString,
                    Name = s.Name,
                    Value = s.SelectedOption,
                    Description = s.Description,
                    IsSelected = true,
                    ConfigurationPolicy = isExportMandatory ? "full" : "partial"
                }), Formatting.Indented);

            return JsonConvert.SerializeObject(newOriginalSettingList.Where(x => x.IsSelected).Select(s => new {
                s.SettingList,
                Group = s.CategoryString,
                Name = s.Name,
                Value = s.SelectedOption,
                Description = s.Description,
                IsSelected = true,
                ConfigurationPolicy = isExportMandatory ? "full" : "partial"
            }), Formatting.Indented);
        }

        /// <summary>
        /// Builds an IM response object with Result, Status and Data, where Data holds one entry
        /// per exported setting. When filterSecurityOption is false, password and certificate
        /// settings are kept, but their value is written as "(Encrypted)" and their policy is
        /// partial whatever isExportMandatory says.
        /// </summary>
        public static JObject ExportIMFormat(List<SettingViewModel> originalSettingList, bool isExportSelectedOnly,
            bool isExportMandatory, bool filterSecurityOption) {
            var newOriginalSettingList = filterSecurityOption
                ? originalSettingList.Where(setting => setting.OptionType !=
                                                       OptionType.BiosAdminPassword &&
                                                       setting.OptionType !=
                                                       OptionType.Certificate).ToList()
                : originalSettingList.ToList();

            var settingSelected = new JArray(
                (isExportSelectedOnly
                    ? newOriginalSettingList.Where(s => s.IsSelected)
                    : newOriginalSettingList).Select(s => {
                    var isSecurityOption = s.OptionType == OptionType.BiosAdminPassword ||
                                           s.OptionType == OptionType.Certificate;
                    var value = s.OptionType == OptionType.BiosAdminPassword ||
                                s.OptionType == OptionType.Certificate
                        ? "(Encrypted)"
                        : s.SelectedOption;
                    var element = new JObject {
                        ["item_string"] = s.Name,
                        ["option_type"] = s.OptionTypeString.ToUpper(),
                        ["value"] = value,
                        ["policy"] = isSecurityOption
                            ? "partial"
                            : isExportMandatory
                                ? "full"
                                : "partial"
                    };
                    // When keyed options exist, key is the key of the first option whose Value
                    // equals the selected option.
                    if (s.SettingListWithKey != null)
                        element["key"] = s.SettingListWithKey.FirstOrDefault(x => x.Value.Equals(s.SelectedOption))
                            .Key;
                    return element;
                }));

            var root = new JObject {
                ["Result"] = true,
                ["Status"] = "success",
                ["Data"] = settingSelected
            };
            return root;
        }

        /// <summary>
        /// Returns the WCTS model name, or an empty string when it is null or empty.
        /// </summary>
        public static string GetModelNameFromWCTS(string readValue) {
            var info = JsonConvert.DeserializeObject<WctsRoot>(readValue);
            if (!string.IsNullOrEmpty(info.ModelName))
                return info.ModelName;
            return "";
        }

        private static List<SettingViewModel> ReadFromExtendedIM(string readValue) {
            var settings = new List<SettingViewModel>();
            // Expects a JSON array, and each element becomes one SettingViewModel in array order.
            // An object that reaches here fails to deserialize as an array, and ImportJson logs it
            // and returns an empty list.
            var imObjects = JsonConvert.DeserializeObject<ImObject[]>(readValue);
            foreach (var imObject in imObjects) settings.Add(new SettingViewModel(imObject));
            return settings;
        }

        /// <summary>
        /// Merges all strings into one object list, matching objects by name and ignoring case. The
        /// first occurrence is kept, and later ones only add SettingList keys it lacks. For
        /// example, Foo with keys A,B followed by foo with B,C gives one Foo with A,B,C, where B
        /// keeps the first value.
        /// </summary>
        private static List<SettingViewModel> ReadFromWCTS(params string[] readValues) {
            var settings = new List<SettingViewModel>();
            var wctsRoot = new WctsRoot();
            wctsRoot.WctsObjects = [];
            foreach (var readValue in readValues) {
                var theWctsRoot = JsonConvert.DeserializeObject<WctsRoot>(readValue);
                foreach (var wctsObject in theWctsRoot.WctsObjects) {
                    var matchingObject = wctsRoot.WctsObjects.FirstOrDefault(x =>
                        string.Equals(x.Name, wctsObject.Name, StringComparison.OrdinalIgnoreCase));
                    if (matchingObject != null) {
                        foreach (var pair in wctsObject.SettingList)
                            if (!matchingObject.SettingList.ContainsKey(pair.Key))
                                matchingObject.SettingList.Add(pair.Key, pair.Value);
                        continue;
                    }

                    wctsRoot.WctsObjects.Add(wctsObject);
                }
            }

            // If the edited file exists, each edited entry marks every same-named object selected
            // and overrides its selected option. A failure here is logged, and the merged list is
            // still returned.
            if (File.Exists(AppArguments.EditedPath)) {
                var jsonStr = File.ReadAllText(AppArguments.EditedPath);
                try {
                    var deserializeRoot = JsonConvert.DeserializeObject<EditedImRoot>(jsonStr);
                    foreach (var editedImObject in deserializeRoot.EditedImObjects) {
                        var matchWctsObjects = wctsRoot.WctsObjects
                            .Where(x => string.Equals(x.Name, editedImObject.Name, StringComparison.OrdinalIgnoreCase))
                            .ToList();
                        if (matchWctsObjects == null) continue;

                        foreach (var matchObj in matchWctsObjects) {
                            matchObj.Selected = true;
                            matchObj.SelectedOption = editedImObject.SelectedOption;
                        }
                    }
                }
                catch (Exception ex) {
                    _logger.Error("Read edited file failed: " + ex);
                }
            }

            foreach (var wctsObject in wctsRoot.WctsObjects) settings.Add(new SettingViewModel(wctsObject));
            return settings;
        }

        /// <summary>
        /// Walks the groups of the pages in order and renames the legacy optional settings category
        /// by comparing its letters only. It records each group's ordering and wraps each object
        /// with its category and ordering.
        /// </summary>
        private static List<SettingViewModel> ReadFromACT(string readValue) {
            var settings = new List<SettingViewModel>();
            var root = JsonConvert.DeserializeObject<ActRoot>(readValue);
            foreach (var actGroup in root.ActPages.ActGroups) {
                var categoryStr = actGroup.CategoryString;
                if (string
                    .Join("", categoryStr.Where(c => char.IsLetter(c)))
                    .Equals(AppParameter.CategoryOptionalSettingsLegacyName,
                        StringComparison.OrdinalIgnoreCase))
                    categoryStr = CategoryExtensions.GetDescriptionText(Category.OptionalSettings);

                var categoryOrdering = actGroup.CategoryOrdering;
                // Dictionary.Add throws on a repeated category name, including two groups that
                // both normalize to the optional settings text. ImportJson then logs the failure
                // and returns an empty list.
                CategoryOrderingDictionary.Add(categoryStr, categoryOrdering);
                foreach (var actObject in actGroup.ActObjects) {
                    // Objects with this name, compared ignoring case, are left out of the result.
                    if (string.Equals(actObject.Name, AppParameter.BootOptionCapabilityName,
                            StringComparison.OrdinalIgnoreCase)) {
                        _logger.Debug("Haven't support " + actObject.Name + " now, skip");
                        continue;
                    }

                    settings.Add(new SettingViewModel(categoryStr, categoryOrdering, actObject));
                }
            }

            return settings;
        }
    }
}
