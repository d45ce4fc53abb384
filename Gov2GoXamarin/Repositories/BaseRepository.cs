/*
 * Gives derived repositories a single HTTP client, kept in a read-only field set once by the
 * constructor.
 */
using Gov2GoXamarin.Http;

namespace Gov2GoXamarin.Repositories
{
	public abstract class BaseRepository
    {
        #region Fields

        protected readonly HttpClientService _client;

        #endregion
    
        #region Constructor

        public BaseRepository(HttpClientService client)
        {
            _client = client;
        }

        #endregion
    }
}
