/*
 * Public key parts and device id that Authenticate posts for fingerprint sign-in.
 */
namespace Gov2GoXamarin.Models.Biometrics
{
    public class BiometricsAuthenticateRequest
    {
        public string PublicKeyModulus { get; set; }
        public string PublicKeyExponent { get; set; }
        public string DeviceId { get; set; }
    }
}
