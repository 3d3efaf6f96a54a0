/*
 * Selects which detail GetMachineInfo returns: model name, BIOS version or hardware number.
 */
namespace actgui.Kernel.Enumeration {
    public enum MachineInfoType {
        ModelName = 0,
        BIOSVersion = 1,
        HardwareNumber = 2
    }
}
