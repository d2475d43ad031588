// Part of the stand-in for the Windows Phone platform: PhoneHost, the one way in for the phone (stubs/Phone): start the app, pump its UI thread, and pass on the user's taps, typing and keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone.Host
{
    /// <summary>
    /// The hooks the phone uses. The calling thread is the UI thread (Start binds it). The user's
    /// actions (Tap, Type, Pick, ClickBar, Back) are queued as UI work; Settle or Wait runs them.
    /// </summary>
    public static class PhoneHost
    {
        private static readonly object gate = new object();
        private static MessageBoxResult nextAnswer = MessageBoxResult.OK;
        private static PhoneApplicationFrame lastFrame;

        /// <summary>True once the app has closed (Back on its first page).</summary>
        public static bool Closed { get; private set; }

        /// <summary>The app's frame: the root visual, or the frame the app made.</summary>
        private static PhoneApplicationFrame Frame => Application.Current?.RootVisual as PhoneApplicationFrame ?? lastFrame;

        /// <summary>The page shown.</summary>
        public static PhoneApplicationPage Page => Frame?.Content as PhoneApplicationPage;

        /// <summary>
        /// Starts the app as the phone does: makes the calling thread the UI thread, creates the
        /// Application (appType), raises Launching on its PhoneApplicationService, and navigates
        /// its frame to startPage. False when the app could not be created.
        /// </summary>
        public static bool Start(Type appType, Uri startPage)
        {
            Dispatcher.UI.BindToCurrentThread();
            Application app = null;
            Dispatcher.Run(() => app = (Application)Activator.CreateInstance(appType));
            if (app == null) return false;
            foreach (var service in app.ApplicationLifetimeObjects.OfType<PhoneApplicationService>())
                Dispatcher.Run(service.RaiseLaunching);
            var frame = Frame;
            if (frame == null)
            {
                Console.Error.WriteLine("[Phone] the app made no PhoneApplicationFrame");
                return false;
            }
            Dispatcher.UI.Post(() => frame.Navigate(startPage));
            return true;
        }

        /// <summary>Runs the app's work until nothing has run and no request has been open for half a second (at most 30 s).</summary>
        public static void Settle() => Dispatcher.UI.Pump(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(0.5));

        /// <summary>Lets time pass, running work and timer ticks as they come.</summary>
        public static void Run(TimeSpan time) => Dispatcher.UI.Pump(time, null);

        /// <summary>Lets time pass (Run), then settles.</summary>
        public static void Wait(TimeSpan time)
        {
            Run(time);
            Settle();
        }

        /// <summary>The answer the next OK/Cancel message box gets (then OK again).</summary>
        public static void Answer(MessageBoxResult answer)
        {
            lock (gate) nextAnswer = answer;
        }

        internal static MessageBoxResult TakeAnswer()
        {
            lock (gate)
            {
                var a = nextAnswer;
                nextAnswer = MessageBoxResult.OK;
                return a;
            }
        }

        /// <summary>The elements directly below an element (child collections, then content), in order.</summary>
        public static IReadOnlyList<UIElement> Children(UIElement element) =>
            element.ChildElements.Where(c => c.parent == element).ToList();

        /// <summary>The suggestions an AutoCompleteBox offers now (empty when its drop-down is closed).</summary>
        public static IReadOnlyList<object> Suggestions(AutoCompleteBox box) => box.suggestions.ToList();

        /// <summary>
        /// The user taps target. An element: inside a ListBox item, that item is selected first;
        /// a button clicks; a context menu item raises MouseLeave then Click; anything else gets
        /// MouseLeftButtonUp (bubbling up) and MouseLeave (it and each element it
        /// lies in). A Hyperlink (container: the element showing it) navigates the frame to its
        /// address. An item of an ItemsControl (container) is selected, a suggestion of an
        /// AutoCompleteBox (container) is chosen.
        /// </summary>
        public static void Tap(object target, object container = null) => Dispatcher.UI.Post(() =>
        {
            switch (target)
            {
                case Hyperlink link:
                    if (link.NavigateUri != null)
                        System.Windows.Navigation.NavigationService.Of(container as UIElement ?? Page)?.Navigate(link.NavigateUri);
                    return;
                case UIElement e when container == null:
                    TapElement(e);
                    return;
            }
            switch (container)
            {
                case AutoCompleteBox box: box.Choose(target); return;
                case ItemsControl list: SelectItem(list, list.Items.IndexOf(target)); return;
            }
            throw new ArgumentException("Nothing to tap: " + target);
        });

        private static void TapElement(UIElement e)
        {
            // Select the ListBox item the tap lies in.
            for (UIElement x = e; x.parent != null; x = x.parent)
                if (x.parent is Selector s && s.Items.Contains(x)) { if (s.IsEnabled) s.SelectedItem = x; break; }
            if (e is Control c && !c.IsEnabled) return;
            switch (e)
            {
                case ButtonBase b: b.OnClick(); return;
                case MenuItem m:
                    m.RaiseMouseLeave(new MouseEventArgs());
                    m.RaiseClick();
                    return;
            }
            var up = new MouseButtonEventArgs();
            for (UIElement x = e; x != null; x = x.parent) x.RaiseMouseLeftButtonUp(up);
            for (UIElement x = e; x != null; x = x.parent) x.RaiseMouseLeave(new MouseEventArgs());
        }

        private static void SelectItem(ItemsControl list, int index)
        {
            if (index < 0) throw new ArgumentException("No such item.");
            switch (list)
            {
                case Selector s: s.SelectedIndex = index; return;
                case ListPicker p: p.SelectedIndex = index; return;
            }
            if (list.Items[index] is UIElement e) TapElement(e);
        }

        /// <summary>The user types text into a TextBox, PasswordBox or AutoCompleteBox (replacing what was there).</summary>
        public static void Type(UIElement box, string text) => Dispatcher.UI.Post(() =>
        {
            switch (box)
            {
                case TextBox t: t.Text = text; return;
                case PasswordBox p: p.Password = text; return;
                case AutoCompleteBox a: a.UserTyped(text); return;
            }
            throw new ArgumentException(box.GetType().Name + " takes no typing.");
        });

        /// <summary>The user picks item index in a ListBox or ListPicker (or a suggestion of an AutoCompleteBox).</summary>
        public static void Pick(UIElement list, int index) => Dispatcher.UI.Post(() =>
        {
            if (list is AutoCompleteBox a) { a.Choose(a.suggestions[index]); return; }
            if (!(list is ItemsControl ic)) throw new ArgumentException(list.GetType().Name + " has no items.");
            if (index < 0 || index >= ic.Items.Count) throw new ArgumentOutOfRangeException(nameof(index));
            SelectItem(ic, index);
        });

        /// <summary>The user taps an application bar button or menu item.</summary>
        public static void ClickBar(IApplicationBarMenuItem item) => Dispatcher.UI.Post(() =>
        {
            if (!item.IsEnabled) return;
            if (item is ApplicationBarIconButton b) b.RaiseClick();
            else if (item is ApplicationBarMenuItem m) m.RaiseClick();
        });

        /// <summary>The user presses the hardware Back key.</summary>
        public static void Back() => Dispatcher.UI.Post(() =>
        {
            var frame = Frame;
            if (frame == null) CloseApp();
            else frame.PressBack();
        });

        internal static void FrameCreated(PhoneApplicationFrame frame) => lastFrame = frame;

        /// <summary>Back left the app: Closing, then the app is gone.</summary>
        internal static void CloseApp()
        {
            if (Closed) return;
            foreach (var service in Application.Current?.ApplicationLifetimeObjects.OfType<PhoneApplicationService>() ?? Enumerable.Empty<PhoneApplicationService>())
                Dispatcher.Run(service.RaiseClosing);
            // As on the phone, the settings are saved when the app closes, Save() or not.
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
            Closed = true;
            Console.Out.WriteLine("[App] closed");
        }

        /// <summary>An exception the app did not catch on the UI thread: Application.UnhandledException, then stderr; the phone goes on.</summary>
        internal static void ReportUnhandled(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            try { Application.Current?.RaiseUnhandledException(new ApplicationUnhandledExceptionEventArgs()); }
            catch (Exception inner) { Console.Error.WriteLine("[Unhandled] in UnhandledException: " + inner); }
            Console.Error.WriteLine("[Unhandled] " + ex);
        }

        /// <summary>The text on one line: each line break written as \n.</summary>
        public static string OneLine(string s) => (s ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
    }
}
