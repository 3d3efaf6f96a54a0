/*
 * Permission modes numbered 0 to 3, each with a Description holding its name written as separate
 * words.
 */
using System.ComponentModel;

namespace actgui.Kernel.Enumeration {
    public enum PermissionType {
        [Description("None")] None = 0,

        [Description("Default Mode")] DefaultMode = 1,

        [Description("Protected Mode")] ProtectedMode = 2,

        [Description("Enrolled Mode")] EnrolledMode = 3
    }
}
