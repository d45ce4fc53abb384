/*
 * Posts password-reset and password-create requests for an e-mail address to the portal API
 * through the shared HttpClientService. An analytics event is recorded only when the call returns
 * a success status. Neither method reports the outcome to its caller, so a failed or thrown
 * request leaves only what SendRequestHandler logs.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;

using Gov2GoXamarin.Http;

namespace Gov2GoXamarin.Repositories.Password
{
    public class PasswordRepository : BaseRepository, IPasswordRepository
    {
        public PasswordRepository(HttpClientService client)
            : base(client)
        {
        }

        public async Task Forgot(string emailAddress)
        {
            var message = new HttpServiceRequestMessage(HttpMethod.Post, "/api/v1/password/forgot");
            // The serializer camel-cases anonymous property names, so this body goes out as
            // emailAddress.
            message.SetContent(new { EmailAddress = emailAddress });

            var response = await _client.SendRequestHandler(message);

            // response is null when sending threw, because the untyped handler logs the exception
            // and returns null.
            if (response != null && response.IsSuccessStatusCode)
            {
                Analytics.TrackEvent("User requested Password Reset.");
            }
        }

        public async Task Create(string emailAddress)
        {
            var message = new HttpServiceRequestMessage(HttpMethod.Post, "/api/v1/password/create");
            // This endpoint takes the address under email rather than emailAddress.
            message.SetContent(new { Email = emailAddress });

            var response = await _client.SendRequestHandler(message);

            if (response != null && response.IsSuccessStatusCode)
            {
                Analytics.TrackEvent("User requested Password Create.");
            }
        }

    }
}
