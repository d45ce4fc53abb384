/*
 * Envelope for Get; EncryptedToken is the value BiometricsRepository stores in settings.
 */
namespace Gov2GoXamarin.Models.Biometrics
{
    public class BiometricsResponse
    {
        public BiometricsTokenResponse Data { get; set; }
    }

    public class BiometricsTokenResponse
    {
        public string EncryptedToken { get; set; }
    }
}
