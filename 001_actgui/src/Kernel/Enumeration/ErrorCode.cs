namespace actgui.Kernel.Enumeration {
    /// <summary>
    /// Result codes of the firmware wrapper; any other value is the wrapper's own error code.
    /// </summary>
    public enum ErrorCode {
        ACTSUCCESS = 0
    }
}
