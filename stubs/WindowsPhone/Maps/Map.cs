// Stand-in for the Bing Maps control (Microsoft.Phone.Controls.Maps, .Core): the map keeps its centre, zoom and children (layers, pins, lines); nothing is drawn or fetched.
using System;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Phone.Controls.Maps.Core
{
    public abstract class MapMode { }
}

namespace Microsoft.Phone.Controls.Maps
{
    public class RoadMode : Core.MapMode { }

    public class AerialMode : Core.MapMode { }

    /// <summary>
    /// Children (XAML content and code) are in the tree. The view is a 480x800 screen:
    /// BoundingRectangle is what that screen shows around Center at ZoomLevel (1..21).
    /// </summary>
    public class Map : Control
    {
        public const double ViewWidth = 480, ViewHeight = 800;
        private double zoomLevel = 1;

        public Map() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; }
        public GeoCoordinate Center { get; set; } = new GeoCoordinate(0, 0);
        public Core.MapMode Mode { get; set; } = new RoadMode();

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

        public void SetView(GeoCoordinate center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }

        /// <summary>Centres the rectangle at the largest zoom that shows all of it.</summary>
        public void SetView(LocationRect boundingRectangle)
        {
            Center = boundingRectangle.Center;
            double zoom = 21;
            while (zoom > 1)
            {
                Mercator.ToPixel(boundingRectangle.Northwest, zoom, out double x1, out double y1);
                Mercator.ToPixel(boundingRectangle.Southeast, zoom, out double x2, out double y2);
                if (Math.Abs(x2 - x1) <= ViewWidth && Math.Abs(y2 - y1) <= ViewHeight) break;
                zoom--;
            }
            ZoomLevel = zoom;
        }
    }

    /// <summary>A layer of the map whose children stand at map positions (AddChild, or MapLayer.Position).</summary>
    public class MapLayer : Panel
    {
        private const string PositionKey = "MapLayer.Position";

        /// <summary>Adds element standing at location (the origin only matters for drawing).</summary>
        public void AddChild(UIElement element, GeoCoordinate location, PositionOrigin origin)
        {
            SetPosition(element, location);
            Children.Add(element);
        }

        public static GeoCoordinate GetPosition(DependencyObject element) => (GeoCoordinate)element.GetAttached(PositionKey);
        public static void SetPosition(DependencyObject element, GeoCoordinate location) => element.SetAttached(PositionKey, location);
    }

    /// <summary>A layer of map tiles from its TileSources; no tile is fetched.</summary>
    public class MapTileLayer : Panel
    {
        public Collection<TileSource> TileSources { get; } = new Collection<TileSource>();
    }

    /// <summary>Tile addresses from UriFormat; the base fills {quadkey}.</summary>
    public class TileSource
    {
        public TileSource() { }
        public TileSource(string uriFormat) { UriFormat = uriFormat; }

        public string UriFormat { get; set; }

        public virtual Uri GetUri(int x, int y, int zoomLevel)
        {
            if (UriFormat == null) return null;
            var quadKey = new System.Text.StringBuilder();
            for (int i = zoomLevel; i > 0; i--)
            {
                int mask = 1 << (i - 1), digit = 0;
                if ((x & mask) != 0) digit += 1;
                if ((y & mask) != 0) digit += 2;
                quadKey.Append(digit);
            }
            return new Uri(UriFormat.Replace("{quadkey}", quadKey.ToString()));
        }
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
        public double StrokeThickness { get; set; } = 1;
    }
}
