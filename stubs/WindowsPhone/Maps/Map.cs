// Stand-in for the Bing Maps control (Microsoft.Phone.Controls.Maps, .Core): the map keeps its centre, zoom and children (layers, pins, lines); nothing is drawn or fetched.
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Phone.Controls.Maps.Core
{
    // The app names this namespace in its usings only.
    internal static class NamespaceAnchor { }
}

namespace Microsoft.Phone.Controls.Maps
{
    /// <summary>
    /// Children (XAML content and code) are in the tree. The view is a 480x800 screen:
    /// BoundingRectangle is what that screen shows around Center at ZoomLevel (1..21).
    /// </summary>
    public class Map : Control
    {
        private const double ViewWidth = 480, ViewHeight = 800;
        private double zoomLevel = 1;

        public Map() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; }
        public GeoCoordinate Center { get; set; } = new GeoCoordinate(0, 0);

        public double ZoomLevel
        {
            get => zoomLevel;
            set => zoomLevel = double.IsNaN(value) ? zoomLevel : Math.Max(1, Math.Min(21, value));
        }

        public LocationRect BoundingRectangle
        {
            get
            {
                Mercator.ToPixel(Center, ZoomLevel, out double x, out double y);
                var nw = Mercator.FromPixel(x - ViewWidth / 2, y - ViewHeight / 2, ZoomLevel);
                var se = Mercator.FromPixel(x + ViewWidth / 2, y + ViewHeight / 2, ZoomLevel);
                return new LocationRect(nw, se);
            }
        }
    }

    /// <summary>A layer of the map whose children stand at map positions (AddChild).</summary>
    public class MapLayer : Panel
    {
        private const string PositionKey = "MapLayer.Position";

        /// <summary>Adds element standing at location (the origin only matters for drawing).</summary>
        public void AddChild(UIElement element, GeoCoordinate location, PositionOrigin origin)
        {
            element.SetAttached(PositionKey, location);
            Children.Add(element);
        }

        public static GeoCoordinate GetPosition(DependencyObject element) => (GeoCoordinate)element.GetAttached(PositionKey);
    }

    /// <summary>A layer of map tiles; no tile is fetched.</summary>
    public class MapTileLayer : Panel { }

    /// <summary>Tile addresses from UriFormat, made by the app's subclass; no tile is fetched, so nothing asks for one.</summary>
    public class TileSource
    {
        public TileSource(string uriFormat) { UriFormat = uriFormat; }

        public string UriFormat { get; }

        public virtual Uri GetUri(int x, int y, int zoomLevel) => null;
    }

    /// <summary>A pin at Location showing its Content; taps reach it as to any control.</summary>
    public class Pushpin : ContentControl
    {
        public GeoCoordinate Location { get; set; }
    }

    /// <summary>A line through Locations.</summary>
    public class MapPolyline : Control
    {
        public LocationCollection Locations { get; set; } = new LocationCollection();
        public Brush Stroke { get; set; }
    }
}
