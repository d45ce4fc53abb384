/*
 * Contract to fetch notification indicators asynchronously, taking a cancellation token so callers
 * can abandon the request.
 */
using System.Threading;
using System.Threading.Tasks;
using Gov2GoXamarin.Models.Indicators;

namespace Gov2GoXamarin.Repositories.Indicators
{
    public interface IIndicatorsRepository
    {
        Task<IndicatorsResponse> Get(CancellationToken cancellationToken);
    }
}
