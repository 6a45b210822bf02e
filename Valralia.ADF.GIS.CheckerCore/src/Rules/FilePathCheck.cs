/*
 * Checks that file paths stored in attribute fields point to files that exist on disk, driven by
 * an XML index file chosen through OpenDlg. Execute loads every table dataset of the current
 * task's workspace and reads the index into a DataTable. For each index row it finds the table
 * named by F_TABLECODE through FindTableFromList. Each comma-separated field in F_FIELDS is then
 * scanned row by row. Every value whose F_ROOTPATH-prefixed path fails File.Exists becomes a
 * CheckError in results.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.Utility.FeatureUtility;
using Valralia.ADF.GIS.Utility.DataSource;
using Valralia.ADF.GIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Function;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.Interop;
using System.Runtime.InteropServices;
using System.Data;
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class FilePathCheck : RuleBase
    {
        /// <summary>
        /// 该工具基于一个完整的、待配置的文件清单，检查属性数据中的文件存储路径是否存在实体文件。
        /// 文件清单结构，参考《文件存储路径.xls》文件（将该字典转变为.xml）。
        /// </summary>
        
        private OpenIndexFile openDlg = null;
        /// <summary>
        /// Execute reads this object's FileName as the path of the index XML; CheckParaValid does
        /// not look at it.
        /// </summary>
        [DisplayName("索引配置文件")]
        [Description("设置空值检查字典路径")]
        [Category("参数")]

        public OpenIndexFile OpenDlg
        {
            get { return openDlg; }
            set { openDlg = value; }
        }

        /// <summary>
        /// Column names the index XML must provide; Execute reads the table code, field list and
        /// root path columns by these names.
        /// </summary>
        public const string FLD_INDEX_TABLECODE = "F_TABLECODE";
        public const string FLD_INDEX_TABLENAME = "F_TABLENAME";
        public const string FLD_INDEX_FIELDS = "F_FIELDS";
        public const string FLD_INDEX_ROOTPATH="F_ROOTPATH";

        public FilePathCheck()
        {
            name = "DataConsistency";
            aliasName = "批量文件存储路径检查";
            helpString = "批量文件存储路径检查。";
            this.category = "文件存在性检查";
        }
        public override bool CheckParaValid()
        {
            
            if (base.CheckParaValid() == false)
                return false;
            return true;
        }

        public override  bool Execute()
        {
            if (base.Execute() == false)
                return false;
            IWorkspace wks = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            List<ITable> esriTables =new List<ITable>();
            InitTableFromWks( wks , ref esriTables);
            DataTable pFilePathTable = new DataTable();
            // DataTable.ReadXml cannot infer a schema, so the index file has to carry one for this
            // table.
            pFilePathTable.ReadXml(OpenDlg.FileName);
            for (int i = 0; i < pFilePathTable.Rows.Count; i++)
            {
                DataRow pRow = pFilePathTable.Rows[i];
                string tableCodeString = pRow[FLD_INDEX_TABLECODE].ToString();
                ITable tbptr = FindTableFromList(esriTables, tableCodeString);//存储该字段的表 的指针
                // Index rows whose table code matches no workspace table are skipped, and no error
                // is raised for them.
                if (tbptr != null)
                {
                    string fieldsName = pRow[FLD_INDEX_FIELDS].ToString();
                    string rootPath = pRow[FLD_INDEX_ROOTPATH].ToString();
                    // Field names come from a plain split on commas with no trimming, so each
                    // entry must match the column name exactly; for example, "PATH1,PATH2" gives
                    // two full scans of the table.
                    for (int j = 0; j < fieldsName.Split(',').Length; j++)
                    {
                        string fieldName = fieldsName.Split(',')[j];
                        // A new recycling cursor over all rows (null filter) is opened for each
                        // listed field, so a table with three fields is read three times; each
                        // cursor is released after its loop.
                        ICursor cursor = tbptr.Search(null, true);
                        IRow row = cursor.NextRow();
                        while (row != null)
                        {
                            int fldIndex1 = row.Fields.FindField(fieldName);
                            // A listed field that the table lacks is skipped silently on every
                            // row.
                            if (fldIndex1 != -1)
                            {
                                // The root path and the value are joined with no separator, so a
                                // root such as "D:\docs\" needs its trailing separator. A null
                                // value becomes an empty string, which leaves only the root path
                                // to test.
                                string filePathTrue = rootPath + row.get_Value(fldIndex1).ToString();
                                if (File.Exists(filePathTrue) == false)
                                {
                                    CheckError objError = new CheckError();
                                    // The error records the table code as the layer name and uses
                                    // the same OID for both the old and the current feature ID.
                                    objError.ErrorDescription = String.Format("表{0}中字段为{1}中的字段值存储的文件路径错误,字典路径为{2}",tableCodeString, fieldName, filePathTrue);
                                    objError.ErrorOldOID = row.OID;
                                    objError.ErrorFeatureOID = row.OID;
                                    objError.FieldName = fieldName;
                                    objError.LayerName = tableCodeString;
                                    objError.Rule = this;
                                    results.Add(objError);
                                }
                            }
                            row = cursor.NextRow();

                        }
                        if (Marshal.IsComObject(cursor)) Marshal.ReleaseComObject(cursor);
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Replaces the caller's list with a new one that holds each dataset the workspace
        /// enumerates as esriDTTable, each cast to ITable.
        /// </summary>
        private void InitTableFromWks(IWorkspace wks, ref List<ITable> esriTables)
        {
            esriTables = new List<ITable>();
            IEnumDataset fdsptrs = wks.get_Datasets(esriDatasetType.esriDTTable);
            IDataset ptrds = fdsptrs.Next() ;
            while ( ptrds != null )
            {
                esriTables.Add((ITable)ptrds);
                ptrds = fdsptrs.Next();
            }
        }

        /// <summary>
        /// 根据给定的表名去list中搜索指针
        /// </summary>
        /// <param name="esriTables"></param>
        /// <param name="tbName"></param>
        /// <returns></returns>
        private ITable FindTableFromList(List<ITable> esriTables, string tbName)
        {
            // Linear search in list order; returns null when no table name matches.
            for (int i = 0; i < esriTables.Count; i++)
            {
                ITable tableTemp = esriTables[i];
                string tableName = ((IDataset)tableTemp).Name;
                // Qualified names such as OWNER.TABLE are compared by the part after the last
                // dot. Matching is case-sensitive,
                // and the first match wins.
                if(tableName.Contains("."))
                    tableName = tableName.Substring(tableName.LastIndexOf('.') + 1);
                if (tableName == tbName)
                    return tableTemp;
            }
            return null;
        }
    }
}
