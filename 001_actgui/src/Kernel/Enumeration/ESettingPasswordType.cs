/*
 * Choices for the password step of a settings update: new, change, clear or skip.
 */
namespace actgui.Kernel.Enumeration {
    public enum ESettingPasswordType {
        New,
        Change,
        Clear,
        Skip
    }
}
