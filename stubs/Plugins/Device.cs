/*
 * Stand-ins for the device plugins Plugin.Connectivity, Plugin.DeviceInfo, Plugin.Fingerprint,
 * Plugin.Badge and Plugin.Share. The device's state (connection, fingerprint sensor) is read from
 * the settings file, so it can be changed without code; the badge and the browser write to the
 * console.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;
using Plugin.Settings;
using Plugin.Share.Abstractions;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        /// <summary>
        /// The Device.IsConnected setting wins; without it, the host machine's network availability
        /// is used.
        /// </summary>
        public bool IsConnected => CrossSettings.Current.GetValueOrDefault("Device.IsConnected", NetworkInterface.GetIsNetworkAvailable());
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Android, iOS, Windows, Unknown }
}

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        public Abstractions.Platform Platform => Abstractions.Platform.Android;
        /// <summary>
        /// Host values: the operating system version and machine name of the computer running the
        /// code, not of a phone.
        /// </summary>
        public string Version => Environment.OSVersion.VersionString;
        public string Model => Environment.MachineName;

        public string Id
        {
            get
            {
                // A random id is made on the first read and stored in settings, so it stays the
                // same until that setting is cleared.
                var id = CrossSettings.Current.GetValueOrDefault("Device.Id", string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    CrossSettings.Current.AddOrUpdateValue("Device.Id", id);
                }
                return id;
            }
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAuthenticationResultStatus { Unknown, Succeeded, FallbackRequested, Failed, Canceled, TooManyAttempts, UnknownError, NotAvailable }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string reason) { Reason = reason; }
        public string Reason { get; }
        public string CancelTitle { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace Plugin.Fingerprint
{
    public class CrossFingerprint
    {
        public static CrossFingerprint Current { get; } = new CrossFingerprint();

        /// <summary>
        /// Read from the Fingerprint.Available setting and false when it is not set, not from real
        /// hardware.
        /// </summary>
        public Task<bool> IsAvailableAsync() => Task.FromResult(CrossSettings.Current.GetValueOrDefault("Fingerprint.Available", false));

        /// <summary>The touch's outcome is the status named by the Fingerprint.Touch setting.</summary>
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancellationToken)
        {
            Console.WriteLine($"Fingerprint prompt: {config.Reason}");
            var touch = CrossSettings.Current.GetValueOrDefault("Fingerprint.Touch", nameof(FingerprintAuthenticationResultStatus.Canceled));
            var status = Enum.Parse<FingerprintAuthenticationResultStatus>(touch);
            return Task.FromResult(new FingerprintAuthenticationResult
            {
                Status = status,
                ErrorMessage = status == FingerprintAuthenticationResultStatus.Succeeded ? null : touch
            });
        }
    }
}

namespace Plugin.Badge
{
    public class CrossBadge
    {
        public static CrossBadge Current { get; } = new CrossBadge();

        public int Count { get; private set; }

        public void ClearBadge() => SetBadge(0);

        public void SetBadge(int badgeNumber)
        {
            Count = badgeNumber;
            // Only stores the count and writes to the console; no launcher badge changes.
            Console.WriteLine($"Badge: {badgeNumber}");
        }
    }
}

namespace Plugin.Share.Abstractions
{
    public class ShareColor
    {
        public int A { get; set; }
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
    }

    public class BrowserOptions
    {
        public bool ChromeShowTitle { get; set; }
        public ShareColor ChromeToolbarColor { get; set; }
        public ShareColor SafariBarTintColor { get; set; }
        public ShareColor SafariControlTintColor { get; set; }
        public bool UseSafariReaderMode { get; set; }
        public bool UseSafariWebViewController { get; set; }
    }
}

namespace Plugin.Share
{
    public class CrossShare
    {
        public static bool IsSupported => true;
        public static CrossShare Current { get; } = new CrossShare();

        public Task<bool> OpenBrowser(string url, BrowserOptions options)
        {
            var c = options.ChromeToolbarColor;
            Console.WriteLine($"Browser: {url} (toolbar #{c.R:x2}{c.G:x2}{c.B:x2})");
            // No browser opens; the result is always true.
            return Task.FromResult(true);
        }
    }
}
