/*
 * Edits a table relation from a property grid through a modal CheckTableRelEditor dialog. The
 * current CheckRelationInfo supplies the main and slave table columns and, via DataRelationUtil, a
 * preselected row. After OK, a row with both field names becomes a new CheckRelationInfo, and
 * every other outcome hands back the original value.
 */
using System;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 定义选项卡界面UIType，该选项卡包含一个自定义窗体
    /// </summary>
    class CheckTableRelUITypeEditor : UITypeEditor
    {
        #region ctor
        /// <summary>
        /// 初始化CheckTableRelUITypeEditor的新实例
        /// </summary>
        public CheckTableRelUITypeEditor() : base()
		{
		}
        #endregion
        #region override
        /// <summary>
        /// 编辑与此编辑器关联的值
        /// </summary>
        /// <param name="context">ITypeDescriptorContext，可用来获取其他上下文信息的上下文</param>
        /// <param name="provider">IServiceProvider，编辑值时使用的服务提供程序</param>
        /// <param name="value">要编辑的Object</param>
        /// <returns>要编辑的对象。返回的对象可能是原对象本身，也可能是新对象；如果未更改值，则为原对象</returns>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));
            // The edited value must be a CheckRelationInfo; it is only read here, never changed.
            CheckRelationInfo checkRelationInfo = (CheckRelationInfo)value;
            CheckTableRelEditor checkTableRelEditor = new CheckTableRelEditor();
            checkTableRelEditor.MainTableDataColumns = checkRelationInfo.MainTable;
            checkTableRelEditor.SlaveTableDataColumns = checkRelationInfo.SlaveTable;
            DataRow dataRow = DataRelationUtil.GetDataRow(checkRelationInfo.Relation, checkRelationInfo.MainField, checkRelationInfo.SlaveField);
            // Without a matching row, the dialog opens with nothing preselected.
            if (dataRow!=null) 
                checkTableRelEditor.CheckTableRelRow = dataRow;
            if (editorService.ShowDialog(checkTableRelEditor)==DialogResult.OK) 
            {
                if (checkTableRelEditor.CheckTableRelRow!=null) 
                {
                    string mainField = checkTableRelEditor.CheckTableRelRow["MainField"].ToString();
                    string slaveField = checkTableRelEditor.CheckTableRelRow["SlaveField"].ToString();
                    string relationDesc = checkTableRelEditor.CheckTableRelRow["RelationDesc"].ToString();
                    // Both field names must be non-empty; otherwise the old value is returned.
                    if (mainField!=null && mainField.Length>0 && slaveField!=null && slaveField.Length>0) 
                    {
                        // Starts at OneToOne, so a RelationDesc matching none of the three labels
                        // gives OneToOne, whereas CheckTableRelConvertor falls back to ManyToMany.
                        EnumTableRelation relation = EnumTableRelation.OneToOne;
                        if (relationDesc == TableRelEnum.OneToOne.GetDescriptionText()) 
                            relation = EnumTableRelation.OneToOne;
                        else if (relationDesc == TableRelEnum.OneToMany.GetDescriptionText()) 
                            relation = EnumTableRelation.OneToMany;
                        else if (relationDesc == TableRelEnum.ManyToMany.GetDescriptionText()) 
                            relation = EnumTableRelation.ManyToMany;
                        // Takes the table columns from the original value, so the new relation
                        // keeps the same two tables.
                        return new CheckRelationInfo(mainField, slaveField, relation, ((CheckRelationInfo)value).MainTable, ((CheckRelationInfo)value).SlaveTable);
                    }
                }
            }
            // Reached on Cancel, with no selected row, or with a blank field name.
            return value;
        }
        /// <summary>
        /// 获取编辑样式
        /// </summary>
        /// <param name="context">ITypeDescriptorContext，可用来获取其他上下文信息的上下文。</param>
        /// <returns>返回被UITypeEditor使用的形状枚举</returns>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that opens EditValue.
            return UITypeEditorEditStyle.Modal;
        }
        #endregion
    }
}
