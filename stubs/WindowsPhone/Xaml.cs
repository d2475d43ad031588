// Part of the stand-in for the Windows Phone platform: the XAML reader behind Application.LoadComponent, and the app's resources.
//
// How a .xaml resource is read into its component:
// - Elements are created by tag: a prefix's clr-namespace is searched in the component's
//   assembly, then the stand-in; the default xmlns searches System.Windows.Controls,
//   System.Windows and System.Windows.Documents. An unknown tag is an error.
// - Attributes: x:Name registers the element in the component's name scope (FindName) and
//   sets Name. An event attribute attaches the component's method of that name (any visibility;
//   a missing or mismatched method is an error). A property attribute is set when the property
//   exists and its type converts from text (string, object, bool, double, enums, Uri); other
//   types (brushes, thickness...), {StaticResource ...} and missing properties are skipped.
//   "{Binding}" makes the property follow the element's DataContext. Owner.Prop attributes
//   (Grid.Row...) are skipped.
// - Property elements (<Owner.Prop>): the element's own property takes the children (a list
//   property gets each one added, else the property is set), an attached one calls
//   Owner.SetProp; missing properties and brush-typed ones are skipped.
// - Content (child elements) goes to: ApplicationBar.Buttons, Panel.Children,
//   ItemsControl.Items, ContentControl.Content, UserControl.Content, RichTextBox.Blocks,
//   Map.Children. Text content is an error.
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
using Microsoft.Phone.Controls.Maps;
using Microsoft.Phone.Shell;

namespace WindowsPhone.Xaml
{
    /// <summary>The app's resources, by "/Assembly;component/path" or "/path" URIs.</summary>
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
                path = s.Substring(c + ";component/".Length);
            }
            else
            {
                asm = AppAssembly;
                path = s;
            }
            return asm != null && path.Length > 0;
        }

        internal static Stream Open(Uri uri) => TryParse(uri, out var asm, out var path) ? asm.GetManifestResourceStream(path) : null;
    }

    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly string[] DefaultNamespaces = { "System.Windows.Controls", "System.Windows", "System.Windows.Documents" };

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
            // The assembly named before ;component/ is not consulted here: the resource is always
            // read from the component's own assembly. The platform's LoadComponent loads it from
            // the assembly named in the URI.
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
                foreach (var a in new[] { ctx.Assembly, typeof(UIElement).Assembly })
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
                if (local.Contains('.')) continue; // attached (Grid.Row...): layout
                var ev = type.GetEvent(local, BindingFlags.Public | BindingFlags.Instance);
                if (ev != null) { AttachHandler(ctx, attr, obj, ev, attr.Value); continue; }
                var prop = type.GetProperty(local, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null) SetProperty(ctx, attr, obj, prop, attr.Value);
            }

            foreach (var node in el.Nodes())
            {
                if (node is XText text)
                {
                    // The platform's XAML reader hands such text to the element's content
                    // property, for example a TextBlock's text or a Button's content. This stub
                    // throws instead.
                    if (text.Value.Trim().Length > 0) throw Error(ctx, text, "Text content is not read.");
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
                // Only a bare {Binding} is honoured. A binding with a path, such as {Binding
                // Name}, or any other markup extension leaves the property unset here, where the
                // platform would bind it to that path or resolve the extension.
                if (value.Trim('{', '}', ' ') == "Binding" && obj is FrameworkElement fe)
                {
                    (fe.dataContextBindings ??= new List<PropertyInfo>()).Add(prop);
                    if (fe.DataContext != null) prop.SetValue(fe, fe.DataContext);
                }
                return; // StaticResource: styling the stand-in does not do
            }
            // A value that fails to parse, such as "yes" for a bool, is skipped silently in this
            // stub. The platform's reader raises a XamlParseException for an invalid attribute
            // value.
            if (!TryConvert(value, prop.PropertyType, out object v)) return;
            try { prop.SetValue(obj, v); }
            catch (TargetInvocationException ex) { throw Error(ctx, at, $"Setting {prop.Name} failed: {ex.InnerException?.Message}", ex.InnerException); }
        }

        private static bool TryConvert(string s, Type t, out object value)
        {
            value = null;
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            try
            {
                if (u == typeof(string) || u == typeof(object)) value = s;
                else if (u == typeof(bool)) value = bool.Parse(s);
                else if (u == typeof(double)) value = double.Parse(s, CultureInfo.InvariantCulture);
                else if (u.IsEnum) { if (!Enum.TryParse(u, s, true, out value)) return false; }
                else if (u == typeof(Uri)) value = new Uri(s, UriKind.RelativeOrAbsolute);
                else return false;
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        private static void PropertyElement(Context ctx, object obj, XElement pe, string ownerName, string propName)
        {
            Type owner = ResolveType(ctx, pe.Name.Namespace, ownerName);
            // A property element whose owner type cannot be resolved is dropped without error
            // here. The platform's reader rejects an unknown type name with a XamlParseException.
            if (owner == null) return;
            var children = pe.Elements().ToList();
            if (owner.IsInstanceOfType(obj))
            {
                var prop = obj.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
                if (prop == null || typeof(System.Windows.Media.Brush).IsAssignableFrom(prop.PropertyType)) return;
                if (prop.GetValue(obj) is IList list)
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
                case ApplicationBar bar: bar.Buttons.Add(child as ApplicationBarIconButton ?? throw Error(ctx, at, "An application bar holds buttons (menu items go in ApplicationBar.MenuItems).")); return;
                case Panel p: p.Children.Add(AsElement(ctx, at, child)); return;
                case ItemsControl ic: ic.Items.Add(child); return;
                case ContentControl cc: SetSingle(ctx, at, cc.Content, () => cc.Content = child); return;
                case UserControl uc: SetSingle(ctx, at, uc.Content, () => uc.Content = AsElement(ctx, at, child)); return;
                case RichTextBox rtb: rtb.Blocks.Add(child as Block ?? throw Error(ctx, at, "A RichTextBox holds blocks.")); return;
                case Map map: map.Children.Add(AsElement(ctx, at, child)); return;
            }
            throw Error(ctx, at, parent.GetType().Name + " cannot hold " + child.GetType().Name + ".");
        }

        private static void SetSingle(Context ctx, XObject at, object current, Action set)
        {
            if (current != null) throw Error(ctx, at, "Content is already set.");
            set();
        }

        private static UIElement AsElement(Context ctx, XObject at, object child) =>
            child as UIElement ?? throw Error(ctx, at, child.GetType().Name + " is not an element.");
    }
}
