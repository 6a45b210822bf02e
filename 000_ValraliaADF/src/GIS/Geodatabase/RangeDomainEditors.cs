using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Valralia.ADF.GIS.Geodatabase
{
    /// <summary>Shows a range-domain expression (its condition list LstCondition) as text: the conditions joined by "; ".</summary>
    public class RangeDomainExpConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                IEnumerable list = value == null ? null : value.GetType().GetProperty("LstCondition")?.GetValue(value, null) as IEnumerable;
                if (list == null) return string.Empty;
                StringBuilder sb = new StringBuilder();
                foreach (object o in list)
                {
                    if (sb.Length > 0) sb.Append("; ");
                    sb.Append(o);
                }
                return sb.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Edits the conditions of a range-domain expression: text conditions one a line, other conditions in a property grid.</summary>
    public class RangeDomainExpUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Type t = value != null ? value.GetType() : context?.PropertyDescriptor?.PropertyType;
            var prop = t == null ? null : t.GetProperty("LstCondition");
            if (prop == null) return value;
            object target = value ?? Activator.CreateInstance(t);
            ArrayList current = prop.GetValue(target, null) as ArrayList ?? new ArrayList();
            foreach (object o in current)
            {
                if (o is string) continue;
                // Conditions of another kind: edit the object's properties as they are.
                using (Form f = new Form { Text = "值域条件", Width = 400, Height = 300, StartPosition = FormStartPosition.CenterParent })
                {
                    f.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = target });
                    f.ShowDialog();
                }
                return target;
            }
            using (Form form = new Form())
            {
                form.Text = "值域条件";
                form.StartPosition = FormStartPosition.CenterParent;
                form.Width = 400; form.Height = 300;
                TextBox box = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
                StringBuilder sb = new StringBuilder();
                foreach (object o in current) sb.AppendLine(Convert.ToString(o));
                box.Text = sb.ToString();
                Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(box);
                form.Controls.Add(ok);
                IWindowsFormsEditorService svc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                DialogResult r = svc != null ? svc.ShowDialog(form) : form.ShowDialog();
                if (r != DialogResult.OK) return value;
                ArrayList lines = new ArrayList();
                foreach (string line in box.Lines) if (line.Trim().Length > 0) lines.Add(line.Trim());
                object result = Activator.CreateInstance(t);
                prop.SetValue(result, lines, null);
                return result;
            }
        }
    }
}
