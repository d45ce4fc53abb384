/*
 * Body posted to register a device, serialized with camel-cased property names.
 */
namespace Gov2GoXamarin.Models.Devices
{
    public class DeviceAddRequest
    {
        public string DeviceIdentifier { get; set; }

        public string DeviceType { get; set; }
    }
}
