/*
 * Lists WMI Win32_DiskDrive instances whose interface type is in the supported list and turns them
 * into UsbData, walking each disk's related Win32_DiskPartition and then Win32_LogicalDisk
 * instances. GetDeviceList emits one entry per logical volume, while GetSingleDeviceList merges
 * all non-system volumes of a disk into one entry. The constructor starts WMI event watchers at
 * once, and each event rescans every disk with the list method chosen by isSingle and passes the
 * whole list to DeviceChanged. Rescans that finish while no handler is attached are discarded by
 * the null-conditional invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace CCSharpUtils.Infrastructure
{
    public class UsbManager : IUsbManager 
    {
        private readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A SystemRoot such as "C:\Windows" gives "C:", the same form as Win32_LogicalDisk.Name,
        /// so GetSingleDeviceList can skip the system volume.
        /// </summary>
        private readonly string _systemDiskLabel = Environment.GetEnvironmentVariable("SystemRoot").Substring(0, 2);
        /// <summary>
        /// Bytes per gigabyte (2^30); this power of two is held exactly by the float literal.
        /// </summary>
        private static readonly double _byteToGiga = 1073741824.0f;
        private List<DiskInterfaceType> _supported = new List<DiskInterfaceType>();
        /// <summary>
        /// The caller's list is kept by reference, so later changes to it change which interfaces
        /// CheckDeviceType accepts. isSingle picks the list method that the change events call.
        /// </summary>
        public UsbManager(List<DiskInterfaceType> supportedInterface, bool isSingle = false)
        {
            _supported = supportedInterface;
            SubscribeUsbAddAndRemoveEvents(isSingle);
        }

        public event Action<IList<UsbData>> DeviceChanged;

        /// <summary>
        ///     Get all removable disk information.
        /// </summary>
        /// <returns>A list of USB device data</returns>
        public IList<UsbData> GetDeviceList()
        {
            var deviceLists = new List<UsbData>();

            // get all devices with interface type.
            var deviceList = new ManagementClass("Win32_Diskdrive");
            // A failure on one disk is logged here, and the remaining disks are still listed.
            foreach (ManagementObject disk in deviceList.GetInstances())
            {
                try
                {
                    var deviceTypeString = disk.GetDiskDriveValue(Win32DiskDriveKey.InterfaceType);
                    // Disks whose interface type is not a supported enum name are skipped before
                    // any other property is read.
                    if (!CheckDeviceType(deviceTypeString)) continue;
                    var deviceLabel = disk.GetDiskDriveValue(Win32DiskDriveKey.Model);
                    var deviceSize = disk.GetDiskDriveValue(Win32DiskDriveKey.Size);

                    _logger.Info("Start to list all USB device.");
                    // A disk with several volumes yields several entries that share RealIndex,
                    // Label and DeviceSize.
                    foreach (ManagementObject logicDisk in disk.WmiGetRelate(WmiQueryPath.Win32_DiskPartition))
                    {
                        var partitionLabel = logicDisk.GetDiskDriveValue(Win32DiskDriveKey.DeviceID);
                        // Element 0 is the disk number, which becomes RealIndex.
                        var diskInfoSplits = UsbDiskInfoSplit(partitionLabel);

                        foreach (var item in logicDisk.WmiGetRelate(WmiQueryPath.Win32_LogicalDisk))
                        {
                            var disklabel = item.GetDiskDriveValue(Win32DiskDriveKey.Name);
                            // DeviceSize is the size of the whole disk, not of this volume.
                            var dataListInsert = new UsbData(Convert.ToUInt32(diskInfoSplits[0]), deviceLabel,
                                Convert.ToUInt64(deviceSize), disklabel,
                                deviceTypeString);
                            _logger.Trace(string.Format("Detect USB {0}", dataListInsert));
                            deviceLists.Add(dataListInsert);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.Error("Get UsbData Error: " + e);
                }
            }

            return deviceLists;
        }

        /// <summary>
        /// Builds one entry per disk, whose LogicPartitionLabel lists every non-system volume. As
        /// in GetDeviceList, an error on one disk is logged and the other disks are still listed.
        /// </summary>
        public IList<UsbData> GetSingleDeviceList()
        {
            var deviceLists = new List<UsbData>();

            // get all devices with interface type.
            var deviceList = new ManagementClass("Win32_Diskdrive");
            foreach (ManagementObject disk in deviceList.GetInstances())
            {
                try
                {
                    var deviceTypeString = disk.GetDiskDriveValue(Win32DiskDriveKey.InterfaceType);
                    if (!CheckDeviceType(deviceTypeString)) continue;
                    var deviceLabel = disk.GetDiskDriveValue(Win32DiskDriveKey.Model);
                    var deviceSize = disk.GetDiskDriveValue(Win32DiskDriveKey.Size);

                    _logger.Info("Start to list all USB device.");

                    // The dictionary is keyed by disk number and rebuilt for each disk. Every
                    // partition of a disk carries the same number, so it ends with at most one
                    // key.
                    var dictionary = new Dictionary<string, string>();

                    foreach (ManagementObject logicDisk in disk.WmiGetRelate(WmiQueryPath.Win32_DiskPartition))
                    {
                        var partitionLabel = logicDisk.GetDiskDriveValue(Win32DiskDriveKey.DeviceID);
                        var diskInfoSplits = UsbDiskInfoSplit(partitionLabel);

                        foreach (var item in logicDisk.WmiGetRelate(WmiQueryPath.Win32_LogicalDisk))
                        {
                            _logger.Info("Win32_LogicalDisk exists.");

                            var disklabel = item.GetDiskDriveValue(Win32DiskDriveKey.Name);

                            // A disk that holds only the system volume gets no entry at all.
                            if (disklabel == _systemDiskLabel)
                            {
                                continue;
                            }

                            var diskFileSystem = item.GetDiskDriveValue(Win32DiskDriveKey.FileSystem);
                            var diskSize = item.GetDiskDriveValue(Win32DiskDriveKey.Size);

                            if (!dictionary.ContainsKey(diskInfoSplits[0]))
                            {
                                // For example, a Size of 8053063680 bytes divided by 1073741824
                                // gives 7.5, so an E: NTFS volume reads "(E: 7.5 GB NTFS)". A
                                // further volume is appended as " + (F: ...)".
                                dictionary.Add(diskInfoSplits[0], "("+disklabel + " " + Math.Round((Convert.ToUInt64(diskSize)) / _byteToGiga, 2) + " GB " + diskFileSystem + ")");
                            }
                            else
                            {
                                dictionary[diskInfoSplits[0]] = dictionary[diskInfoSplits[0]] + " + " + "(" + disklabel + " " + Math.Round((Convert.ToUInt64(diskSize)) / _byteToGiga, 2) + " GB " + diskFileSystem + ")";
                            }
                        }
                    }

                    foreach (KeyValuePair<string, string> kvp in dictionary)
                    {
                        // The disk-number key is parsed back into RealIndex.
                        var dataListInsert = new UsbData(Convert.ToUInt32(kvp.Key.ToString()), deviceLabel,
                            Convert.ToUInt64(deviceSize), kvp.Value,
                            deviceTypeString);
                        deviceLists.Add(dataListInsert);
                    }
                }
                    catch(Exception e)
                    {
                         _logger.Error("Get UsbData Error: " + e);
                    }
            }

            return deviceLists;
        }

        private string[] UsbDiskInfoSplit(string s)
        {
            // "Disk #1, Partition #0" => { "1", "0"}
            return s.Replace("Disk", "").Replace("Partition", "").Replace("#", "").Replace(" ", "").Split(',');
        }

        private bool CheckDeviceType(string interfaceType)
        {
            DiskInterfaceType type;
            // Enum.TryParse is case-sensitive here, so "USB" and "SCSI" match while "usb" does
            // not. A parsed type must also be in the supported list.
            return Enum.TryParse(interfaceType, out type) && _supported.Contains(type);
        }

        /// <summary>
        /// Registers three watchers that share one handler: one for volume change events with
        /// EventType 2, and two for deletion of any Win32_USBHub or Win32_SCSIController instance,
        /// polled every 2 seconds. Each arriving event triggers its own full rescan and its own
        /// DeviceChanged call.
        /// </summary>
        private void SubscribeUsbAddAndRemoveEvents(bool isSingle)
        {
            EventArrivedEventHandler eventArrived;
            if (isSingle)
            {
                eventArrived = (sender, e) => { DeviceChanged?.Invoke(GetSingleDeviceList()); };
            }
            else
            {
                eventArrived = (sender, e) => { DeviceChanged?.Invoke(GetDeviceList()); };
            }

            WmiHelper.SubscribeWqlEvent("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2", eventArrived);
            WmiHelper.SubscribeWqlEvent("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'", eventArrived);
            WmiHelper.SubscribeWqlEvent("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_SCSIController'", eventArrived);
        }
    }

    /// <summary>
    /// Member names must match Win32_DiskDrive.InterfaceType strings exactly, because
    /// CheckDeviceType parses those strings into this enum.
    /// </summary>
    public enum DiskInterfaceType
    {
        USB,
        SCSI
    }
}
