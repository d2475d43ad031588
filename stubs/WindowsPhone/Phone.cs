// Part of the stand-in for the Windows Phone platform: the phone's controls and shell (Microsoft.Phone.Controls: WebBrowser and the toolkit's ListPicker, AutoCompleteBox, PerformanceProgressBar, ContextMenu; Microsoft.Phone.Shell: application bar, application service).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Microsoft.Phone.Controls
{
    public class PerformanceProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    /// <summary>
    /// The toolkit's picker: once it has items it always has one selected (index 0 unless set);
    /// SelectedIndex must be a valid index. A change raises SelectionChanged.
    /// </summary>
    public class ListPicker : ItemsControl
    {
        private int selectedIndex = -1;
        private object selectedItem;

        public object Header { get; set; }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if ((value < 0 && Items.Count > 0) || value >= Items.Count || value < -1)
                    throw new InvalidOperationException("SelectedIndex must always be set to a valid value.");
                Select(value);
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                int i = Items.IndexOf(value);
                if (i < 0) throw new InvalidOperationException("SelectedItem must always be set to a valid value.");
                Select(i);
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private void Select(int index)
        {
            if (Selector.Change(Items, ref selectedIndex, ref selectedItem, index)) SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        internal override void ItemsChanged()
        {
            int i = selectedIndex < 0 ? -1 : Items.IndexOf(selectedItem);
            if (i >= 0) selectedIndex = i;
            else Select(Items.Count > 0 ? 0 : -1);
        }
    }

    /// <summary>
    /// A text box with suggestions: as the user types, the items of ItemsSource that pass the
    /// filter (ItemFilter when FilterMode is Custom, else those starting with the text) are
    /// offered once there is text; choosing one sets Text. Text set by the app, or leaving the
    /// page, closes the suggestions.
    /// </summary>
    public class AutoCompleteBox : Control
    {
        private string text = "";
        private bool typing;
        private AutoCompleteFilterPredicate<object> itemFilter;
        // The open suggestions (empty when the drop-down is closed).
        internal List<object> suggestions = new List<object>();

        public string Text
        {
            get => text;
            set
            {
                value ??= "";
                if (text == value) return;
                text = value;
                if (!typing) suggestions = new List<object>();
            }
        }

        public IEnumerable ItemsSource { get; set; }
        public AutoCompleteFilterMode FilterMode { get; set; } = AutoCompleteFilterMode.StartsWith;

        public AutoCompleteFilterPredicate<object> ItemFilter
        {
            get => itemFilter;
            set
            {
                itemFilter = value;
                if (value != null) FilterMode = AutoCompleteFilterMode.Custom;
            }
        }

        /// <summary>The user typed: Text changes, and the suggestions open for it.</summary>
        internal void UserTyped(string value)
        {
            typing = true;
            try { Text = value; } finally { typing = false; }
            suggestions = Text.Length > 0 && ItemsSource != null
                ? ItemsSource.Cast<object>().Where(o => Passes(Text, o)).ToList()
                : new List<object>();
        }

        internal override void OnUnloaded()
        {
            suggestions = new List<object>();
            base.OnUnloaded();
        }

        /// <summary>The user chose a suggestion.</summary>
        internal void Choose(object item)
        {
            Text = item?.ToString() ?? "";
            suggestions = new List<object>();
        }

        private bool Passes(string search, object item) => FilterMode == AutoCompleteFilterMode.Custom
            ? itemFilter == null || itemFilter(search, item)
            : (item?.ToString() ?? "").StartsWith(search, StringComparison.CurrentCultureIgnoreCase);
    }

    public class ContextMenu : ItemsControl { }

    public class MenuItem : Control
    {
        public object Header { get; set; }
        public event RoutedEventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public static class ContextMenuService
    {
        private const string Key = "ContextMenuService.ContextMenu";

        public static ContextMenu GetContextMenu(DependencyObject element) => element?.GetAttached(Key) as ContextMenu;

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            element.SetAttached(Key, value);
        }
    }

    public class NavigatingEventArgs : EventArgs { }

    /// <summary>Keeps the address it is sent to; Navigating and Navigated follow as UI work. No page is fetched.</summary>
    public class WebBrowser : Control
    {
        private Uri source;

        public Uri Source
        {
            get => source;
            set
            {
                source = value ?? throw new ArgumentNullException(nameof(value));
                Dispatcher.UI.Post(() =>
                {
                    Navigating?.Invoke(this, new NavigatingEventArgs());
                    Navigated?.Invoke(this, new NavigationEventArgs());
                });
            }
        }

        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
    }
}

namespace Microsoft.Phone.Shell
{
    /// <summary>What the phone reads of an application bar button or menu item.</summary>
    public interface IApplicationBarMenuItem
    {
        string Text { get; }
        bool IsEnabled { get; }
    }

    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }
        public ApplicationBarMenuItem(string text) { Text = text; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : IApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public sealed class LaunchingEventArgs : EventArgs { }
    public sealed class ClosingEventArgs : EventArgs { }
    public sealed class ActivatedEventArgs : EventArgs { }
    public sealed class DeactivatedEventArgs : EventArgs { }

    /// <summary>The app's lifetime: Launching when the phone starts it, Closing when Back leaves its first page.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }
}
