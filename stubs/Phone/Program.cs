// Stand-in for the phone itself: starts MyBus the way the phone does and takes the user's actions as text lines.
//
// Run: dotnet Phone.dll, with PHONE_STORE=<folder> for the app's isolated storage (the services
// stand-in reads it). It reads Properties/WMAppManifest.xml beside MyBus.dll (DefaultTask
// NavigationPage), creates App (the one Application subclass in MyBus), which raises Launching,
// navigates to the start page, and then reads one action a line from standard input:
//   tap NAME [N]     tap an element: by x:Name, else by the text it shows or its Tag; N = the
//                    N-th match (0-based). Items of lists, context menu items, suggestions of an
//                    AutoCompleteBox and links of rich text count.
//   type NAME TEXT   type TEXT (the rest of the line, may be empty) into a TextBox, PasswordBox or
//                    AutoCompleteBox
//   pick NAME ITEM   select ITEM (an index, or the item's text) in a ListBox or ListPicker (or a
//                    suggestion of an AutoCompleteBox)
//   bar TEXT         tap the application bar button or menu item with that text
//   back             press the Back key
//   answer ok|cancel the answer the next OK/Cancel message box gets
//   gps LAT LNG      give the phone a location fix
//   wait SECONDS     let time pass (timers tick)
//   screen           print the screen again
// Blank lines and lines starting with # are skipped. End of input, or the app closing, ends it.
//
// Output, one line each (text with line breaks is written with \n):
//   > LINE                          the action read (echoed)
//   [MessageBox] CAPTION: TEXT      a message box (no "CAPTION: " when it has none); OK/Cancel
//                                   boxes end with " -> OK" or " -> Cancel", the answer given
//   [WebBrowserTask] URI, [SmsComposeTask] to=.. body=.., [PhoneCallTask] NUMBER,
//   [Sound] played NAME, [Vibrate] N ms      printed by the services stand-in as they happen
//   [App] closed                    Back left the app (Closing was raised)
//   [Phone] MESSAGE                 the phone's own complaints (no such element...); a line
//                                   not understood at all gets no screen after it
// After each action (and at start) the app runs until nothing has happened for half a second
// (network replies included; timer ticks alone do not count), then the screen is printed. While
// no line is waiting the app keeps running (timers tick) until the next one comes. The screen:
//   [Screen] PAGE-CLASS
//   TYPE[ NAME][: TEXT][ EXTRAS]    each visible element, in tree order, that has an x:Name or
//                                   shows text (TextBlock, TextBox, PasswordBox as *, Button and
//                                   other content controls, MenuItem header...). EXTRAS:
//                                   [x]/[ ] (radio/check), (disabled), {fg=COLOR} {bg=COLOR}
//                                   (colours set by the app), tag=TAG (no name and no text),
//                                   @ LAT,LNG (a pin, or an element standing on a map layer)
//   Map NAME center=LAT,LNG zoom=Z  a map; its pins, layers and lines follow
//   Image SOURCE @ LAT,LNG          an image on a map layer (the stops, the bus)
//   ListBox NAME: N items[, selected I]
//   ListBox NAME [I] TEXT           each item; an element item shows its texts joined by " | "
//   ListBox NAME [I] menu: A | B    the item's context menu
//   ListPicker NAME: [I] TEXT       its selection ("(none)" when it has none)
//   AutoCompleteBox NAME [I] TEXT   its open suggestions
//   Hyperlink: TEXT -> URI          a link in rich text
//   MapPolyline: LAT,LNG -> LAT,LNG ...
//   WebBrowser NAME: URI
//   AppBar button: TEXT / AppBar menu: TEXT    (" (disabled)" when disabled)
//   [Screen end]
// Unhandled exceptions in the app's UI work go to stderr ("[Unhandled] ...") and the phone goes on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WindowsPhone.Host;

namespace WindowsPhone.Phone
{
    public static class Program
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            Console.InputEncoding = new UTF8Encoding(false);

            Assembly app = Assembly.Load("MyBus");
            string dir = Path.GetDirectoryName(app.Location);
            string manifest = Path.Combine(dir, "Properties", "WMAppManifest.xml");
            var doc = XDocument.Load(manifest);
            string startPage = doc.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
            Type appType = app.GetTypes().Single(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);

            if (!PhoneHost.Start(appType, new Uri("/" + startPage.TrimStart('/'), UriKind.Relative))) return 1;
            PhoneHost.Settle();
            if (!PhoneHost.Closed) PrintScreen();

            // The user's lines come in on their own thread; while none is there, the app runs on
            // (timers tick, replies arrive), as on a phone in the hand.
            var input = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) input.Add(l);
                input.CompleteAdding();
            }) { IsBackground = true, Name = "stdin" }.Start();

            while (!PhoneHost.Closed)
            {
                string line;
                while (!input.TryTake(out line) && !input.IsCompleted && !PhoneHost.Closed) PhoneHost.Run(TimeSpan.FromMilliseconds(100));
                if (line == null) break;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.Out.WriteLine("> " + line);
                bool print = Do(line);
                PhoneHost.Settle();
                if (PhoneHost.Closed) break;
                if (print) PrintScreen();
            }
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        private static void Say(string s) => Console.Out.WriteLine("[Phone] " + s);

        /// <summary>"NAME REST": the first word and the rest of the line after it ("" when none).</summary>
        private static (string, string) NameAndRest(string s)
        {
            int sp = s.IndexOf(' ');
            return sp < 0 ? (s, "") : (s.Substring(0, sp), s.Substring(sp + 1));
        }

        /// <summary>What the application bar shows, buttons first, each with its screen label.</summary>
        private static IEnumerable<(string Label, IApplicationBarMenuItem Item)> BarItems(PhoneApplicationPage page)
        {
            var bar = page?.ApplicationBar;
            if (bar == null || !bar.IsVisible) yield break;
            foreach (var b in bar.Buttons.OfType<IApplicationBarMenuItem>()) yield return ("AppBar button", b);
            if (bar.IsMenuEnabled)
                foreach (var m in bar.MenuItems.OfType<IApplicationBarMenuItem>()) yield return ("AppBar menu", m);
        }

        /// <summary>Does one action; false when it was not understood (no screen follows then).</summary>
        private static bool Do(string line)
        {
            var (cmd, rest) = NameAndRest(line);
            rest = rest.Trim();
            switch (cmd)
            {
                case "tap":
                {
                    string name = rest;
                    int n = 0;
                    int last = rest.LastIndexOf(' ');
                    if (last > 0 && int.TryParse(rest.Substring(last + 1), NumberStyles.None, Inv, out int k)) { name = rest.Substring(0, last).Trim(); n = k; }
                    var node = Find(name, n);
                    if (node == null) { Say("no element " + name + (n > 0 ? " " + n : "")); return true; }
                    PhoneHost.Tap(node.Target, node.Container);
                    return true;
                }
                case "type":
                {
                    var (name, text) = NameAndRest(rest);
                    var box = Nodes(false).Select(x => x.Target).OfType<UIElement>()
                        .FirstOrDefault(e => (e as FrameworkElement)?.Name == name && (e is TextBox || e is PasswordBox || e is AutoCompleteBox));
                    if (box == null) { Say("no text box " + name); return true; }
                    PhoneHost.Type(box, text);
                    return true;
                }
                case "pick":
                {
                    var (name, item) = NameAndRest(rest);
                    item = item.Trim();
                    var list = Nodes(false).Select(x => x.Target).OfType<FrameworkElement>()
                        .FirstOrDefault(e => e.Name == name && (e is ItemsControl || e is AutoCompleteBox));
                    if (list == null) { Say("no list " + name); return true; }
                    var items = list is AutoCompleteBox a ? PhoneHost.Suggestions(a).ToList() : ((ItemsControl)list).Items.Cast<object>().ToList();
                    int index = int.TryParse(item, NumberStyles.None, Inv, out int i) ? i
                        : items.FindIndex(o => ItemText(o) == item || (o is UIElement e && Texts(e).Contains(item)));
                    if (index < 0 || index >= items.Count) { Say("no item " + item + " in " + name); return true; }
                    PhoneHost.Pick(list, index);
                    return true;
                }
                case "bar":
                {
                    var item = BarItems(PhoneHost.Page).Select(x => x.Item).FirstOrDefault(b => b.Text == rest);
                    if (item == null) { Say("no application bar item " + rest); return true; }
                    PhoneHost.ClickBar(item);
                    return true;
                }
                case "back":
                    PhoneHost.Back();
                    return true;
                case "answer":
                    if (rest.Equals("ok", StringComparison.OrdinalIgnoreCase)) PhoneHost.Answer(MessageBoxResult.OK);
                    else if (rest.Equals("cancel", StringComparison.OrdinalIgnoreCase)) PhoneHost.Answer(MessageBoxResult.Cancel);
                    else { Say("answer ok or answer cancel"); return false; }
                    return true;
                case "gps":
                {
                    var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, Inv, out double lat) || !double.TryParse(parts[1], NumberStyles.Float, Inv, out double lng))
                    { Say("gps LAT LNG"); return false; }
                    Location.SetFix(lat, lng);
                    return true;
                }
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, Inv, out double secs) || secs < 0) { Say("wait SECONDS"); return false; }
                    PhoneHost.Wait(TimeSpan.FromSeconds(secs));
                    return true;
                case "screen":
                    return true;
                default:
                    Say("unknown action " + cmd);
                    return false;
            }
        }

        // ---- what is on the screen ----

        /// <summary>Something on the screen: what a tap reaches (Target, in Container for list items), and the line printed for it.</summary>
        private sealed class Node
        {
            public object Target, Container;
            public string Name, Text, Tag, Line;
        }

        private static Node Find(string name, int n)
        {
            var nodes = Nodes(false);
            var byName = nodes.Where(x => x.Name == name).ToList();
            var hits = byName.Count > 0 ? byName : nodes.Where(x => x.Text == name || x.Tag == name).ToList();
            return n < hits.Count ? hits[n] : null;
        }

        private static List<Node> Nodes(bool lines)
        {
            var nodes = new List<Node>();
            var page = PhoneHost.Page;
            if (page != null) Walk(page, nodes, lines);
            return nodes;
        }

        private static void PrintScreen()
        {
            var sb = new StringBuilder();
            var page = PhoneHost.Page;
            sb.Append("[Screen] ").Append(page == null ? "(none)" : page.GetType().FullName).Append('\n');
            foreach (var node in Nodes(true))
                if (node.Line != null) sb.Append(node.Line).Append('\n');
            foreach (var (label, item) in BarItems(page))
                sb.Append(label).Append(": ").Append(PhoneHost.OneLine(item.Text)).Append(item.IsEnabled ? "" : " (disabled)").Append('\n');
            sb.Append("[Screen end]\n");
            Console.Out.Write(sb.ToString());
            Console.Out.Flush();
        }

        private static void Walk(UIElement e, List<Node> nodes, bool lines)
        {
            if (e.Visibility != Visibility.Visible) return;
            var fe = e as FrameworkElement;
            string name = string.IsNullOrEmpty(fe?.Name) ? null : fe.Name;
            string text = ShownText(e);
            string tag = fe?.Tag?.ToString();
            nodes.Add(new Node { Target = e, Name = name, Text = text, Tag = tag, Line = lines ? Line(e, name, text, tag) : null });

            var menu = ContextMenuService.GetContextMenu(e);
            if (menu != null)
                foreach (var mi in menu.Items.OfType<UIElement>()) Walk(mi, nodes, false);

            string label = e.GetType().Name + (name == null ? "" : " " + name);
            switch (e)
            {
                case ListPicker _:
                    return; // its items show only when it is opened; pick selects them
                case AutoCompleteBox box:
                {
                    var s = PhoneHost.Suggestions(box);
                    for (int i = 0; i < s.Count; i++)
                        nodes.Add(ItemNode(s[i], box, label, i, lines));
                    return;
                }
                case RichTextBox rtb:
                    foreach (var link in rtb.Blocks.OfType<Paragraph>().SelectMany(p => Links(p.Inlines)))
                    {
                        string linkText = InlineText(link.Inlines);
                        nodes.Add(new Node { Target = link, Container = rtb, Text = linkText,
                            Line = lines ? $"Hyperlink: {PhoneHost.OneLine(linkText)} -> {link.NavigateUri?.OriginalString}" : null });
                    }
                    return;
                case ItemsControl list when !(e is ContextMenu):
                {
                    int sel = list is Selector sl ? sl.SelectedIndex : -1;
                    if (lines) nodes.Add(new Node { Line = $"{label}: {list.Items.Count} items" + (sel >= 0 ? $", selected {sel}" : "") });
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        object item = list.Items[i];
                        if (item is UIElement ie)
                        {
                            if (ie.Visibility != Visibility.Visible) continue;
                            Node node = ItemNode(ie, null, label, i, lines);
                            node.Name = (ie as FrameworkElement)?.Name;
                            nodes.Add(node);
                            var itemMenus = Descendants(ie).Select(ContextMenuService.GetContextMenu).Where(m => m != null).ToList();
                            if (lines && itemMenus.Count > 0)
                                nodes.Add(new Node { Line = $"{label} [{i}] menu: " + string.Join(" | ", itemMenus.SelectMany(m => m.Items.OfType<MenuItem>()).Select(m => PhoneHost.OneLine(m.Header?.ToString()))) });
                            int at = nodes.Count;
                            Walk(ie, nodes, false);
                            nodes.RemoveAt(at); // the item itself is already there
                        }
                        else
                            nodes.Add(ItemNode(item, list, label, i, lines));
                    }
                    foreach (var c in PhoneHost.Children(e))
                        if (!list.Items.Contains(c)) Walk(c, nodes, lines);
                    return;
                }
            }
            foreach (var c in PhoneHost.Children(e)) Walk(c, nodes, lines);
        }

        /// <summary>Item I of a list or of suggestions, printed as LABEL [I] TEXT.</summary>
        private static Node ItemNode(object item, object container, string label, int i, bool lines)
        {
            string text = ItemText(item);
            return new Node { Target = item, Container = container, Text = text, Line = lines ? $"{label} [{i}] {PhoneHost.OneLine(text)}" : null };
        }

        private static IEnumerable<UIElement> Descendants(UIElement e)
        {
            if (e.Visibility != Visibility.Visible) yield break;
            yield return e;
            foreach (var c in PhoneHost.Children(e))
                foreach (var d in Descendants(c)) yield return d;
        }

        /// <summary>The texts an element and what it holds show, in order.</summary>
        private static List<string> Texts(UIElement e) =>
            Descendants(e).Select(ShownText).Where(t => !string.IsNullOrEmpty(t)).ToList();

        private static string ShownText(UIElement e)
        {
            switch (e)
            {
                case TextBlock t: return t.Text;
                case TextBox t: return t.Text;
                case PasswordBox p: return new string('*', p.Password.Length);
                case AutoCompleteBox a: return a.Text;
                case ListPicker p: return p.SelectedIndex < 0 ? "(none)" : $"[{p.SelectedIndex}] {ItemText(p.SelectedItem)}";
                case MenuItem m: return m.Header?.ToString();
                case WebBrowser w: return w.Source?.OriginalString;
                case RichTextBox r: return string.Join("\n", r.Blocks.OfType<Paragraph>().Select(p => InlineText(p.Inlines)));
                case ContentControl c when !(c.Content is UIElement): return c.Content?.ToString();
            }
            return null;
        }

        private static string ItemText(object o) => o is UIElement e ? string.Join(" | ", Texts(e)) : o?.ToString() ?? "";

        private static string InlineText(IEnumerable<Inline> inlines) => string.Concat(inlines.Select(i =>
            i is Run r ? r.Text : i is Span s ? InlineText(s.Inlines) : ""));

        private static IEnumerable<Hyperlink> Links(IEnumerable<Inline> inlines)
        {
            foreach (var i in inlines)
            {
                if (i is Hyperlink h) yield return h;
                if (i is Span s) foreach (var l in Links(s.Inlines)) yield return l;
            }
        }

        private static string Line(UIElement e, string name, string text, string tag)
        {
            if (e is ItemsControl && !(e is ListPicker)) return null; // lists print their own lines
            string geo = Geo(e);
            if (name == null && string.IsNullOrEmpty(text) && tag == null && geo == null) return null;
            var sb = new StringBuilder(e.GetType().Name);
            if (name != null) sb.Append(' ').Append(name);
            if (text != null && (text.Length > 0 || name != null)) sb.Append(':').Append(text.Length > 0 ? " " + PhoneHost.OneLine(text) : "");
            if (e is ToggleButton tb) sb.Append(tb.IsChecked == true ? " [x]" : " [ ]");
            if (e is Control c && !c.IsEnabled) sb.Append(" (disabled)");
            Brush fg = (e as TextBlock)?.Foreground ?? (e as Control)?.Foreground;
            Brush bg = (e as Panel)?.Background ?? (e as Control)?.Background;
            if (fg is SolidColorBrush f) sb.Append(" {fg=").Append(ColorName(f.Color)).Append('}');
            if (bg is SolidColorBrush b) sb.Append(" {bg=").Append(ColorName(b.Color)).Append('}');
            if (tag != null && name == null && string.IsNullOrEmpty(text)) sb.Append(" tag=").Append(PhoneHost.OneLine(tag));
            if (geo != null) sb.Append(geo);
            return sb.ToString();
        }

        /// <summary>Map things, read by their public shape: center/zoom of a map, @ position of a pin or map layer child, a polyline's points.</summary>
        private static string Geo(UIElement e)
        {
            Type t = e.GetType();
            object center = t.GetProperty("Center")?.GetValue(e);
            if (center != null)
                return " center=" + LatLng(center) + (t.GetProperty("ZoomLevel")?.GetValue(e) is double z ? " zoom=" + z.ToString(Inv) : "");
            if (t.GetProperty("Locations")?.GetValue(e) is IEnumerable points)
                return ": " + string.Join(" -> ", points.Cast<object>().Select(LatLng));
            object at = t.GetProperty("Location")?.GetValue(e);
            var parent = (e as FrameworkElement)?.Parent;
            if (at == null && parent != null)
                at = parent.GetType().GetMethod("GetPosition", BindingFlags.Public | BindingFlags.Static, new[] { typeof(DependencyObject) })?.Invoke(null, new object[] { e });
            if (at == null) return null;
            string what = e is Image img && img.Source is BitmapImage bi && bi.UriSource != null ? " " + bi.UriSource.OriginalString : "";
            return what + " @ " + LatLng(at);
        }

        private static string LatLng(object o)
        {
            if (o == null) return "?";
            var t = o.GetType();
            object lat = t.GetProperty("Latitude")?.GetValue(o), lng = t.GetProperty("Longitude")?.GetValue(o);
            return lat is double a && lng is double b ? a.ToString("0.000000", Inv) + "," + b.ToString("0.000000", Inv) : o.ToString();
        }

        /// <summary>The colour's name in Colors when it has one, else #AARRGGBB.</summary>
        private static string ColorName(Color c) =>
            typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(p => p.GetValue(null) is Color k && k.Equals(c))?.Name ?? c.ToString();
    }
}
