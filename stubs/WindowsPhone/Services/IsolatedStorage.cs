// Stand-in for the phone's isolated storage: System.IO.IsolatedStorage.IsolatedStorageSettings, kept in the store folder.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WindowsPhone.Host
{
    /// <summary>The app's isolated storage is a folder: $PHONE_STORE, or ./isostore when unset. Created when missing.</summary>
    internal static class Store
    {
        internal static string Root
        {
            get
            {
                string dir = System.Environment.GetEnvironmentVariable("PHONE_STORE");
                if (string.IsNullOrEmpty(dir)) dir = "isostore";
                dir = System.IO.Path.GetFullPath(dir);
                System.IO.Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Maps an "isostore:/a/b" path (or a plain relative one) to a file in the store folder.</summary>
        internal static string MapPath(string path)
        {
            if (path.StartsWith("isostore:", System.StringComparison.OrdinalIgnoreCase)) path = path.Substring(9);
            return System.IO.Path.Combine(Root, path.TrimStart('/', '\\'));
        }

        /// <summary>Writes a file whole, through a temporary file, so a reader never sees half of it.</summary>
        internal static void WriteAllText(string path, string text)
        {
            string tmp = path + ".tmp";
            System.IO.File.WriteAllText(tmp, text);
            System.IO.File.Move(tmp, path, true);
        }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>Typed key/value settings; kept in memory, written to the store folder by Save().</summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly object sync = new object();
        private static IsolatedStorageSettings app;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly string path;

        private IsolatedStorageSettings(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var entry in JsonNode.Parse(File.ReadAllText(path)).AsObject())
            {
                string typeName = (string)entry.Value["type"];
                values[entry.Key] = typeName == null ? null : entry.Value["value"].Deserialize(Type.GetType(typeName, true));
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (sync) return app ??= new IsolatedStorageSettings(WindowsPhone.Host.Store.MapPath(FileName));
            }
        }

        /// <summary>A missing key throws KeyNotFoundException, as on the phone.</summary>
        public object this[string key]
        {
            get { lock (sync) return values[key]; }
            set { lock (sync) values[key] = value; }
        }

        public void Save()
        {
            lock (sync)
            {
                var root = new JsonObject();
                foreach (var kv in values)
                {
                    Type t = kv.Value?.GetType();
                    root[kv.Key] = new JsonObject
                    {
                        ["type"] = t == null ? null : (t.Assembly == typeof(object).Assembly ? t.FullName : t.AssemblyQualifiedName),
                        ["value"] = t == null ? null : JsonSerializer.SerializeToNode(kv.Value, t),
                    };
                }
                WindowsPhone.Host.Store.WriteAllText(path, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            }
        }
    }
}
