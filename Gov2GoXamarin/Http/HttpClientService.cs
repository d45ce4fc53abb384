/*
 * HttpClient subclass through which each repository shown sends its requests, turning transport
 * failures into logged error reports instead of exceptions. The untyped handler returns the raw
 * response, or null on failure. The generic handler also reads the body and deserializes it into
 * T, returning a wrapper whose Response or ContentData is left unset when a step fails. Both
 * handlers tag the report with the calling member's name and the device id.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Microsoft.AppCenter.Crashes;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Json;

namespace Gov2GoXamarin.Http
{
    public class HttpClientService : HttpClient
    {
        public HttpClientService()
        {
            // Limit in bytes on buffered response content; larger bodies make SendAsync throw,
            // which the handlers catch and report.
            MaxResponseContentBufferSize = 256000;
        }

        public async Task<HttpResponseMessage> SendRequestHandler(HttpRequestMessage httpRequest, [CallerMemberName] string caller = null)
        {
            HttpResponseMessage response = null;

            try
            {
                // This overload cannot be cancelled.
                response = await SendAsync(httpRequest, CancellationToken.None);
            }
            catch(Exception ex)
            {
                // CallerMemberName supplies the calling method's name, e.g. Forgot, so reports
                // show which API call failed.
                var properties = new Dictionary<string, string> { { "API Call", caller }, { "DeviceID", CrossDeviceInfo.Current.Id ?? "" } };
                Crashes.TrackError(ex, properties);
            }

            return response;
        }

        public async Task<HttpServiceResponseMessage<T>> SendRequestHandler<T>(HttpRequestMessage httpRequest, [CallerMemberName] string caller = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var result = new HttpServiceResponseMessage<T>();

            try
            {
                result.Response = await SendAsync(httpRequest, cancellationToken);
                // A non-success status still has its body read and parsed, so ContentData can hold
                // an error body's fields.
                var content = await result.Response.Content.ReadAsStringAsync();

                result.ContentData = JsonHandler.DeserializeObject<T>(content);
            }
            catch(OperationCanceledException)
            {
                // Cancellation is rethrown so callers such as the indicators query can stop, and
                // it is not reported as an error.
                throw;
            }
            catch (Exception ex)
            {
                var properties = new Dictionary<string, string> { { "API Call", caller }, { "DeviceID", CrossDeviceInfo.Current.Id ?? ""} };
                Crashes.TrackError(ex, properties);
            }
            
            return result;
        }
    }
}
