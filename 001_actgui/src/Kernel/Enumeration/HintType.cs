/*
 * Kinds of hint, numbered from 0 as success, fail, warn and info.
 */
namespace actgui.Kernel.Enumeration {
    public enum HintType {
        Success = 0,
        Fail = 1,
        Warn = 2,
        Info = 3
    }
}
