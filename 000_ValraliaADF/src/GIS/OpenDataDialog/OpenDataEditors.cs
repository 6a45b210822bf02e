using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Valralia.ADF.GIS.OpenDataDialog
{
    /// <summary>Property-grid editor of a datum/zone choice: a drop-down list of the enum's values, shown through the property's converter.</summary>
    public class DatumUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.DropDown; }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Type t = value != null ? value.GetType() : context?.PropertyDescriptor?.PropertyType;
            IWindowsFormsEditorService svc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (t == null || !t.IsEnum || svc == null) return value;
            TypeConverter conv = context?.PropertyDescriptor?.Converter ?? TypeDescriptor.GetConverter(t);
            ListBox list = new ListBox { BorderStyle = BorderStyle.None };
            ArrayList values = new ArrayList(Enum.GetValues(t));
            foreach (object v in values)
            {
                string text;
                try { text = conv.ConvertToString(context, v); } catch (Exception) { text = v.ToString(); }
                list.Items.Add(text);
                if (Equals(v, value)) list.SelectedIndex = list.Items.Count - 1;
            }
            list.Height = Math.Min(values.Count, 12) * list.ItemHeight + 4;
            list.Click += delegate { svc.CloseDropDown(); };
            svc.DropDownControl(list);
            return list.SelectedIndex >= 0 ? values[list.SelectedIndex] : value;
        }
    }

    /// <summary>Property-grid editor of an index file reference: picks a file and sets the object's FileName.</summary>
    public class OpenIndexFileUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Type t = value != null ? value.GetType() : context?.PropertyDescriptor?.PropertyType;
            PropertyInfo prop = t == null ? null : t.GetProperty("FileName");
            if (prop == null) return value;
            using (OpenFileDialog dlg = new OpenFileDialog { Title = "选择索引文件", Filter = "所有文件 (*.*)|*.*" })
            {
                string current = value == null ? null : prop.GetValue(value, null) as string;
                if (!string.IsNullOrEmpty(current)) dlg.FileName = current;
                if (dlg.ShowDialog() != DialogResult.OK) return value;
                object result = Activator.CreateInstance(t);
                prop.SetValue(result, dlg.FileName, null);
                return result;
            }
        }
    }
}
