namespace actgui.Kernel.Enumeration {
    /// <summary>
    /// Modes reported by the firmware wrapper's GetActMode.
    /// </summary>
    public enum actMode {
        T_NORMAL_MODE = 0,
        T_PROTECT_MODE = 1,
        T_MDM_MODE = 2,
        T_ENROLL_MODE = 3
    }
}
