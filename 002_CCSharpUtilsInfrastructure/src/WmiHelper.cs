/*
 * Runs static WMI queries over Win32_ComputerSystem, Win32_BIOS and Win32_PnPSignedDriver, and
 * starts event watchers for WQL event queries. Property reads come back as strings. Array-valued
 * properties are flattened into a list, so callers can take the first element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace CCSharpUtils.Infrastructure
{
    public static class WmiHelper
    {
        public static bool CheckWmiComputerSystemField(string field, string key)
        {
            var isCorrect = false;
            ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // This is a case-sensitive substring match: the key "ABC" matches "XABCY" but not
                // "abc".
                if (mo[field].ToString().Contains(key))
                {
                    isCorrect = true;
                    break;
                }
            }
            return isCorrect;
        }

        public static IEnumerable<string> GetDeviceModelNames(string field)
        {
            ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            // Only the first Win32_ComputerSystem instance is read.
            var mo = moc.OfType<ManagementObject>().FirstOrDefault();

            var modelNames = new List<string>();

            // A multi-valued property arrives as string[] and is copied element by element. Any
            // other value is stored as its ToString text.
            var multiModels = mo[field] as string[];

            if (multiModels != null)
            {
                foreach (var model in multiModels)
                {
                    modelNames.Add(model);
                }
            }
            else
            {
                modelNames.Add(mo[field].ToString());
            }

            return modelNames;
        }

        public static IEnumerable<string> GetBiosInformation(string field)
        {
            ManagementClass mc = new ManagementClass("Win32_BIOS");
            ManagementObjectCollection moc = mc.GetInstances();
            // Only the first Win32_BIOS instance is read, and its field is handled the same way as
            // in GetDeviceModelNames.
            var mo = moc.OfType<ManagementObject>().FirstOrDefault();
            var values = new List<string>();
            var multiModels = mo[field] as string[];
            if (multiModels != null)
            {
                foreach (var model in multiModels)
                {
                    values.Add(model);
                }
            }
            else
            {
                values.Add(mo[field].ToString());
            }
            return values;
        }

        public static List<DriverInformation> GetDriverInfs()
        {
            var driverInfos = new List<DriverInformation>();
            // The WHERE clause leaves out drivers that lack a device name or a version.
            var driverSearcher = new ManagementObjectSearcher("SELECT DeviceName, DriverVersion FROM Win32_PnPSignedDriver WHERE DeviceName<>null AND DriverVersion<>null");

            foreach (var driver in driverSearcher.Get())
            {
                var driverName = driver["DeviceName"] as string;
                var version = driver["DriverVersion"] as string;
                var driverInfo = new DriverInformation(driverName, version);

                // DriverInformation.Equals ignores PublishName, so one entry is kept per name and
                // version pair. PublishName stays null here, and Contains scans the whole list for
                // each driver.
                if (!driverInfos.Contains(driverInfo))
                {
                    driverInfos.Add(driverInfo);
                }
            }

            return driverInfos;
        }

        /// <summary>
        /// The watcher is started straight away and is not returned, so callers have no handle to
        /// stop it.
        /// </summary>
        internal static void SubscribeWqlEvent(string wqlQuery, EventArrivedEventHandler eventArrived)
        {
            var query = GetWqlEventQuery(wqlQuery);
            var watcher = new ManagementEventWatcher();
            // ManagementEventWatcher raises EventArrived asynchronously, so the handler runs apart
            // from the code that subscribed it.
            watcher.EventArrived += eventArrived.Invoke;
            watcher.Query = query;
            watcher.Start();
        }

        private static WqlEventQuery GetWqlEventQuery(string query)
        {
            return new WqlEventQuery(query);
        }
    }
}
