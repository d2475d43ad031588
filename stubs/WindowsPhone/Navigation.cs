// Part of the stand-in for the Windows Phone platform: pages and page navigation (System.Windows.Navigation, Page, Frame, PhoneApplicationPage, PhoneApplicationFrame).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using WindowsPhone.Host;

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    /// <summary>A page on the back stack.</summary>
    public sealed class JournalEntry
    {
        internal JournalEntry(Page page) { Page = page; }
        internal Page Page { get; }
    }

    /// <summary>A page's way to its frame; every member goes to the frame.</summary>
    public sealed class NavigationService
    {
        private readonly Frame frame;
        internal NavigationService(Frame frame) { this.frame = frame; }

        internal static NavigationService Of(UIElement e)
        {
            for (; e != null; e = e.parent)
                if (e is Page p && p.NavigationService != null) return p.NavigationService;
            return (Application.Current?.RootVisual as Frame)?.NavigationService;
        }

        public bool Navigate(Uri source) => frame.Navigate(source);
        public void GoBack() => frame.GoBack();
        public IEnumerable<JournalEntry> BackStack => frame.BackStack;
        public JournalEntry RemoveBackEntry() => frame.RemoveBackEntry();
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
    }

    /// <summary>
    /// Shows one page at a time and keeps the pages behind it (the back stack, newest first).
    /// Navigate and GoBack take effect as the next UI work, as on the phone: a later request
    /// made before then replaces an earlier one. A URI names a page by its .xaml resource
    /// ("/Assembly;component/X.xaml" or "/X.xaml" for the app's own); the page is the x:Class
    /// of that resource. A URI with no page raises NavigationFailed.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly List<JournalEntry> backStack = new List<JournalEntry>(); // oldest first
        private Action pending;

        public Frame() { NavigationService = new NavigationService(this); }

        internal NavigationService NavigationService { get; }

        internal bool CanGoBack => backStack.Count > 0;
        internal IEnumerable<JournalEntry> BackStack => Enumerable.Reverse(backStack).ToList();

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        internal bool Navigate(Uri source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            Request(() => DoNavigate(source));
            return true;
        }

        internal void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            Request(() => { if (CanGoBack) DoGoBack(); });
        }

        internal JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0) throw new InvalidOperationException("The back stack is empty.");
            var e = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return e;
        }

        private void Request(Action navigation)
        {
            bool queued = pending != null;
            pending = navigation;
            if (queued) return;
            Dispatcher.UI.Post(() =>
            {
                var n = pending;
                pending = null;
                n?.Invoke();
            });
        }

        private Page CurrentPage => Content as Page;

        private void DoNavigate(Uri uri)
        {
            Page page;
            try
            {
                page = CreatePage(uri);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException tie && tie.InnerException != null) ex = tie.InnerException;
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri));
                if (!(ex is PageNotFoundException)) PhoneHost.ReportUnhandled(ex);
                return;
            }
            var old = CurrentPage;
            if (old != null) backStack.Add(new JournalEntry(old));
            Show(page);
        }

        private void DoGoBack() => Show(RemoveBackEntry().Page);

        /// <summary>Shows page (Loaded follows when the frame is shown), then raises Navigated.</summary>
        private void Show(Page page)
        {
            page.NavigationService = NavigationService;
            Content = page;
            Navigated?.Invoke(this, new NavigationEventArgs());
        }

        private sealed class PageNotFoundException : Exception
        {
            public PageNotFoundException(Uri uri) : base("No page for " + uri.OriginalString) { }
        }

        private static Page CreatePage(Uri uri)
        {
            Assembly asm;
            string path;
            if (uri.IsAbsoluteUri || !WindowsPhone.Xaml.Resources.TryParse(uri, out asm, out path) || !path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                throw new PageNotFoundException(uri);
            string cls = WindowsPhone.Xaml.XamlLoader.ClassOf(asm, path);
            Type t = cls == null ? null : asm.GetType(cls);
            if (t == null || !typeof(Page).IsAssignableFrom(t)) throw new PageNotFoundException(uri);
            return (Page)Activator.CreateInstance(t);
        }

        /// <summary>The hardware Back key: the page's BackKeyPress first; then back, or the app closes.</summary>
        internal void PressBack()
        {
            var e = new CancelEventArgs();
            (CurrentPage as Microsoft.Phone.Controls.PhoneApplicationPage)?.CallBackKeyPress(e);
            if (e.Cancel) return;
            if (CanGoBack) GoBack();
            else PhoneHost.CloseApp();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        public ApplicationBar ApplicationBar { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        internal void CallBackKeyPress(CancelEventArgs e) => BackKeyPress?.Invoke(this, e);
    }

    /// <summary>The app's frame; the one made last is the one the phone navigates.</summary>
    public class PhoneApplicationFrame : Frame
    {
        public PhoneApplicationFrame() { PhoneHost.FrameCreated(this); }
    }
}
