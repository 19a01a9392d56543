// Stand-in for the Xamarin.Essentials package, whose netstandard build throws here: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NavigationMode
    {
        None,
        Default,
        Bicycling,
        Driving,
        Transit,
        Walking
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; } = NavigationMode.None;
    }

    public static class Map
    {
        /// <summary>Each map the app opened, as "latitude,longitude name".</summary>
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            Opened.Add(latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture) + " " + options.Name);
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        /// <summary>Each address the app opened in the browser.</summary>
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));
            Opened.Add(uri);
            return Task.CompletedTask;
        }
    }
}
