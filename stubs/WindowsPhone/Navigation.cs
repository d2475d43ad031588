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
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        internal NavigationEventArgs(object content, Uri uri, NavigationMode mode) : this(content, uri) { NavigationMode = mode; }
        public object Content { get; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
    }

    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class JournalEntry
    {
        internal JournalEntry(Uri source, Page page) { Source = source; Page = page; }
        public Uri Source { get; }
        internal Page Page { get; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; }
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
        public bool CanGoBack => frame.CanGoBack;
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
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }

        internal void CallNavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);
        internal void CallNavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
        internal void CallNavigatingFrom(NavigatingCancelEventArgs e) => OnNavigatingFrom(e);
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

        internal Uri CurrentSource { get; private set; }
        public bool CanGoBack => backStack.Count > 0;
        public IEnumerable<JournalEntry> BackStack => Enumerable.Reverse(backStack).ToList();

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            Request(() => DoNavigate(source));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            Request(() => { if (CanGoBack) DoGoBack(); });
        }

        public JournalEntry RemoveBackEntry()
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

        private bool AskLeave(Uri uri, NavigationMode mode)
        {
            var e = new NavigatingCancelEventArgs(uri, mode);
            Navigating?.Invoke(this, e);
            if (!e.Cancel) CurrentPage?.CallNavigatingFrom(e);
            return !e.Cancel;
        }

        private void DoNavigate(Uri uri)
        {
            if (!AskLeave(uri, NavigationMode.New)) return;
            Page page;
            try
            {
                page = CreatePage(uri);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException tie && tie.InnerException != null) ex = tie.InnerException;
                var failed = new NavigationFailedEventArgs(uri, ex);
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled && !(ex is PageNotFoundException)) PhoneHost.ReportUnhandled(ex);
                return;
            }
            var old = CurrentPage;
            if (old != null) backStack.Add(new JournalEntry(CurrentSource, old));
            Show(page, uri, NavigationMode.New);
        }

        private void DoGoBack()
        {
            var entry = backStack[backStack.Count - 1];
            if (!AskLeave(entry.Source, NavigationMode.Back)) return;
            backStack.RemoveAt(backStack.Count - 1);
            Show(entry.Page, entry.Source, NavigationMode.Back);
        }

        private void Show(Page page, Uri uri, NavigationMode mode)
        {
            var old = CurrentPage;
            old?.CallNavigatedFrom(new NavigationEventArgs(page, uri, mode));
            page.NavigationService = NavigationService;
            page.NavigationContext = new NavigationContext(Query(uri));
            Content = page;
            CurrentSource = uri;
            var e = new NavigationEventArgs(page, uri, mode);
            Navigated?.Invoke(this, e);
            page.CallNavigatedTo(e);
            if (IsLive) Dispatcher.UI.ScheduleLoad();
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

        private static Dictionary<string, string> Query(Uri uri)
        {
            var d = new Dictionary<string, string>();
            string s = uri.OriginalString;
            int q = s.IndexOf('?');
            if (q < 0) return d;
            foreach (var part in s.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string k = eq < 0 ? part : part.Substring(0, eq), v = eq < 0 ? "" : part.Substring(eq + 1);
                d[Uri.UnescapeDataString(k)] = Uri.UnescapeDataString(v);
            }
            return d;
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
        private IApplicationBar applicationBar;

        public IApplicationBar ApplicationBar { get => applicationBar; set => applicationBar = value; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void CallBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
            OnBackKeyPress(e);
        }
    }

    /// <summary>The app's frame; the one made last is the one the phone navigates.</summary>
    public class PhoneApplicationFrame : Frame
    {
        public PhoneApplicationFrame() { PhoneHost.FrameCreated(this); }
    }
}
