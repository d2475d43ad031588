// Stand-in for the Bing Maps control's geography (Microsoft.Phone.Controls.Maps LocationRect, LocationCollection, PositionOrigin; .Platform Location) and its web-mercator tile math.
using System;
using System.Collections.ObjectModel;
using System.Device.Location;

namespace Microsoft.Phone.Controls.Maps.Platform
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public static implicit operator GeoCoordinate(Location location) =>
            location == null ? null : new GeoCoordinate(location.Latitude, location.Longitude);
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

    /// <summary>A latitude/longitude rectangle: its north-west and south-east corners.</summary>
    public class LocationRect
    {
        /// <summary>
        /// Only the two corners are kept here, behind an internal constructor; the control's
        /// LocationRect can be built by the app and also offers Center, North, South, East and
        /// West.
        /// </summary>
        internal LocationRect(GeoCoordinate northwest, GeoCoordinate southeast) { Northwest = northwest; Southeast = southeast; }
        public GeoCoordinate Northwest { get; }
        public GeoCoordinate Southeast { get; }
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
