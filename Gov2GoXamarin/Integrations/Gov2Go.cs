/*
 * Classifies a URL pushed by the portal into one of its known site sections by substring match.
 */
using System.Collections.Generic;
using System.Linq;

namespace Gov2GoXamarin.Integrations
{
    public static class Gov2Go
    {
        // Add any location that this application knows about that Gov2Go pushes down
        private static readonly Dictionary<Gov2GoSiteUrls, string> SiteUrlDictionary = new Dictionary<Gov2GoSiteUrls, string>
        {
            { Gov2GoSiteUrls.Dashboard, "dashboard" },
            { Gov2GoSiteUrls.Home, "home" },
            { Gov2GoSiteUrls.LegacyPaymentAuthenticate, "payment-authenticate" },
            { Gov2GoSiteUrls.Login, "login" },
            { Gov2GoSiteUrls.LogoutConfirmation, "logout-confirmation" },            
            { Gov2GoSiteUrls.MyEvents, "my-events" },
            { Gov2GoSiteUrls.PaymentsAuthenticate, "payments/authenticate" },
            { Gov2GoSiteUrls.Profile, "profile" },
            { Gov2GoSiteUrls.Timeline, "timeline" },
            { Gov2GoSiteUrls.Unknown, "" }
        };

        public static Gov2GoSiteUrls GetMatchedUrl(string url)
        {
            // Entries are tried in the dictionary's enumeration order, and the first whose text
            // appears anywhere in the URL wins. Unknown's empty string is contained in every URL,
            // so it catches any URL that no earlier entry matches.
            return SiteUrlDictionary.FirstOrDefault(s => url.Contains(s.Value)).Key;
        }
    }
}
