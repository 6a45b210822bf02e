/*
 * Checks attribute values in the current task's workspace against code lists read from a
 * file-based dictionary database, and reports each row whose value is outside its list. Execute
 * loads every feature class and table from the workspace. It then reads the field-dictionary rows
 * flagged F_IsEnumerated = '1' and the whole domain table. For each listed field, GetEnumValues
 * collects the allowed codes, getWhereClause turns them into a not-in clause, and the clause is
 * run against the table and the feature class of that name, so the query returns only offending
 * rows. Each hit becomes a CheckError in the inherited results list, and one running count passed
 * by ref drives the shared progress arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.OpenDataDialog;
using System.ComponentModel;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.NamedValues;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Public;
using System.Data;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 枚举值域检查
    /// </summary>
    [Serializable]
    public class EnumCodeDomainFgw : RuleBase
    {
        #region 变量字段
        /// <summary>
        /// Default for dominDicTbName, the dictionary table that holds the allowed codes.
        /// </summary>
        public const string CON_TABLENAME = "TBPRO_DIC_DOMIN_HJK";
        /// <summary>
        /// Its FileName is used as the dictionary database path in Execute, so it must be set
        /// before the rule runs.
        /// </summary>
        private OpenFileDlg openDlg;
        [NonSerialized]
        private ProgressEventArgs progressArgs = null; //进度条事件参数(由于进度条参数为非序列化参数，此处添加[nonserialized]标签）
        /// <summary>
        /// Execute reads every row of this table, and GetEnumValues then filters those rows by
        /// layer and field name.
        /// </summary>
        private string dominDicTbName = CON_TABLENAME;
        /// <summary>
        /// Only rows with F_IsEnumerated = '1' are read from this table, and each one supplies
        /// F_TableCode, F_Code and F_Type for one check.
        /// </summary>
        private string fieldDicTbName = "TBPRO_DIC_FIELDS_HJK";
        #endregion

        #region 属性

        /// <summary>
        /// 打开数据库对话框
        /// </summary>
        [Description("设置检查枚举值字典路径"), DisplayName("字典"), Category("参数")]
        public OpenFileDlg OpenDlg
        {
            get { return openDlg; }
            set { openDlg = value; }
        }

        [Description("设置字典表中枚举表名"), DisplayName("字典表中枚举表名"), Category("参数")]
        public string DominDicTbName
        {
            get { return dominDicTbName; }
            set { dominDicTbName = value; }
        }

        [Category("参数"), Description("设置字典表中字段表名"), DisplayName("字典表中字段表名")]
        public string FieldDicTbName
        {
            get { return fieldDicTbName; }
            set { fieldDicTbName = value; }
        }
        #endregion

        #region
        /// <summary>
        /// Sets the name, alias and category fields inherited from RuleBase, which identify and
        /// group this rule.
        /// </summary>
        public EnumCodeDomainFgw()
        {
            name = "EnumCodeDomainFgw";
            aliasName = "枚举值域检查(根据字典配置)";
            category = "属性检查规则";
        }
        #endregion

        #region public methods...
        /// <summary>
        /// Runs the base validation first and stops if it fails; it then requires a non-blank
        /// domain table name, logging a message and returning false when the name is blank.
        /// </summary>
        public override bool CheckParaValid()
        {
            bool bValid = base.CheckParaValid();
            if (!bValid)
            {
                return false;
            }
            
			if (dominDicTbName.Trim() == "")
			{
				AddLogMessage("请设置检查字典表名！");
				return false;
			}                      
            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Stops before any workspace or dictionary access if the base execution step fails.
            if (!base.Execute())
            {
                return false;
            }            

            
            //图层
            List<IFeatureClass> featClasses = new List<IFeatureClass>();
            //表
            List<ITable> tables = new List<ITable>();
            //工作空间
            IWorkspace wks = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            //从工作空间取到图层
            InitFeatClassFromWks(wks, ref featClasses);            
            // Both lists are filled before the dictionary loop, so each dictionary row can be
            // matched by name without enumerating the workspace again.
            InitTablesFromWks(wks, ref tables);
            
            //取到枚举域字典
            IDBHelper pDB = DBHelper.Create(DBHelper.enumDBType.PRJ, DBHelper.enumDBDriver.FILE);
            pDB.DBPath = openDlg.FileName;
            // Queries run only if the connection succeeds; otherwise the method still disconnects
            // and returns true without adding results.
            if (pDB.connect())
            {
                // The value '1' is compared as quoted text, so only rows whose F_IsEnumerated text
                // is exactly 1 select a field for checking.
                string sql = "select * from " + fieldDicTbName + " where F_IsEnumerated = '1'";
                DataTable fldTables = pDB.DoQueryEx(fieldDicTbName, sql, true);
                string sqlDic = "select * from " + dominDicTbName;
                DataTable dicTables = pDB.DoQueryEx(dominDicTbName, sqlDic, true);

                int iAllCount = 0;
                int iCurCount = 0;
                // progressArgs is created here, so the check methods, which write to it, depend on
                // Execute reaching this line first.
                progressArgs = new ProgressEventArgs();
                iAllCount = fldTables.Rows.Count;


                progressArgs.Count = iAllCount;
                progressArgs.Message = "开始执行" + this.aliasName;
                InvokeProgress(progressArgs);
                // One pass per enumerated field entry. The field is checked in the table of that
                // name and also in the feature class of that name, so a name present as both is
                // checked twice.
                for (int i = 0; i < fldTables.Rows.Count; i++)
                {
                    DataRow dr = fldTables.Rows[i];

                    string fcName = dr["F_TableCode"].ToString();
                    string fldName = dr["F_Code"].ToString();
                    string fldType = dr["F_Type"].ToString();
                    //查询枚举域实体定义                                     
                    ArrayList lstDIC = GetEnumValues(fcName, fldName, dicTables, "F_CODE");
                    if (lstDIC == null || lstDIC.Count == 0)
                    {
                        AddLogMessage("未设置枚举值集合！");
                        continue;
                    }
					//检查
                    ITable tablePtr = FindTableFromList(tables, fcName);
                    // The field must exist in the dataset, because the generated where clause
                    // names it directly.
                    if (tablePtr != null && tablePtr.Fields.FindField(fldName) != -1)
                    {
                        // iCurCount is passed by ref, so the count keeps growing across every
                        // field and dataset in this run.
                        CheckTableBySQLQuery(tablePtr, fcName, fldName, fldType, lstDIC, ref iCurCount, dicTables);                       
                    }
                    IFeatureClass fcPtr = FindFeatClassFromList(featClasses, fcName);
                    if (fcPtr != null && fcPtr.FindField(fldName) != -1)
                    {
                        CheckBySQLQuery(fcPtr, fcName, fldName, fldType, lstDIC, ref iCurCount, dicTables);
                    }
                }
            }
            pDB.DisConnect();
            return true;
        }
        /// <summary>
        /// 初始化工作空间上的图层
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="featClasses"></param>
        private void InitFeatClassFromWks(IWorkspace wks, ref List<IFeatureClass> featClasses)
        {
            // A new list replaces the caller's list through the ref parameter, so anything it held
            // before is dropped.
            featClasses = new List<IFeatureClass>();
            //先得到要素数据集类型的
            IEnumDataset enumDatasets = wks.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            IDataset dTmp = enumDatasets.Next();
            IEnumDataset tmpDts;
            IDataset dSubTmp;

            while (dTmp != null)
            {
                tmpDts = dTmp.Subsets;
                dSubTmp = tmpDts.Next();
                while (dSubTmp != null)
                {
                    if (dSubTmp is IFeatureClass)
                    {
                        featClasses.Add((IFeatureClass)dSubTmp);
                    }
                    dSubTmp = tmpDts.Next();
                }
                dTmp = enumDatasets.Next();
            }

            //再得到要素类类型的
            IEnumDataset fcDatasets = wks.get_Datasets(esriDatasetType.esriDTFeatureClass);
            IDataset fcTmp = fcDatasets.Next();
            while (fcTmp != null)
            {
                if (fcTmp is IFeatureClass)
                {
                    featClasses.Add((IFeatureClass)fcTmp);
                }
                fcTmp = fcDatasets.Next();
            }
        }
        /// <summary>
        /// 初始化工作空间上的表
        /// </summary>
        /// <param name="wks"></param>
        /// <param name="tables"></param>
        private void InitTablesFromWks(IWorkspace wks, ref List<ITable> tables)
        {
            // Unlike the feature-class version, this empties the caller's existing list instead of
            // replacing it.
            tables.Clear();
            //再得到表类型的
            IEnumDataset tbDatasets = wks.get_Datasets(esriDatasetType.esriDTTable);
            IDataset tbTmp = tbDatasets.Next();
            while (tbTmp != null)
            {
                ITable tbPtr = tbTmp as ITable;
                tables.Add(tbPtr);
                tbTmp = tbDatasets.Next();
            }
        }
        /// <summary>
        /// 采用SQL查询语句检查枚举域
        /// </summary>
        /// <param name="fc"></param>
        /// <param name="fldName"></param>
        /// <param name="lstDIC"></param>
        /// <param name="iCount">检查过的记录数，注意要用ref传递iCount</param>
        /// <returns></returns>
        private bool CheckBySQLQuery(IFeatureClass fc, string fcName, string fldName, string fldType, ArrayList lstDIC, ref int iCount, DataTable dicTable)
        {
            // F_Type holds an esri field type name. String and date types get quoted codes, and
            // every other type, such as esriFieldTypeInteger, gets unquoted codes.
            enumFieldType eFldType = enumFieldType.FieldTypeString;
            if (fldType == "esriFieldTypeString" || fldType == "esriFieldTypeDate")
                eFldType = enumFieldType.FieldTypeString;
            else
                eFldType = enumFieldType.FieldTypeDouble;

            string sWhereClause = getWhereClause(fldName, lstDIC, eFldType);
            // With an empty clause the search would return every row, so the method returns
            // without querying.
            if (string.IsNullOrEmpty(sWhereClause)) return true;

            IQueryFilter qf = new QueryFilterClass();
            qf.WhereClause = sWhereClause;
            // The cursor is non-recycling because each feature is kept in the error's Tag and
            // ExtendedAttribute; a recycling cursor would reuse one object for every row.
            IFeatureCursor cursor = fc.Search(qf, false);
            CheckError err = null;
            IFeature feature = null;
            feature = cursor.NextFeature();
            while (feature != null)
            {
                // Every returned row fails the check, because the where clause selects only values
                // outside the allowed list.
                iCount++;
                string value = (feature.get_Value(feature.Fields.FindField(fldName))).ToString();
                err = new CheckError();
                err.Rule = this;
                err.LayerName = fcName;
                err.ErrorDescription = string.Format("[{0}]的值：{1}不在值域范围内。", fldName, value);
                err.FieldName = fldName;
                err.ErrorFeatureOID = feature.OID;
                err.ErrorOldOID = feature.OID;
                err.Tag = feature;
                err.ExtendedAttribute = feature;
                results.Add(err);
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
                feature = cursor.NextFeature();
            }
            // Releases the cursor's COM object as soon as the loop ends, without waiting for
            // garbage collection.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
            return true;
        }
        /// <summary>
        /// 采用SQL查询语句检查枚举域
        /// </summary>
        /// <param name="table"></param>
        /// <param name="fldName"></param>
        /// <param name="lstDIC"></param>
        /// <param name="iCount">检查过的记录数，注意要用ref传递iCount</param>
        /// <returns></returns>
        private bool CheckTableBySQLQuery(ITable table, string fcName, string fldName, string fldType, ArrayList lstDIC, ref int iCount, DataTable dicTable)
        {
            // Does the same type mapping and query as CheckBySQLQuery, but through ITable and
            // ICursor, so tables without geometry can be checked.
            enumFieldType eFldType = enumFieldType.FieldTypeString;
            if (fldType == "esriFieldTypeString" || fldType == "esriFieldTypeDate")
                eFldType = enumFieldType.FieldTypeString;
            else
                eFldType = enumFieldType.FieldTypeDouble;

            string sWhereClause = getWhereClause(fldName, lstDIC, eFldType);
            if (string.IsNullOrEmpty(sWhereClause)) return true;

            IQueryFilter qf = new QueryFilterClass();
            qf.WhereClause = sWhereClause;
            // Non-recycling for the same reason as the feature version: every row is kept in an
            // error record.
            ICursor cursor = table.Search(qf, false);
            CheckError err = null;
            IRow feature = null;
            feature = cursor.NextRow();
            while (feature != null)
            {
                iCount++;
                string value = (feature.get_Value(feature.Fields.FindField(fldName))).ToString();
                err = new CheckError();
                err.Rule = this;
                err.LayerName = fcName;
                err.ErrorDescription = string.Format("[{0}]的值：{1}不在值域范围内。", fldName, value);
                err.FieldName = fldName;
                err.ErrorFeatureOID = feature.OID;
                err.ErrorOldOID = feature.OID;
                err.Tag = feature;
                err.ExtendedAttribute = feature;
                results.Add(err);
                // Progress reports the running count of offending rows, shared with
                // CheckBySQLQuery through the ref counter.
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
                feature = cursor.NextRow();
            }
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
            return true;
        }

        /// <summary>
        /// 构造WhereClause
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private String getWhereClause(CheckField checkField, DataTable enumTable)
        {
            try
            {
                // Holds an optional extra filter that is combined with the domain test at the end.
                string whereClause = "";
                // The extra filter for this class name is fetched only when the current check item
                // has where clauses configured.
                if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
                {
                    whereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkField.CheckClass.Name);
                }

                string sClause = string.Empty;
                ArrayList alEnumDIC = GetEnumValues(checkField, enumTable, "F_CODE");
                if (alEnumDIC != null && alEnumDIC.Count > 0)
                {
                    //只有整型的才不加"",凡是不为整型的都需要加""
                    //添加日期类型的文本情况，因为日期型不能进行not in只有整型和短整型能进行 in /not in 操作
                    if ((checkField.FieldType != enumFieldType.FieldTypeString) && (checkField.FieldType != enumFieldType.FieldTDateTime))
                    {
                        // Numeric branch: codes are written unquoted, and the trailing comma is
                        // cut by the Substring that follows.
                        sClause = checkField.Name + " not in( ";
                        for (int i = 0; i < alEnumDIC.Count; i++)
                        {
                            sClause += "" + alEnumDIC[i].ToString() + ",";
                        }
                        sClause = sClause.Substring(0, sClause.Length - 1) + ") ";
                        // Under SQL rules a NULL makes not in unknown, so the list test alone
                        // never returns nulls. For a field that must not be null, or is null is
                        // appended so nulls are reported too.
                        if (!checkField.IsNullable)
                        {
                            sClause = sClause + " or " + checkField.Name + "  is null ";
                        }
                    }
                    else
                    {
                        sClause = checkField.Name + " not in( ";
                        for (int i = 0; i < alEnumDIC.Count; i++)
                        {
                            sClause += "'" + alEnumDIC[i].ToString().Replace("'", "''") + "',";
                        }
                        sClause = sClause.Substring(0, sClause.Length - 1) + ") ";
                        // For a nullable string field, empty strings are excluded from the result,
                        // so they are not reported.
                        if (checkField.IsNullable)
                        {
                            sClause = sClause + " and " + checkField.Name + " not in ('')";
                        }
                    }
                }

                // The configured filter is ANDed with the domain test. For example, with filter
                // AREA > 0: (CODE not in( 1,2) ) and (AREA > 0).
                if (whereClause.Trim() != "")
                {
                    sClause = "(" + sClause + ") and (" + whereClause + ")";
                }
                return sClause;
            }
            catch (Exception ex)
            {
                // Any exception is logged, and an empty clause is returned in its place.
                LogHelper.Error.Append(ex);
                return "";
            }
        }

        /// <summary>
        /// 构造WhereClause
        /// </summary>
        /// <param name="fldName"></param>
        /// <param name="lstDIC"></param>
        /// <param name="fieldType"></param>
        /// <returns></returns>
        private String getWhereClause(string fldName, ArrayList lstDIC, enumFieldType fieldType)
        {
            try
            {
                string sClause = string.Empty;                
                // A null or empty code list leaves the clause empty, which tells the check methods
                // to skip the query.
                if (lstDIC != null && lstDIC.Count > 0)
                {
                    //数值类型不加单引号
                    if ((fieldType != enumFieldType.FieldTypeString) && (fieldType != enumFieldType.FieldTDateTime))
                    {
                        // Example with codes 1 and 2 on field CODE: the loop builds "CODE not in(
                        // 1,2,", and the Substring drops the last comma, giving "CODE not in( 1,2)
                        // ".
                        sClause = fldName + " not in( ";
                        for (int i = 0; i < lstDIC.Count; i++)
                        {
                            sClause += "" + lstDIC[i].ToString() + ",";
                        }
                        sClause = sClause.Substring(0, sClause.Length - 1) + ") ";
                    }
                    //字符类型加单引号
                    else
                    {
                        sClause = fldName + " not in( ";
                        for (int i = 0; i < lstDIC.Count; i++)
                        {
                            // Single quotes inside a code are doubled, so A'B becomes 'A''B' and
                            // stays one literal; codes 01 and 02 give "CODE not in( '01','02') ".
                            sClause += "'" + lstDIC[i].ToString().Replace("'", "''") + "',";
                        }
                        sClause = sClause.Substring(0, sClause.Length - 1) + ") ";
                    }
                }
                return sClause;
            }
            catch (Exception ex)
            {
                // Failures are logged and an empty string is returned, which the check methods
                // treat as nothing to query.
                LogHelper.Error.Append(ex);
                return "";
            }
        }        

        /// <summary>
        /// 取到枚举值
        /// </summary>
        /// <param name="checkField"></param>
        /// <param name="enumTable"></param>
        /// <param name="dicName"></param>
        /// <returns></returns>
        private ArrayList GetEnumValues(CheckField checkField, DataTable enumTable, string dicName)
        {
            try
            {
                ArrayList aList = new ArrayList();
                string sFeaClsCode = string.Empty;
                // The owner name comes from CheckClass when it is set, otherwise from CheckTable,
                // and is matched against F_BFeaClsCode.
                if (checkField.CheckClass != null)
                {
                    sFeaClsCode = checkField.CheckClass.Name;
                }
                else
                {
                    sFeaClsCode = checkField.CheckTable.Name;
                }
                                
                string sAttrCode = checkField.Name;
                // Quotes are doubled because DataTable.Select parses the filter as an expression
                // with quoted string literals.
                string sWhere = string.Format("F_BFeaClsCode = '{0}' And F_EnumAttrCode = '{1}'", sFeaClsCode.Replace("'", "''"), sAttrCode.Replace("'", "''"));
                DataRow[] drs = enumTable.Select(sWhere);
                if (drs.Length > 0)
                {
                    for (int i = 0; i < drs.Length; i++)
                    {
                        string sEnum = drs[i][dicName].ToString();
                        // Duplicates are dropped and first-seen order is kept, so rows with codes
                        // 1, 1, 2 yield [1, 2].
                        if (!aList.Contains(sEnum))
                        {
                            aList.Add(sEnum);
                        }
                    }                   
                }
                else
                {
                    // When no dictionary row matches this pair, a layer-level CheckError with OID
                    // -1 is recorded and an empty list is returned.
                    CheckError err = new CheckError();
                    err.ErrorDescription = string.Format("在枚举域表TBPRO_DIC_DOMIN中的F_EnumAttrCode中，未找到{0}图层（或要素类-表对象）中{1}的属性字段。",
                        sFeaClsCode, sAttrCode);
                    err.ErrorFeatureOID = -1;
                    err.ErrorOldOID = -1;
                    err.Rule = this;
                    err.LayerName = sFeaClsCode;
                    results.Add(err);
                }
                return aList;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // On exception the method returns null, not an empty list, and records no result.
                return null;
            }
        }

        /// <summary>
        /// 取到枚举值
        /// </summary>
        /// <param name="fcName"></param>
        /// <param name="fldName"></param>
        /// <param name="dicName"></param>
        /// <returns></returns>
        private ArrayList GetEnumValues(string fcName, string fldName, DataTable enumTable, string dicName)
        {
            try
            {
                ArrayList aList = new ArrayList();
                // Filters the domain rows by the exact layer and field names from the field
                // dictionary, with quotes doubled for the Select expression.
                string sWhere = string.Format("F_BFeaClsCode = '{0}' And F_EnumAttrCode = '{1}'", fcName.Replace("'", "''"), fldName.Replace("'", "''"));
                DataRow[] drs = enumTable.Select(sWhere);
                if (drs.Length > 0)
                {
                    for (int i = 0; i < drs.Length; i++)
                    {
                        string sEnum = drs[i][dicName].ToString();
                        // Keeps each code once, in first-seen order.
                        if (!aList.Contains(sEnum))
                        {
                            aList.Add(sEnum);
                        }
                    }                
                }
                else
                {
                    // Execute also logs a message and skips the field when it gets this empty
                    // list, so the gap shows both as a result and in the log.
                    CheckError err = new CheckError();
                    err.ErrorDescription = string.Format("在枚举域表TBPRO_DIC_DOMIN中的F_EnumAttrCode中，未找到{0}图层（或要素类-表对象）中{1}的属性字段。",
                        fcName, fldName);
                    err.ErrorFeatureOID = -1;
                    err.ErrorOldOID = -1;
                    err.Rule = this;
                    err.LayerName = fcName;
                    results.Add(err);
                }
                return aList;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // Null tells Execute that the lookup failed; Execute then skips the field just as
                // it does for an empty list.
                return null;
            }
        }
        
        /// <summary>
        /// 取到总记录
        /// </summary>
        /// <param name="pFields"></param>
        /// <returns></returns>
        private int getAllCount(List<CheckField> pFields, DataTable enumTable)
        {
            return 0;
        }

        /// <summary>
        /// 查找图层
        /// </summary>
        /// <param name="featClasses"></param>
        /// <param name="featClassName"></param>
        /// <returns></returns>
        private IFeatureClass FindFeatClassFromList(List<IFeatureClass> featClasses, string featClassName)
        {
            for (int i = 0; i < featClasses.Count; i++)
            {
                IFeatureClass fcTmp = featClasses[i];
                string fcTmpName = ((IDataset)fcTmp).Name;
                // Qualified names are cut to their last part, so "OWNER.ROAD" is compared as
                // "ROAD". The comparison is case-sensitive and the first match wins.
                if (fcTmpName.Contains("."))
                    fcTmpName = fcTmpName.Substring(fcTmpName.LastIndexOf('.') + 1);
                if (fcTmpName == featClassName)
                {
                    return fcTmp;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a table by the part of its dataset name after the last dot, case-sensitively. It
        /// returns the first match in list order, or null if none matches.
        /// </summary>
        private ITable FindTableFromList(List<ITable> tables, string tbName)
        {
            for (int i = 0; i < tables.Count; i++)
            {
                ITable tbTmp = tables[i];
                string tbTmpName = ((IDataset)tbTmp).Name;
                if (tbTmpName.Contains("."))
                    tbTmpName = tbTmpName.Substring(tbTmpName.LastIndexOf('.') + 1);
                if (tbTmpName == tbName)
                {
                    return tbTmp;
                }
            }
            return null;
        }
        #endregion
    }
}
