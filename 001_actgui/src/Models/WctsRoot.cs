/*
 * Maps a model description: WctsRoot pairs the "model_name" with the "act_spec" list of WctsObject
 * settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace actgui.Models
{
    public class WctsRoot
    {
        [JsonProperty(PropertyName = "model_name")]
        public string ModelName { get; set; }

        [JsonProperty(PropertyName = "act_spec")]
        public List<WctsObject> WctsObjects { get; set; }
    }

    public class WctsObject
    {
        [JsonProperty(PropertyName = "item_string")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "group")]
        public string CategoryString { get; set; }

        [JsonProperty(PropertyName = "option_type")]
        public string OptionTypeString { get; set; }

        [JsonProperty(PropertyName = "help_text")]
        public string Description { get; set; }

        /// <summary>
        /// The available settings form a string-to-string dictionary, so duplicate keys in one
        /// object cannot both be kept.
        /// </summary>
        [JsonProperty(PropertyName = "available_settings")]
        public Dictionary<string, string> SettingList { get; set; }

        [JsonProperty(PropertyName = "default")]
        public string SelectedOption { get; set; }

        /// <summary>
        /// JsonIgnore keeps Selected out of both reading and writing, so it exists only in memory
        /// and starts false.
        /// </summary>
        [JsonIgnore]
        public bool Selected { get; set; } = false;
    }
}
