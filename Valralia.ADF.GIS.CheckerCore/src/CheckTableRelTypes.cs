/*
 * Types and a dialog that describe how a main table relates to a slave table: the two join fields
 * and whether the relation is one-to-one, one-to-many or many-to-many. A relation is held either
 * as a CheckRelationInfo or as a DataRow of the three-column table that DataRelationUtil builds.
 * That row's RelationDesc column stores the Description text of TableRelEnum, not the enum value.
 * CheckTableRelEditor fills its lists from field-name arrays, shows a row it is given, and on OK
 * builds a new row of the same shape. The file also holds small editing helpers: text holders, an
 * attribute listing allowed values, and a shared OK/Cancel button bar.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>表间关系的显示文字</summary>
    public enum TableRelEnum
    {
        [Description("一对一")]
        OneToOne = 0,
        [Description("一对多")]
        OneToMany = 1,
        [Description("多对多")]
        ManyToMany = 2
    }

    public static class EnumDescriptionExtensions
    {
        /// <summary>枚举值的 Description 文字；没有时为其名称</summary>
        public static string GetDescriptionText(this Enum value)
        {
            // The field is looked up by the value's name. A value with no named member, such as a
            // cast number outside the enum, finds no field, so its number text is returned.
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null && Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
            {
                return attr.Description;
            }
            return value.ToString();
        }
    }

    /// <summary>
    /// 主表与从表的关联：关联字段、关系类型及两表的字段名。
    /// </summary>
    [Serializable]
    public class CheckRelationInfo
    {
        public CheckRelationInfo()
        {
        }

        public CheckRelationInfo(string mainField, string slaveField, EnumTableRelation relation, string[] mainTable, string[] slaveTable)
        {
            MainField = mainField;
            SlaveField = slaveField;
            Relation = relation;
            MainTable = mainTable;
            SlaveTable = slaveTable;
        }

        public string MainField { get; set; }
        public string SlaveField { get; set; }
        public EnumTableRelation Relation { get; set; }
        /// <summary>主表的字段名</summary>
        public string[] MainTable { get; set; }
        /// <summary>从表的字段名</summary>
        public string[] SlaveTable { get; set; }

        public override string ToString()
        {
            // The relation is cast through its integer to TableRelEnum for the text, so the text
            // relies on EnumTableRelation using the same numbers 0, 1 and 2. Example: fields A and
            // B with relation value 1 give A-B(一对多).
            return string.Format("{0}-{1}({2})", MainField, SlaveField, ((TableRelEnum)(int)Relation).GetDescriptionText());
        }
    }

    public static class DataRelationUtil
    {
        /// <summary>关联关系表（MainField、SlaveField、RelationDesc）的一行；字段未设置时返回null</summary>
        public static DataRow GetDataRow(EnumTableRelation relation, string mainField, string slaveField)
        {
            // Returns null unless both fields are set, so callers can detect an incomplete
            // relation.
            if (string.IsNullOrEmpty(mainField) || string.IsNullOrEmpty(slaveField)) return null;
            // Each call builds a fresh table, so the returned row is the only row of its own
            // table.
            DataTable table = CreateTable();
            return table.Rows.Add(mainField, slaveField, ((TableRelEnum)(int)relation).GetDescriptionText());
        }

        public static DataTable CreateTable()
        {
            DataTable table = new DataTable("TableRelation");
            // Callers add rows by position, so the column order main field, slave field, relation
            // text must stay as it is.
            table.Columns.Add("MainField", typeof(string));
            table.Columns.Add("SlaveField", typeof(string));
            table.Columns.Add("RelationDesc", typeof(string));
            return table;
        }
    }

    /// <summary>
    /// 设置表间关联的对话框：选择主表字段、从表字段和关系。
    /// </summary>
    public class CheckTableRelEditor : Form
    {
        private readonly ComboBox cboMain = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ComboBox cboSlave = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ComboBox cboRelation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private DataRow row;

        public CheckTableRelEditor()
        {
            Text = "表间关系";
            ClientSize = new System.Drawing.Size(320, 150);
            StartPosition = FormStartPosition.CenterParent;
            // The items are the Description texts in enum order, so index 0, one-to-one, is the
            // default.
            foreach (TableRelEnum rel in Enum.GetValues(typeof(TableRelEnum))) cboRelation.Items.Add(rel.GetDescriptionText());
            cboRelation.SelectedIndex = 0;
            // Controls docked Top stack with the last one added at the top. Adding them in reverse
            // order makes the form read label then list from the top down, with the button bar
            // docked at the bottom.
            FlowLayoutPanel buttons = FormHelper.OkCancel(this, OnOk);
            Controls.Add(buttons);
            Controls.Add(cboRelation);
            Controls.Add(new Label { Text = "关系", Dock = DockStyle.Top });
            Controls.Add(cboSlave);
            Controls.Add(new Label { Text = "从表字段", Dock = DockStyle.Top });
            Controls.Add(cboMain);
            Controls.Add(new Label { Text = "主表字段", Dock = DockStyle.Top });
        }

        public string[] MainTableDataColumns
        {
            // Replaces the choices. Null leaves the list empty.
            set { cboMain.Items.Clear(); if (value != null) cboMain.Items.AddRange(value); }
        }

        public string[] SlaveTableDataColumns
        {
            set { cboSlave.Items.Clear(); if (value != null) cboSlave.Items.AddRange(value); }
        }

        /// <summary>选定的关联（MainField、SlaveField、RelationDesc）</summary>
        public DataRow CheckTableRelRow
        {
            get { return row; }
            set
            {
                // The row is stored at once, so after Cancel CheckTableRelRow still returns the
                // row that was passed in.
                row = value;
                if (value == null) return;
                // Selection works by matching text against the current items, so set
                // MainTableDataColumns and SlaveTableDataColumns before this row.
                cboMain.SelectedItem = Convert.ToString(value["MainField"]);
                cboSlave.SelectedItem = Convert.ToString(value["SlaveField"]);
                cboRelation.SelectedItem = Convert.ToString(value["RelationDesc"]);
            }
        }

        private bool OnOk()
        {
            // Returning false keeps the dialog open until both fields are chosen.
            if (cboMain.SelectedItem == null || cboSlave.SelectedItem == null) return false;
            // A new row is built instead of editing the one passed in. The caller's row stays
            // unchanged, so the caller must read CheckTableRelRow after OK.
            row = DataRelationUtil.CreateTable().Rows.Add(cboMain.SelectedItem, cboSlave.SelectedItem, cboRelation.SelectedItem);
            return true;
        }
    }

    /// <summary>国标码列表（逗号分隔的数字）</summary>
    [Serializable]
    [Editor(typeof(EnumGBValuesUITypeEditor), typeof(UITypeEditor))]
    public class EnumGBInput
    {
        public string enumTextInput = string.Empty;

        public override string ToString()
        {
            return enumTextInput;
        }
    }

    /// <summary>多行文字的枚举值列表</summary>
    [Serializable]
    [Editor(typeof(EnumTextValuesUITypeEditor), typeof(UITypeEditor))]
    public class EnumTextInput
    {
        public string enumTextInput = string.Empty;

        public override string ToString()
        {
            return enumTextInput;
        }
    }

    /// <summary>属性可选的一组值，供 DropDownConverter 列出</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MetaConfigList : Attribute
    {
        public MetaConfigList(params string[] values)
        {
            // A null params array becomes an empty one, so LstValue is never null.
            LstValue = values ?? new string[0];
        }

        public string[] LstValue { get; private set; }
    }

    /// <summary>选择窗体的公共部分：确定/取消按钮</summary>
    internal static class FormHelper
    {
        public static FlowLayoutPanel OkCancel(Form form, Func<bool> onOk)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "确定" };
            // OK closes the form with DialogResult.OK only when onOk is null or returns true.
            // Cancel closes through its own DialogResult without any callback.
            ok.Click += (s, e) => { if (onOk == null || onOk()) { form.DialogResult = DialogResult.OK; form.Close(); } };
            panel.Controls.Add(cancel);
            panel.Controls.Add(ok);
            // Enter presses OK and Esc presses Cancel.
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            return panel;
        }
    }
}
