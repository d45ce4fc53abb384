/*
 * Contract for biometric login: asynchronous authenticate, fetch and verify calls over request
 * models, with authenticate and verify reporting success as a boolean, plus building a redirect
 * URL from a given one.
 */
using System.Threading.Tasks;
using Gov2GoXamarin.Models.Biometrics;

namespace Gov2GoXamarin.Repositories.Biometrics
{
    public interface IBiometricsRepository
    {
        Task<bool> Authenticate(BiometricsAuthenticateRequest request);
        Task<BiometricsResponse> Get(BiometricsRequest request);
        Task<bool> Verify(BiometricsVerifyRequest request);
        string CreateRedirectUrl(string url);
    }
}
