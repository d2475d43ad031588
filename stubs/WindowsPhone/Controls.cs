// Part of the stand-in for the Windows Phone platform: the Silverlight controls (System.Windows.Controls, .Primitives); they keep their state and raise their events, nothing is laid out or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// A child collection of an element. Made with its owner (new UIElementCollection(owner)), it
    /// is what the tree walks: adding sets the child's parent (DataContext, FindName, Loaded when
    /// the owner is shown), removing unloads the child.
    /// </summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
            owner.childCollections.Add(this);
        }

        protected override void InsertItem(int index, UIElement item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            owner.AttachChild(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var old = this[index];
            base.SetItem(index, item);
            owner.DetachChild(old);
            owner.AttachChild(item);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            owner.DetachChild(old);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            foreach (var e in old) owner.DetachChild(e);
        }
    }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 20;
        /// <summary>
        /// In this stub IsEnabled is a plain flag that raises no IsEnabledChanged, and a disabled
        /// parent does not turn it off. In Silverlight, a Control inside a disabled control is
        /// disabled too.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get => content;
            set
            {
                if (ReferenceEquals(content, value)) return;
                if (content is UIElement old) DetachChild(old);
                content = value;
                if (value is UIElement e) AttachChild(e);
            }
        }

        internal override IEnumerable<UIElement> ContentElements() { if (content is UIElement e) yield return e; }
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get => content;
            set
            {
                if (ReferenceEquals(content, value)) return;
                DetachChild(content);
                content = value;
                AttachChild(value);
            }
        }

        internal override IEnumerable<UIElement> ContentElements() { yield return content; }
    }

    public abstract class Panel : FrameworkElement
    {
        protected Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public sealed class TextBlock : FrameworkElement
    {
        private string text = "";
        public string Text { get => text; set => text = value ?? ""; }
        public Brush Foreground { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    /// <summary>Setting Text (the app, or the user typing) raises TextChanged when it changes.</summary>
    public class TextBox : Control
    {
        private string text = "";

        public string Text
        {
            get => text;
            set
            {
                value ??= "";
                if (text == value) return;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }

        public event TextChangedEventHandler TextChanged;
    }

    public sealed class PasswordBox : Control
    {
        private string password = "";

        /// <summary>
        /// Setting Password here raises no event, while Silverlight's PasswordBox raises
        /// PasswordChanged when the password changes.
        /// </summary>
        public string Password { get => password; set => password = value ?? ""; }
    }

    public class Button : ButtonBase { }

    /// <summary>
    /// This stub has no NavigateUri, so a tap only raises Click, whereas Silverlight's
    /// HyperlinkButton also navigates to its NavigateUri.
    /// </summary>
    public class HyperlinkButton : ButtonBase { }

    /// <summary>Checking one unchecks the others of its GroupName (or, without one, its siblings).</summary>
    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        internal override void OnClick()
        {
            if (IsChecked != true)
            {
                IsChecked = true;
                foreach (var other in Group()) if (other != this && other.IsChecked == true) other.IsChecked = false;
            }
            RaiseClick();
        }

        private IEnumerable<RadioButton> Group()
        {
            if (string.IsNullOrEmpty(GroupName))
                return parent == null ? Enumerable.Empty<RadioButton>() : parent.ChildElements.OfType<RadioButton>().Where(r => string.IsNullOrEmpty(r.GroupName));
            UIElement root = this;
            while (root.parent != null) root = root.parent;
            var all = new List<RadioButton>();
            void Walk(UIElement e) { if (e is RadioButton r && r.GroupName == GroupName) all.Add(r); foreach (var c in e.ChildElements) Walk(c); }
            Walk(root);
            return all;
        }
    }

    /// <summary>
    /// These args carry no AddedItems or RemovedItems, unlike Silverlight's
    /// SelectionChangedEventArgs.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs { }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// The items of an ItemsControl: the ones added, or, while ItemsSource is set, a copy of the
    /// source taken when it was set (the source cannot be changed through Items then).
    /// </summary>
    public sealed class ItemCollection : Collection<object>
    {
        private readonly ItemsControl owner;
        private bool fromSource;

        internal ItemCollection(ItemsControl owner)
        {
            this.owner = owner;
            owner.childCollections.Add(this);
        }

        internal void SetSource(IEnumerable source)
        {
            var old = this.ToList();
            fromSource = false;
            base.ClearItems();
            foreach (var o in old) if (o is UIElement e) owner.DetachChild(e);
            if (source != null)
                foreach (var o in source.Cast<object>().ToList()) { base.InsertItem(Count, o); if (o is UIElement e) owner.AttachChild(e); }
            fromSource = source != null;
            owner.ItemsChanged();
        }

        private void CheckWritable()
        {
            if (fromSource) throw new InvalidOperationException("Operation not supported while ItemsSource is in use.");
        }

        protected override void InsertItem(int index, object item)
        {
            CheckWritable();
            if (item is UIElement e) owner.AttachChild(e);
            base.InsertItem(index, item);
            owner.ItemsChanged();
        }

        protected override void SetItem(int index, object item)
        {
            CheckWritable();
            var old = this[index];
            base.SetItem(index, item);
            if (old is UIElement o) owner.DetachChild(o);
            if (item is UIElement e) owner.AttachChild(e);
            owner.ItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            CheckWritable();
            var old = this[index];
            base.RemoveItem(index);
            if (old is UIElement o) owner.DetachChild(o);
            owner.ItemsChanged();
        }

        protected override void ClearItems()
        {
            CheckWritable();
            var old = this.ToList();
            base.ClearItems();
            foreach (var o in old) if (o is UIElement e) owner.DetachChild(e);
            owner.ItemsChanged();
        }
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;

        public ItemsControl() { Items = new ItemCollection(this); }

        public ItemCollection Items { get; }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (value != null && itemsSource == null && Items.Count > 0)
                    throw new InvalidOperationException("Items collection must be empty before using ItemsSource.");
                itemsSource = value;
                // Only the copy taken here is kept. Later changes to a source such as an
                // ObservableCollection never reach Items in this stub, unlike Silverlight, which
                // follows a source that raises CollectionChanged.
                Items.SetSource(value);
            }
        }

        internal virtual void ItemsChanged() { }
    }

    public class ListBox : Selector { }

    public class ScrollViewer : ContentControl
    {
        public double HorizontalOffset { get; private set; }
        /// <summary>Nothing is laid out, so there is nothing to scroll.</summary>
        public double ScrollableWidth => 0;
        public void ScrollToHorizontalOffset(double offset) => HorizontalOffset = Math.Max(0, Math.Min(offset, ScrollableWidth));
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public class RichTextBox : Control
    {
        public BlockCollection Blocks { get; } = new BlockCollection();
    }

    public delegate bool AutoCompleteFilterPredicate<T>(string search, T item);

    public enum AutoCompleteFilterMode { StartsWith, Custom }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>A tap on the phone calls OnClick, which raises Click.</summary>
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        internal virtual void OnClick() => RaiseClick();
        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        /// <summary>
        /// A tap flips IsChecked with no three-state step, so null becomes true here, where
        /// Silverlight's ToggleButton sets false. No Checked or Unchecked event is raised, unlike
        /// in Silverlight.
        /// </summary>
        internal override void OnClick()
        {
            IsChecked = IsChecked != true;
            RaiseClick();
        }
    }

    /// <summary>
    /// SelectedIndex/SelectedItem: a change raises SelectionChanged. When the items change, a
    /// selected item no longer there clears the selection (-1).
    /// </summary>
    public abstract class Selector : ItemsControl
    {
        private int selectedIndex = -1;
        private object selectedItem;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value < -1 || value >= Items.Count) throw new ArgumentOutOfRangeException(nameof(value));
                Select(value);
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (value == null) { Select(-1); return; }
                int i = Items.IndexOf(value);
                if (i >= 0) Select(i);
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private void Select(int index)
        {
            if (Change(Items, ref selectedIndex, ref selectedItem, index)) SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        /// <summary>Selects items[index] (-1: none); true when the selection changed. ListPicker selects with it too.</summary>
        internal static bool Change(ItemCollection items, ref int selectedIndex, ref object selectedItem, int index)
        {
            if (index == selectedIndex && (index < 0 || Equals(items[index], selectedItem))) return false;
            selectedIndex = index;
            selectedItem = index < 0 ? null : items[index];
            return true;
        }

        internal override void ItemsChanged()
        {
            if (selectedIndex < 0) return;
            int i = Items.IndexOf(selectedItem);
            if (i >= 0) selectedIndex = i;
            else Select(-1);
        }
    }
}
