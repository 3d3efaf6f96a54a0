/*
 * Maps JSON with plain snake_case keys: ImObject describes one setting with string options, and
 * EditedImRoot/EditedImObject carry edited values as name, option type and value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace actgui.Models
{
    /// <summary>
    /// im models
    /// </summary>

    public class ImObject
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "group")]
        public string CategoryString { get; set; }

        [JsonProperty(PropertyName = "help_text")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "available_settings")]
        public List<string> SettingList { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string SelectedOption { get; set; }

        [JsonProperty(PropertyName = "selected")]
        public bool IsSelected { get; set; } = false;
    }

    /// <summary>
    /// The edited list is read from and written to the "Data" key.
    /// </summary>
    public class EditedImRoot
    {
        [JsonProperty(PropertyName = "Data")]
        public List<EditedImObject> EditedImObjects { get; set; }
    }

    /// <summary>
    /// Uses the same item_string and option_type keys as WctsObject, with the chosen value under
    /// "value".
    /// </summary>
    public class EditedImObject
    {
        [JsonProperty(PropertyName = "item_string")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "option_type")]
        public string OptionTypeString { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string SelectedOption { get; set; }
    }
}
