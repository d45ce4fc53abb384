/*
 * Reads and writes the web view's cookies through Android's CookieManager for the shared code's
 * ICookieProvider.
 */
using System;
using System.Linq;
using Android.Webkit;
using Xamarin.Forms;

using Gov2GoXamarin.Configuration;
using Gov2GoXamarin.Json;
using Gov2GoXamarin.Models.Accounts;
using Gov2GoXamarin.Providers;

[assembly: Dependency(typeof(Gov2GoXamarin.Droid.Providers.CookieProvider))]
namespace Gov2GoXamarin.Droid.Providers
{
    public class CookieProvider : ICookieProvider
    {
        public void ClearCookies()
        {
            CookieManager.Instance.RemoveAllCookie();
        }

        public void SetUserCookie(AccountLoginUserResponse user)
        {
            CookieManager.Instance.SetCookie(EnvironmentSettings.GetFrontendUrl(), "user=" + Uri.EscapeDataString(JsonHandler.SerializeObject(user)));
        }

        // The cookie string reads "a=1; token=abc"; the value of the first pair named key is
        // returned, or null when there is none.
        public string GetCookie(string url, string key)
        {
            var cookies = CookieManager.Instance.GetCookie(url) ?? string.Empty;
            return cookies.Split(';')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim() == key)
                .Select(pair => pair[1].Trim())
                .FirstOrDefault();
        }
    }
}
