/*
 * Reads model and BIOS identifiers of the local machine by combining the registry BIOS key with
 * WMI queries through WmiHelper, and passes the model and manufacturer checks on to
 * InfrastructureHelper. The primary and second model names start from the registry values
 * BaseBoardProduct and SystemProductName. When the resulting value still contains a space, the
 * name comes instead from the first WMI Win32_ComputerSystem Model entry, reduced to its last word
 * by a regex.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace CCSharpUtils.Infrastructure
{
    public class Infrastructure : IInfrastructure
    {
        public bool IsBriveriaProduct()
        {
            return InfrastructureHelper.IsBriveriaProduct();
        }

        public bool IsCertainModel(string[] modelNames)
        {
            return InfrastructureHelper.IsCertainModel(modelNames);
        }

        public string GetDeviceModelName()
        {
            throw new System.NotSupportedException();
        }

        public string GetDevicePrimaryModelName()
        {
            string modelName = null;

            // A missing key leaves biosRegistryKey null, so modelName stays null and the method
            // returns an empty string.
            using (RegistryKey biosRegistryKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\BIOS"))
            {
                modelName = biosRegistryKey?.GetValue("BaseBoardProduct") as string;
            }
            
            if (string.IsNullOrWhiteSpace(modelName))
            {
                return string.Empty;
            }

            // For example, a board product "Foo Bar" has a space, so the WMI model is reduced by
            // GetModelNameFromDeviceModelName instead. A value without spaces is returned as read.
            return modelName.Contains(" ") ? GetModelNameFromDeviceModelName(WmiHelper.GetDeviceModelNames("Model").First()) : modelName;
        }

        public string GetDeviceSecondModelName()
        {
            string modelName = null;

            using (RegistryKey biosRegistryKey = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\BIOS"))
            {
                modelName = biosRegistryKey?.GetValue("SystemProductName") as string;
            }

            var outputMdoelName = GetSecondModelNameFromDeviceModelName(modelName);

            return outputMdoelName.Contains(" ") ? GetModelNameFromDeviceModelName(WmiHelper.GetDeviceModelNames("Model").First()) : outputMdoelName;
        }

        public string GetBiosInformation(string field)
        {
            // First() throws when WmiHelper returns no value, and a multi-valued field yields only
            // its first element.
            var biosInformation = WmiHelper.GetBiosInformation(field).First();
            return biosInformation;
        }
        
        private static string GetModelNameFromDeviceModelName(string modelName)
        {
            // The first pass deletes each underscore and the word characters after it. The second
            // deletes every word followed by whitespace, so only the last word survives: "Foo
            // Bar_Baz" becomes "Foo Bar", then "Bar".
            return Regex.Replace(Regex.Replace(modelName, @"[_]\w+", string.Empty), @"\w*\s", string.Empty);
        }

        private static string GetSecondModelNameFromDeviceModelName(string modelName)
        {
            if (string.IsNullOrWhiteSpace(modelName))
            {
                return string.Empty;
            }

            var arrays = modelName.Split(new []{' '}, System.StringSplitOptions.RemoveEmptyEntries);

            if (arrays.Length == 0)
            {
                return string.Empty;
            }

            var modelSeries = arrays[arrays.Length - 1];

            // For example, "Foo Bar_Baz" gives the last token "Bar_Baz", which splits into "Bar"
            // and "Baz", so "Baz" is returned. "Bar_" splits into one piece and is returned
            // unchanged.
            if (modelSeries.IndexOf('_') >= 0)
            {
                var names = modelSeries.Split(new[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (names.Length < 2)
                {
                    return modelSeries;
                }

                return names[1];
            }

            return modelSeries;
        }
    }
}
