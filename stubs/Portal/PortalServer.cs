/*
 * Replacement of the portal's API for the routes the app's repositories call. Accounts, their
 * tokens and counts come from portal-data.json; device keys and fingerprint tokens are kept in
 * memory. Start it with `dotnet run --project stubs/Portal`; it listens at the PROD_API_URL of
 * Urls.resx.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Portal
{
    public class PortalServer
    {
        readonly JArray _accounts;
        readonly Dictionary<string, (JObject Account, RSAParameters Key)> _deviceKeys = new Dictionary<string, (JObject, RSAParameters)>();
        readonly Dictionary<string, string> _issuedTokens = new Dictionary<string, string>();
        readonly HttpListener _listener = new HttpListener();

        public PortalServer(string dataFile)
        {
            _accounts = (JArray)JObject.Parse(File.ReadAllText(dataFile))["accounts"];
        }

        public static string Address()
        {
            var urls = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Urls.resx"));
            var api = urls.Root.Elements("data").First(d => (string)d.Attribute("name") == "PROD_API_URL").Element("value").Value;
            return api.TrimEnd('/') + "/";
        }

        public static void Main()
        {
            var server = new PortalServer(Path.Combine(AppContext.BaseDirectory, "portal-data.json"));
            server.Start(Address());
            Console.WriteLine($"Portal listening at {Address()}; press Ctrl+C to stop.");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        void OnRequest(IAsyncResult result)
        {
            var context = _listener.EndGetContext(result);
            _listener.BeginGetContext(OnRequest, null);

            var request = context.Request;
            var body = request.HasEntityBody ? JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()) : new JObject();
            var bearer = request.Headers["Authorization"]?.Replace("Bearer ", "");
            var account = _accounts.OfType<JObject>().FirstOrDefault(a => bearer != null && (string)a["token"] == bearer);
            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {body.ToString(Formatting.None)}");

            int status;
            object reply;
            lock (_deviceKeys)
            {
                (status, reply) = Handle(request.HttpMethod + " " + request.Url.AbsolutePath, body, account);
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        (int, object) Handle(string route, JObject body, JObject account)
        {
            var deviceId = (string)body["deviceId"] ?? "";
            switch (route)
            {
                case "POST /api/v1/biometrics/authenticate" when account != null:
                    _deviceKeys[deviceId] = (account, new RSAParameters
                    {
                        Modulus = Convert.FromBase64String((string)body["publicKeyModulus"]),
                        Exponent = Convert.FromBase64String((string)body["publicKeyExponent"])
                    });
                    return (200, new { });

                case "POST /api/v1/biometrics/get" when _deviceKeys.ContainsKey(deviceId)
                                                         && (string)_deviceKeys[deviceId].Account["email"] == (string)body["citizenUserEmail"]:
                    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                    _issuedTokens[deviceId] = token;
                    using (var rsa = RSA.Create())
                    {
                        // The app decrypts with PKCS#1 v1.5 and reads the text as UTF-16.
                        rsa.ImportParameters(_deviceKeys[deviceId].Key);
                        var encrypted = rsa.Encrypt(Encoding.Unicode.GetBytes(token), RSAEncryptionPadding.Pkcs1);
                        return (200, new { data = new { encryptedToken = Convert.ToBase64String(encrypted) } });
                    }

                case "POST /api/v1/biometrics/verify" when _issuedTokens.TryGetValue(deviceId, out var issued)
                                                            && issued == (string)body["decryptedToken"]:
                    // A token is good for one sign-in.
                    _issuedTokens.Remove(deviceId);
                    return (200, new { user = new { email = _deviceKeys[deviceId].Account["email"] } });

                case "GET /api/v1/accounts/settings" when account != null:
                    return (200, new { user = new { email = account["email"] }, data = new { biometricsEnabled = account["biometricsEnabled"] } });

                case "GET /api/v2/indicators" when account != null:
                    return (200, new { data = account["indicators"] });

                case "POST /api/v1/devices" when account != null:
                    return (200, new { });

                case "POST /api/v1/accounts/reactivationEmail":
                case "POST /api/v1/password/forgot":
                case "POST /api/v1/password/create":
                    var email = (string)(body["emailAddress"] ?? body["email"]);
                    var known = _accounts.Any(a => (string)a["email"] == email);
                    return known ? (200, new { }) : (404, new { message = "No account has this e-mail address." });

                default:
                    return (account == null ? 401 : 400, new { message = "Refused." });
            }
        }
    }
}
