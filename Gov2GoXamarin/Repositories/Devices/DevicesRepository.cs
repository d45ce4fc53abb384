/*
 * Registers the device for push notifications by posting its identifier and type. It then stores
 * whether that succeeded in the persisted IsDeviceRegistered flag and returns the same value.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Http;
using Gov2GoXamarin.Models.Devices;

namespace Gov2GoXamarin.Repositories.Devices
{
    public class DevicesRepository : BaseRepository, IDevicesRepository
    {
        public DevicesRepository(HttpClientService client) : base(client)
        {
        }

        public async Task<bool> AddDevice(DeviceAddRequest request)
        {
            var message = new HttpServiceRequestMessage(HttpMethod.Post, "/api/v1/devices");
            message.SetContent(request);

            HttpResponseMessage response = await _client.SendRequestHandler(message);

            bool isDeviceRegistered = false;
            if (response != null && response.IsSuccessStatusCode)
            {
                Analytics.TrackEvent("Device Successfully Registered in Gov2Go for Push Notifications.");
                isDeviceRegistered = true;
            }

            // The flag is written on every call, so a failed attempt clears an earlier successful
            // registration.
            ApplicationSettings.IsDeviceRegistered = isDeviceRegistered;
            return isDeviceRegistered;
        }
    }
}
