/*
 * Contract to register a device asynchronously, reporting success as a boolean.
 */
using System.Threading.Tasks;
using Gov2GoXamarin.Models.Devices;

namespace Gov2GoXamarin.Repositories.Devices
{
    public interface IDevicesRepository
    {
        Task<bool> AddDevice(DeviceAddRequest request);
    }
}
