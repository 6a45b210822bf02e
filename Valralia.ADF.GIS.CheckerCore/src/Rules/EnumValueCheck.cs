/*
 * Checks that every string or numeric attribute field of the current task's feature classes is
 * listed in a domain dictionary kept in a SQLite file chosen by the user. Execute collects the
 * feature classes from the workspace, both inside feature datasets and standalone, and loads the
 * whole dictionary table once. It then looks up each qualifying field by class name and field name
 * and adds one CheckError for every field with no matching row. The errors describe fields, not
 * features, so they carry no feature ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Data;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class EnumValueCheck : RuleBase
    {
        /// <summary>
        /// Dictionary table that is read in full; it must have F_BFeaClsCode and F_EnumAttrCode
        /// columns for the filter in Execute.
        /// </summary>
        public const string CON_TABLENAME = "TBPRO_DIC_DOMIN";

        private OpenFileDlg openDlg;

        [Category("参数"),
        Description("设置检查枚举值字典路径"),
        DisplayName("字典")]
        public OpenFileDlg OpenDlg
        {
            get { return openDlg; }
            set { openDlg = value; }
        }

        public EnumValueCheck()
        {
            name = "EnumValueCheck";
            aliasName = "枚举值域检查(根据字典)";
            category = "属性检查规则";
        }


        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;
            // Rejects an empty file name; a null OpenDlg is not handled and throws here.
            if (openDlg.FileName == "")
                return false;
            return true;
        }
        /// <summary>
        /// 检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            IWorkspace workspace = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            List<IFeatureClass> featClasses = new List<IFeatureClass>();
            // The method builds its own new list, so the one passed by ref is replaced and only
            // the returned contents matter.
            InitFeatClassFromWks(workspace,ref featClasses);
            //打开字典数据库
            IDBHelper sourceHelper = DBHelper.Create(DBHelper.enumDBType.sqlite, DBHelper.enumDBDriver.System);
            sourceHelper.DBPath = this.openDlg.FileName;
            // If the connection fails, the rule reports no errors and still returns true.
            if (sourceHelper.connect())
            {
                string sql = "select * from " + "TBPRO_DIC_DOMIN";
                DataTable sourceTable = sourceHelper.DoQueryEx(CON_TABLENAME, sql, true);
                for (int i = 0; i < featClasses.Count; i++)
                {
                    IFeatureClass featClass = featClasses[i];
                    IFields fields =featClass.Fields;
                    for (int j = 0; j < fields.FieldCount; j++)
                    {
                        IField field = fields.get_Field(j);
                        // Only these five field types are looked up; dates, object IDs, geometry
                        // and other types are never checked.
                        if (field.Type == esriFieldType.esriFieldTypeString
                            || field.Type == esriFieldType.esriFieldTypeSmallInteger
                            || field.Type == esriFieldType.esriFieldTypeDouble
                            || field.Type == esriFieldType.esriFieldTypeSingle
                            || field.Type == esriFieldType.esriFieldTypeInteger)
                        {
                            string fieldName = field.Name;
                            string fClsName = ((IDataset)featClass).Name;
                            // Single quotes are doubled so names containing a quote stay valid
                            // inside the DataTable.Select filter string.
                            string strWhere = string.Format("F_BFeaClsCode = '{0}' And F_EnumAttrCode = '{1}'", fClsName.Replace("'", "''"), fieldName.Replace("'", "''"));
                            DataRow[] result = sourceTable.Select(strWhere);
                            // Any matching row is enough; the dictionary values themselves are not
                            // compared against the data.
                            if (result.Length <= 0)
                            {
                                CheckError error = new CheckError();
                                error.ErrorDescription = string.Format("在枚举域表TBPRO_DIC_DOMIN中的F_EnumAttrCode中，未找到{0}图层（或要素类）中{1}的属性字段。", fClsName, fieldName);
                                // -1 marks that the error concerns a field definition, not a
                                // particular feature.
                                error.ErrorFeatureOID = -1;
                                error.ErrorOldOID = -1;
                                error.LayerName = fClsName;
                                results.Add(error);
                            }
                        }
                    }
                }
            }
            return true;
        }

        private void InitFeatClassFromWks(IWorkspace wks, ref List<IFeatureClass> featClasses)
        {
            featClasses = new List<IFeatureClass>();
            // The first pass walks feature datasets and their subsets, because feature classes
            // inside a dataset are not returned by the standalone listing below.
            IEnumDataset enumDataset = wks.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            IDataset tmpData = enumDataset.Next();
            // 遍历所有要素数据集
            while (tmpData != null)
            {
                IEnumDataset subEnumDataset = tmpData.Subsets;
                IDataset tmpFeatClassDS = subEnumDataset.Next();
                // 遍历要素数据集内所有要素类
                while (tmpFeatClassDS != null)
                {
                    // 要素类
                    if (tmpFeatClassDS is IFeatureClass)
                    {
                        featClasses.Add(tmpFeatClassDS as IFeatureClass);
                    }
                    tmpFeatClassDS = subEnumDataset.Next();
                }
                tmpData = enumDataset.Next();

            }
            // The second pass adds feature classes that sit directly in the workspace.
            IEnumDataset tmpFeatEnum = wks.get_Datasets(esriDatasetType.esriDTFeatureClass);

            IDataset tmpFeat = tmpFeatEnum.Next();
            while (tmpFeat != null)
            {
                if (tmpFeat is IFeatureClass)
                    featClasses.Add(tmpFeat as IFeatureClass);
                tmpFeat = tmpFeatEnum.Next();
            }


        }


    }
}
