/*
 * Declares how each platform returns a device identifier as a string.
 */
namespace Gov2GoXamarin.PlatformInterfaces
{
    public interface IDeviceInformation
    {
        string GetDeviceIdentifier();
    }
}
