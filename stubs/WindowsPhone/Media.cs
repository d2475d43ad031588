// Part of the stand-in for the Windows Phone platform: input events, brushes and colours, images, rich text (System.Windows.Input, .Media, .Media.Imaging, .Documents); nothing is drawn.
using System;
using System.Collections.ObjectModel;

namespace System.Windows.Input
{
    /// <summary>
    /// No pointer position is carried here, unlike the platform's MouseEventArgs, which offers
    /// GetPosition.
    /// </summary>
    public class MouseEventArgs : RoutedEventArgs { }

    public class MouseButtonEventArgs : MouseEventArgs { }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color DarkGray => Color.FromArgb(255, 169, 169, 169);
        public static Color Orange => Color.FromArgb(255, 255, 165, 0);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
    }

    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        /// <summary>
        /// The colour is fixed at construction here; the platform's SolidColorBrush also has a
        /// parameterless constructor and a settable Color.
        /// </summary>
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; }
    }

    public sealed class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public sealed class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public sealed class GradientStopCollection : Collection<GradientStop> { }

    public sealed class LinearGradientBrush : Brush
    {
        public GradientStopCollection GradientStops { get; } = new GradientStopCollection();
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }

    public abstract class ImageSource : DependencyObject { }

    /// <summary>
    /// Only None and Uniform exist here; the platform's Stretch also has Fill and UniformToFill.
    /// </summary>
    public enum Stretch { None, Uniform }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Keeps the address; nothing is fetched or decoded.</summary>
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; }
    }
}

namespace System.Windows.Media.Animation
{
    // The app names this namespace in its usings only.
    internal static class NamespaceAnchor { }
}

namespace System.Windows.Ink
{
    // The app names this namespace in its usings only.
    internal static class NamespaceAnchor { }
}

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public Media.Brush Foreground { get; set; }
    }

    public abstract class Block : TextElement { }

    public abstract class Inline : TextElement { }

    public sealed class Run : Inline
    {
        public string Text { get; set; } = "";
    }

    public sealed class InlineCollection : Collection<Inline>
    {
        public void Add(string text) => Add(new Run { Text = text });
    }

    public sealed class BlockCollection : Collection<Block> { }

    public sealed class Paragraph : Block
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
    }

    public class Span : Inline
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
    }

    /// <summary>Tapping it navigates the page's frame to NavigateUri (a web address fails there, as on the phone).</summary>
    public sealed class Hyperlink : Span
    {
        public Uri NavigateUri { get; set; }
    }
}
