// Stand-in for LINQ to SQL on the phone (System.Data.Linq, .Mapping, .SqlClient; Microsoft.Phone.Data.Linq): a JSON file of the mapped columns in isolated storage.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.Data.Linq.Mapping
{
    /// <summary>
    /// This attribute takes no Name, unlike the library's TableAttribute, so MetaTable.Of always
    /// names the table after the class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        /// <summary>
        /// DbType is never read here: each column is stored as the JSON of its member's type, while
        /// LINQ to SQL uses DbType for the column's type when CreateDatabase builds the table.
        /// </summary>
        public string DbType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public bool CanBeNull { get; set; } = true;
        public AutoSync AutoSync { get; set; }
    }

    /// <summary>
    /// This enum holds only Default and OnInsert, where System.Data.Linq.Mapping.AutoSync also has
    /// Always, Never and OnUpdate, so OnInsert is 1 here but 3 in the library.
    /// </summary>
    public enum AutoSync { Default, OnInsert }
}

namespace System.Data.Linq.SqlClient
{
    // The app names this namespace in its usings only.
    internal static class NamespaceAnchor { }
}

namespace Microsoft.Phone.Data.Linq
{
    // The app names this namespace in its usings only.
    internal static class NamespaceAnchor { }
}

namespace System.Data.Linq
{
    using System.Data.Linq.Mapping;

    /// <summary>
    /// A database is a JSON file: { table: { "NextId": n, "Rows": [ { column: value } ] } }. One
    /// DbFile per path is shared by every DataContext on it; its lock guards the file, the rows and
    /// each context's own state, so a reply thread and the UI thread may both use the database.
    /// </summary>
    internal sealed class DbFile
    {
        internal sealed class TableData
        {
            public long NextId;
            public List<Dictionary<string, JsonElement>> Rows = new List<Dictionary<string, JsonElement>>();
        }

        private static readonly Dictionary<string, DbFile> files = new Dictionary<string, DbFile>();
        public readonly object Sync = new object();
        public readonly string Path;
        private Dictionary<string, TableData> tables;
        private DateTime stamp;

        private DbFile(string path) { Path = path; }

        public static DbFile For(string path)
        {
            lock (files)
            {
                if (!files.TryGetValue(path, out var f)) files[path] = f = new DbFile(path);
                return f;
            }
        }

        public bool Exists => File.Exists(Path);

        /// <summary>The table's rows, read again when the file changed since last read or written. Call under Sync.</summary>
        public TableData Table(string name)
        {
            if (!File.Exists(Path))
                throw new InvalidOperationException("The database file cannot be found. Check the path to the database. [ Data Source = " + Path + " ]");
            if (tables == null || File.GetLastWriteTimeUtc(Path) != stamp) Load();
            if (!tables.TryGetValue(name, out var t)) tables[name] = t = new TableData();
            return t;
        }

        private void Load()
        {
            tables = new Dictionary<string, TableData>();
            stamp = File.GetLastWriteTimeUtc(Path);
            var doc = JsonSerializer.Deserialize<Dictionary<string, TableData>>(File.ReadAllText(Path), Options);
            foreach (var kv in doc ?? new Dictionary<string, TableData>()) tables[kv.Key] = kv.Value;
        }

        public void Create(IEnumerable<string> tableNames)
        {
            if (File.Exists(Path)) throw new InvalidOperationException("Database already exists: " + Path);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            tables = tableNames.ToDictionary(n => n, n => new TableData());
            Save();
        }

        public void Save()
        {
            WindowsPhone.Host.Store.WriteAllText(Path, JsonSerializer.Serialize(tables, Options));
            stamp = File.GetLastWriteTimeUtc(Path);
        }

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
    }

    /// <summary>How an entity class maps to a table: its [Table] class name and [Column] members.</summary>
    internal sealed class MetaTable
    {
        internal sealed class Col
        {
            public string Name;
            public Type Type;
            public ColumnAttribute Attr;
            public Func<object, object> Get;
            public Action<object, object> Set;
        }

        private static readonly Dictionary<Type, MetaTable> cache = new Dictionary<Type, MetaTable>();
        public string Name;
        public Type Type;
        public List<Col> Columns = new List<Col>();
        public Col Key;

        public static MetaTable Of(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var m)) return m;
                if (type.GetCustomAttribute<TableAttribute>(true) == null)
                    throw new InvalidOperationException("Type '" + type.FullName + "' is not mapped as a Table.");
                m = new MetaTable { Name = type.Name, Type = type };
                foreach (var member in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attr = member.GetCustomAttribute<ColumnAttribute>(true);
                    if (attr == null) continue;
                    var col = new Col { Name = member.Name, Attr = attr };
                    if (member is PropertyInfo p) { col.Type = p.PropertyType; col.Get = p.GetValue; col.Set = p.SetValue; }
                    else if (member is FieldInfo f) { col.Type = f.FieldType; col.Get = f.GetValue; col.Set = f.SetValue; }
                    else continue;
                    m.Columns.Add(col);
                    if (attr.IsPrimaryKey) m.Key = col;
                }
                return cache[type] = m;
            }
        }

        public Dictionary<string, JsonElement> ToRow(object entity) =>
            Columns.ToDictionary(c => c.Name, c => JsonSerializer.SerializeToElement(c.Get(entity), c.Type));

        public object FromRow(Dictionary<string, JsonElement> row)
        {
            object e = Activator.CreateInstance(Type, true);
            foreach (var c in Columns)
                if (row.TryGetValue(c.Name, out var v)) c.Set(e, v.Deserialize(c.Type));
            return e;
        }

        public string KeyOf(Dictionary<string, JsonElement> row) =>
            Key != null && row.TryGetValue(Key.Name, out var v) ? v.GetRawText() : null;

        public string KeyOf(object entity) =>
            Key == null ? null : JsonSerializer.SerializeToElement(Key.Get(entity), Key.Type).GetRawText();
    }

    public class DataContext : IDisposable
    {
        private sealed class Tracked
        {
            public object Entity;
            public Dictionary<string, JsonElement> Original;
        }

        internal readonly DbFile Db;
        private readonly Dictionary<Type, object> tables = new Dictionary<Type, object>();
        // Per table name: key -> the object this context handed out for that row (identity map).
        private readonly Dictionary<string, Dictionary<string, Tracked>> loaded = new Dictionary<string, Dictionary<string, Tracked>>();
        private readonly List<object> inserts = new List<object>();
        private readonly List<object> deletes = new List<object>();
        private bool disposed;

        /// <summary>Accepts "isostore:/X.sdf" or "Data Source=isostore:/X.sdf[;...]".</summary>
        public DataContext(string connectionString)
        {
            string source = connectionString;
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    source = part.Substring(eq + 1).Trim().Trim('\'', '"');
            }
            Db = DbFile.For(WindowsPhone.Host.Store.MapPath(source));
            for (Type t = GetType(); t != typeof(DataContext); t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var f in t.GetFields(flags))
                    if (IsTable(f.FieldType)) f.SetValue(this, GetTable(f.FieldType.GetGenericArguments()[0]));
            }
        }

        private static bool IsTable(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Table<>);

        private object GetTable(Type entity)
        {
            lock (tables)
            {
                if (!tables.TryGetValue(entity, out var t))
                    tables[entity] = t = Activator.CreateInstance(typeof(Table<>).MakeGenericType(entity), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this }, null);
                return t;
            }
        }

        public bool DatabaseExists()
        {
            CheckDisposed();
            return Db.Exists;
        }

        public void CreateDatabase()
        {
            CheckDisposed();
            lock (Db.Sync) Db.Create(tables.Keys.Select(t => MetaTable.Of(t).Name));
        }

        private void CheckDisposed()
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name, "DataContext accessed after Dispose.");
        }

        /// <summary>The table's current rows as this context's objects (the same object for the same key). Call under Db.Sync.</summary>
        internal List<T> Read<T>(MetaTable meta)
        {
            CheckDisposed();
            var data = Db.Table(meta.Name);
            if (!loaded.TryGetValue(meta.Name, out var map)) loaded[meta.Name] = map = new Dictionary<string, Tracked>();
            var result = new List<T>(data.Rows.Count);
            foreach (var row in data.Rows)
            {
                string key = meta.KeyOf(row);
                if (key == null) { result.Add((T)meta.FromRow(row)); continue; }
                if (!map.TryGetValue(key, out var tr))
                    map[key] = tr = new Tracked { Entity = meta.FromRow(row), Original = row };
                result.Add((T)tr.Entity);
            }
            return result;
        }

        internal void Insert(object entity)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));
            lock (Db.Sync)
            {
                CheckDisposed();
                if (deletes.Remove(entity)) return;
                if (!inserts.Contains(entity)) inserts.Add(entity);
            }
        }

        internal void Delete(object entity)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));
            lock (Db.Sync)
            {
                CheckDisposed();
                if (inserts.Remove(entity)) return;
                // Any object is queued for deletion here, while LINQ to SQL throws
                // InvalidOperationException when DeleteOnSubmit gets an entity the context has not
                // attached.
                if (!deletes.Contains(entity)) deletes.Add(entity);
            }
        }

        /// <summary>Deletes, then saves changed columns of loaded rows, then inserts (identity keys assigned), and writes the file.</summary>
        public void SubmitChanges()
        {
            lock (Db.Sync)
            {
                CheckDisposed();
                foreach (object e in deletes)
                {
                    var meta = MetaTable.Of(e.GetType());
                    var data = Db.Table(meta.Name);
                    string key = meta.KeyOf(e);
                    if (key != null)
                    {
                        data.Rows.RemoveAll(r => meta.KeyOf(r) == key);
                        if (loaded.TryGetValue(meta.Name, out var map)) map.Remove(key);
                    }
                    else
                    {
                        string text = JsonSerializer.Serialize(meta.ToRow(e));
                        int i = data.Rows.FindIndex(r => JsonSerializer.Serialize(r) == text);
                        if (i >= 0) data.Rows.RemoveAt(i);
                    }
                }
                foreach (var map in loaded)
                {
                    foreach (var kv in map.Value)
                    {
                        var meta = MetaTable.Of(kv.Value.Entity.GetType());
                        var now = meta.ToRow(kv.Value.Entity);
                        if (now.All(c => kv.Value.Original.TryGetValue(c.Key, out var o) && o.GetRawText() == c.Value.GetRawText())) continue;
                        var rows = Db.Table(meta.Name).Rows;
                        int i = rows.FindIndex(r => meta.KeyOf(r) == kv.Key);
                        // A changed row replaces the stored one with no check that the stored row
                        // still matches Original, and a row that is no longer found is passed
                        // over, where LINQ to SQL's default update checks raise
                        // ChangeConflictException (row not found or changed).
                        if (i >= 0) rows[i] = now;
                        kv.Value.Original = now;
                    }
                }
                foreach (object e in inserts)
                {
                    var meta = MetaTable.Of(e.GetType());
                    var data = Db.Table(meta.Name);
                    foreach (var c in meta.Columns.Where(c => c.Attr.IsDbGenerated))
                    {
                        if (data.NextId == 0)
                            data.NextId = data.Rows.Select(r => r.TryGetValue(c.Name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0).DefaultIfEmpty(0).Max();
                        data.NextId++;
                        c.Set(e, Convert.ChangeType(data.NextId, Nullable.GetUnderlyingType(c.Type) ?? c.Type));
                    }
                    var row = meta.ToRow(e);
                    data.Rows.Add(row);
                    string key = meta.KeyOf(row);
                    if (key != null)
                    {
                        if (!loaded.TryGetValue(meta.Name, out var map)) loaded[meta.Name] = map = new Dictionary<string, Tracked>();
                        map[key] = new Tracked { Entity = e, Original = row };
                    }
                }
                inserts.Clear();
                deletes.Clear();
                Db.Save();
            }
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    /// <summary>
    /// Runs a table's queries with LINQ to objects, as SQL runs them where the two differ: there
    /// string.Substring(start, length) is SUBSTRING, which gives what there is instead of throwing
    /// past the end of the string.
    /// </summary>
    internal sealed class SqlQueryProvider : ExpressionVisitor, IQueryProvider
    {
        private sealed class Query<T> : IOrderedQueryable<T>
        {
            private readonly SqlQueryProvider provider;
            public Query(SqlQueryProvider provider, Expression expression) { this.provider = provider; Expression = expression; }
            public Type ElementType => typeof(T);
            public Expression Expression { get; }
            public IQueryProvider Provider => provider;
            public IEnumerator<T> GetEnumerator() => provider.inner.CreateQuery<T>(provider.Visit(Expression)).GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private static readonly MethodInfo Substring = typeof(string).GetMethod("Substring", new[] { typeof(int), typeof(int) });
        private readonly IQueryProvider inner;

        public SqlQueryProvider(IQueryProvider inner) { this.inner = inner; }

        public IQueryable CreateQuery(Expression expression) => inner.CreateQuery(Visit(expression));
        public IQueryable<T> CreateQuery<T>(Expression expression) => new Query<T>(this, expression);
        public object Execute(Expression expression) => inner.Execute(Visit(expression));
        public T Execute<T>(Expression expression) => inner.Execute<T>(Visit(expression));

        protected override Expression VisitMethodCall(MethodCallExpression node) => node.Method != Substring ? base.VisitMethodCall(node)
            : Expression.Call(typeof(SqlQueryProvider).GetMethod(nameof(SqlSubstring)), Visit(node.Object), Visit(node.Arguments[0]), Visit(node.Arguments[1]));

        public static string SqlSubstring(string s, int start, int length) =>
            s?.Substring(Math.Min(start, s.Length), Math.Max(0, Math.Min(length, s.Length - Math.Min(start, s.Length))));
    }

    /// <summary>A table of the database: IQueryable over its current rows (LINQ to objects), plus the changes to submit.</summary>
    public sealed class Table<TEntity> : IQueryable<TEntity> where TEntity : class
    {
        private readonly DataContext context;
        private readonly MetaTable meta;
        private readonly IQueryProvider provider;

        internal Table(DataContext context)
        {
            this.context = context;
            meta = MetaTable.Of(typeof(TEntity));
            // LINQ to objects over the live rows: each run of a query enumerates the table anew.
            var query = new EnumerableQuery<TEntity>(Live());
            Expression = Expression.Constant(query);
            provider = new SqlQueryProvider(query);
        }

        private IEnumerable<TEntity> Live()
        {
            foreach (var e in this) yield return e;
        }

        public Type ElementType => typeof(TEntity);
        public Expression Expression { get; }
        public IQueryProvider Provider => provider;

        public IEnumerator<TEntity> GetEnumerator()
        {
            List<TEntity> rows;
            lock (context.Db.Sync) rows = context.Read<TEntity>(meta);
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void InsertOnSubmit(TEntity entity) => context.Insert(entity);

        public void InsertAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            if (entities == null) throw new ArgumentNullException(nameof(entities));
            foreach (var e in entities.ToList()) context.Insert(e);
        }

        public void DeleteOnSubmit(TEntity entity) => context.Delete(entity);

        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            if (entities == null) throw new ArgumentNullException(nameof(entities));
            foreach (var e in entities.ToList()) context.Delete(e);
        }
    }
}
