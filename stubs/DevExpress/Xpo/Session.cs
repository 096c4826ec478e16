// Stand-in for DevExpress XPO's sessions and data layer: an in-memory data store in place of the
// SQL Server database, which can't be had here. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo
{
    public interface IDataLayer
    {
    }

    public static class XpoDefault
    {
        /// <summary>
        /// The layer that new Session and UnitOfWork objects use.
        /// </summary>
        public static IDataLayer DataLayer { get; set; }

        /// <summary>
        /// Gives a new, empty in-memory layer; the connection string is not used.
        /// </summary>
        public static IDataLayer GetDataLayer(string connectionString, AutoCreateOption autoCreateOption)
        {
            return new InMemoryDataLayer();
        }
    }

    /// <summary>
    /// The committed records: per class, Oid to persistent member values, a reference kept by its
    /// Oid. Every access locks the layer, since syncs commit from worker threads.
    /// </summary>
    internal class InMemoryDataLayer : IDataLayer
    {
        private readonly Dictionary<Type, Dictionary<int, Dictionary<string, object>>> _tables =
            new Dictionary<Type, Dictionary<int, Dictionary<string, object>>>();
        private int _lastOid;

        public Dictionary<int, Dictionary<string, object>> Table(Type type)
        {
            if (!_tables.TryGetValue(type, out var table))
            {
                _tables[type] = table = new Dictionary<int, Dictionary<string, object>>();
            }
            return table;
        }

        public int NextOid() => ++_lastOid;
    }

    /// <summary>
    /// Holds its own copies of the committed objects, one per Oid. A plain Session writes an object
    /// when it is saved and deletes it at once.
    /// </summary>
    public class Session : IDisposable
    {
        internal readonly InMemoryDataLayer Layer;
        internal bool Loading;
        private readonly Dictionary<Tuple<Type, int>, XPObject> _objects = new Dictionary<Tuple<Type, int>, XPObject>();

        public Session()
        {
            Layer = (InMemoryDataLayer)XpoDefault.DataLayer;
        }

        /// <summary>
        /// The committed objects of T, as this session's copies.
        /// </summary>
        public IQueryable<T> Query<T>() where T : XPObject
        {
            lock (Layer)
            {
                return Layer.Table(typeof(T)).Keys.ToList().Select(oid => (T)GetObject(typeof(T), oid)).ToList().AsQueryable();
            }
        }

        public virtual void Save(XPObject obj)
        {
            Write(obj);
        }

        public virtual void Delete(XPObject obj)
        {
            Remove(obj);
        }

        internal virtual void MarkChanged(XPObject obj)
        {
        }

        internal static IEnumerable<PropertyInfo> PersistentProperties(Type type)
        {
            return type.GetProperties().Where(p => p.CanRead && p.GetSetMethod() != null && !p.IsDefined(typeof(NonPersistentAttribute), true));
        }

        /// <summary>
        /// Drops this session's copies of the committed objects.
        /// </summary>
        public void Dispose()
        {
            lock (Layer)
            {
                _objects.Clear();
            }
        }

        internal void Reload(XPObject obj)
        {
            lock (Layer)
            {
                if (Layer.Table(obj.GetType()).TryGetValue(obj.Oid, out var record))
                {
                    Read(obj, record);
                }
            }
        }

        protected void Write(XPObject obj)
        {
            lock (Layer)
            {
                if (obj.Oid < 0)
                {
                    obj.Oid = Layer.NextOid();
                    _objects[Tuple.Create(obj.GetType(), obj.Oid)] = obj;
                }
                Layer.Table(obj.GetType())[obj.Oid] = PersistentProperties(obj.GetType()).ToDictionary(p => p.Name, p =>
                {
                    var value = p.GetValue(obj);
                    return value is XPObject reference ? reference.Oid : value;
                });
            }
        }

        protected void Remove(XPObject obj)
        {
            lock (Layer)
            {
                Layer.Table(obj.GetType()).Remove(obj.Oid);
                _objects.Remove(Tuple.Create(obj.GetType(), obj.Oid));
            }
        }

        private XPObject GetObject(Type type, int oid)
        {
            var key = Tuple.Create(type, oid);
            if (_objects.TryGetValue(key, out var obj) || !Layer.Table(type).TryGetValue(oid, out var record))
            {
                return obj;
            }

            WhileLoading(() =>
            {
                _objects[key] = obj = (XPObject)Activator.CreateInstance(type, this);
                obj.Oid = oid;
                Read(obj, record);
            });
            return obj;
        }

        private void Read(XPObject obj, Dictionary<string, object> record)
        {
            WhileLoading(() =>
            {
                foreach (var property in PersistentProperties(obj.GetType()))
                {
                    var value = record[property.Name];
                    property.SetValue(obj, typeof(XPObject).IsAssignableFrom(property.PropertyType) && value != null
                        ? GetObject(property.PropertyType, (int)value)
                        : value);
                }
            });
        }

        /// <summary>
        /// Objects made or filled while loading are neither new nor changed.
        /// </summary>
        private void WhileLoading(Action action)
        {
            var loading = Loading;
            Loading = true;
            try
            {
                action();
            }
            finally
            {
                Loading = loading;
            }
        }
    }

    /// <summary>
    /// Keeps every new, changed and deleted object until CommitChanges writes them together.
    /// </summary>
    public class UnitOfWork : Session
    {
        private readonly HashSet<XPObject> _changed = new HashSet<XPObject>();
        private readonly HashSet<XPObject> _deleted = new HashSet<XPObject>();

        public override void Save(XPObject obj)
        {
            MarkChanged(obj);
        }

        public override void Delete(XPObject obj)
        {
            lock (Layer)
            {
                _deleted.Add(obj);
            }
        }

        internal override void MarkChanged(XPObject obj)
        {
            lock (Layer)
            {
                _changed.Add(obj);
            }
        }

        public void CommitChanges()
        {
            lock (Layer)
            {
                foreach (var obj in _changed.Except(_deleted))
                {
                    Write(obj);
                }
                foreach (var obj in _deleted)
                {
                    Remove(obj);
                }
                _changed.Clear();
                _deleted.Clear();
            }
        }

        public Task CommitChangesAsync()
        {
            CommitChanges();
            return Task.CompletedTask;
        }
    }

    public static class QueryableExtensions
    {
        public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            return Task.FromResult(source.FirstOrDefault(predicate));
        }

        public static Task<bool> AnyAsync<T>(this IQueryable<T> source, Expression<Func<T, bool>> predicate)
        {
            return Task.FromResult(source.Any(predicate));
        }
    }
}
