/*
 * Stand-ins for the outside services: App Center (Start, Analytics, Crashes write what they get to
 * the console) and LaunchDarkly (flag values read from flags.json beside the program, the default
 * when a flag is absent).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LaunchDarkly.Client;
using Newtonsoft.Json.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The App Center SDK starts the listed services with appSecret; this stub ignores the
        /// secret and only prints the service names.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine($"AppCenter.Start: {string.Join(", ", services.Select(s => s.Name))}");
        }

        internal static string Format(IDictionary<string, string> properties)
        {
            return properties == null ? "" : " {" + string.Join(", ", properties.Select(p => $"{p.Key}: {p.Value}")) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"Analytics: {name}{AppCenter.Format(properties)}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.WriteLine($"Crashes: {exception.GetType().Name}: {exception.Message}{AppCenter.Format(properties)}");
        }
    }
}

namespace LaunchDarkly.Client
{
    public class User
    {
        public string Key { get; private set; }
        public bool Anonymous { get; private set; }

        public static UserBuilder Builder(string key) => new UserBuilder(new User { Key = key });

        public class UserBuilder
        {
            readonly User _user;
            internal UserBuilder(User user) { _user = user; }
            public UserBuilder Anonymous(bool anonymous) { _user.Anonymous = anonymous; return this; }
            public User Build() => _user;
        }
    }
}

namespace LaunchDarkly.Xamarin
{
    public class LdClient
    {
        readonly string _flagsFile = Path.Combine(AppContext.BaseDirectory, "flags.json");

        public static LdClient Init(string mobileKey, User user, TimeSpan maxWaitTime) => new LdClient();

        public bool BoolVariation(string key, bool defaultValue = false) => Variation(key, defaultValue);

        public string StringVariation(string key, string defaultValue) => Variation(key, defaultValue);

        /// <summary>
        /// Unlike LaunchDarkly's client, this ignores the key, user and wait given to Init, and
        /// re-reads flags.json on each call.
        /// </summary>
        T Variation<T>(string key, T defaultValue)
        {
            var flags = File.Exists(_flagsFile) ? JObject.Parse(File.ReadAllText(_flagsFile)) : new JObject();
            var value = flags[key];
            return value == null ? defaultValue : value.ToObject<T>();
        }
    }
}
