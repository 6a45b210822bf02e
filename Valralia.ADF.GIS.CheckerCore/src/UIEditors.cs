/*
 * Property-grid support for rule settings. The TextDisplayConverter family shows setting objects
 * as read-only text. The UITypeEditor classes change those objects through a drop-down list, a
 * drop-down text box edited line by line, an open-file dialog, or the modal selection forms. The
 * form-based editors find their data through CurrentDataObject and CurrentDataStruct. These prefer
 * the designer's current object and fall back to the running task. The list, file and form editors
 * return the value they were given when nothing is chosen or no data is available, so the grid
 * keeps the old setting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using Valralia.ADF.GIS.CheckerCore.DataModel.XmlMetaDataModel;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region 显示用的类型转换器

    /// <summary>属性表中把对象显示为一段文字（只读）</summary>
    public abstract class TextDisplayConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only conversion to string is added. With no ConvertFrom override, typed text is not
            // converted back, so these values can only change through an editor.
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Null values and null texts both display as empty.
                return value == null ? string.Empty : (Text(value) ?? string.Empty);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        protected abstract string Text(object value);
    }

    public class CheckClassConverter : TextDisplayConverter
    {
        /// <summary>
        /// Each subclass shows one member of its own type and falls back to ToString for any other
        /// object.
        /// </summary>
        protected override string Text(object value) { return value is CheckClass c ? c.Name : value.ToString(); }
    }

    public class CheckDatasetConverter : TextDisplayConverter
    {
        protected override string Text(object value) { return value is CheckDataset d ? d.Name : value.ToString(); }
    }

    public class CigTableConverter : TextDisplayConverter
    {
        protected override string Text(object value) { return value is CongigTable t ? t.TableName : value.ToString(); }
    }

    public class DbPathConvert : TextDisplayConverter
    {
        protected override string Text(object value) { return value is DbFilePath p ? p.FileFullPath : value.ToString(); }
    }

    public class DicManagerConverter : TextDisplayConverter
    {
        protected override string Text(object value) { return value is CheckDicManager m ? m.DicName : value.ToString(); }
    }

    public class OpenFileDlgConverter : TextDisplayConverter
    {
        /// <summary>
        /// Only the file name is shown, not the folder; a missing name shows as empty.
        /// </summary>
        protected override string Text(object value) { return value is OpenFileDlg d ? Path.GetFileName(d.FileName ?? string.Empty) : value.ToString(); }
    }

    public class SpatialReferenceConverter : TextDisplayConverter
    {
        /// <summary>
        /// Display relies entirely on the value's own ToString.
        /// </summary>
        protected override string Text(object value) { return value.ToString(); }
    }

    /// <summary>匹配对显示为“键:值,值;键:值”</summary>
    public class MathPairsConverter : TextDisplayConverter
    {
        protected override string Text(object value)
        {
            MatchPairs pairs = value as MatchPairs;
            if (pairs == null || pairs.CheckPairs == null) return string.Empty;
            List<string> parts = new List<string>();
            // Example: key A with values 1 and 2, plus key B with none, gives "A:1,2;B:".
            foreach (MatchPair p in pairs.CheckPairs) parts.Add(p.Key + ":" + string.Join(",", (p.MatchValue ?? new List<string>()).ToArray()));
            return string.Join(";", parts.ToArray());
        }
    }

    /// <summary>值域表达式显示为“(>=0,<100)”</summary>
    public class RangeDomainExpConverter : TextDisplayConverter
    {
        protected override string Text(object value)
        {
            RangeDomainExp exp = value as RangeDomainExp;
            if (exp == null || exp.LstCondition == null) return string.Empty;
            List<string> parts = new List<string>();
            foreach (object item in exp.LstCondition) parts.Add(item.ToString());
            // An empty condition list gives "()".
            return "(" + string.Join(",", parts.ToArray()) + ")";
        }
    }

    /// <summary>要素精度类型按 Description 显示和输入</summary>
    public class EnumQulityPrecisionConverter : EnumConverter
    {
        public EnumQulityPrecisionConverter() : base(typeof(enumQulityPrecision)) { }
        public EnumQulityPrecisionConverter(Type type) : base(type) { }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum e) return e.GetDescriptionText();
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s)
            {
                foreach (enumQulityPrecision p in Enum.GetValues(typeof(enumQulityPrecision)))
                {
                    // Typed text is accepted as either the description or the member name. Other
                    // text falls through to EnumConverter's own parsing.
                    if (p.GetDescriptionText() == s || p.ToString() == s) return p;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    #endregion

    #region 下拉列表编辑器

    /// <summary>下拉列表选择一个值的编辑器</summary>
    public abstract class ListDropDownEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService srv = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without the editor service, the value is returned unchanged.
            if (srv == null) return value;
            // A new list is built on every edit, so it reflects the current items.
            ListBox list = new ListBox { BorderStyle = BorderStyle.None, IntegralHeight = false, Height = 160 };
            foreach (EditorListItem item in Items(value))
            {
                list.Items.Add(item);
                // Equals tolerates null, so a null Current value simply preselects nothing.
                if (Equals(item.Value, Current(value))) list.SelectedItem = item;
            }
            // A click both selects and closes. DropDownControl blocks until the drop-down closes.
            list.Click += (s, e) => srv.CloseDropDown();
            srv.DropDownControl(list);
            // A drop-down closed with nothing selected keeps the old value. A preselected entry
            // left untouched still passes through ToValue.
            return list.SelectedItem == null ? value : ToValue(((EditorListItem)list.SelectedItem).Value, value);
        }

        /// <summary>可选的值</summary>
        protected abstract IEnumerable<EditorListItem> Items(object value);

        /// <summary>当前值在列表中对应的对象</summary>
        protected virtual object Current(object value) { return value; }

        /// <summary>由选中的对象得到新的属性值</summary>
        protected virtual object ToValue(object selected, object oldValue) { return selected; }

        protected static IEnumerable<EditorListItem> EnumItems(Type enumType)
        {
            // Each enum member is shown by its description text and carries the boxed member as
            // its value.
            foreach (Enum e in Enum.GetValues(enumType)) yield return new EditorListItem(e, e.GetDescriptionText());
        }
    }

    public class DatumUITypeEditor : ListDropDownEditor
    {
        protected override IEnumerable<EditorListItem> Items(object value) { return EnumItems(typeof(Rules.DatumType)); }
    }

    public class EnumQulityPrecisionUITypeEditor : ListDropDownEditor
    {
        protected override IEnumerable<EditorListItem> Items(object value) { return EnumItems(typeof(enumQulityPrecision)); }
    }

    /// <summary>地理坐标系的大地基准</summary>
    public class GCSUITypeEditor : ListDropDownEditor
    {
        protected override IEnumerable<EditorListItem> Items(object value) { return EnumItems(typeof(enumDatum)); }

        /// <summary>
        /// The property value is a GCSClass while the list holds datums, so the GcsType is what
        /// gets preselected.
        /// </summary>
        protected override object Current(object value) { return value is GCSClass g ? (object)g.GcsType : null; }

        protected override object ToValue(object selected, object oldValue)
        {
            // The existing GCSClass is changed in place and returned. A new one is made only when
            // the old value was not a GCSClass.
            GCSClass gcs = oldValue as GCSClass ?? new GCSClass();
            gcs.GcsType = (enumDatum)selected;
            return gcs;
        }
    }

    /// <summary>选择系统中的一个字典</summary>
    public class DicManagerUITypeEditor : ListDropDownEditor
    {
        protected override IEnumerable<EditorListItem> Items(object value)
        {
            // All dictionaries are queried each time the drop-down opens.
            foreach (CheckDicManager m in CheckDicManager.Select(string.Empty)) yield return new EditorListItem(m, m.DicName);
        }

        /// <summary>
        /// Returning null leaves no dictionary preselected.
        /// </summary>
        protected override object Current(object value) { return null; }
    }

    /// <summary>从当前元数据模型中选择一个元数据项</summary>
    public class CheckMetaFieldUITypeEditor : ListDropDownEditor
    {
        protected override IEnumerable<EditorListItem> Items(object value)
        {
            MetaDataModel model = MetaFieldsUITypeEditorBase.CurrentDataObject() == null ? null : MetaFieldsUITypeEditorBase.CurrentDataObject().CheckObject as MetaDataModel;
            // When no current data object supplies a model, the model of the field being edited is
            // used. With neither, the list is empty.
            if (model == null && value is CheckMetaField f) model = f.CheckDataModel;
            if (model == null) yield break;
            foreach (CheckMetaField field in model.Fields) yield return new EditorListItem(field, field.Name + " " + field.AliasName);
        }
    }

    #endregion

    #region 文本编辑器

    /// <summary>在下拉的多行文本框中按行编辑</summary>
    public abstract class LinesDropDownEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService srv = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (srv == null) return value;
            TextBox box = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Height = 160, AcceptsReturn = true };
            box.Lines = ToLines(value);
            srv.DropDownControl(box);
            // Closing the drop-down commits the edit, since there is no cancel path. Lines are
            // trimmed and blank ones dropped before FromLines.
            List<string> lines = new List<string>();
            foreach (string line in box.Lines) if (line.Trim().Length > 0) lines.Add(line.Trim());
            return FromLines(lines, value);
        }

        protected abstract string[] ToLines(object value);

        protected abstract object FromLines(List<string> lines, object oldValue);
    }

    /// <summary>每行一个匹配对：键=值1,值2</summary>
    public class MathPairsUITypeEditor : LinesDropDownEditor
    {
        protected override string[] ToLines(object value)
        {
            List<string> lines = new List<string>();
            if (value is MatchPairs pairs && pairs.CheckPairs != null)
            {
                foreach (MatchPair p in pairs.CheckPairs) lines.Add(p.Key + "=" + string.Join(",", (p.MatchValue ?? new List<string>()).ToArray()));
            }
            return lines.ToArray();
        }

        protected override object FromLines(List<string> lines, object oldValue)
        {
            // A new MatchPairs is built each time, so the old pairs are replaced rather than
            // merged. Duplicate keys stay as separate pairs.
            MatchPairs pairs = new MatchPairs();
            pairs.CheckPairs = new List<MatchPair>();
            foreach (string line in lines)
            {
                // Only the first '=' splits key from values. Example: "A = 1, 2，3" becomes key A
                // with values 1, 2 and 3, because both the ASCII and the full-width comma separate
                // values. A line with no '=' becomes a key with no values.
                int i = line.IndexOf('=');
                MatchPair p = new MatchPair();
                p.Key = (i < 0 ? line : line.Substring(0, i)).Trim();
                p.MatchValue = new List<string>();
                if (i >= 0)
                {
                    foreach (string v in line.Substring(i + 1).Split(',', '，')) if (v.Trim().Length > 0) p.MatchValue.Add(v.Trim());
                }
                pairs.CheckPairs.Add(p);
            }
            return pairs;
        }
    }

    /// <summary>每行一个条件：运算符（&gt; &gt;= &lt; &lt;= = !=）加数值，如 "&gt;=0"</summary>
    public class RangeDomainExpUITypeEditor : LinesDropDownEditor
    {
        /// <summary>
        /// Two-character operators come first, so "&gt;=5" is read as &gt;= and 5, not as &gt; and
        /// "=5".
        /// </summary>
        private static readonly string[] Operators = { ">=", "<=", "!=", ">", "<", "=" };

        protected override string[] ToLines(object value)
        {
            List<string> lines = new List<string>();
            if (value is RangeDomainExp exp && exp.LstCondition != null)
            {
                foreach (object item in exp.LstCondition) lines.Add(item.ToString());
            }
            return lines.ToArray();
        }

        protected override object FromLines(List<string> lines, object oldValue)
        {
            RangeDomainExp exp = new RangeDomainExp();
            exp.LstCondition = new ArrayList();
            foreach (string line in lines)
            {
                foreach (string op in Operators)
                {
                    // Lines that start with none of the operators are dropped. Otherwise the rest
                    // of the line, trimmed, becomes the value: "<= 10" gives value 10 with
                    // operator <=.
                    if (line.StartsWith(op))
                    {
                        exp.LstCondition.Add(new ItemInfoCur(line.Substring(op.Length).Trim(), op));
                        break;
                    }
                }
            }
            return exp;
        }
    }

    #endregion

    #region 文件选择编辑器

    /// <summary>用打开文件对话框选择文件</summary>
    public abstract class FileOpenEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Title = "选择文件", Filter = Filter })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // An exception from reading the chosen file is logged and the old value is
                        // kept, just as when the dialog is cancelled.
                        return FromFile(dlg.FileName, value);
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                    }
                }
            }
            return value;
        }

        protected abstract string Filter { get; }

        protected abstract object FromFile(string fileName, object oldValue);
    }

    public class DbFilePathUITypeEditor : FileOpenEditor
    {
        protected override string Filter { get { return "数据库文件(*.mdb)|*.mdb"; } }

        protected override object FromFile(string fileName, object oldValue)
        {
            // A new path object is built each time; the old value is not used.
            DbFilePath path = new DbFilePath();
            path.FileFullPath = fileName;
            return path;
        }
    }

    /// <summary>接合表（图幅索引）文件</summary>
    public class OpenIndexFileUITypeEditor : FileOpenEditor
    {
        protected override string Filter { get { return "接合表文件(*.shp;*.mdb)|*.shp;*.mdb|所有文件(*.*)|*.*"; } }

        protected override object FromFile(string fileName, object oldValue)
        {
            // As with the database path, the old value is replaced, not updated.
            OpenIndexFile file = new OpenIndexFile();
            file.FileName = fileName;
            return file;
        }
    }

    /// <summary>由 XML 元数据样例文件建立元数据模型：有子元素的元素为节点，其余为叶节点</summary>
    public class XmlMateDataModelTypeEditor : FileOpenEditor
    {
        protected override string Filter { get { return "XML文件(*.xml)|*.xml"; } }

        protected override object FromFile(string fileName, object oldValue)
        {
            XmlDocument doc = new XmlDocument();
            // The file is loaded before the model is touched, so unreadable XML leaves the old
            // model unchanged while the base editor logs the error.
            doc.Load(fileName);
            // An existing model is reused and only its root node is replaced.
            XmlMateDataModel model = oldValue as XmlMateDataModel ?? new XmlMateDataModel();
            XmlMateDataNode root = new XmlMateDataNode();
            // The root takes the document element's name. The root element's own text and all
            // attributes are not recorded.
            root.Name = doc.DocumentElement.Name;
            AddChildren(root, doc.DocumentElement);
            model.RootNode = root;
            return model;
        }

        private static void AddChildren(XmlMateDataNode node, XmlElement element)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                XmlElement e = child as XmlElement;
                // Text, comment and other non-element children are skipped.
                if (e == null) continue;
                bool hasElements = false;
                // An element with any child element becomes a node, and its own text is dropped.
                // Example: <a><b><c>1</c></b><d>2</d></a> gives root a holding node b, which holds
                // leaf c = 1, and root a also holds leaf d = 2.
                foreach (XmlNode c in e.ChildNodes) if (c is XmlElement) hasElements = true;
                if (hasElements)
                {
                    XmlMateDataNode sub = new XmlMateDataNode();
                    sub.Name = e.Name;
                    node.AddNode(sub);
                    AddChildren(sub, e);
                }
                else
                {
                    XmlMateDataLeafNode leaf = new XmlMateDataLeafNode();
                    leaf.Name = e.Name;
                    // An empty element becomes a leaf with an empty value.
                    leaf.Value = e.InnerText;
                    node.AddNode(leaf);
                }
            }
        }
    }

    #endregion

    #region 选择窗体编辑器

    /// <summary>从当前数据结构中选择要素类</summary>
    public class CheckClassUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Kept per editor instance and reused across edits until disposed. Init refills it each
        /// time.
        /// </summary>
        private FormLayersSelect form;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            CheckDataStruct dataStruct = MetaFieldsUITypeEditorBase.CurrentDataStruct();
            if (dataStruct == null) return value;
            if (form == null || form.IsDisposed) form = new FormLayersSelect();
            form.Init(dataStruct);
            form.MultSelect = false;
            form.SetSelectTables(value);
            // Init also lists tables. Choosing a table, or cancelling, returns the old value.
            if (form.ShowDialog() == DialogResult.OK && form.SelectedItem is CheckClass c) return c;
            return value;
        }
    }

    /// <summary>从当前数据结构中选择数据集</summary>
    public class CheckDatasetUITypeEditor : UITypeEditor
    {
        private FormLayersSelect form;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            CheckDataStruct dataStruct = MetaFieldsUITypeEditorBase.CurrentDataStruct();
            if (dataStruct == null) return value;
            if (form == null || form.IsDisposed) form = new FormLayersSelect();
            // InitDatasets replaces any layer entries left from earlier use of the shared form.
            form.InitDatasets(dataStruct);
            form.MultSelect = false;
            form.SetSelectTables(value);
            // Only a dataset choice is returned; cancelling keeps the old value.
            if (form.ShowDialog() == DialogResult.OK && form.SelectedItem is CheckDataset d) return d;
            return value;
        }
    }

    /// <summary>
    /// 选择元数据字段集合的编辑器基类（与 EnumValueCheckFieldsUITypeEditor 同样的取数据对象方式）。
    /// </summary>
    public abstract class MetaFieldsUITypeEditorBase : UITypeEditor
    {
        private FormEnumcheckFiledsSelect form;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>设计器的当前数据对象，没有时为运行任务方案的目录数据对象</summary>
        internal static GwDataObject CurrentDataObject()
        {
            // Each link of the chain is null-checked, so outside both the designer and a running
            // task this returns null.
            if (ApplicationUtility.CurrentDesigner != null && ApplicationUtility.CurrentDesigner.CurrentGwDataObject != null)
                return ApplicationUtility.CurrentDesigner.CurrentGwDataObject;
            if (ApplicationUtility.CurrentRuntime != null && ApplicationUtility.CurrentRuntime.CurrentTask != null && ApplicationUtility.CurrentRuntime.CurrentTask.Scheme != null)
                return ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject;
            return null;
        }

        /// <summary>设计器的当前数据结构，没有时为当前数据对象的数据结构</summary>
        internal static CheckDataStruct CurrentDataStruct()
        {
            // A designer structure is used even when the designer has no current data object.
            if (ApplicationUtility.CurrentDesigner != null && ApplicationUtility.CurrentDesigner.CurrentDataStruct != null)
                return ApplicationUtility.CurrentDesigner.CurrentDataStruct;
            GwDataObject dataObject = CurrentDataObject();
            return dataObject == null ? null : dataObject.CheckObject as CheckDataStruct;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            GwDataObject dataObject = CurrentDataObject();
            if (dataObject == null) return value;
            // A null or foreign value gets a new checker of the subclass's kind. An existing
            // checker is edited in place, so its check type, and its model when one is found, are
            // already updated even if the dialog is cancelled.
            CheckMetaFields checker = value as CheckMetaFields ?? CreateFields();
            if (form == null || form.IsDisposed) form = new FormEnumcheckFiledsSelect();
            form.InitObjects(CheckType(checker), dataObject, checker);
            // On OK, form.Fields is the same checker that went in, now holding the checked fields.
            return form.ShowDialog() == DialogResult.OK ? form.Fields : value;
        }

        protected abstract CheckMetaFields CreateFields();

        protected abstract enumFieldCollectionCheckType CheckType(CheckMetaFields checker);
    }

    public class CheckMetaFieldsUITypeEditor : MetaFieldsUITypeEditorBase
    {
        protected override CheckMetaFields CreateFields() { return new CheckMetaFields(); }
        /// <summary>
        /// Keeps the check type the checker already has. The other subclasses always open with one
        /// fixed type.
        /// </summary>
        protected override enumFieldCollectionCheckType CheckType(CheckMetaFields checker) { return checker.FieldCollectionCheckType; }
    }

    public class GivenValueCheckFieldsUITypeEditor : MetaFieldsUITypeEditorBase
    {
        protected override CheckMetaFields CreateFields() { return new GivenValueCheckFields(); }
        protected override enumFieldCollectionCheckType CheckType(CheckMetaFields checker) { return enumFieldCollectionCheckType.eunmSpecialValueCheck; }
    }

    public class RangeValueCheckFieldsUITypeEditor : MetaFieldsUITypeEditorBase
    {
        protected override CheckMetaFields CreateFields() { return new RangeValueCheckFields(); }
        protected override enumFieldCollectionCheckType CheckType(CheckMetaFields checker) { return enumFieldCollectionCheckType.enumRangeCheck; }
    }

    public class ValueTypeCheckFieldsUITypeEditor : MetaFieldsUITypeEditorBase
    {
        protected override CheckMetaFields CreateFields() { return new ValueTypeCheckFields(); }
        protected override enumFieldCollectionCheckType CheckType(CheckMetaFields checker) { return enumFieldCollectionCheckType.enumNumbericTypeCheck; }
    }

    #endregion
}

namespace Valralia.ADF.GIS.CheckerCore.UIEditor.TypeConverter
{
    /// <summary>字典条目显示为“编码 名称”</summary>
    public class DicDetailConvertor : TextDisplayConverter
    {
        /// <summary>
        /// Trim removes the separating space when the code or the name is empty.
        /// </summary>
        protected override string Text(object value) { return value is CheckDicDetail d ? (d.DicCode + " " + d.DicName).Trim() : value.ToString(); }
    }

    /// <summary>控制点配置文件显示为文件名</summary>
    public class ControlPointConfigFileConverter : TextDisplayConverter
    {
        /// <summary>
        /// Shows only the file name; a null path shows as empty.
        /// </summary>
        protected override string Text(object value) { return value is ControlPointConfigFile f ? Path.GetFileName(f.FileFullName ?? string.Empty) : value.ToString(); }
    }
}
