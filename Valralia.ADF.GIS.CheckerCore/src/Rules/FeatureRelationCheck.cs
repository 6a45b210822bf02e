/*
 * For each relation set up in an imported configuration table, checks that every non-null value in
 * a target field of a target table or feature class also occurs in a source field of the source
 * feature class. Execute reshapes the imported table into four named columns through InitNewTable
 * and collects the distinct source and target names. It then loads every feature class and plain
 * table of the workspace into featClassList and calls CheckSrcFcIsRight for each loaded item whose
 * unqualified name is a configured source. Missing classes, missing fields and unmatched values
 * are all added to results as CheckError entries, with OID -1 when no single row is at fault.
 */
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 要素关系检查（根据配置信息，对要素关系进行检查）
    /// </summary>
    [Serializable]
    public class FeatureRelationCheck : RuleBase
    {
        #region 常变量定义
        /// <summary>
        /// These are the column names of the normalized configuration table built by InitTable. The
        /// filter text in Execute spells "F_SrcLayer" literally, so it must stay equal to
        /// CONST_SrcLayer.
        /// </summary>
        public const string CONST_SrcLayer = "F_SrcLayer";              //表征源要素类列名常量
        public const string CONST_SrcLayerField = "F_SrcLayerField";    //表征源要素类字段列名常量
        public const string CONST_TarLayer = "F_TarLayer";              //表征目标要素类列名常量
        public const string CONST_TarLayerField = "F_TarLayerField";    //表征目标要素类字段列名常量
        #endregion

        #region 成员变量定义

        /// <summary>
        /// This list holds COM table references, so it is left out of serialization. It stays null
        /// until InitFeatClassFromWks rebuilds it during Execute.
        /// </summary>
        [NonSerialized]
        private List<ITable> featClassList; //存放要素类的列表
        /// <summary>
        /// Holds each distinct F_SrcLayer value once. Execute replaces both name lists with new
        /// ones before it fills them.
        /// </summary>
        private List<string> srcFcNames = new List<string>();//srcFcNames：源要素类子类名称列表
        private List<string> tarFcNames = new List<string>();//tarFcNames：目标要素类名称列表
        /// <summary>
        /// Wraps the imported configuration. Its inner DataTable must use the raw layout that
        /// InitNewTable expects, with two leading rows and data in columns 3, 4, 6 and 7.
        /// </summary>
        private CongigTable _cigTable;
        #endregion

        public FeatureRelationCheck()
        {
            name = "FeatureRelationCheck";
            aliasName = "要素关系检查";
            category = "关联关系检查";
            checkItemCategory = "要素关系检查";
        }

        /// <summary>
        /// 关联关系配置表
        /// </summary>
        [DisplayName("关联关系配置表")]
        [Description("设置关联关系配置表内容")]
        [System.ComponentModel.Category("参数")]
        public CongigTable CigTable
        {
            get { return _cigTable; }
            set { _cigTable = value; }
        }

        /// <summary>
        /// 校验参数
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Returns true only when base.Execute succeeds and a configuration with at least one
            // row is present. A null wrapper or a null inner table counts as invalid.
            if (!base.Execute()) return false;
            if (_cigTable != null && _cigTable.CigTable != null && _cigTable.CigTable.Rows.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool  Execute()
        {
            if (!base.Execute()) return false;
            // Reads _cigTable.CigTable directly, so Execute relies on a configuration having been
            // set beforehand.
            DataTable dtFromCig = this.InitNewTable(this._cigTable.CigTable);
           
            IWorkspace2 wks =
                ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace as IWorkspace2;
            /// 分别进行匹配
            #region
            this.srcFcNames = new List<string>();
            this.tarFcNames = new List<string>();
            // Both lists are filled, but only srcFcNames decides below which loaded datasets are
            // checked.
            this.GetFcNames(dtFromCig, ref srcFcNames, ref tarFcNames);
           
            // Must run before the loop, because featClassList is only created here.
            this.InitFeatClassFromWks(wks as IWorkspace);

            // Each dataset name has its owner or database prefix removed, so "SDE.ROAD" becomes
            // "ROAD" and can match the unqualified names in the configuration. The match is
            // case-sensitive.
            for (int i = 0; i < featClassList.Count; i++)
            {
              string name = (featClassList[i] as IDataset).Name;
              string strRule;
              if (name.Contains("."))
              {
                  name = name.Substring(name.LastIndexOf('.') + 1);
              }
              if (this.srcFcNames.Contains(name))
              {
                  // Single quotes are doubled for the DataTable.Select filter, so a name A'B
                  // becomes 'A''B'.
                  strRule = ("F_SrcLayer = '" + name.Replace("'", "''") + "'");
                  // The whole featClassList is passed so that target names are resolved from the
                  // same loaded set as the source.
                  this.CheckSrcFcIsRight(dtFromCig, strRule, name, featClassList);
              }
            }
            #endregion
            return true;
        }
       
        #region 检查配置中的源要素类是否和数据库一致
        private void CheckSrcFcIsRight(DataTable dicTable, 
            string sqlStr,
            string fcName,
            List<ITable> fcList)
        {
            // Gets one row for each relation whose source is this class, so a single source can be
            // checked against several targets.
            DataRow[] drs = dicTable.Select(sqlStr);
            #region 检查配置表中的源要素类在库中是否存在
            if (drs.Length == 0)
            {
                //库中没有配置表里的源要素类
                CheckError err = new CheckError();
                err.ErrorDescription = string.Format("要素类：{0}在配置信息表中不存在！", fcName);
                err.ErrorFeatureOID = -1;
                err.ErrorOldOID = -1;
                err.LayerName = fcName;
                err.Rule = this;
                results.Add(err);
                return;
            }
            #region drs.Length >0 配置表中的源要素类在库中存在
            ProgressEventArgs args = new ProgressEventArgs();
            // Progress is counted in configuration rows for this source. A row that ends early
            // through continue reports no progress.
            args.Count = drs.Length;
           
            for (int i = 0; i < drs.Length; i++)
            {
                args.CurrentValue = i + 1;
                string curFcName = drs[i][CONST_SrcLayer].ToString();
                string curTarFcName = drs[i][CONST_TarLayer].ToString();
                // Names are trimmed before lookup. GetFcByName then compares them with the
                // unqualified dataset names.
                ITable curCig = this.GetFcByName(curFcName.Trim(), fcList);
                ITable curCigTar = this.GetFcByName(curTarFcName.Trim(), fcList);

                #region 配置表中的源要素类在库中有可能不存在
                // A missing source or target adds one error with OID -1 and skips the row. If both
                // are missing, only the source error is recorded.
                if (curCig == null)
                {
                  CheckError err1 = new CheckError();
                  err1.ErrorDescription = string.Format("配置信息表中的要素类{0}，在待查数据中不存在！" , 
                      curFcName, curFcName);
                  err1.ErrorFeatureOID = -1;
                  err1.ErrorOldOID = -1;
                  err1.LayerName = curFcName;
                  err1.Rule = this;
                  results.Add(err1);

                  continue;
                }
                if (curCigTar == null)
                {
                    CheckError err2 = new CheckError();
                    err2.ErrorDescription = string.Format("配置信息表中的要素类{0}，在待查数据中不存在！",
                        curTarFcName, curTarFcName);
                    err2.ErrorFeatureOID = -1;
                    err2.ErrorOldOID = -1;
                    err2.LayerName = curTarFcName;
                    err2.Rule = this;
                    results.Add(err2);

                    continue;
                }
                #endregion

                #region 对于库中要素类、配置表字段在库中存在的情况
                string curCigFd = drs[i][CONST_SrcLayerField].ToString();
                string curTarFd = drs[i][CONST_TarLayerField].ToString();
                // FindField returns -1 for an absent field. The two fields are tested
                // independently, so one configuration row can yield two field errors.
                int befIndex = curCig.Fields.FindField(curCigFd);
                int aftIndex = curCigTar.Fields.FindField(curTarFd);
                if (befIndex == -1)
                {   //库中要素类中没有配置表中的字段
                    CheckError err = new CheckError();
                    err.ErrorDescription = string.Format("配置信息表中的字段{0}，在要素类：{1}中不存在！",
                        curCigFd, curFcName);
                    err.ErrorFeatureOID = -1;
                    err.ErrorOldOID = -1;
                    err.LayerName = fcName;
                    err.Rule = this;
                    results.Add(err);
                }
                if (aftIndex == -1)
                {   //库中要素类中没有配置表中的字段
                    CheckError err = new CheckError();
                    err.ErrorDescription = string.Format("配置信息表中的字段{0}，在要素类：{1}中不存在！",
                        curTarFd, curTarFcName);
                    err.ErrorFeatureOID = -1;
                    err.ErrorOldOID = -1;
                    err.LayerName = fcName;
                    err.Rule = this;
                    results.Add(err);
                }
                // Values are compared only when both fields exist. Every target row is read
                // through a non-recycling cursor with no filter, and each non-null value is looked
                // up in the source class. Finding no source row adds an error that carries the
                // target row's OID and the target layer name.
                if (befIndex != -1 && aftIndex != -1)
                {
                    ICursor tempCursor = curCigTar.Search(null, false);
                    IRow tempRow = tempCursor.NextRow();
                    while (tempRow != null)
                    {
                        object tarValue = tempRow.get_Value(aftIndex);
                        // Null and DBNull target values are skipped, because they need no matching
                        // source value.
                        if (tarValue == null || tarValue is DBNull)
                        {
                            tempRow = tempCursor.NextRow();
                            continue;
                        }
                        string queryStr = string.Empty;
                        // The literal's form follows the source field type: strings and GUIDs are
                        // quoted with inner quotes doubled, dates go between # signs and numbers
                        // are written unquoted. A target value that reads as no date or number
                        // cannot equal the source value, so its clause matches no row.
                        esriFieldType srcType = curCig.Fields.get_Field(befIndex).Type;
                        // GUID and GlobalID fields are quoted like strings, so a target value {A1}
                        // gives the clause FIELD = '{A1}'.
                        if (srcType == esriFieldType.esriFieldTypeString || srcType == esriFieldType.esriFieldTypeGUID || srcType == esriFieldType.esriFieldTypeGlobalID)
                        {
                            queryStr = curCigFd + " = '" + tarValue.ToString().Replace("'", "''") + "'";
                        }
                        else if (srcType == esriFieldType.esriFieldTypeDate)
                        {
                            // The parsed date is written in the fixed pattern yyyy-MM-dd HH:mm:ss
                            // under the invariant culture, so the clause text does not depend on
                            // the machine's regional settings.
                            queryStr = DateTime.TryParse(tarValue.ToString(), out DateTime dateValue) ? curCigFd + " = #" + dateValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "#" : "1 = 0";
                        }
                        else
                        {
                            // The invariant culture keeps '.' as the decimal mark, so a parsed
                            // value of 12.50 gives FIELD = 12.5 even under cultures that use ','.
                            queryStr = double.TryParse(tarValue.ToString(), out double numberValue) ? curCigFd + " = " + numberValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : "1 = 0";
                        }
                        IQueryFilter filter = new QueryFilterClass();
                        filter.WhereClause = queryStr;

                        // Only the first row of the result is read, because one match is enough to
                        // prove that the value exists in the source.
                        ICursor temp = curCig.Search(filter, false);
                        IRow anotherRow = temp.NextRow();
                        if (anotherRow == null)
                        {
                            CheckError err = new CheckError();
                            err.ErrorDescription = string.Format("关系要素类[{0}]目标值不在源ID的值域范围内！",
                                tempRow.OID.ToString());
                            err.ErrorFeatureOID = tempRow.OID;
                            err.ErrorOldOID = tempRow.OID;
                            err.LayerName = curTarFcName;
                            err.Rule = this;
                            results.Add(err);
                        }
                        // The cursor for each value is released inside the loop, so a large target
                        // scan does not keep one open cursor per target row until garbage
                        // collection.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(temp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(temp);

                        tempRow = tempCursor.NextRow();

                    }
                    // The outer target cursor is released only after all target rows have been
                    // read.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(tempCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(tempCursor);
                }
                #endregion
               
                // Reports progress after all checks for this configuration row are done.
                InvokeProgress(args);
            }

            #endregion
            #endregion
        }
        #endregion

        #region 外部方法体
        /// <summary>
        /// 按照名称获取一个要素类的实例
        /// </summary>
        /// <param name="fcName"></param>
        /// <param name="fcNames"></param>
        /// <returns></returns>
        private ITable GetFcByName(string fcName, List<ITable> fcNames)
        {
            // Compares the last dot-separated part of each name, e.g. "OWNER.ROAD" matches
            // "ROAD"; the first match in list order wins.
            for (int i = 0; i < fcNames.Count; i++)
            {
                string name = (fcNames[i] as IDataset).Name;
                if (name.Contains("."))
                {
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }
                if (name == fcName)
                {
                    return fcNames[i];
                }
            }
            // A null result tells CheckSrcFcIsRight that the name was not found, and it turns that
            // into an error with OID -1.
            return null;
        }
        /// <summary>
        /// 获取源图层和目标图层字段名称
        /// </summary>
        /// <param name="cigTable"></param>
        /// <param name="srcFcNames"></param>
        /// <param name="tarFcNames"></param>
        private void GetFcNames(DataTable cigTable, ref List<string> srcFcNames, ref List<string> tarFcNames)
        {
            // Any exception, such as a missing column, is logged and swallowed. The lists may then
            // be only partly filled.
            try
            {
                for (int i = 0; i < cigTable.Rows.Count; i++)
                {
                    string srcFcName = cigTable.Rows[i][CONST_SrcLayer].ToString();
                    string tarFcName = cigTable.Rows[i][CONST_TarLayer].ToString();

                    // Keeps each name once, in the order it was first seen.
                    if (!srcFcNames.Contains(srcFcName))
                    {
                        srcFcNames.Add(srcFcName);
                    }
                    if (!tarFcNames.Contains(tarFcName))
                    {
                        tarFcNames.Add(tarFcName);
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// 从工作空间初始化要素类列表
        /// </summary>
        private void InitFeatClassFromWks(IWorkspace wks)
        {
            // Fills the list in three passes: classes inside feature datasets, standalone feature
            // classes, then plain tables. Including plain tables lets a relation point at a
            // non-spatial table.
            featClassList = new List<ITable>();

            //读取 要素集
            IEnumDataset ipFeatureDataset = wks.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            IDataset inFeatureDataset = ipFeatureDataset.Next();

            while (inFeatureDataset != null)
            {
                // A feature dataset's subsets can include items that are not feature classes, so
                // only those implementing IFeatureClass are kept.
                IEnumDataset ipClassEnumDataset = inFeatureDataset.Subsets;
                IDataset pFeatureClassDataset = ipClassEnumDataset.Next();

                while (pFeatureClassDataset != null)
                {
                    if (pFeatureClassDataset is IFeatureClass)
                    {
                        featClassList.Add(pFeatureClassDataset as ITable);
                    }
                    pFeatureClassDataset = ipClassEnumDataset.Next();
                }
                inFeatureDataset = ipFeatureDataset.Next();
            }
            //读取要素类
            IEnumDataset ipEnumDataset = wks.get_Datasets(esriDatasetType.esriDTFeatureClass);
            IDataset inDataset = ipEnumDataset.Next();
            while (inDataset != null)
            {
                if (inDataset is IFeatureClass)
                {
                    featClassList.Add(inDataset as ITable);
                }
                inDataset = ipEnumDataset.Next();
            }

            //读取表
            IEnumDataset ipEnumDataset1 = wks.get_Datasets(esriDatasetType.esriDTTable);
            IDataset inDataset1 = ipEnumDataset1.Next();
            while (inDataset1 != null)
            {
                featClassList.Add(inDataset1 as ITable);
                inDataset1 = ipEnumDataset1.Next();
            }

        }
        /// <summary>
        /// Builds four string columns. Caption holds the display label, and ColumnName is the
        /// constant used for lookups elsewhere.
        /// </summary>
        private void InitTable(ref DataTable dtInfos)
        {
            dtInfos = new DataTable();

            DataColumn dcName = new DataColumn();
            dcName.DataType = System.Type.GetType("System.String");
            dcName.Caption = "源图层";
            dcName.ColumnName = FeatureRelationCheck.CONST_SrcLayer;
            dtInfos.Columns.Add(dcName);

            dcName = new DataColumn();
            dcName.DataType = System.Type.GetType("System.String");
            dcName.Caption = "源图层字段";
            dcName.ColumnName = FeatureRelationCheck.CONST_SrcLayerField;
            dtInfos.Columns.Add(dcName);

            dcName = new DataColumn();
            dcName.DataType = System.Type.GetType("System.String");
            dcName.Caption = "目标图层";
            dcName.ColumnName = FeatureRelationCheck.CONST_TarLayer;
            dtInfos.Columns.Add(dcName);

            dcName = new DataColumn();
            dcName.DataType = System.Type.GetType("System.String");
            dcName.Caption = "目标字段";
            dcName.ColumnName = FeatureRelationCheck.CONST_TarLayerField;
            dtInfos.Columns.Add(dcName);
        }

        /// <summary>
        /// Builds the normalized configuration. Rows 0 and 1 of the imported table are skipped, and
        /// columns 3, 4, 6 and 7 are copied. For example, an imported row holding ROAD, CODE, SIGN
        /// and RCODE in those columns becomes one relation saying SIGN.RCODE must exist in
        /// ROAD.CODE. The imported table needs at least eight columns.
        /// </summary>
        private DataTable InitNewTable(DataTable impTable)
        {
            DataTable newTable = null;
            this.InitTable(ref newTable);
            DataRow newRow = null;
            for (int i = 0; i < impTable.Rows.Count; i++)
            {
                //根据标准表格式，从源表的第三行开始读取新表
                if (i >= 2)
                {
                    newRow = newTable.NewRow();
                    newRow[CONST_SrcLayer] = impTable.Rows[i][3];
                    newRow[CONST_SrcLayerField] = impTable.Rows[i][4];
                    newRow[CONST_TarLayer] = impTable.Rows[i][6];
                    newRow[CONST_TarLayerField] = impTable.Rows[i][7];
                    newTable.Rows.Add(newRow);
                }
            }
            return newTable;
        }
       

        #endregion
    }
}
