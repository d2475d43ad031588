// Part of the stand-in for the Windows Phone platform: the Silverlight core (System.Windows): elements, their tree, Loaded/Unloaded, DataContext, name scopes, message boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using WindowsPhone.Host;

namespace System.Windows
{
    public abstract class DependencyObject
    {
        /// <summary>The phone's one UI dispatcher.</summary>
        public Dispatcher Dispatcher => Dispatcher.UI;

        // Attached values (ContextMenuService.ContextMenu...), by owner-qualified name.
        internal Dictionary<string, object> attached;
        internal object GetAttached(string key) => attached != null && attached.TryGetValue(key, out var v) ? v : null;
        internal void SetAttached(string key, object value) => (attached ??= new Dictionary<string, object>())[key] = value;
    }

    public enum Visibility { Visible, Collapsed }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>
    /// An element of the tree. Children are whatever the element's child collections
    /// (UIElementCollection made with this element as owner) and content hold; the parent is
    /// set when a child is added. An element is live when its root is Application.RootVisual.
    /// </summary>
    public abstract class UIElement : DependencyObject
    {
        internal UIElement parent;
        internal bool isLoaded;
        internal readonly List<IEnumerable> childCollections = new List<IEnumerable>();

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1.0;

        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseLeave;

        /// <summary>The elements directly below this one: its child collections, then its content.</summary>
        internal IEnumerable<UIElement> ChildElements
        {
            get
            {
                foreach (var c in childCollections)
                    foreach (var o in c.Cast<object>().ToList())
                        if (o is UIElement e) yield return e;
                foreach (var e in ContentElements()) if (e != null) yield return e;
            }
        }

        internal virtual IEnumerable<UIElement> ContentElements() => Enumerable.Empty<UIElement>();

        internal bool IsLive
        {
            get
            {
                UIElement e = this;
                while (e.parent != null) e = e.parent;
                return Application.Current != null && ReferenceEquals(Application.Current.RootVisual, e);
            }
        }

        /// <summary>Makes this element the parent of child: DataContext flows down, and a live parent loads it.</summary>
        internal void AttachChild(UIElement child)
        {
            if (child == null) return;
            if (child.parent != null && child.parent != this)
                throw new InvalidOperationException("Element is already the child of another element.");
            child.parent = this;
            (child as FrameworkElement)?.InheritedDataContextChanged();
            if (IsLive) Dispatcher.UI.ScheduleLoad();
        }

        internal void DetachChild(UIElement child)
        {
            if (child == null || child.parent != this) return;
            child.parent = null;
            RaiseUnloaded(child);
            (child as FrameworkElement)?.InheritedDataContextChanged();
        }

        /// <summary>Raises Loaded, parent first, on every element of the live tree not yet loaded.</summary>
        internal static void RaiseLoaded(UIElement e)
        {
            if (!e.IsLive) return;
            Walk(e, x =>
            {
                if (x.isLoaded) return;
                x.isLoaded = true;
                (x as FrameworkElement)?.OnLoaded();
            });
        }

        internal static void RaiseUnloaded(UIElement e) => Walk(e, x =>
        {
            if (!x.isLoaded) return;
            x.isLoaded = false;
            (x as FrameworkElement)?.OnUnloaded();
        });

        private static void Walk(UIElement e, Action<UIElement> a)
        {
            a(e);
            foreach (var c in e.ChildElements.ToList())
                if (c.parent == e) Walk(c, a);
        }

        internal void RaiseMouseLeftButtonUp(MouseButtonEventArgs e) => MouseLeftButtonUp?.Invoke(this, e);
        internal void RaiseMouseLeave(MouseEventArgs e) => MouseLeave?.Invoke(this, e);
    }

    public abstract class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        // Properties bound with {Binding} (no path): they take the DataContext.
        internal List<PropertyInfo> dataContextBindings;
        // The names of a component loaded by Application.LoadComponent.
        internal Dictionary<string, object> nameScope;

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public DependencyObject Parent => parent;

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        /// <summary>Inherited from the parent unless set here.</summary>
        public object DataContext
        {
            get => hasDataContext ? dataContext : (parent as FrameworkElement)?.DataContext;
            set
            {
                dataContext = value;
                hasDataContext = true;
                DataContextChanged();
            }
        }

        internal void InheritedDataContextChanged()
        {
            if (!hasDataContext) DataContextChanged();
        }

        private void DataContextChanged()
        {
            if (dataContextBindings != null)
            {
                object dc = DataContext;
                foreach (var p in dataContextBindings) p.SetValue(this, dc);
            }
            foreach (var c in ChildElements.ToList())
                if (c.parent == this) (c as FrameworkElement)?.InheritedDataContextChanged();
        }

        /// <summary>Finds a name in the name scope this element belongs to (its component's x:Name).</summary>
        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.parent)
                if (e is FrameworkElement f && f.nameScope != null)
                    return f.nameScope.TryGetValue(name, out var o) ? o : null;
            return null;
        }

        internal virtual void OnLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());
        internal virtual void OnUnloaded() => Unloaded?.Invoke(this, new RoutedEventArgs());
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        private UIElement rootVisual;

        /// <summary>The root of what the phone shows; setting it loads the tree.</summary>
        public UIElement RootVisual
        {
            get => rootVisual;
            set
            {
                if (ReferenceEquals(rootVisual, value)) return;
                var old = rootVisual;
                rootVisual = value;
                if (old != null) UIElement.RaiseUnloaded(old);
                if (value != null) Dispatcher.UI.ScheduleLoad();
            }
        }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public System.Windows.Interop.SilverlightHost Host { get; } = new System.Windows.Interop.SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void RaiseUnhandledException(ApplicationUnhandledExceptionEventArgs e) => UnhandledException?.Invoke(this, e);

        /// <summary>Loads the XAML resource the URI names ("/Assembly;component/path") into component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator) => WindowsPhone.Xaml.XamlLoader.LoadComponent(component, resourceLocator);

        /// <summary>
        /// "/Assembly;component/path" reads that assembly's resource named path; a plain relative
        /// URI reads the app's content file of that path. Null when there is none.
        /// </summary>
        public static Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            if (uriResource == null) throw new ArgumentNullException(nameof(uriResource));
            var s = WindowsPhone.Xaml.Resources.Open(uriResource);
            return s == null ? null : new Resources.StreamResourceInfo(s);
        }
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }

    public enum MessageBoxResult { OK = 1, Cancel = 2 }

    /// <summary>Prints `[MessageBox] CAPTION: TEXT` (`-> OK|Cancel` for OK/Cancel boxes) and returns the user's answer.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            if (!Dispatcher.UI.CheckAccess()) throw new UnauthorizedAccessException("Invalid cross-thread access.");
            MessageBoxResult answer = button == MessageBoxButton.OKCancel ? PhoneHost.TakeAnswer() : MessageBoxResult.OK;
            string line = "[MessageBox] " + (string.IsNullOrEmpty(caption) ? "" : PhoneHost.OneLine(caption) + ": ") + PhoneHost.OneLine(messageBoxText);
            if (button == MessageBoxButton.OKCancel) line += " -> " + answer;
            Console.Out.WriteLine(line);
            return answer;
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public sealed class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        internal StreamResourceInfo(System.IO.Stream stream) { Stream = stream; }
        public System.IO.Stream Stream { get; }
    }
}

namespace System.Windows.Markup
{
    /// <summary>A XAML resource the stand-in cannot load: unknown element, missing handler, duplicate name.</summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception inner) : base(message, inner) { }
    }
}
