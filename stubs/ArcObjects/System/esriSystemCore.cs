// Stand-in for ArcObjects (ESRI.ArcGIS.esriSystem): cloning, names, property sets, arrays and UIDs.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IClone
    {
        IClone Clone();
        bool IsEqual(IClone other);
    }

    public interface IName
    {
        object Open();
    }

    public interface IPropertySet
    {
        object GetProperty(string name);
        void SetProperty(string name, object value);
    }

    public class PropertySetClass : IPropertySet
    {
        private readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();
        int Find(string name) => items.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
        public object GetProperty(string name)
        {
            int i = Find(name);
            if (i < 0) throw new COMException("Property not found: " + name);
            return items[i].Value;
        }
        public void SetProperty(string name, object value)
        {
            int i = Find(name);
            if (i < 0) items.Add(new KeyValuePair<string, object>(name, value));
            else items[i] = new KeyValuePair<string, object>(items[i].Key, value);
        }
    }

    public interface IUID
    {
        object Value { get; set; }
    }

    [ComImport, Guid("78FF7FA1-FB2F-11D1-94A2-080009EEBECB"), CoClass(typeof(UIDClass))]
    public interface UID : IUID { }

    public class UIDClass : UID
    {
        /// <summary>
        /// Any object is stored as given, with no lookup, whereas ArcObjects resolves a GUID or
        /// ProgID string set on a UID.
        /// </summary>
        public object Value { get; set; }
    }

    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object unk);
        void RemoveAll();
    }

    public class ArrayClass : IArray
    {
        private readonly List<object> items = new List<object>();
        public int Count => items.Count;
        public object get_Element(int index) => items[index];
        public void Add(object unk) { items.Add(unk); }
        public void RemoveAll() { items.Clear(); }
    }
}
