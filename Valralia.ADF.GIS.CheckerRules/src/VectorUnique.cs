/*
 * Checks that each configured field holds values that are unique within its layer, and reports
 * every value that occurs more than once. Execute runs in two passes. The first pass counts the
 * features that match the rule's where clause on every existing field and uses the sum as the
 * progress total. The second pass reads each field's distinct values through ESRI data statistics.
 * When a layer has more features than distinct values, it copies the feature class into a
 * temporary personal geodatabase and finds the repeated values with a grouped SQL query through an
 * Access helper. Each repeated value is added to the inherited results list as one CheckError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.Geodatabase;
using System.Data;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.AeControls.Dialog.AeDialogEditFilterWhere;
using ESRI.ArcGIS.ConversionTools;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 编号字段取值是否唯一
    /// </summary>
    [Serializable]
    public class VectorUnique : VectorFieldsRuleBase
    {
        public VectorUnique()
        {
            // Sets the rule's identity and its Chinese title and help text; the alias is reused in
            // the first progress message of Execute.
            name = "VectorUnique";
            aliasName = "编号字段取值是否唯一";
            helpString = "检查字段某字段字段内容是否唯一，例如BSM字段，要求其取值全表唯一";
        }

        #region override methods
        /// <summary>
        /// Adds no checks of its own, so the rule is valid exactly when the base validation passes.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            // When the base step fails, nothing is counted or checked and false is returned.
            if (!base.Execute())
            {
                return false;
            }

            //计数
            int totalCount = 0;
            //已检查的要素个数
            int currentIndex = 0;
            //错误信息描述
            string errorDesc = string.Empty;
            // One filter is shared by every field in this loop, so its clause is set on each pass
            // and one layer's condition cannot carry over to the next.
            IQueryFilter filter = new QueryFilterClass();
            foreach (CheckField checkField in existFields)
            {
                //初始化where语句
                string whereClause = GetWhereClause(this, checkField.CheckClass.Name);
                //如果搜索条件为空或空串，则清空当前where语句
                if (string.IsNullOrEmpty(whereClause))
                {
                    filter.WhereClause = null;
                }
                else
                {
                    filter.WhereClause = whereClause;
                }

                // The total uses the same where clause that GetUniqueValues applies later, so it
                // equals the sum of the later Count values; layers of 120 and 80 matching features
                // give 200.
                totalCount = totalCount + checkField.CheckClass.GetSourceFeatureClass().FeatureCount(filter);
            }
            TotalCount = totalCount;

            ProgressEventArgs e = new ProgressEventArgs();
            e.Count = totalCount;
            e.Message = "开始执行" + aliasName;
            InvokeProgress(e);
            // The second pass checks the fields one at a time, in the same order as the counting
            // pass.
            foreach (CheckField checkField in existFields)
            {
                int Count = 0;
                IFeatureClass featureClass = checkField.GetSourceFeatureClass();
                // Count is filled through ref with the layer's filtered feature count, which also
                // drives the progress position.
                IList<string> UniqueValues = GetUniqueValues(featureClass, checkField, ref Count);
                // A layer whose values cannot be read leaves the check incomplete, so it fails.
                if (UniqueValues == null)
                {
                    return false;
                }
                // Progress advances by whole layers: after a first layer of 120 features out of
                // 200, the current value is 120.
                currentIndex += Count;
                e.CurrentValue = currentIndex;
                e.Message = "正在检查" + checkField.Name;
                InvokeProgress(e);
                int countFeat = Count;
                // More features than distinct values means at least one value repeats; for
                // example, 100 features with 98 distinct values. If the numbers are equal, every
                // value is unique and the costly copy and query are skipped. An empty value list
                // also skips the layer.
                if (UniqueValues.Count >= 1 && countFeat > UniqueValues.Count)
                {
                    // The copy is made so that the Access helper can run a SQL GROUP BY against
                    // the data as a plain table in the temporary .mdb.
                    IFeatureClass newfeatClass = GPFeatClassToFeatClass(featureClass);

                    IDataset dsewfeatClassG = newfeatClass as IDataset;

                    IDBHelper accessHelper = new Valralia.ADF.MIS.DB.Access.AccessDBHelper();
                    // The helper is pointed at the file of the copy's workspace, which is the
                    // temporary .mdb.
                    accessHelper.DBPath = dsewfeatClassG.Workspace.PathName;
                    accessHelper.connect();
                    string ruleWhere = GetWhereClause(this, checkField.CheckClass.Name);
                    // The rule's clause is wrapped in parentheses so any OR inside it stays
                    // grouped; a blank or whitespace-only clause produces no WHERE part.
                    string wherePart = (string.IsNullOrEmpty(ruleWhere) || ruleWhere.Trim() == "") ? string.Empty : " where (" + ruleWhere + ")";
                    // For field BSM on copy LAYER_temp this gives "Select BSM from LAYER_temp
                    // group by BSM having count(0)>1", and each returned row is one value that
                    // occurs more than once.
                    string sql = string.Format("Select {0} from {1}{2} group by {0} having count(0)>1", checkField.Name, dsewfeatClassG.Name, wherePart);
                    if (checkField.CheckClassName.ToUpper() == "JBNTHRHC" && checkField.Name.ToUpper() == "HRHCTBBH")
                    {
                        // For this layer and field pair, duplicates are judged on the pair
                        // together with HRHCLXDM, so the same number under different HRHCLXDM
                        // values is not reported. The error text still shows only the first
                        // column.
                        sql = string.Format("Select {0},{2} from {1}{3} group by {0},{2} having count(0)>1", checkField.Name, dsewfeatClassG.Name, "HRHCLXDM", wherePart);
                    }
                    DataTable dt = accessHelper.DoQueryEx(sql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CheckError error = new CheckError();//创建检查错误对象
                        error.Rule = this;
                        error.LayerName = checkField.CheckClass.Name;
                        // The message names the layer and field by alias and code; a value that is
                        // empty after trimming is shown as "空".
                        error.ErrorDescription = string.Format("{0}({1})图层{2}({3})字段取值有重复，重复值为{4}", checkField.CheckClass.AliasName, checkField.CheckClass.Name,
                              checkField.AliasName, checkField.Name,
                              dt.Rows[i][0].ToString().Trim() == string.Empty ? "空" : dt.Rows[i][0].ToString().Trim());
                        error.FieldName = checkField.Name;
                        // Both ids are -1 because the error describes a repeated value, not one
                        // particular feature.
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;                        
                        results.Add(error);
                    }

                    // The connection is closed first, and the temporary copy is then deleted if
                    // the dataset allows it.
                    accessHelper.DisConnect();
                    if (dsewfeatClassG.CanDelete())
                    {
                        dsewfeatClassG.Delete();
                    }
                }

            }
            return true;
        }
        /// <summary>
        /// 将GDB要素转到个人GDB要素里
        /// </summary>
        /// <param name="srcFeatClass"></param>
        private IFeatureClass GPFeatClassToFeatClass(IFeatureClass srcFeatClass)
        {
            try
            {
                IFeatureClass featClass = null;
                // The copy goes into temp.mdb in the application's startup folder, named after the
                // source with a "_temp" suffix.
                string mdbFile = System.Windows.Forms.Application.StartupPath + @"\temp.mdb";
                IDataset dsSrcFeatclass = srcFeatClass as IDataset;
                string newFeatClassName = dsSrcFeatclass.Name + "_temp";

                ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
                // Overwriting lets a copy of the same name left in temp.mdb be replaced instead of
                // stopping the tool.
                gp.OverwriteOutput = true;

                FeatureClassToFeatureClass fc2fc = new FeatureClassToFeatureClass();
                fc2fc.in_features = srcFeatClass;
                fc2fc.out_path = mdbFile;
                fc2fc.out_name = newFeatClassName;
                gp.Execute(fc2fc, null);

                IWorkspace mdbwork = OpenPGDBWork(mdbFile);
                // The copy is reopened from the same .mdb by its output name, so the caller
                // receives the personal geodatabase version.
                featClass = (mdbwork as IFeatureWorkspace).OpenFeatureClass(newFeatClassName);
                return featClass;
            }
            catch (Exception e)
            {
                // Any failure in the tool run or the reopening is logged, and null is returned
                // instead of a feature class.
                LogHelper.Error.Append(e);
                return null;
            }
        }

        /// <summary>
        /// 打开mdb数据库工作空间，失败时返回null
        /// </summary>
        private IWorkspace OpenPGDBWork(string mdbfile)
        {
            try
            {
                // The Access workspace factory opens the .mdb as a personal geodatabase; errors
                // are logged and turned into null.
                IWorkspaceFactory pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass();
                return pWorkspaceFactory.OpenFromFile(mdbfile, 0);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }
        /// <summary>
        /// 将ITable的数据转到datatable
        /// </summary>
        /// <param name="pTable"></param>
        /// <param name="pCursor"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private DataTable GetDataTableByITable(ITable pTable, ICursor pCursor, string fieldName)
        {
            try
            {
                return new DataTable();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取值出现的数量
        /// </summary>
        /// <param name="value"></param>
        /// <param name="pTable"></param>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private int GetValueCount(string value, ITable pTable, CheckField checkField)
        {
            //获取查询条件
            IQueryFilter queryfilter = new QueryFilterClass();
            if (checkField.FieldType == enumFieldType.FieldTypeString)
            {
                queryfilter.WhereClause = checkField.Name + " = '" + (value ?? string.Empty).Replace("'", "''") + "'";
            }
            else if (checkField.FieldType == enumFieldType.FieldTypeDouble || checkField.FieldType == enumFieldType.FieldTypeLong ||
                checkField.FieldType == enumFieldType.FieldTypeFloat || checkField.FieldType == enumFieldType.FieldTypeShort)
            {
                queryfilter.WhereClause = checkField.Name + " = " + value;
            }


            return pTable.RowCount(queryfilter);
        }
        /// <summary>
        /// 获取值出现的数量
        /// </summary>
        /// <param name="value"></param>
        /// <param name="pFeatureClass"></param>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private int GetValueCount(string value, IFeatureClass pFeatureClass, CheckField checkField)
        {
            //获取查询条件
            IQueryFilter queryfilter = new QueryFilterClass();
            if (checkField.FieldType == enumFieldType.FieldTypeString)
            {
                queryfilter.WhereClause = checkField.Name + " = '" + (value ?? string.Empty).Replace("'", "''") + "'";
            }
            else if (checkField.FieldType == enumFieldType.FieldTypeDouble || checkField.FieldType == enumFieldType.FieldTypeLong ||
                checkField.FieldType == enumFieldType.FieldTypeFloat || checkField.FieldType == enumFieldType.FieldTypeShort)
            {
                queryfilter.WhereClause = checkField.Name + " = " + value;
            }


            return pFeatureClass.FeatureCount(queryfilter);
        }

        /// <summary>
        /// 将统计的值分割开
        /// </summary>
        private string getValues(IList<string> UniqueValues)
        {
            string tmp = "";
            for (int j = 0; j < UniqueValues.Count; j++)
            {
                tmp = tmp + UniqueValues[j] + ",";
            }
            if (tmp.Length == 0)
            {
                return tmp;
            }
            return tmp.Substring(0, tmp.Length - 1);
        }
        /// <summary>
        /// 获取字段的唯一值
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="checkField"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IList<string> GetUniqueValues(IFeatureClass featureClass, CheckField checkField, ref int count)
        {
            // Returns the field's distinct values as strings and, through count, the number of
            // features matching the rule's where clause.
            IList<string> UniqueValues = new List<string>();
            try
            {
                IQueryFilter queryFilter = new QueryFilterClass();

                string whereClause = GetWhereClause(this, checkField.CheckClass.Name);
                // A clause of only spaces is treated as no filter at all.
                if (whereClause.Trim() == "")
                {
                    queryFilter.WhereClause = null;
                }
                else
                {
                    queryFilter.WhereClause = whereClause;
                }

                ICursor cursor = null;
                if (queryFilter.WhereClause == "")
                {
                    cursor = featureClass.Search(null, false) as ICursor;
                }
                else
                {
                    cursor = featureClass.Search(queryFilter, false) as ICursor;
                }
                // The count uses the same filter as the cursor, so it matches the rows fed to the
                // statistics and can be compared with the distinct-value count in Execute.
                count = featureClass.FeatureCount(queryFilter);

                // The data statistics object reads the whole cursor and exposes the distinct
                // values of the named field.
                IDataStatistics dataStatistics = new DataStatisticsClass();
                dataStatistics.Field = checkField.Name;
                dataStatistics.Cursor = cursor;
                // The enumerator is reset before reading so enumeration starts at the first value.
                System.Collections.IEnumerator ie = dataStatistics.UniqueValues;
                ie.Reset();
                while (ie.MoveNext())
                {
                    object currentCode = ie.Current;
                    // Each value is kept in its ToString form, so numeric fields are compared with
                    // the feature total as text values.
                    UniqueValues.Add(currentCode.ToString());

                }
                // The cursor is released explicitly once the statistics have consumed it.
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
            }
            catch (Exception ex)
            {
                // After a failure null is returned, not the values gathered so far.
                LogHelper.Error.Append(ex);
                return null;
            }
            return UniqueValues;
        }
        /// <summary>
        /// 获取规则输入的html描写
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            // The configured fields are copied into a list; when there are none, an empty string
            // is returned instead of a table.
            List<CheckField> lisLayers = new List<CheckField>();
            if (checkFields != null)
            foreach (CheckField checkField in checkFields.Fields)
            {
                lisLayers.Add(checkField);
            }
            if (lisLayers == null || lisLayers.Count == 0)
                return string.Empty;
            StringBuilder strHtmlContent = new StringBuilder();
            DataTable dtContent = new DataTable();
            DataRow dr = null;
            // The four columns hold each layer's display name and code and each field's alias and
            // name, one row per configured field.
            dtContent.Columns.Add("图层名称", Type.GetType("System.String"));
            dtContent.Columns.Add("图层代码", Type.GetType("System.String"));
            dtContent.Columns.Add("字段名称", Type.GetType("System.String"));
            dtContent.Columns.Add("字段代码", Type.GetType("System.String"));
            for (int i = 0; i < lisLayers.Count; i++)
            {

                dr = dtContent.NewRow();
                // The layer's display name comes from translating its code.
                dr["图层名称"] = TranslateLayerName(lisLayers[i].CheckClassName);
                dr["图层代码"] = lisLayers[i].CheckClassName;
                dr["字段名称"] = lisLayers[i].AliasName;
                dr["字段代码"] = lisLayers[i].Name;
                dtContent.Rows.Add(dr);
            }
            // The table is rendered to HTML, with the two layer columns passed separately from the
            // field columns.
            strHtmlContent.Append(ShowHTMLTable(dtContent, new string[] { "图层名称", "图层代码" }));
            return strHtmlContent.ToString();
        }
        #endregion
    }
}
