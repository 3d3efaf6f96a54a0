/*
 * Contract for reading the machine's model names, checking its manufacturer and model, and
 * querying BIOS fields.
 */
namespace CCSharpUtils.Infrastructure
{
    public interface IInfrastructure
    {
        bool IsCertainModel(string[] modelNames);

        bool IsBriveriaProduct();

        string GetDeviceModelName();
        string GetDevicePrimaryModelName();
        string GetDeviceSecondModelName();

        string GetBiosInformation(string field);
        
    }
}
