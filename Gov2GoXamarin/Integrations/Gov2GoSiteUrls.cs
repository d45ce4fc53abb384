/*
 * Names the portal pages the app can identify, with Unknown standing for any other page.
 */
namespace Gov2GoXamarin.Integrations
{
    public enum Gov2GoSiteUrls
    {
        Dashboard,
        Home,
        LegacyPaymentAuthenticate,
        Login,
        LogoutConfirmation,
        MyEvents,
        PaymentsAuthenticate,
        Profile,
        Timeline,
        Unknown
    }
}
