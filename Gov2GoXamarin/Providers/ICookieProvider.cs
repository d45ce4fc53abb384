/*
 * Contract to clear cookies, store a logged-in user's cookie, and read one by URL and key.
 */
using Gov2GoXamarin.Models.Accounts;

namespace Gov2GoXamarin.Providers
{
    public interface ICookieProvider
    {
        void ClearCookies();
        void SetUserCookie(AccountLoginUserResponse user);
        string GetCookie(string url, string key);
    }
}
