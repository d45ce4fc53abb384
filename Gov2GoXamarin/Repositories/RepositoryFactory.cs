/*
 * Builds one instance of each of the five repositories and hands them all the same HTTP client.
 * The client is static, so every factory instance, and every repository it creates, shares one
 * HttpClientService for as long as the process runs.
 */
using Gov2GoXamarin.Http;
using Gov2GoXamarin.Repositories.Accounts;
using Gov2GoXamarin.Repositories.Biometrics;
using Gov2GoXamarin.Repositories.Devices;
using Gov2GoXamarin.Repositories.Indicators;
using Gov2GoXamarin.Repositories.Password;

namespace Gov2GoXamarin.Repositories
{
    public class RepositoryFactory
    {
        #region Members

        /// <summary>
        /// Initialised once when the type is first used, before any constructor reads it.
        /// </summary>
        private static HttpClientService _client = new HttpClientService();

        #endregion

        #region Public Properties

        public readonly IAccountsRepository      Accounts;
        public readonly IBiometricsRepository    Biometrics;
        public readonly IDevicesRepository       Devices;
        public readonly IIndicatorsRepository    Indicators;
        public readonly IPasswordRepository      Password;

        #endregion

        #region Constructors

        public RepositoryFactory()
        {
            Accounts      = new AccountsRepository(_client);
            Biometrics    = new BiometricsRepository(_client);
            Devices       = new DevicesRepository(_client);
            Indicators    = new IndicatorsRepository(_client);
            Password      = new PasswordRepository(_client);
        }

        #endregion

    }
}
