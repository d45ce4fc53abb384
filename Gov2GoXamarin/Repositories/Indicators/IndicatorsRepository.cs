/*
 * Fetches the signed-in user's notification counts from the v2 indicators endpoint and unwraps
 * them from their envelope. Without a stored session token it returns null without any network
 * call. Cancellation through the token surfaces as an exception, while other failures give null.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Http;
using Gov2GoXamarin.Models.Indicators;

namespace Gov2GoXamarin.Repositories.Indicators
{
    public class IndicatorsRepository : BaseRepository, IIndicatorsRepository
    {
        public IndicatorsRepository(HttpClientService client) : base(client)
        {
        }

        public async Task<IndicatorsResponse> Get(CancellationToken cancellationToken)
        {
            // An empty token means no session, and the request would carry no Authorization
            // header.
            if (string.IsNullOrEmpty(ApplicationSettings.TokenValue))
            {
                return null;
            }

            HttpServiceRequestMessage message = new HttpServiceRequestMessage(HttpMethod.Get, "/api/v2/indicators");
            HttpServiceResponseMessage<UserIndicatorsResponseWrapper> response = await _client.SendRequestHandler<UserIndicatorsResponseWrapper>(message, cancellationToken: cancellationToken);

            IndicatorsResponse indicatorsResponse = null;
            // Response stays null when the send threw something other than cancellation, and
            // ContentData is null when the body could not be deserialized.
            if (response.Response != null && response.Response.IsSuccessStatusCode && response.ContentData != null)
            {
                indicatorsResponse = response.ContentData.Data;
            }

            return indicatorsResponse;
        }
    }
}
