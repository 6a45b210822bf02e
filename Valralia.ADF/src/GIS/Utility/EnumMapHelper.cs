using System;
using System.ComponentModel;
using System.Reflection;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>Maps enum values to their display text ([Description]) and back.</summary>
    public static class EnumMapHelper
    {
        /// <summary>The [Description] text of the value (the first member of that value that has one), else its name.</summary>
        public static string GetStringFromEnum(Enum value)
        {
            if (value == null) return string.Empty;
            Type t = value.GetType();
            string name = null;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!Equals(f.GetValue(null), value)) continue;
                if (name == null) name = f.Name;
                var d = (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
                if (d != null) return d.Description;
            }
            return name ?? value.ToString();
        }

        /// <summary>The member whose display text or name is <paramref name="text"/> (case ignored); default(T) when none.</summary>
        public static T GetEnumFromString<T>(string text)
        {
            Type t = typeof(T);
            if (!t.IsEnum || text == null) return default(T);
            string s = text.Trim();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var d = (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
                if (d != null && string.Equals(d.Description, s, StringComparison.OrdinalIgnoreCase)) return (T)f.GetValue(null);
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                if (string.Equals(f.Name, s, StringComparison.OrdinalIgnoreCase)) return (T)f.GetValue(null);
            int n;
            if (int.TryParse(s, out n)) return (T)Enum.ToObject(t, n);
            return default(T);
        }
    }
}
