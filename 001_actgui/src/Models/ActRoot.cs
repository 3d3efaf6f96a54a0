/*
 * Newtonsoft.Json model for a settings document whose top-level "root" object holds a "page" list
 * of groups.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace actgui.Models
{
    public class ActRoot
    {
        [JsonProperty(PropertyName = "root")]
        public ActPage ActPages { get; set; }
    }

    public class ActPage
    {
        [JsonProperty(PropertyName = "page")]
        public List<ActGroup> ActGroups { get; set; }
    }
}
