// Stand-in for the Xamarin.Forms.Maps package (not served here): only the members this app calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        private const double MetersPerMile = 1609.344;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * MetersPerMile);
        }
    }

    /// <summary>The area a map shows: a centre and a radius around it.</summary>
    public class MapSpan
    {
        public MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
    }

    /// <summary>A map view: the region it shows and its pins; nothing is drawn.</summary>
    public class Map : View
    {
        private readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public MapSpan VisibleRegion { get; }
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins => pins;
    }
}
