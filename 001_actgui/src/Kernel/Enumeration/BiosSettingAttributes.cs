namespace actgui.Kernel.Enumeration {
    /// <summary>
    /// Attribute selector passed to the firmware wrapper's settings calls.
    /// </summary>
    public enum BiosSettingAttributes {
        GET_ALL_CURRENT_SETTINGS = 1
    }
}
