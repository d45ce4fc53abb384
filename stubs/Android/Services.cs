/*
 * Stand-in for the Android libraries the head calls: Google Play Services (availability, GCM,
 * instance ids), Firebase, AndroidX.Core, Java.Lang/Java.Util, widgets, logging and the web view's
 * cookie store. Tokens are made here at random; prompts, toasts and log lines go to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            Console.WriteLine($"I/{tag}: {msg}");
            // Always returns 0, unlike Android, which returns the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        string _text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public void Show() => Console.WriteLine($"Toast: {_text}");
    }
}

namespace Android.Webkit
{
    public class WebView
    {
        public string Url { get; set; }
        /// <summary>
        /// Only the URL is saved, not the back and forward history that Android keeps.
        /// </summary>
        public void SaveState(Bundle outState) => outState.PutString("WebView.Url", Url);
        public void RestoreState(Bundle inState) => Url = inState.GetString("WebView.Url");
    }

    /// <summary>Keeps "name=value" cookies per origin (scheme, host and port) of the URL.</summary>
    public class CookieManager
    {
        readonly Dictionary<string, Dictionary<string, string>> _cookies = new Dictionary<string, Dictionary<string, string>>();

        public static CookieManager Instance { get; } = new CookieManager();

        static string Origin(string url) => new Uri(url).GetLeftPart(UriPartial.Authority);

        public void SetCookie(string url, string value)
        {
            // Only the first name=value pair is used, and expiry, path, domain and secure
            // attributes are dropped, so a cookie never expires here.
            var pair = value.Split(';')[0].Split(new[] { '=' }, 2);
            lock (_cookies)
            {
                if (!_cookies.TryGetValue(Origin(url), out var cookies))
                {
                    _cookies[Origin(url)] = cookies = new Dictionary<string, string>();
                }
                cookies[pair[0].Trim()] = pair.Length > 1 ? pair[1].Trim() : "";
            }
        }

        public string GetCookie(string url)
        {
            lock (_cookies)
            {
                return _cookies.TryGetValue(Origin(url), out var cookies) && cookies.Count > 0
                    ? string.Join("; ", cookies.Select(c => $"{c.Key}={c.Value}"))
                    : null;
            }
        }

        public void RemoveAllCookie()
        {
            lock (_cookies)
            {
                _cookies.Clear();
            }
        }
    }
}

namespace Java.Lang
{
    public class Class
    {
        public Type Type { get; private set; }
        public static Class FromType(Type type) => new Class { Type = type };
    }
}

namespace Java.Util
{
    public class Random
    {
        readonly System.Random _random = new System.Random();
        public int NextInt(int bound) => _random.Next(bound);
    }
}

namespace AndroidX.Core.SplashScreen
{
    public class SplashScreen
    {
        public static SplashScreen InstallSplashScreen(Activity activity)
        {
            Console.WriteLine("Splash screen installed");
            return new SplashScreen();
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>The stand-in device is a fresh install: no runtime permission is granted.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Always false, so the rationale path is never taken here.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Only writes to the console; OnRequestPermissionsResult is never called, so a test
            // has to deliver the result itself.
            Console.WriteLine($"Permission request ({requestCode}): {string.Join(", ", permissions)}");
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>The stand-in device's Play Services state, a ConnectionResult code.</summary>
        public int Status { get; set; } = ConnectionResult.Success;

        public int IsGooglePlayServicesAvailable(Context context) => Status;

        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing || errorCode == ConnectionResult.ServiceVersionUpdateRequired;

        public void MakeGooglePlayServicesAvailable(Activity activity) => Console.WriteLine("Play Services: update prompt");

        public string GetErrorString(int errorCode) => $"Play Services error {errorCode}";
    }
}

namespace Android.Gms.Iid
{
    public class InstanceID
    {
        static readonly string Token = Guid.NewGuid().ToString("N");

        public static InstanceID GetInstance(Context context) => new InstanceID();

        /// <summary>
        /// One random token per process, the same for every entity and scope, and not kept across
        /// launches, unlike real instance-ID tokens.
        /// </summary>
        public string GetToken(string authorizedEntity, string scope, Bundle extras) => Token;
    }

    public abstract class InstanceIDListenerService : Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Android.Gms.Gcm
{
    public static class GoogleCloudMessaging
    {
        public const string InstanceIdScope = "GCM";
    }

    public class GcmPubSub
    {
        public static GcmPubSub GetInstance(Context context) => new GcmPubSub();
        /// <summary>
        /// Only writes to the console; no topic subscription is made.
        /// </summary>
        public void Subscribe(string registrationToken, string topic, Bundle extras) => Console.WriteLine($"GCM subscribe: {topic}");
    }

    public abstract class GcmListenerService : Service
    {
        public virtual void OnMessageReceived(string from, Bundle data) { }
    }
}

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp InitializeApp(Context context)
        {
            Console.WriteLine("Firebase initialized");
            return new FirebaseApp();
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }

    public abstract class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}
