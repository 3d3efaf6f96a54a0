/*
 * Lists the setting categories, with JSON conversion going through TolerantEnumConverter. Each
 * member carries an EnumMember string, and DeviceLock and OptionalSettings also carry a
 * Description, which the config helper uses as the optional settings category text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace actgui.Kernel.Enumeration {
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum Category {
        [EnumMember(Value = "All")] All,

        [EnumMember(Value = "Advanced")] Advanced,

        [EnumMember(Value = "Boot")] Boot,

        [EnumMember(Value = "Security")] Security,

        [EnumMember(Value = "Tool")] Tool,

        [EnumMember(Value = "Device Lock")]
        [Description("Device Lock")]
        DeviceLock,

        [EnumMember(Value = "Other")] Other,

        [EnumMember(Value = "Optional Settings")]
        [Description("Optional Settings")]
        OptionalSettings
    }
}
