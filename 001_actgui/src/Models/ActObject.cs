/*
 * Maps one setting in the "@"-prefixed JSON form, with its name, type, help text, options, current
 * value, order and selection flag.
 */
using actgui.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace actgui.Models
{
    public class ActObject
    {
        [JsonProperty(PropertyName = "@prompt")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "@type")]
        public string OptionTypeString { get; set; }

        [JsonProperty(PropertyName = "@help")]
        public string Description { get; set; }

        /// <summary>
        /// The options are kept as a raw JArray, so their element shape is not fixed by this class.
        /// </summary>
        [JsonProperty(PropertyName = "option")]
        public JArray SettingList { get; set; }

        [JsonProperty(PropertyName = "@current")]
        public string SelectedOption { get; set; }

        [JsonProperty(PropertyName = "@ordering")]
        public int Ordering { get; set; } = 0;

        [JsonProperty(PropertyName = "@selected")]
        public bool IsSelected { get; set; } = false;
    }
}
