using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>Shared parts of the property-grid editors: a modal property grid and a drop-down list.</summary>
    internal static class EditorHelper
    {
        /// <summary>Creates a value of the edited property's type when <paramref name="value"/> is null.</summary>
        public static object Ensure(ITypeDescriptorContext context, object value)
        {
            if (value != null) return value;
            Type t = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.PropertyType : null;
            return t != null && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
        }

        /// <summary>Edits the object's public properties in a modal property grid; returns the object.</summary>
        public static object EditInGrid(IServiceProvider provider, object value, string title)
        {
            if (value == null) return null;
            using (Form form = new Form())
            {
                form.Text = title;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Width = 420; form.Height = 360;
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = value, ToolbarVisible = false };
                Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                IWindowsFormsEditorService svc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (svc != null) svc.ShowDialog(form); else form.ShowDialog();
            }
            return value;
        }

        /// <summary>Lets the user pick one of <paramref name="items"/> in a drop-down list; returns the pick or <paramref name="current"/>.</summary>
        public static object PickFromList(IServiceProvider provider, IList items, object current, Func<object, string> text)
        {
            IWindowsFormsEditorService svc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (svc == null || items.Count == 0) return current;
            ListBox list = new ListBox { BorderStyle = BorderStyle.None, IntegralHeight = true, Height = Math.Min(items.Count, 12) * 16 + 4 };
            foreach (object o in items)
            {
                list.Items.Add(new Item { Value = o, Text = text(o) });
                if (Equals(o, current)) list.SelectedIndex = list.Items.Count - 1;
            }
            list.Click += delegate { svc.CloseDropDown(); };
            svc.DropDownControl(list);
            Item picked = list.SelectedItem as Item;
            return picked != null ? picked.Value : current;
        }

        /// <summary>Sets a public property of <paramref name="target"/> by name.</summary>
        public static void SetProperty(object target, string name, object value)
        {
            PropertyInfo p = target == null ? null : target.GetType().GetProperty(name);
            if (p != null && p.CanWrite) p.SetValue(target, value, null);
        }

        public static object GetProperty(object target, string name)
        {
            PropertyInfo p = target == null ? null : target.GetType().GetProperty(name);
            return p != null && p.CanRead ? p.GetValue(target, null) : null;
        }

        private class Item
        {
            public object Value;
            public string Text;
            public override string ToString() { return Text; }
        }
    }

    /// <summary>Property-grid editor of a geographic coordinate system object: picks its datum (property GcsType) from a list.</summary>
    public class GCSUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.DropDown; }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object gcs = EditorHelper.Ensure(context, value);
            if (gcs == null) return value;
            object current = EditorHelper.GetProperty(gcs, "GcsType");
            ArrayList items = new ArrayList();
            foreach (enumDatum d in new[] { enumDatum.enumBEIJING1954, enumDatum.enumXIAN1980, enumDatum.enumCGCS2000, enumDatum.enumCUSTOM }) items.Add(d);
            object picked = EditorHelper.PickFromList(provider, items, current, o => EnumMapHelper.GetStringFromEnum((Enum)o));
            if (Equals(picked, current) && value != null) return value;
            object result = Activator.CreateInstance(gcs.GetType());
            EditorHelper.SetProperty(result, "GcsType", picked);
            return result;
        }
    }

    /// <summary>Shows an industry dictionary entry by its name (DicName).</summary>
    public class DicManagerConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && !(value is string))
                return Convert.ToString(EditorHelper.GetProperty(value, "DicName")) ?? string.Empty;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Edits an industry dictionary entry (number, key, name) in a property grid.</summary>
    public class DicManagerUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return EditorHelper.EditInGrid(provider, EditorHelper.Ensure(context, value), "行业词典");
        }
    }

    /// <summary>A dictionary input given by a word-list text file.</summary>
    [Serializable]
    public class DicInfoInput
    {
        public string TxtPath { get; set; }
    }
}
