namespace actgui.Kernel.Enumeration {
    /// <summary>
    /// Admin password states reported by the firmware wrapper's GetBiosAdminPasswordStatus.
    /// </summary>
    public enum PasswordStatus {
        EPasswordStatus_SettingEmpty = 0,
        EPasswordStatus_SettingExist = 1
    }
}
