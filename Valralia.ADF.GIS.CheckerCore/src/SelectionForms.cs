/*
 * Selection dialogs used by property editors and rule settings. Each dialog hands its main control
 * to SelectFormBase, which docks it to fill the window and adds the OK/Cancel bar from
 * FormHelper.OkCancel with OnOk as the callback. A subclass overrides OnOk to gather its result or
 * to keep the dialog open. List entries are EditorListItem objects, which show Text and carry the
 * domain object in Value. Callers fill a dialog with an Init-style method, may preselect entries,
 * call ShowDialog and then read a result property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>列表项：显示文字与所代表的对象</summary>
    public class EditorListItem
    {
        /// <summary>
        /// ToString returns Text, which is what ListBox and CheckedListBox display for each entry.
        /// </summary>
        public EditorListItem(object value, string text) { Value = value; Text = text; }
        public object Value { get; private set; }
        public string Text { get; private set; }
        public override string ToString() { return Text; }
    }

    /// <summary>选择窗体的基类：一个铺满的主控件和确定/取消按钮</summary>
    public class SelectFormBase : Form
    {
        protected SelectFormBase(string title, Control main)
        {
            Text = title;
            ClientSize = new Size(420, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            // The main control is added before the button bar, and WinForms lays out later-added
            // docked controls first, so the Fill control takes whatever space the bar leaves.
            main.Dock = DockStyle.Fill;
            Controls.Add(main);
            Controls.Add(FormHelper.OkCancel(this, OnOk));
        }

        /// <summary>按确定时调用；返回false时不关闭</summary>
        protected virtual bool OnOk() { return true; }
    }

    /// <summary>
    /// 从数据结构中选择图层（要素类、表）或数据集。
    /// </summary>
    public class FormLayersSelect : SelectFormBase
    {
        private readonly ListBox list;

        /// <summary>
        /// Chains through a private constructor so that the same ListBox instance reaches both the
        /// base constructor and the list field.
        /// </summary>
        public FormLayersSelect() : this(new ListBox { IntegralHeight = false }) { }

        private FormLayersSelect(ListBox list) : base("选择图层", list)
        {
            this.list = list;
            // Double-clicking a selected entry accepts the dialog without pressing OK. With
            // nothing selected, a double-click does nothing.
            list.DoubleClick += (s, e) => { if (list.SelectedItem != null) { DialogResult = DialogResult.OK; Close(); } };
        }

        /// <summary>是否可多选</summary>
        public bool MultSelect
        {
            get { return list.SelectionMode == SelectionMode.MultiExtended; }
            set { list.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        /// <summary>列出数据结构中的要素类和表</summary>
        public void Init(CheckDataStruct dataStruct)
        {
            // Each entry shows name and alias. Classes inside datasets are expanded in place, in
            // ChildItems order, and tables are listed too.
            list.Items.Clear();
            if (dataStruct == null || dataStruct.ChildItems == null) return;
            foreach (object child in dataStruct.ChildItems)
            {
                if (child is CheckDataset dataset)
                {
                    foreach (CheckClass c in dataset.CheckClassList) list.Items.Add(new EditorListItem(c, c.Name + " " + c.AliasName));
                }
                else if (child is CheckClass c)
                {
                    list.Items.Add(new EditorListItem(c, c.Name + " " + c.AliasName));
                }
                else if (child is CheckTable t)
                {
                    list.Items.Add(new EditorListItem(t, t.Name + " " + t.AliasName));
                }
            }
        }

        /// <summary>列出数据结构中的数据集</summary>
        public void InitDatasets(CheckDataStruct dataStruct)
        {
            list.Items.Clear();
            if (dataStruct == null || dataStruct.ChildItems == null) return;
            foreach (object child in dataStruct.ChildItems)
            {
                if (child is CheckDataset dataset) list.Items.Add(new EditorListItem(dataset, dataset.Name));
            }
        }

        /// <summary>预先选中的对象</summary>
        public void SetSelectTables(object selected)
        {
            // Matches by reference or, failing that, by equal ToString text, so an equivalent
            // object loaded separately is still found. A null argument clears the selection. In
            // single-selection mode each match replaces the previous one, so the last match stays
            // selected.
            list.ClearSelected();
            for (int i = 0; i < list.Items.Count; i++)
            {
                if (selected != null && (((EditorListItem)list.Items[i]).Value == selected || ((EditorListItem)list.Items[i]).Value.ToString() == selected.ToString()))
                {
                    list.SetSelected(i, true);
                }
            }
        }

        public object SelectedItem
        {
            // Returns the underlying object, not the list entry. In multi-select mode this is only
            // the first selected entry.
            get { return list.SelectedItem == null ? null : ((EditorListItem)list.SelectedItem).Value; }
        }

        public CheckTable GetSelectTable()
        {
            // Null when nothing is selected or when the choice is a feature class or a dataset.
            return SelectedItem as CheckTable;
        }
    }

    /// <summary>
    /// 从数据对象的数据结构中选择字段。
    /// </summary>
    public class FormFieldsSelect : SelectFormBase
    {
        private readonly CheckedListBox list;

        public FormFieldsSelect() : this(new CheckedListBox { CheckOnClick = true, IntegralHeight = false }) { }

        private FormFieldsSelect(CheckedListBox list) : base("选择字段", list)
        {
            this.list = list;
            list.ItemCheck += (s, e) =>
            {
                // ItemCheck fires before the new state is applied. In single-select mode, checking
                // one entry unchecks the other checked entries. The nested ItemCheck events carry
                // Unchecked, so they skip this branch.
                if (!Multiselect && e.NewValue == CheckState.Checked)
                {
                    foreach (int i in list.CheckedIndices) if (i != e.Index) list.SetItemChecked(i, false);
                }
            };
        }

        /// <summary>
        /// True by default. Set it to false before showing the dialog to allow only one checked
        /// field.
        /// </summary>
        public bool Multiselect { get; set; } = true;

        /// <summary>列出数据对象的所有图层字段</summary>
        public void InitObject(GwDataObject dataObject)
        {
            list.Items.Clear();
            // A data object whose check object is not a data model leaves the list empty.
            CheckDataStruct dataStruct = dataObject == null ? null : dataObject.CheckObject as CheckDataStruct;
            if (dataStruct == null || dataStruct.ChildItems == null) return;
            foreach (object child in dataStruct.ChildItems)
            {
                if (child is CheckDataset dataset)
                {
                    foreach (CheckClass c in dataset.CheckClassList) AddFields(c.CheckFields);
                }
                else if (child is CheckClass c)
                {
                    AddFields(c.CheckFields);
                }
                else if (child is CheckTable t)
                {
                    AddFields(t.CheckFields);
                }
            }
        }

        private void AddFields(List<CheckField> fields)
        {
            if (fields == null) return;
            // Each field shows its ToString text plus alias, and that ToString text is what
            // SetFields matches on.
            foreach (CheckField f in fields) list.Items.Add(new EditorListItem(f, f.ToString() + " " + f.AliasName));
        }

        /// <summary>勾选已有的字段（按图层名和字段名）</summary>
        public void SetFields(CheckFields fields)
        {
            for (int i = 0; i < list.Items.Count; i++)
            {
                bool check = false;
                if (fields != null && fields.Fields != null)
                {
                    // Matching is by ToString text rather than by reference, so fields from a
                    // saved setting match freshly loaded ones. Entries with no match are
                    // unchecked, which clears earlier checks.
                    string key = ((EditorListItem)list.Items[i]).Value.ToString();
                    foreach (CheckField f in fields.Fields) if (f != null && f.ToString() == key) check = true;
                }
                list.SetItemChecked(i, check);
            }
        }

        public CheckFields GetSelectFields()
        {
            CheckFields result = new CheckFields();
            // Fields are added in list order, not in the order the user checked them.
            foreach (EditorListItem item in list.CheckedItems) result.Fields.Add(item.Value);
            return result;
        }
    }

    /// <summary>
    /// 为元数据字段集合的检查（枚举值、范围、特殊值、非空、数值类型、长度）选择元数据项，并设置所选项的检查参数。
    /// </summary>
    public class FormEnumcheckFiledsSelect : SelectFormBase
    {
        private readonly CheckedListBox list = new CheckedListBox { CheckOnClick = true, IntegralHeight = false, Dock = DockStyle.Fill };
        private readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
        private CheckMetaFields fields;

        public FormEnumcheckFiledsSelect() : this(new SplitContainer { Orientation = Orientation.Horizontal }) { }

        private FormEnumcheckFiledsSelect(SplitContainer split) : base("选择检查字段", split)
        {
            // The split is horizontal, so the list sits in the top panel and the property grid
            // below it.
            split.Panel1.Controls.Add(list);
            split.Panel2.Controls.Add(grid);
            // Selecting an entry shows its CheckMetaField in the grid, so check parameters are
            // edited on that object itself.
            list.SelectedIndexChanged += (s, e) => grid.SelectedObject = list.SelectedItem == null ? null : ((EditorListItem)list.SelectedItem).Value;
        }

        /// <summary>选定的字段集合（与传入的检查器同类型）</summary>
        public CheckMetaFields Fields
        {
            get { return fields; }
        }

        /// <summary>列出数据对象元数据模型中的元数据项，勾选检查器中已有的项</summary>
        public void InitObjects(enumFieldCollectionCheckType checkType, GwDataObject dataObject, CheckMetaFields checker)
        {
            // The checker passed in is used directly, not copied. Its check type, and its model
            // when one is found, are written here, before the user confirms or cancels.
            fields = checker ?? new CheckMetaFields();
            fields.FieldCollectionCheckType = checkType;
            list.Items.Clear();
            MetaDataModel model = dataObject == null ? null : dataObject.CheckObject as MetaDataModel;
            // Without a model from the data object, the checker's own model is reused.
            if (model == null) model = fields.CheckDataModel;
            if (model != null)
            {
                fields.CheckDataModel = model;
                foreach (CheckMetaField f in model.Fields)
                {
                    // Reusing the checker's existing field keeps its parameters. Model fields the
                    // checker lacks are offered as fresh entries and start unchecked.
                    CheckMetaField existing = fields[f.Name];
                    list.Items.Add(new EditorListItem(existing ?? f, f.Name + " " + f.AliasName), existing != null);
                }
            }
            else
            {
                // With no model at all, only the checker's own fields are shown, all checked.
                foreach (CheckMetaField f in fields.Fields) list.Items.Add(new EditorListItem(f, f.Name + " " + f.AliasName), true);
            }
        }

        protected override bool OnOk()
        {
            List<CheckMetaField> selected = new List<CheckMetaField>();
            foreach (EditorListItem item in list.CheckedItems) selected.Add((CheckMetaField)item.Value);
            // Replaces the whole field list, so unchecking an entry drops its settings.
            fields.Fields = selected;
            return true;
        }
    }

    /// <summary>
    /// 选择字典中的一个条目：左侧为字典，右侧为所选字典的条目。
    /// </summary>
    public class FormDicSelect : SelectFormBase
    {
        private readonly ListBox managers = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly ListBox details = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public FormDicSelect() : this(new SplitContainer()) { }

        private FormDicSelect(SplitContainer split) : base("选择字典", split)
        {
            split.Panel1.Controls.Add(managers);
            split.Panel2.Controls.Add(details);
            // Changing the dictionary clears and refills the entry list, so any earlier entry
            // selection is lost.
            managers.SelectedIndexChanged += (s, e) =>
            {
                details.Items.Clear();
                CheckDicManager manager = managers.SelectedItem == null ? null : (CheckDicManager)((EditorListItem)managers.SelectedItem).Value;
                if (manager == null) return;
                foreach (CheckDicDetail d in manager.DicKeys) details.Items.Add(new EditorListItem(d, d.DicCode + " " + d.DicName));
            };
            // The dictionary list is reloaded each time the form loads.
            Load += (s, e) =>
            {
                managers.Items.Clear();
                foreach (CheckDicManager m in CheckDicManager.Select(string.Empty)) managers.Items.Add(new EditorListItem(m, m.DicName));
            };
        }

        /// <summary>选定的字典条目</summary>
        public CheckDicDetail DicDetail { get; private set; }

        protected override bool OnOk()
        {
            // The dialog stays open until an entry is chosen; choosing a dictionary alone is not
            // enough.
            if (details.SelectedItem == null) return false;
            DicDetail = (CheckDicDetail)((EditorListItem)details.SelectedItem).Value;
            return true;
        }
    }

    /// <summary>
    /// 编辑矢量数据的空间参考参数。
    /// </summary>
    public class FormSpatialReference : SelectFormBase
    {
        private readonly PropertyGrid grid;

        public FormSpatialReference() : this(new PropertyGrid { ToolbarVisible = false }) { }

        private FormSpatialReference(PropertyGrid grid) : base("空间参考", grid)
        {
            this.grid = grid;
            // A fresh object is set here, and the setter replaces null with another fresh one, so
            // SpatialRef returns an object for the grid to edit.
            grid.SelectedObject = new VectorSpatialReference();
        }

        public VectorSpatialReference SpatialRef
        {
            get { return (VectorSpatialReference)grid.SelectedObject; }
            set { grid.SelectedObject = value ?? new VectorSpatialReference(); }
        }
    }

    /// <summary>
    /// 空间分析工具的执行日志。
    /// </summary>
    public class FormGPLog : Form
    {
        private readonly StringBuilder log = new StringBuilder();
        private TextBox text;

        public FormGPLog()
        {
            Text = "空间分析日志";
            ClientSize = new Size(520, 360);
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>追加一行日志</summary>
        public void SetLog(string message)
        {
            // Messages are buffered in the StringBuilder. Before the text box exists they are only
            // stored, and they appear when the form loads. After that, each call rewrites the
            // whole text from the buffer.
            log.AppendLine(message);
            if (text != null) text.Text = log.ToString();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The text box is created on the first load only, so showing the same form again
            // reuses it and its buffered log.
            if (text == null)
            {
                text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false };
                Controls.Add(text);
            }
            text.Text = log.ToString();
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// 从 Excel 文件读入配置表。
    /// </summary>
    public class FormExcelToDt : SelectFormBase
    {
        private readonly DataGridView view;

        public FormExcelToDt() : this(new DataGridView { ReadOnly = true, AllowUserToAddRows = false }) { }

        private FormExcelToDt(DataGridView view) : base("读入配置表", view)
        {
            this.view = view;
            Button open = new Button { Text = "选择Excel文件...", Dock = DockStyle.Top };
            open.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Excel文件(*.xls;*.xlsx)|*.xls;*.xlsx" })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // Each new file replaces both the table and the grid contents.
                        CigTable = new ExcelUtil().GetExcelTableByExcel(dlg.FileName);
                        view.DataSource = CigTable;
                    }
                }
            };
            // Added after the grid, so the Top button is docked first and the Fill grid takes the
            // remaining space.
            Controls.Add(open);
        }

        public DataTable CigTable { get; private set; }

        protected override bool OnOk()
        {
            // OK does nothing until a table has been read.
            return CigTable != null;
        }
    }

    /// <summary>
    /// 为图层编写属性查询条件（SQL where 子句）。
    /// </summary>
    public class FormQueryBuilder : SelectFormBase
    {
        public bool m_IsModal;
        private readonly ListBox fields = new ListBox { Dock = DockStyle.Left, Width = 150, IntegralHeight = false };
        private readonly TextBox clause = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };

        public FormQueryBuilder() : this(new Panel()) { }

        private FormQueryBuilder(Panel panel) : base("查询条件", panel)
        {
            // The Fill text box is added before the Left field list, so the list is docked first
            // and the text box takes the rest.
            panel.Controls.Add(clause);
            panel.Controls.Add(fields);
            // Double-clicking a field name inserts it, plus a trailing space, at the caret,
            // replacing any selected text.
            fields.DoubleClick += (s, e) => { if (fields.SelectedItem != null) clause.SelectedText = fields.SelectedItem.ToString() + " "; };
        }

        /// <summary>列出图层的字段供插入</summary>
        public void Init(CheckClass checkClass)
        {
            fields.Items.Clear();
            if (checkClass != null && checkClass.CheckFields != null)
            {
                foreach (CheckField f in checkClass.CheckFields) fields.Items.Add(f.Name);
            }
        }

        public string WhereClause
        {
            // Reading trims surrounding whitespace; writing stores the text as given.
            get { return clause.Text.Trim(); }
            set { clause.Text = value; }
        }
    }
}
