/*
 * Stand-in for Plugin.Settings: keeps the app's settings in a JSON file beside the program, so a
 * restart keeps them. Also the stand-in for Xamarin.Essentials.SecureStorage, whose keystore-backed
 * store is the device's: it keeps its values in a file of its own the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings(Path.Combine(AppContext.BaseDirectory, "settings.json"));
    }

    class FileSettings : ISettings
    {
        readonly string _path;
        readonly Dictionary<string, JToken> _values;

        public FileSettings(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path))
                : new Dictionary<string, JToken>();
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_values)
            {
                _values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                File.WriteAllText(_path, JsonConvert.SerializeObject(_values, Formatting.Indented));
            }
            return true;
        }
    }
}

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly ISettings Store = new Plugin.Settings.FileSettings(Path.Combine(AppContext.BaseDirectory, "secure-storage.json"));

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.GetValueOrDefault<string>(key, null));

        /// <summary>
        /// Xamarin.Essentials throws ArgumentNullException for a null value; this stub stores it as
        /// a JSON null, which GetAsync then gives back as null.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            Store.AddOrUpdateValue(key, value);
            return Task.CompletedTask;
        }
    }
}
