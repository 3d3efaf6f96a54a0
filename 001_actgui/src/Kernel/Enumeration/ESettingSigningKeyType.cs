/*
 * Choices for the signing key step of a settings update: add, revoke or skip.
 */
namespace actgui.Kernel.Enumeration {
    public enum ESettingSigningKeyType {
        Add,
        Revoke,
        Skip
    }
}
