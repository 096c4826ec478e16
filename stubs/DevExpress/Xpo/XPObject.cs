// Stand-in for DevExpress XPO's persistent object, collection and mapping attributes. Only the
// members the program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo
{
    /// <summary>
    /// A persistent object: its persistent members are the public read/write properties not marked
    /// [NonPersistent]. Oid is given at the first save; until then it is negative.
    /// </summary>
    public abstract class XPObject : IEditableObject
    {
        private Dictionary<string, object> _editValues;

        public int Oid { get; internal set; } = -1;

        public Session Session { get; }

        protected XPObject(Session session)
        {
            Session = session;
            if (!session.Loading)
            {
                session.MarkChanged(this);
                AfterConstruction();
            }
        }

        public virtual void AfterConstruction()
        {
        }

        protected void SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            propertyValueHolder = newValue;
            if (!Session.Loading)
            {
                Session.MarkChanged(this);
            }
        }

        /// <summary>
        /// The objects of T whose reference under the same Association name points at this object.
        /// </summary>
        protected XPCollection<T> GetCollection<T>(string propertyName) where T : XPObject
        {
            var association = GetType().GetProperty(propertyName).GetCustomAttribute<AssociationAttribute>().Name;
            var reference = typeof(T).GetProperties().First(p => p.GetCustomAttribute<AssociationAttribute>()?.Name == association);
            return new XPCollection<T>(Session, Session.Query<T>().Where(item => reference.GetValue(item) == this));
        }

        public void Save()
        {
            Session.Save(this);
        }

        public void Delete()
        {
            Session.Delete(this);
        }

        /// <summary>
        /// Reads the committed values again; non-persistent members keep theirs.
        /// </summary>
        public void Reload()
        {
            Session.Reload(this);
        }

        public void BeginEdit()
        {
            _editValues = Session.PersistentProperties(GetType()).ToDictionary(p => p.Name, p => p.GetValue(this));
        }

        /// <summary>
        /// Saves only an edit that BeginEdit began, so a grid's own calls on a row change save nothing.
        /// </summary>
        public void EndEdit()
        {
            if (_editValues != null)
            {
                _editValues = null;
                Save();
            }
        }

        public void CancelEdit()
        {
            if (_editValues != null)
            {
                foreach (var value in _editValues)
                {
                    GetType().GetProperty(value.Key).SetValue(this, value.Value);
                }
                _editValues = null;
            }
        }
    }

    /// <summary>
    /// The committed objects of T as a bindable list; a new item is made in the collection's session.
    /// </summary>
    public class XPCollection<T> : BindingList<T>, IDisposable where T : XPObject
    {
        public Session Session { get; }

        public XPCollection() : this(new Session())
        {
        }

        public XPCollection(Session session) : this(session, session.Query<T>())
        {
        }

        internal XPCollection(Session session, IEnumerable<T> items) : base(items.ToList())
        {
            Session = session;
            AllowNew = true;
        }

        protected override object AddNewCore()
        {
            var item = (T)Activator.CreateInstance(typeof(T), Session);
            Add(item);
            return item;
        }

        public void Dispose()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AssociationAttribute : Attribute
    {
        public AssociationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class IndexedAttribute : Attribute
    {
        public IndexedAttribute(string additionalFields)
        {
            AdditionalFields = additionalFields;
        }

        public string AdditionalFields { get; }
        public bool Unique { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnDefaultValueAttribute : Attribute
    {
        public ColumnDefaultValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NonPersistentAttribute : Attribute
    {
    }
}
