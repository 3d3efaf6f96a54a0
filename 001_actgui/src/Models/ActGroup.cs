/*
 * Maps one JSON group: its "@prompt" name, "@ordering" position and "question" list of ActObject
 * settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace actgui.Models
{
    public class ActGroup
    {
        [JsonProperty(PropertyName = "@prompt")]
        public string CategoryString { get; set; }

        [JsonProperty(PropertyName = "@ordering")]
        public int CategoryOrdering { get; set; }

        [JsonProperty(PropertyName = "question")]
        public List<ActObject> ActObjects { get; set; }
    }
}
