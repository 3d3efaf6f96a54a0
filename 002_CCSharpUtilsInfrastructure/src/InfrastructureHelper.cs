/*
 * Answers yes/no questions about the machine with substring tests on fields of WMI
 * Win32_ComputerSystem, through WmiHelper.
 */
namespace CCSharpUtils.Infrastructure
{
    public static class InfrastructureHelper
    {
        public static bool IsCertainModel(string[] modelNames)
        {
            const string field = "Model";
            var isCertainModel = false;
            // Stops at the first name found inside the Model field, and an empty array returns
            // false.
            foreach (var modelName in modelNames)
            {
                if (WmiHelper.CheckWmiComputerSystemField(field, modelName))
                {
                    isCertainModel = true;
                    break;
                }
            }
            return isCertainModel;
        }

        public static bool IsBriveriaProduct()
        {
            const string field = "Manufacturer";
            const string key = "BRIVERIA";
            // This is a case-sensitive substring test on the Manufacturer field.
            return WmiHelper.CheckWmiComputerSystemField(field, key);
        }
    }
}
