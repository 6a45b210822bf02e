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
        string NameString { get; set; }
        object Open();
    }

    public interface IPropertySet
    {
        int Count { get; }
        object GetProperty(string name);
        void SetProperty(string name, object value);
        void GetProperties(object names, out object namesArray, out object valuesArray);
        bool IsEqual(IPropertySet propertySet);
    }

    public class PropertySetClass : IPropertySet
    {
        private readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();
        int Find(string name) => items.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
        public int Count => items.Count;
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
        public void GetProperties(object names, out object namesArray, out object valuesArray)
        {
            var ns = names is string s ? new[] { s } : names as string[] ?? new string[0];
            var vs = new object[ns.Length];
            for (int i = 0; i < ns.Length; i++) { int k = Find(ns[i]); vs[i] = k < 0 ? null : items[k].Value; }
            namesArray = ns; valuesArray = vs;
        }
        public bool IsEqual(IPropertySet propertySet)
        {
            if (propertySet == null || propertySet.Count != Count) return false;
            foreach (var p in items)
            {
                object v;
                try { v = propertySet.GetProperty(p.Key); } catch (COMException) { return false; }
                if (!Equals(v?.ToString(), p.Value?.ToString())) return false;
            }
            return true;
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
