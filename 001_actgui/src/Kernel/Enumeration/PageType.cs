/*
 * Pages that INavigationService reports as CurrentPage and passes to PageChange handlers.
 */
namespace actgui.Kernel.Enumeration {
    public enum PageType {
        MainPage,
        SettingsPage
    }
}
