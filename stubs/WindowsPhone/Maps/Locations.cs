// Stand-in for the Bing Maps control's geography (Microsoft.Phone.Controls.Maps LocationRect, LocationCollection, PositionOrigin; .Platform Location) and its web-mercator tile math.
using System;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Globalization;

namespace Microsoft.Phone.Controls.Maps.Platform
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }

        public static implicit operator GeoCoordinate(Location location) =>
            location == null ? null : new GeoCoordinate(location.Latitude, location.Longitude);

        public override string ToString() =>
            Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture);
    }
}

namespace Microsoft.Phone.Controls.Maps
{
    public class LocationCollection : ObservableCollection<GeoCoordinate> { }

    public struct PositionOrigin
    {
        public PositionOrigin(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static readonly PositionOrigin Center = new PositionOrigin(0.5, 0.5);
    }

    /// <summary>A latitude/longitude rectangle: north and south latitudes, west and east longitudes.</summary>
    public class LocationRect
    {
        public LocationRect() { }

        public LocationRect(double north, double west, double south, double east)
        {
            North = north;
            West = west;
            South = south;
            East = east;
        }

        public LocationRect(GeoCoordinate northwest, GeoCoordinate southeast)
            : this(northwest.Latitude, northwest.Longitude, southeast.Latitude, southeast.Longitude) { }

        public double North { get; set; }
        public double West { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double Width => East - West;
        public double Height => North - South;
        public GeoCoordinate Northwest => new GeoCoordinate(North, West);
        public GeoCoordinate Northeast => new GeoCoordinate(North, East);
        public GeoCoordinate Southwest => new GeoCoordinate(South, West);
        public GeoCoordinate Southeast => new GeoCoordinate(South, East);
        public GeoCoordinate Center => new GeoCoordinate((North + South) / 2, (West + East) / 2);

        public override string ToString() => FormattableString.Invariant($"{North},{West} {South},{East}");
    }

    /// <summary>Web mercator with 256-pixel tiles: the world is 256·2^zoom pixels square.</summary>
    internal static class Mercator
    {
        public const double MaxLatitude = 85.05112878;

        public static double WorldSize(double zoom) => 256 * Math.Pow(2, zoom);

        public static void ToPixel(GeoCoordinate at, double zoom, out double x, out double y)
        {
            double size = WorldSize(zoom);
            double lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, at.Latitude));
            double sin = Math.Sin(lat * Math.PI / 180);
            x = (at.Longitude + 180) / 360 * size;
            y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size;
        }

        public static GeoCoordinate FromPixel(double x, double y, double zoom)
        {
            double size = WorldSize(zoom);
            x = Math.Max(0, Math.Min(size, x));
            y = Math.Max(0, Math.Min(size, y));
            double lng = x / size * 360 - 180;
            double lat = 90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            return new GeoCoordinate(lat, lng);
        }
    }
}
