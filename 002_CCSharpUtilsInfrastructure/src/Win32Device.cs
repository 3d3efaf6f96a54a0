/*
 * Extension helpers that read WMI properties and related instances, using enum member names as the
 * WMI names.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;

namespace CCSharpUtils.Infrastructure
{
    public static class ManagementBaseObjectExtension
    {
        public static string GetDiskDriveValue(this ManagementBaseObject obj, Win32DiskDriveKey key)
        {
            // Throws ArgumentException instead of returning null when the property is null or
            // absent. The UsbManager list methods catch this and skip that disk.
            if (obj[key.ToString()] == null)
            {
                throw new ArgumentException("WmiObject Access Error => (" + key.ToString() + ") ," + obj.ToString());
            }
            return obj[key.ToString()].ToString();
        }

        public static ManagementObjectCollection WmiGetRelate(this ManagementObject obj, WmiQueryPath key)
        {
            return obj.GetRelated(key.ToString());
        }
    }

    /// <summary>
    /// Each member name is passed verbatim as a WMI property name, so renaming a member changes the
    /// property that is queried.
    /// </summary>
    public enum Win32DiskDriveKey
    {
        InterfaceType,
        DeviceID,
        Size,
        Model,
        Name,
        FileSystem
    }

    public enum WmiQueryPath
    {
        Win32_DiskPartition,
        Win32_LogicalDisk,
    }
}
