// Part of the stand-in for the Windows Phone platform: input events, brushes and colours, images, rich text (System.Windows.Input, .Media, .Media.Imaging, .Documents); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs { }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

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
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public abstract class TileBrush : Brush { }

    public sealed class ImageBrush : TileBrush
    {
        public ImageSource ImageSource { get; set; }
    }

    public sealed class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public sealed class GradientStopCollection : Collection<GradientStop> { }

    public abstract class GradientBrush : Brush
    {
        public GradientStopCollection GradientStops { get; set; } = new GradientStopCollection();
    }

    public sealed class LinearGradientBrush : GradientBrush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }

    public abstract class ImageSource : DependencyObject { }

    public enum Stretch { None, Fill, Uniform, UniformToFill }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Keeps the address; nothing is fetched or decoded.</summary>
    public abstract class BitmapSource : ImageSource { }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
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
        internal abstract string PlainText { get; }
    }

    public abstract class Block : TextElement { }

    public abstract class Inline : TextElement { }

    public sealed class Run : Inline
    {
        public string Text { get; set; } = "";
        internal override string PlainText => Text ?? "";
    }

    public sealed class InlineCollection : Collection<Inline>
    {
        public void Add(string text) => Add(new Run { Text = text });
    }

    public sealed class BlockCollection : Collection<Block> { }

    public sealed class Paragraph : Block
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
        internal override string PlainText => string.Concat(Inlines.Select(i => i.PlainText));
    }

    public class Span : Inline
    {
        public InlineCollection Inlines { get; } = new InlineCollection();
        internal override string PlainText => string.Concat(Inlines.Select(i => i.PlainText));
    }

    /// <summary>Tapping it navigates the page's frame to NavigateUri (a web address fails there, as on the phone).</summary>
    public sealed class Hyperlink : Span
    {
        public Uri NavigateUri { get; set; }
    }
}
