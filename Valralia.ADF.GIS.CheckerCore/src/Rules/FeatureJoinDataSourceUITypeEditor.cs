/*
 * Lets a property grid edit a FeatureJoinDataSource through a modal data-selection dialog.
 * EditValue calls OpenFiles, which opens the chosen feature classes, and then copies the alias,
 * name and workspace path of the first one into the value being edited. If nothing usable is
 * chosen, the value comes back unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using Valralia.ADF.GIS.OpenDataDialog;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using System.Windows.Forms;
using System.Collections;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 要素连接数据源编辑UI
    /// </summary>
    public class FeatureJoinDataSourceUITypeEditor : UITypeEditor
    {
        public FeatureJoinDataSourceUITypeEditor():base()
        { 
        
        }

        /// <summary>
        /// 获取编辑值类型的编辑器样式
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style makes the property grid show a button that opens a dialog, rather than a
            // drop-down.
            return UITypeEditorEditStyle.Modal;     
        }

        /// <summary>
        /// 编辑指定对象的值
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            FeatureJoinDataSource feaJoinDS = null;
            if (value == null)
            {
                // A null value gets a new empty instance, so the caller always receives a non-null
                // object.
                feaJoinDS = new FeatureJoinDataSource();
            }
            else
            {
                // An existing value is changed in place and the same instance is returned.
                feaJoinDS = (FeatureJoinDataSource)value;            
            }//if

            ArrayList lstFeaClass = new ArrayList();
            OpenFiles(ref lstFeaClass);
            // The dialog allows several selections, but only the first opened feature class is
            // used. With none, the fields keep their previous values.
            if (lstFeaClass.Count > 0)
            {
                // One object supplies all three fields: the feature class alias, the dataset name,
                // and the path of the dataset's workspace.
                feaJoinDS.StrAliaName = ((IFeatureClass)lstFeaClass[0]).AliasName;
                feaJoinDS.StrLayerName = ((IDataset)lstFeaClass[0]).Name;
                feaJoinDS.StrWorkSpacePath = ((IDataset)lstFeaClass[0]).Workspace.PathName;
            }//if
            return feaJoinDS;
        }

        private void OpenFiles(ref ArrayList lstFeatureClass)
        {
            try
            {
                // The list is cleared first, so only this dialog's choices are returned.
                lstFeatureClass.Clear();
                GwOpenDataDialog openDialog = new GwOpenDataDialog();
                //添加数据过滤
                openDialog.AddFilter(enumFilter.eFilterFeatureClass);
                // Tables and PGDB datasets are offered in the dialog, but the loop below opens
                // only feature-class items, so choosing only tables leaves the list empty.
                openDialog.AddFilter(enumFilter.eFilterTable);
                openDialog.AddFilter(enumFilter.eFilterPGDBDataset);

                openDialog.Title = "选择数据";
                openDialog.AllowMultiSelect = true;
                openDialog.RestoreLocation = true;

                IGWObjectArray selection = null;
                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    selection = openDialog.Selection;
                }
                // A cancelled dialog leaves selection null, so this single check covers both a
                // cancel and an empty selection.
                if (selection == null || selection.Count == 0 )
                {
                    return;
                }

                IGWObject gwObject = null;
                IName iName = null;
                IDatasetName iDatasetName = null;
                IFeatureClass iFeaClass = null;
                for (int i = 0; i < selection.Count; i++)
                {
                    gwObject = selection[i];
                    if (gwObject.DatasetType == esriDatasetType.esriDTFeatureClass)
                    {                        
                        iDatasetName = gwObject.DatasetName;
                        iName = (IName)iDatasetName;
                        // Opening goes through the IName interface of the dataset name. A failure
                        // here is caught below, and any classes opened before it stay in the list.
                        iFeaClass = (IFeatureClass)iName.Open();
                        lstFeatureClass.Add(iFeaClass);
                    }//if
                }//for
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so EditValue continues with whatever the
                // list holds.
                LogHelper.Error.Append(ex);
            }
        }
    }
}
