// Part of the stand-in for the Windows Phone platform: the XAML reader behind Application.LoadComponent, and the app's resources.
//
// How a .xaml resource is read into its component:
// - Elements are created by tag: a prefix's clr-namespace is searched across the loaded
//   assemblies (the component's own first); the default xmlns searches System.Windows.Controls,
//   .Controls.Primitives, System.Windows, .Documents, .Media, .Media.Imaging,
//   Microsoft.Phone.Controls and Microsoft.Phone.Shell. An unknown tag is an error.
// - Attributes: x:Name/Name registers the element in the component's name scope (FindName) and
//   sets Name. An event attribute attaches the component's method of that name (any visibility;
//   a missing or mismatched method is an error). A property attribute is set when the property
//   exists and its type converts from text (string, object, bool, numbers, enums, Uri,
//   TimeSpan); other types (brushes, thickness...), {StaticResource ...} and missing properties
//   are skipped. "{Binding}" makes the property follow the element's DataContext. Owner.Prop
//   attributes call the owner's static SetProp when there is one, else are skipped.
// - Property elements (<Owner.Prop>): the element's own property takes the children (a list or
//   dictionary property gets each one added, else the property is set), an attached one calls
//   Owner.SetProp; missing properties and brush-typed ones are skipped.
// - Content (children and text) goes to, in this order: ApplicationBar (Buttons for
//   IApplicationBarIconButton, else MenuItems), Panel.Children, ItemsControl.Items,
//   ContentControl.Content, UserControl.Content, RichTextBox.Blocks, Paragraph/Span.Inlines,
//   TextBlock/TextBox/Run.Text for text; any other type by convention: a public `Children`
//   list property, else `Items`, else a settable `Content`. So Map and MapLayer (in Maps/) take
//   their XAML children through a public `Children` property; make it
//   `new UIElementCollection(this)` so the tree (Loaded/Unloaded, DataContext, FindName, the
//   phone's screen) sees them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace WindowsPhone.Xaml
{
    /// <summary>The app's resources and content files, by "/Assembly;component/path" or "/path" URIs.</summary>
    internal static class Resources
    {
        internal static Assembly AppAssembly => Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        /// <summary>"/Name;component/path" → (assembly Name, path); "/path" or "path" → (the app's assembly, path).</summary>
        internal static bool TryParse(Uri uri, out Assembly asm, out string path)
        {
            asm = null;
            path = null;
            if (uri.IsAbsoluteUri) return false;
            string s = uri.OriginalString;
            int cut = s.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0) s = s.Substring(0, cut);
            s = s.TrimStart('/');
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (c >= 0)
            {
                string name = s.Substring(0, c);
                asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
                if (asm == null) try { asm = Assembly.Load(name); } catch { return false; }
                path = s.Substring(c + ";component/".Length);
            }
            else
            {
                asm = AppAssembly;
                path = s;
            }
            return asm != null && path.Length > 0;
        }

        internal static Stream Open(Uri uri)
        {
            if (!TryParse(uri, out var asm, out var path)) return null;
            var s = asm.GetManifestResourceStream(path);
            if (s != null || uri.OriginalString.Contains(";component/")) return s;
            string file = Path.Combine(Path.GetDirectoryName(asm.Location) ?? AppContext.BaseDirectory, path);
            return File.Exists(file) ? File.OpenRead(file) : null;
        }
    }

    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly string[] DefaultNamespaces =
        {
            "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows", "System.Windows.Documents",
            "System.Windows.Media", "System.Windows.Media.Imaging", "Microsoft.Phone.Controls", "Microsoft.Phone.Shell",
        };

        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        private sealed class Context
        {
            public object Component;
            public Assembly Assembly;
            public string Resource;
            public Dictionary<string, object> Scope = new Dictionary<string, object>();
        }

        /// <summary>The x:Class of a .xaml resource, or null.</summary>
        internal static string ClassOf(Assembly asm, string path)
        {
            using var s = asm.GetManifestResourceStream(path);
            if (s == null) return null;
            using var r = XmlReader.Create(s);
            r.MoveToContent();
            return r.GetAttribute("Class", X);
        }

        internal static void LoadComponent(object component, Uri uri)
        {
            if (component == null) throw new ArgumentNullException(nameof(component));
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            string s = uri.OriginalString;
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (c < 0) throw new XamlParseException("Not a component URI: " + s);
            string path = s.Substring(c + ";component/".Length);
            Assembly asm = component.GetType().Assembly;
            using var stream = asm.GetManifestResourceStream(path)
                ?? throw new XamlParseException("No XAML resource " + path + " in " + asm.GetName().Name);
            var doc = XDocument.Load(stream, LoadOptions.SetLineInfo);
            var ctx = new Context { Component = component, Assembly = asm, Resource = path };
            if (component is FrameworkElement fe) fe.nameScope = ctx.Scope;
            Fill(ctx, component, doc.Root);
        }

        private static XamlParseException Error(Context ctx, XObject at, string message, Exception inner = null)
        {
            int line = at is IXmlLineInfo li && li.HasLineInfo() ? li.LineNumber : 0;
            return new XamlParseException($"{ctx.Resource}({line}): {message}", inner);
        }

        private static Type ResolveType(Context ctx, XNamespace ns, string name)
        {
            string key = ns.NamespaceName + "|" + name + "|" + ctx.Assembly.FullName;
            lock (typeCache)
                if (typeCache.TryGetValue(key, out var cached)) return cached;
            Type found = null;
            string nsName = ns.NamespaceName;
            if (nsName == Presentation || nsName == "")
            {
                var stand = typeof(UIElement).Assembly;
                foreach (var n in DefaultNamespaces)
                    if ((found = stand.GetType(n + "." + name)) != null && found.IsPublic) break;
                    else found = null;
            }
            else if (nsName.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string clrNs = nsName.Substring("clr-namespace:".Length).Split(';')[0];
                var assemblies = new[] { ctx.Assembly, typeof(UIElement).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct();
                foreach (var a in assemblies)
                    if ((found = a.GetType(clrNs + "." + name)) != null) break;
            }
            lock (typeCache) typeCache[key] = found;
            return found;
        }

        private static object Create(Context ctx, XElement el)
        {
            Type t = ResolveType(ctx, el.Name.Namespace, el.Name.LocalName);
            if (t == null) throw Error(ctx, el, "Unknown element " + el.Name);
            object o;
            try { o = Activator.CreateInstance(t); }
            catch (TargetInvocationException ex) { throw Error(ctx, el, "Creating " + t.FullName + " failed: " + ex.InnerException?.Message, ex.InnerException); }
            Fill(ctx, o, el);
            return o;
        }

        private static void Fill(Context ctx, object obj, XElement el)
        {
            Type type = obj.GetType();
            foreach (var attr in el.Attributes())
            {
                if (attr.IsNamespaceDeclaration) continue;
                string local = attr.Name.LocalName;
                if (attr.Name.Namespace == X)
                {
                    if (local == "Name") Register(ctx, attr, obj, attr.Value);
                    continue;
                }
                if (attr.Name.Namespace != XNamespace.None && !attr.Name.NamespaceName.StartsWith("clr-namespace:") && attr.Name.NamespaceName != Presentation)
                    continue; // other vocabularies (mc:Ignorable, d:DesignHeight...)
                if (local.Contains('.'))
                {
                    SetAttached(ctx, attr, obj, attr.Name.Namespace == XNamespace.None ? el.Name.Namespace : attr.Name.Namespace, local, attr.Value);
                    continue;
                }
                if (local == "Name") { Register(ctx, attr, obj, attr.Value); continue; }
                var ev = type.GetEvent(local, BindingFlags.Public | BindingFlags.Instance);
                if (ev != null) { AttachHandler(ctx, attr, obj, ev, attr.Value); continue; }
                var prop = type.GetProperty(local, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null) SetProperty(ctx, attr, obj, prop, attr.Value);
            }

            foreach (var node in el.Nodes())
            {
                if (node is XText text)
                {
                    string s = text.Value.Trim();
                    if (s.Length > 0) AddText(ctx, text, obj, s);
                    continue;
                }
                if (!(node is XElement child)) continue;
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot > 0) { PropertyElement(ctx, obj, child, name.Substring(0, dot), name.Substring(dot + 1)); continue; }
                AddContent(ctx, child, obj, Create(ctx, child));
            }
        }

        private static void Register(Context ctx, XObject at, object obj, string name)
        {
            if (ctx.Scope.ContainsKey(name)) throw Error(ctx, at, "The name " + name + " is already used.");
            ctx.Scope[name] = obj;
            if (obj is FrameworkElement fe) fe.Name = name;
        }

        private static void AttachHandler(Context ctx, XObject at, object obj, EventInfo ev, string methodName)
        {
            Type ht = ev.EventHandlerType;
            var invoke = ht.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => p.ParameterType).ToArray();
            MethodInfo m = null;
            for (Type t = ctx.Component.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == methodName)
                     .FirstOrDefault(x => x.GetParameters().Length == ps.Length &&
                                          x.GetParameters().Select(p => p.ParameterType).Zip(ps, (a, b) => a.IsAssignableFrom(b)).All(ok => ok));
            if (m == null)
                throw Error(ctx, at, $"{ctx.Component.GetType().FullName} has no method {methodName} to handle {ev.Name} ({ht.Name}).");
            ev.AddEventHandler(obj, Delegate.CreateDelegate(ht, ctx.Component, m));
        }

        private static void SetProperty(Context ctx, XObject at, object obj, PropertyInfo prop, string value)
        {
            if (!prop.CanWrite || prop.SetMethod == null || !prop.SetMethod.IsPublic) return;
            if (value.StartsWith("{", StringComparison.Ordinal))
            {
                if (value.StartsWith("{}", StringComparison.Ordinal)) value = value.Substring(2);
                else
                {
                    string ext = value.Trim('{', '}', ' ');
                    if ((ext == "Binding" || ext == "Binding Path=." || ext == "Binding .") && obj is FrameworkElement fe)
                    {
                        (fe.dataContextBindings ??= new List<PropertyInfo>()).Add(prop);
                        if (fe.DataContext != null) prop.SetValue(fe, fe.DataContext);
                    }
                    else if (ext == "x:Null" && !prop.PropertyType.IsValueType) prop.SetValue(obj, null);
                    return; // StaticResource, other bindings: styling the stand-in does not do
                }
            }
            if (!TryConvert(value, prop.PropertyType, out object v)) return;
            try { prop.SetValue(obj, v); }
            catch (TargetInvocationException ex) { throw Error(ctx, at, $"Setting {prop.Name} failed: {ex.InnerException?.Message}", ex.InnerException); }
        }

        private static void SetAttached(Context ctx, XObject at, object obj, XNamespace ns, string local, string value)
        {
            int dot = local.IndexOf('.');
            Type owner = ResolveType(ctx, ns, local.Substring(0, dot));
            if (owner == null) return;
            string prop = local.Substring(dot + 1);
            if (owner.IsInstanceOfType(obj))
            {
                var ev = obj.GetType().GetEvent(prop, BindingFlags.Public | BindingFlags.Instance);
                if (ev != null) { AttachHandler(ctx, at, obj, ev, value); return; }
                var p = obj.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance);
                if (p != null) SetProperty(ctx, at, obj, p, value);
                return;
            }
            var setter = owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
            if (setter == null || setter.GetParameters().Length != 2) return;
            if (!setter.GetParameters()[0].ParameterType.IsInstanceOfType(obj)) return;
            if (!TryConvert(value, setter.GetParameters()[1].ParameterType, out object v)) return;
            setter.Invoke(null, new[] { obj, v });
        }

        private static bool TryConvert(string s, Type t, out object value)
        {
            value = null;
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            var inv = CultureInfo.InvariantCulture;
            try
            {
                if (u == typeof(string) || u == typeof(object)) value = s;
                else if (u == typeof(bool)) value = bool.Parse(s);
                else if (u == typeof(double)) value = s == "Auto" ? double.NaN : double.Parse(s, inv);
                else if (u == typeof(float)) value = float.Parse(s, inv);
                else if (u == typeof(int)) value = int.Parse(s, inv);
                else if (u == typeof(long)) value = long.Parse(s, inv);
                else if (u == typeof(byte)) value = byte.Parse(s, inv);
                else if (u.IsEnum) { if (!Enum.TryParse(u, s, true, out value)) return false; }
                else if (u == typeof(Uri)) value = new Uri(s, UriKind.RelativeOrAbsolute);
                else if (u == typeof(TimeSpan)) value = TimeSpan.Parse(s, inv);
                else return false;
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        private static void PropertyElement(Context ctx, object obj, XElement pe, string ownerName, string propName)
        {
            Type owner = ResolveType(ctx, pe.Name.Namespace, ownerName);
            if (owner == null) return;
            var children = pe.Elements().ToList();
            if (owner.IsInstanceOfType(obj))
            {
                var prop = obj.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
                if (prop == null || typeof(System.Windows.Media.Brush).IsAssignableFrom(prop.PropertyType)) return;
                object current = prop.GetValue(obj);
                if (current is IDictionary dict)
                {
                    foreach (var c in children)
                        dict[(string)c.Attribute(XName.Get("Key", X)) ?? throw Error(ctx, c, "A resource needs an x:Key.")] = Create(ctx, c);
                    return;
                }
                if (current is IList list)
                {
                    foreach (var c in children) list.Add(Create(ctx, c));
                    return;
                }
                if (children.Count == 0) return;
                if (children.Count > 1) throw Error(ctx, pe, propName + " takes one element.");
                if (!prop.CanWrite) throw Error(ctx, pe, propName + " cannot be set.");
                prop.SetValue(obj, Create(ctx, children[0]));
                return;
            }
            var setter = owner.GetMethod("Set" + propName, BindingFlags.Public | BindingFlags.Static);
            if (setter == null || children.Count == 0) return;
            if (children.Count > 1) throw Error(ctx, pe, ownerName + "." + propName + " takes one element.");
            setter.Invoke(null, new[] { obj, Create(ctx, children[0]) });
        }

        private static void AddContent(Context ctx, XObject at, object parent, object child)
        {
            switch (parent)
            {
                case ApplicationBar bar:
                    if (child is IApplicationBarIconButton) bar.Buttons.Add(child);
                    else if (child is IApplicationBarMenuItem) bar.MenuItems.Add(child);
                    else throw Error(ctx, at, "An application bar holds buttons and menu items only.");
                    return;
                case Panel p: p.Children.Add(AsElement(ctx, at, child)); return;
                case ItemsControl ic: ic.Items.Add(child); return;
                case ContentControl cc: SetSingle(ctx, at, cc.Content, () => cc.Content = child); return;
                case UserControl uc: SetSingle(ctx, at, uc.Content, () => uc.Content = AsElement(ctx, at, child)); return;
                case RichTextBox rtb: rtb.Blocks.Add(child as Block ?? throw Error(ctx, at, "A RichTextBox holds blocks.")); return;
                case Paragraph para: para.Inlines.Add(child as Inline ?? throw Error(ctx, at, "A Paragraph holds inlines.")); return;
                case Span span: span.Inlines.Add(child as Inline ?? throw Error(ctx, at, "A Span holds inlines.")); return;
            }
            Type t = parent.GetType();
            var children = t.GetProperty("Children", BindingFlags.Public | BindingFlags.Instance);
            if (children?.GetValue(parent) is IList cl) { cl.Add(child); return; }
            var items = t.GetProperty("Items", BindingFlags.Public | BindingFlags.Instance);
            if (items?.GetValue(parent) is IList il) { il.Add(child); return; }
            var content = t.GetProperty("Content", BindingFlags.Public | BindingFlags.Instance);
            if (content != null && content.CanWrite) { content.SetValue(parent, child); return; }
            throw Error(ctx, at, t.Name + " cannot hold " + child.GetType().Name + ".");
        }

        private static void SetSingle(Context ctx, XObject at, object current, Action set)
        {
            if (current != null) throw Error(ctx, at, "Content is already set.");
            set();
        }

        private static UIElement AsElement(Context ctx, XObject at, object child) =>
            child as UIElement ?? throw Error(ctx, at, child.GetType().Name + " is not an element.");

        private static void AddText(Context ctx, XObject at, object parent, string text)
        {
            switch (parent)
            {
                case TextBlock tb: tb.Text = text; return;
                case TextBox tx: tx.Text = text; return;
                case Run run: run.Text = text; return;
                case Paragraph para: para.Inlines.Add(text); return;
                case Span span: span.Inlines.Add(text); return;
                case ContentControl cc: cc.Content = text; return;
                case ItemsControl ic: ic.Items.Add(text); return;
            }
            foreach (var name in new[] { "Text", "Content", "Header" })
            {
                var p = parent.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.CanWrite && p.PropertyType.IsAssignableFrom(typeof(string))) { p.SetValue(parent, text); return; }
            }
            throw Error(ctx, at, parent.GetType().Name + " cannot hold text.");
        }
    }
}
