/*
 * Immutable record of one supported disk as built by UsbManager. It holds the disk's WMI index,
 * model, interface type, a partition or volume label and its size in gigabytes.
 */
using System;using System.Collections.Generic;
using CCSharpUtils.CCSystem.Extensions;

namespace CCSharpUtils.Infrastructure
{
    public  class UsbData
    {
        public UsbData(uint realIndex, string name, ulong size, string partition,string interfaceType)
        {
            RealIndex = realIndex;
            Label = name;
            // The byte count goes through the BytesToGigabytes extension and is then rounded to
            // one decimal place.
            DeviceSize = Math.Round(Convert.ToDouble(size).BytesToGigabytes(), 1);
            LogicPartitionLabel = partition;
            InterfaceType = interfaceType;
        }

        /// <summary>
        ///     Logic partition label.
        /// </summary>
        public string LogicPartitionLabel { get; }

        /// <summary>
        ///     Value of Win32_Diskdrive.Index
        /// </summary>
        public uint RealIndex { get; }

        /// <summary>
        ///     Value of Win32_Diskdrive.Size
        /// </summary>
        public double DeviceSize { get; }

        /// <summary>
        ///     Value of Win32_Diskdrive.Model
        /// </summary>
        public string Label { get; }

        /// <summary>
        ///     Value of Win32_Diskdrive.InterfaceType
        /// </summary>
        public string InterfaceType { get; }

        public override string ToString()
        {
            // Used in trace logging when GetDeviceList detects a disk; DeviceSize and RealIndex
            // are left out of the text.
            return "USB device name: " + Label + ", Logic disk name: "+ LogicPartitionLabel +", Interface type: " + InterfaceType;
        }
    }
}
