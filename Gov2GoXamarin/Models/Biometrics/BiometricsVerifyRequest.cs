/*
 * Body for Verify, pairing the decrypted token with the device, the user e-mail and the target
 * redirect.
 */
namespace Gov2GoXamarin.Models.Biometrics
{
    public class BiometricsVerifyRequest
    {
        public string DeviceId { get; set; }
        public string CitizenUserEmail { get; set; }
        public string DecryptedToken { get; set; }
        public string RedirectUrl { get; set; }
    }
}
