// Stand-in for the Xamarin.Essentials package, whose netstandard build throws here: only the members this app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value store. With FilePath set the values live in that JSON file, so they survive a
    /// restart of the app; otherwise they live in memory.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly Dictionary<string, string> memory = new Dictionary<string, string>();
        private static readonly object gate = new object();

        public static string FilePath { get; set; }

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            lock (gate)
            {
                Load().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                if (FilePath != null)
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Load()
        {
            if (FilePath == null)
                return memory;
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }
    }
}
