/*
 * Device and user pair that Get posts to fetch the encrypted token.
 */
namespace Gov2GoXamarin.Models.Biometrics
{
    public class BiometricsRequest
    {
        public string DeviceId { get; set; }
        public string CitizenUserEmail { get; set; }
    }
}
