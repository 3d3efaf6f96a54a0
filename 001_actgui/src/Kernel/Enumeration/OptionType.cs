/*
 * Kinds of setting value; the config helper skips or masks BiosAdminPassword and Certificate on
 * export.
 */
namespace actgui.Kernel.Enumeration {
    public enum OptionType {
        General = 0,
        UploadBase64 = 1,
        StringVector = 2,
        BiosAdminPassword = 3,
        Certificate = 4
    }
}
