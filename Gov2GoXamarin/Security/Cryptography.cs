/*
 * Generates an RSA key pair, stores each of its eight parameters as Base64 strings in application
 * settings, and later rebuilds the key from those settings to decrypt Base64 ciphertext into text.
 * SetKeys must run before Decrypt, since Decrypt reads only what SetKeys stored.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Gov2GoXamarin.Configuration;

using Microsoft.AppCenter.Crashes;
using Plugin.DeviceInfo;

namespace Gov2GoXamarin.Security
{
    public class Cryptography
    {
        #region Methods

        public static void SetKeys()
        {
            var rsaKeys = GenerateRsaKeyPairs();

            // Every parameter, the private ones included, is stored so that GetKeyFromSettings can
            // rebuild the full key for decryption.
            ApplicationSettings.CryptoKeyD = Convert.ToBase64String(rsaKeys.D);
            ApplicationSettings.CryptoKeyDP = Convert.ToBase64String(rsaKeys.DP);
            ApplicationSettings.CryptoKeyDQ = Convert.ToBase64String(rsaKeys.DQ);
            ApplicationSettings.CryptoKeyExponent = Convert.ToBase64String(rsaKeys.Exponent);
            ApplicationSettings.CryptoKeyInverseQ = Convert.ToBase64String(rsaKeys.InverseQ);
            ApplicationSettings.CryptoKeyModulus = Convert.ToBase64String(rsaKeys.Modulus);
            ApplicationSettings.CryptoKeyP = Convert.ToBase64String(rsaKeys.P);
            ApplicationSettings.CryptoKeyQ = Convert.ToBase64String(rsaKeys.Q);
        }

        public static string Decrypt(string stringToDecrypt)
        {
			// Loaded outside the try, so missing or malformed stored key values throw to the
			// caller instead of being tracked.
			var rsaKeys                 = GetKeyFromSettings();
            var decryptedString         = string.Empty;
            try
            {
				using (var rsa         = RSA.Create())
				{
					rsa.ImportParameters(rsaKeys);

					var stringToDecryptAsBytes   = Convert.FromBase64String(stringToDecrypt);
					// Expects PKCS#1 v1.5 padding, and the plaintext bytes are read as UTF-16
					// little-endian, so the sender must encode the text that way before
					// encrypting.
					var decryptedBytesAsUnicode  = rsa.Decrypt(stringToDecryptAsBytes, RSAEncryptionPadding.Pkcs1);
					decryptedString              = Encoding.Unicode.GetString(decryptedBytesAsUnicode);
			    }
                return decryptedString;
            }
            catch (Exception e)
            {
				var properties = new Dictionary<string, string>
				{
									{"Cryptography", "Decrypt"},
									{ "DeviceID"        , CrossDeviceInfo.Current.Id }
 				};

				// After tracking, the method falls through and returns an empty string, because
				// the assignment is the last step in the block and was never reached.
				Crashes.TrackError(e, properties);
			}
            return decryptedString;
        }

        private static RSAParameters GenerateRsaKeyPairs()
        {
            using (var rsa = RSA.Create())
            {
                // Passing true exports the private parameters too; the RSA instance is then
                // disposed and only the exported values survive.
                return rsa.ExportParameters(true);
            }
        }

        private static RSAParameters GetKeyFromSettings()
        {
            return new RSAParameters
            {
                D        = Convert.FromBase64String(ApplicationSettings.CryptoKeyD),
                DP       = Convert.FromBase64String(ApplicationSettings.CryptoKeyDP),
                DQ       = Convert.FromBase64String(ApplicationSettings.CryptoKeyDQ),
                Exponent = Convert.FromBase64String(ApplicationSettings.CryptoKeyExponent),
                InverseQ = Convert.FromBase64String(ApplicationSettings.CryptoKeyInverseQ),
                Modulus  = Convert.FromBase64String(ApplicationSettings.CryptoKeyModulus),
                P        = Convert.FromBase64String(ApplicationSettings.CryptoKeyP),
                Q        = Convert.FromBase64String(ApplicationSettings.CryptoKeyQ)
            };
        }

        #endregion
    }

}
