/*
 * Serves as the serializable base for quality-check rules. Each rule keeps its names, a list of
 * CheckError results, per-level error tallies and a log buffer, and has helpers for reading
 * feature values, building error locations and rendering HTML tables. Execute empties results and
 * ProcessErrorLevel adds to the per-level tallies. SaveErrors2DB(CheckItem, int) then stores a
 * summary record and hands a slice of results to CommitErrors, which inserts error rows and their
 * location rows in batches through FillSchema and InsertRows. Context such as the current task,
 * its check object, the global database helper and the current check item is read from the static
 * ApplicationUtility, and AddLogMessage text is read back through GetLogMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.IO;
using ESRI.ArcGIS.Carto;
using System.Windows.Forms;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.ADF;
using System.Data.Common;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Access;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 质检规则的基类
    /// </summary>
    [Serializable]
    public class RuleBase : IRule
    {
        #region 字段
        /// <summary>
        /// The rule's key name: SaveErrors2DB(CheckItem, int) writes it as the summary record's
        /// RuleName, and ClearErrorInfo deletes summary records by it together with the check item
        /// code.
        /// </summary>
        protected string name;
        /// <summary>
        /// Display text for the rule: ToString returns it, and both quality-info save methods quote
        /// it in their failure log messages.
        /// </summary>
        protected string aliasName;
        protected string category;
        protected string checkItemCategory;//检查项类型
        /// <summary>
        /// Binary serialization skips fields marked NonSerialized. A deserialized object runs
        /// neither field initializers nor the constructor, so results and logMessage come back
        /// null; Execute and AddLogMessage recreate them before use.
        /// </summary>
        [NonSerialized]
        protected TypeCode typeCode;
        protected string helpString;
        [NonSerialized]
        protected List<CheckError> results = new List<CheckError>();
        [NonSerialized]
        protected object tag;
        [NonSerialized]
        protected object extendedAttribute;
        [NonSerialized]
        protected StringBuilder logMessage;

        /// <summary>
        /// Backing field for WhereClauses, which creates an empty instance on first read, so
        /// callers going through the property never see null. GetWhereClause in this class reads
        /// the current check item's clauses instead of this field.
        /// </summary>
        private WhereClauses whereClauses;
        private string ruleID;//质检规则ID
        private string _ruleExportDescription = string.Empty;//导出错误时，错误描述信息

        /// <summary>
        /// The check item this rule belongs to, set from outside through Item; the save methods
        /// here take the item as a parameter and do not read this field.
        /// </summary>
        private CheckItem _item;//规则归属的的检查项对象
        
        /// <summary>
        /// A new rule starts out checked; this class only reads and writes the flag through
        /// Checked.
        /// </summary>
        private bool _checked = true;
        /// <summary>
        /// _totalErrorCount changes only through TotalCount. The other three tallies grow in
        /// ProcessErrorLevel and are copied into the quality record by SaveQulityInfo2DB(string).
        /// Execute does not reset any of them, so they carry over between runs unless a caller sets
        /// them back through their properties.
        /// </summary>
        [NonSerialized]
        private int _totalErrorCount = 0;
        [NonSerialized]
        private int _normalErrorCount = 0;
        [NonSerialized]
        private int _importantErrorCount = 0;
        [NonSerialized]
        private int _VipErrorCount = 0;
        #endregion

        #region 构造方法
        /// <summary>
        /// Every rule starts in the default category with an empty log and an empty result list;
        /// this list replaces the one made by the field initializer.
        /// </summary>
        public RuleBase()
        {
            this.category = "默认分类";
            logMessage = new StringBuilder();
            results = new List<CheckError>();
        }

        #endregion

        #region 属性
        [Browsable(false)]
        public WhereClauses WhereClauses
        {
            get
            {
                 // The setter accepts null; the next read then builds a fresh, empty instance.
                 if (null == whereClauses)
                {
                    whereClauses = new WhereClauses();
                }
                 return whereClauses;
            }
            set
            {
                whereClauses = value;
            }
        }

        /// <summary>
        /// These ComponentModel attributes only steer a property grid. Browsable(false) hides a
        /// property there and ReadOnly(true) blocks editing there, but the setters still work from
        /// code.
        /// </summary>
        [Description("规则错误描述")]
        [DisplayName("规则错误描述:")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Category("基本属性")]
        public string RuleExportDescription
        {
            get { return _ruleExportDescription; }
            set { _ruleExportDescription = value; }
        }

        [Browsable(false)]
        [Description("规则的编码")]
        [DisplayName("规则编码:")]
        [ReadOnly(true)]
        [Category("基本属性")]
        public string RuleID
        {
            get { return ruleID; }
            set { ruleID = value; }
        }

        [Description("规则的名称")]
        [Category("基本属性")]
        [DisplayName("英文名称:")]
        [ReadOnly(true)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [DisplayName("中文名称:")]
        [ReadOnly(true)]
        [Description("规则的名称")]
        [Category("基本属性")]
        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }

        [Description("规则的类别")]
        [DisplayName("规则类别:")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Category("基本属性")]
        public string Category
        {
            get { return category; }
            set { category = value; }
        }


        [Category("基本属性")]
        [Browsable(false)]
        [Description("所属的检查项类型")]
        [DisplayName("检查项类型:")]
        [ReadOnly(true)]
        public string CheckItemCategory
        {
            get { return checkItemCategory; }
            set { checkItemCategory = value; }
        }

        [Description("规则的类型编码")]
        [Category("基本属性")]
        [Browsable(false)]
        [DisplayName("类型编码:")]
        [ReadOnly(true)]
        public TypeCode TypeCode
        {
            get { return typeCode; }
            set { typeCode = value; }
        }

        [ReadOnly(true)]
        [Category("扩展属性")]
        [Description("该规则的使用帮助")]
        [DisplayName("使用帮助:")]
        public string HelpString
        {
            get { return helpString; }
            set { helpString = value; }
        }

        /// <summary>
        /// The setter can swap in another list, or null. Execute recreates a null list, but the
        /// save methods read results without checking it.
        /// </summary>
        [ReadOnly(true)]
        [XmlArrayItem("Results", typeof(CheckError))]
        [Category("扩展属性")]
        [Description("该规则的检查结果")]
        [DisplayName("检查结果:")]
        [Browsable(false)]
        public List<CheckError> Results
        {
            get { return results; }
            set { results = value; }
        }


        [Category("扩展属性")]
        [Browsable(false)]
        [Description("扩展的数据对象")]
        [DisplayName("数据对象:")]
        [ReadOnly(true)]
        public object Tag
        {
            get { return tag; }
            set { tag = value; }

        }


        [Category("扩展属性")]
        [Browsable(false)]
        [Description("满足特殊规则的扩展属性")]
        [DisplayName("扩展属性:")]
        [ReadOnly(true)]
        public object ExtendedAttribute
        {
            get { return extendedAttribute; }
            set { extendedAttribute = value; }
        }

        [Browsable(false)]
        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        [Browsable(false)]
        public CheckItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        #endregion

        #region 方法实现

        /// <summary>
        /// 验证参数值。
        /// </summary>
        /// <returns>验证规则的参数是否合法，如果合法返回True；否则返回False。</returns>
        public virtual bool CheckParaValid()
        {
            // Each validation starts a fresh log, so messages from an earlier run are dropped; the
            // base check accepts any parameters.
            logMessage = new StringBuilder();
            return true;
        }

        /// <summary>
        /// 执行质检规则，得到符合质检规则的质检结果目录。
        /// </summary>
        /// <returns>判断执行是否成功。</returns>
        public virtual bool Execute()
        {
            // Results from an earlier run are thrown away here, so anything that must be kept has
            // to be saved before the next Execute; the base version reports success.
            if (null == results)
            {
                results = new List<CheckError>();
            }
            else
            {
                results.Clear();
            }
            return true;
        }

        public override string ToString()
        {
            return this.AliasName;
        }

        protected void AddLogMessage(string message)
        {
            // Each message is written on its own line; the null check covers a deserialized rule
            // whose log builder was not restored.
            if (null == logMessage)
            {
                logMessage = new StringBuilder();
            }
            logMessage.AppendLine(message);
        }
        #endregion

        #region ICheckRuleOperator 成员

        /// <summary>
        /// A plain stored value: ProcessErrorLevel does not touch it, and neither quality-info save
        /// method reads it.
        /// </summary>
        [Browsable(false)]
        public int TotalCount
        {
            get
            {
                return _totalErrorCount;
            }
            set
            {
                _totalErrorCount = value;
            }
        }

        
        [Browsable(false)]
        public int NormalErrorCount
        {
            get
            {
                return _normalErrorCount;
            }
            set
            {
                _normalErrorCount = value;
            }
        }

        [Browsable(false)]
        public int ImportantErrorCount
        {
            get
            {
                return _importantErrorCount;
            }
            set
            {
                _importantErrorCount = value;
            }
        }
        [Browsable(false)]
        public int VipErrorCount
        {
            get
            {
                return _VipErrorCount;
            }
            set
            {
                _VipErrorCount = value;
            }
        }
        #region 接口事件
        /// <summary>
        /// Both events are raised only through InvokeLogMessage and InvokeProgress; with no
        /// subscriber the notification is dropped.
        /// </summary>
        public event ExecuteProgressEventHandler OnProgress;
        public event ExecuteLogEventHandler OnLogChanged;
        #endregion
        public string GetLogMessage()
        {
            // Callers always get non-empty text: a missing or empty log yields the fixed message
            // "其他错误" instead.
            if (null == logMessage || logMessage.Length == 0)
            {
                return "其他错误";
            }
            return logMessage.ToString();
        }
        public void ClearLogMessage()
        {
            // The builder is emptied in place, so AddLogMessage can keep using it without creating
            // a new one.
            if (null != logMessage&&logMessage.Length>0)
            {
                logMessage.Remove(0, logMessage.Length);
            }
        }
        /// <summary>
        /// 触发日志信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="log"></param>
        /// <param name="isException"></param>
        protected void InvokeLogMessage(object sender, string log, bool isException)
        {
            LogEventEventArgs e = new LogEventEventArgs(log, isException);
            // The null test stops a call on an event with no subscribers, which would throw. The
            // sender given by the caller is passed on, not this rule.
            if (null != OnLogChanged)
            {
                OnLogChanged(sender, e);
            }
        }
        /// <summary>
        /// 触发进度信息
        /// </summary>
        /// <param name="args"></param>
        protected void InvokeProgress(ProgressEventArgs args)
        {
            // Unlike InvokeLogMessage, the sender here is always this rule.
            if (null != OnProgress)
            {
                OnProgress(this, args);
            }
        }
        /// <summary>
        /// Writes one new quality record from in-memory state. The error count is the current size
        /// of results and the three level counts are the ProcessErrorLevel tallies, so the numbers
        /// mean something only after the rule has run and tallied. An exception is logged under the
        /// rule's alias and reported as false; otherwise Insert's result is returned. Existing
        /// records are never updated.
        /// </summary>
        public bool SaveQulityInfo2DB(string checkItemCode)
        {
            try
            {
                QulityInfo qulityInfo = new QulityInfo();
                qulityInfo.CheckItemCode = checkItemCode;
                // The record needs a current task, and TotalCount comes from
                // ApplicationUtility.NCount. A missing task throws inside the try and is reported
                // as a failed save.
                qulityInfo.TaskFileName = ApplicationUtility.CurrentRuntime.CurrentTask.Name;
                qulityInfo.ErrorCount = results.Count;
                qulityInfo.TotalCount = ApplicationUtility.NCount;
                qulityInfo.NormalErrorCount = _normalErrorCount;
                qulityInfo.ImportantErrorCount = _importantErrorCount;
                qulityInfo.VIPErrorCount = _VipErrorCount;
                return qulityInfo.Insert();
            }
            catch (Exception ex)
            {
                this.AddLogMessage("质检规则[" + this.aliasName + "]保存质量评价信息失败,原因:" + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Builds the record from errors already stored for the check item, not from results.
        /// ErrorCount and TotalCount both come from CheckError.GetTotalErrors for the code and
        /// error source. The level counts and ErrorInValue come from the matching CheckError
        /// queries.
        /// </summary>
        public bool SaveQulityInfo2DB(string checkItemCode, enumCheckErrorType operationType)
        {
            try
            {
                QulityInfo qulityInfo = new QulityInfo();

                qulityInfo.CheckItemCode = checkItemCode;
                qulityInfo.TaskFileName = ApplicationUtility.CurrentRuntime.CurrentTask.Name;
                qulityInfo.ErrorCount = CheckError.GetTotalErrors(checkItemCode, operationType);
                qulityInfo.TotalCount = CheckError.GetTotalErrors(checkItemCode, operationType);
                qulityInfo.NormalErrorCount = CheckError.GetFeatureNorErrorCount(checkItemCode);
                qulityInfo.ImportantErrorCount = CheckError.GetFeatureImpErrorCount(checkItemCode);
                qulityInfo.VIPErrorCount = CheckError.GetFeatureVipErrorCount(checkItemCode);

                qulityInfo.ErrorInValue = CheckError.GetErrorInValue(checkItemCode, operationType);

                
                // There is one record per check item code: Update is used when a record with the
                // code exists, Insert otherwise. Neither call's result is checked, so the method
                // returns true unless an exception is thrown.
                List<QulityInfo> lst = QulityInfo.SelectByCheckCode(checkItemCode);
                if (lst.Count == 0)
                {
                    qulityInfo.Insert();
                }
                else
                {
                    qulityInfo.Update();
                }
            }
            catch (Exception ex)
            {
                this.AddLogMessage("质检规则[" + this.aliasName + "]保存质量评价信息失败,原因:" + ex.Message);
                return false;
            }
            return true;
        }
        [Obsolete("该方法已经被抛弃，建议不要继续使用，请使用SaveErrors2DB(CheckItem item)方法")]
        public bool SaveErrors2DB(string checkItemCode, enumErrorType errorType, string ghCode)
        {
            // Saves every result with its own error.Add call. Before that, each error gets the
            // current check object's data file, the two given item codes, and its own rule's alias
            // as item name.
            bool result = true;
            foreach (CheckError error in results)
            {
                // The data file comes from the data source that matches the current check object
                // type. Vector uses the DLG source, the two raster types their DEM or DOM source,
                // all four metadata types the metadata source, and catalog and other types the
                // folder source. A type not listed leaves the error's file fields as they were.
                switch (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObjectType)
                {
                    case EnumCheckObjectType.VectorType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.RasterDEMType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DEMDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DEMDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.RasterDOMType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DOMDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DOMDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.MetaDataTypeDLG:
                    case EnumCheckObjectType.MetaDataTypeDOM:
                    case EnumCheckObjectType.MetaDataTypeDEM:
                    case EnumCheckObjectType.MetaDataTypeDRG:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.MetaDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.MetaDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.CatalogType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.OtherDataType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        break;
                }

                error.CheckItemCode = checkItemCode;
                error.GhCheckItemCode = ghCode;
                error.CheckItemName = error.Rule.AliasName;
                //如果当前工程时间>1,并且，错误来源是自动质检，则检查该错误在上个工程是否为例外，如果为例外则读取
                //上个工程的信息
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Version > 1 && error.Classify==enumCheckErrorType.AutoCheck)
                {
                    // Passes the previous version number as text, so a task at version 3 asks
                    // about version "2". The match uses item code, layer name, feature OID and
                    // description.
                    error.IsException = VersionalOperDAL.GetIfException((ApplicationUtility.CurrentRuntime.CurrentTask.Version - 1).ToString(),error.CheckItemCode,error.LayerName,error.ErrorFeatureOID.ToString(),error.ErrorDescription);
                }

                // Once an Add fails, result stays false, but the remaining errors are still added;
                // the method returns true only when every Add succeeded.
                if (result)
                {
                    result = error.Add();
                }
                else
                {
                    error.Add();
                }
            }
            return result;
        }

        public bool SaveErrors2DB(CheckItem item, int count)
        {
            bool result = true;
            // A negative or too large count means "save all". With 10 results, a count of -1 or 25
            // becomes 10, while a count of 4 saves the first four in list order.
            if(count<0||count>this.results.Count)
            {
                count=this.results.Count;
            }
            // The summary always records the full number of results as its total and the clamped
            // count as its saved number, so the two differ when only part of the list is kept.
            CheckRuleErrorBaseInfo info = new CheckRuleErrorBaseInfo();
            info.CheckItemCode = item.CheckItemCode;
            info.CheckItemName = item.Name;
            info.RuleName=this.Name;
            info.RuleAliasName =this.AliasName;
            info.TotalErrorCount = results.Count;
            info.SavedErrorCount = count;
            // The error source flag is manual check for a manual item and automatic check
            // otherwise, stored as the enum's integer value.
            info.ClassifyFlag = item.IsManual ? Convert.ToInt32(enumCheckErrorType.ArticialCheck) : Convert.ToInt32(enumCheckErrorType.AutoCheck); ;
            result = info.Insert(ApplicationUtility.GlobalDBHelper);
            // If the summary cannot be written, no error rows are written either.
            if(!result)
            {
                return false;
            }
            // CommitErrors' own success flag is not checked, so this method's result reflects only
            // the summary insert.
            CommitErrors(results.GetRange(0, count),item);
            return result;
        }

        /// <summary>
        /// 分批提交检查错误
        /// </summary>
        /// <param name="checkErrors"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool CommitErrors(List<CheckError> checkErrors,CheckItem item)
        {

            // Writes the given errors in batches. For each batch it reads the error table's
            // columns, takes the next free error ID from the global DB helper, and fills one row
            // per error with consecutive IDs. It then inserts the rows and writes location rows
            // that reuse those IDs. Before its row is built, every error gets the item's code,
            // name and level and the current data file.
            try
            {
                int submitCount = 200;
                try
                {
                    // TryParse writes 0 when the key is missing or is not a whole number, and the
                    // check below turns that 0 into the default of 200. The value 500 applies only
                    // when reading the INI file itself throws.
                    int.TryParse(IniFileEx.IniReadValue("错误配置", "错误提交数量"), out submitCount);
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                    submitCount = 500;
                }

                if (submitCount == 0)
                    submitCount = 200;//默认提交数量

                // The batches are m full ones plus one more for the remainder n. With a size of
                // 200: 450 errors give m 2 and n 50, so batches of 200, 200 and 50. 400 errors
                // give two full batches. 150 errors give m 0, so one batch of 150. No errors also
                // gives one batch, which comes back empty.
                int m = checkErrors.Count / submitCount;
                int n = checkErrors.Count % submitCount;
                int batchCount = 0;
                int locationErrorId = 0;
                int errorAttrIndex = 0;

                if (m == 0)
                    batchCount = 1;
                else if (m > 0 && n > 0)
                    batchCount = m + 1;
                else if (m > 0 && n == 0)
                    batchCount = m;

                for (int i = 0; i < batchCount; i++)
                {
                    List<CheckError> arrError = new List<CheckError>();
                    // Only the last batch uses the remainder as its length; every batch starts at
                    // i times the batch size.
                    if (i + 1 == batchCount && n > 0)
                    {
                        arrError = GetCheckError(checkErrors, i * submitCount, n);
                    }
                    else
                    {
                        arrError = GetCheckError(checkErrors, i * submitCount, submitCount);
                    }
                    // An empty batch, as with no errors at all, ends the loop before any database
                    // access.
                    if (arrError.Count == 0)
                    {
                        break;
                    }

                    // The query only gives the DataSet the error table's columns. Rows added below
                    // are written by InsertRows, one INSERT each.
                    string commandText = string.Format("Select * from {0} where {1}=0", CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORID);
                    DataSet dss = FillSchema(ApplicationUtility.GlobalDBHelper.ActiveConnection, commandText);
                    // The starting ID is read again for every batch, after the previous batch's
                    // rows have been inserted.
                    errorAttrIndex = ApplicationUtility.GlobalDBHelper.GetNextValidID(CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORID);
                    // locationErrorId keeps the batch's first error ID so that the location rows reuse the
                    // same numbers.
                    locationErrorId = errorAttrIndex;
                    foreach (CheckError errObj in arrError)
                    {
                        DataRow newRow = dss.Tables[0].NewRow();
                        // The row joins the table before its values are set; the values go in
                        // between BeginEdit and EndEdit.
                        dss.Tables[0].Rows.Add(newRow);
                        newRow.BeginEdit();

                        // Same choice of data source file as in the older SaveErrors2DB overload,
                        // keyed by the current check object type.
                        switch (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObjectType)
                        {
                            case EnumCheckObjectType.VectorType:
                                errObj.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName;
                                errObj.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName;
                                break;
                            case EnumCheckObjectType.RasterDEMType:
                                errObj.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DEMDataSource.DataFileName;
                                errObj.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DEMDataSource.DataFileName;
                                break;
                            case EnumCheckObjectType.RasterDOMType:
                                errObj.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DOMDataSource.DataFileName;
                                errObj.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DOMDataSource.DataFileName;
                                break;
                            case EnumCheckObjectType.MetaDataTypeDLG:
                            case EnumCheckObjectType.MetaDataTypeDOM:
                            case EnumCheckObjectType.MetaDataTypeDEM:
                            case EnumCheckObjectType.MetaDataTypeDRG:
                                errObj.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.MetaDataSource.DataFileName;
                                errObj.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.MetaDataSource.DataFileName;
                                break;
                            case EnumCheckObjectType.CatalogType:
                                errObj.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                                errObj.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                                break;
                            case EnumCheckObjectType.OtherDataType:
                                errObj.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                                errObj.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                                break;
                        }

                        errObj.CheckItemCode = item.CheckItemCode;
                        errObj.CheckItemName = item.Name;
                        // The item's settings overwrite what the error held. The level cast from
                        // item.ErrorType replaces any FeatureLevel set earlier, for example by
                        // ProcessErrorLevel, while the tallies stay as they were.
                        errObj.FeatureLevel = (enumFeatureLevel)item.ErrorType;

                        newRow[CheckErrorDAL.F_ERRORID] = errorAttrIndex;
                        newRow[CheckErrorDAL.F_CHECKITEMCATEGORY] = errObj.CheckItemCategory;
                        newRow[CheckErrorDAL.F_ERRORDESCRIPTION] = errObj.ErrorDescription;
                        newRow[CheckErrorDAL.F_ERRORFEATUREOID] = errObj.ErrorFeatureOID;
                        newRow[CheckErrorDAL.F_ERRORLEVEL] = errObj.ErrorLevel;
                        newRow[CheckErrorDAL.F_ERROROLDOID] = errObj.ErrorOldOID;
                        newRow[CheckErrorDAL.F_FIELDNAME] = errObj.FieldName;
                        // Booleans and enums are stored as integers, here and for IsModify,
                        // Classify and FeatureLevel below.
                        newRow[CheckErrorDAL.F_ISEXCEPTION] = Convert.ToInt32(errObj.IsException);
                        newRow[CheckErrorDAL.F_EXCEPTIONDESC] = errObj.ExceptionDesc;
                        newRow[CheckErrorDAL.F_LAYERNAME] = errObj.LayerName;
                        newRow[CheckErrorDAL.F_RELATEDLAYERNAME] = errObj.RelatedLayerName;
                        newRow[CheckErrorDAL.F_RELATEDFEATURES] = errObj.RelatedFeatures;
                        //保存要素的对象文件
                        newRow[CheckErrorDAL.F_CHECKOBJECTFILE] = errObj.CheckObjectFile;

                        newRow[CheckErrorDAL.F_EXTENTKEY] = errObj.ExtentKey;
                        newRow[CheckErrorDAL.F_EXTENTVALUE] = errObj.ExtentValue;
                        // An error without a rule gets empty text in both rule columns; otherwise
                        // F_RULE holds the rule's alias and F_RULEID its Name.
                        string strValue = errObj.Rule == null ? string.Empty : errObj.Rule.AliasName;
                        newRow[CheckErrorDAL.F_RULE] = strValue;
                        string ruleId = errObj.Rule == null ? string.Empty : errObj.Rule.Name;
                        newRow[CheckErrorDAL.F_RULEID] = ruleId;
                        //出错数据来源标识
                        newRow[CheckErrorDAL.F_TASKDATAFILE] = errObj.TaskDataFile;
                        newRow[CheckErrorDAL.F_CHECKITEMCODE] = errObj.CheckItemCode;
                        newRow[CheckErrorDAL.F_GHCHECKITEMCODE] = errObj.GhCheckItemCode;
                        //是否修改
                        newRow[CheckErrorDAL.F_ISMODIFY] = Convert.ToInt32(errObj.IsModify);
                        //修改描述
                        newRow[CheckErrorDAL.F_MODIFYDESC] = errObj.ModifyDesc;

                        newRow[CheckErrorDAL.F_ERRORINVALUE] = errObj.ErrorInValue;
                        newRow[CheckErrorDAL.F_CheckItemName] = errObj.CheckItemName;
                        newRow[CheckErrorDAL.F_ClassifyFlag] = Convert.ToInt32(errObj.Classify);
                        newRow[CheckErrorDAL.F_ErrorFeatureLevel] = Convert.ToInt32(errObj.FeatureLevel);
                        newRow[CheckErrorDAL.F_ERRORFEATUREBSM] = errObj.ErrorFeatureBSM;

                        newRow.EndEdit();
                        // Moves to the next consecutive ID, in the same order the location loop
                        // below walks the batch.
                        errorAttrIndex++;
                    }

                    // Each added row is written by a parameterised INSERT on the helper's connection.
                    InsertRows(ApplicationUtility.GlobalDBHelper.ActiveConnection, dss.Tables[0], CheckErrorDAL.TABLE_NAME);


                    //处理错误的ErrorLocateInfo
                    if (arrError[0].ErrorLocateInfo != null)
                    {
                        // Location rows are written for a batch only when its first error has
                        // location info. Within such a batch, each error with location info gets
                        // one row and the rest are skipped.
                        string commandTextLocaftion = string.Format("Select * from {0} where {1}=0", ErrorLoactionInfoDAL.TABLE_NAME, ErrorLoactionInfoDAL.Fld_F_ID);
                        DataSet dsLocatInfo = FillSchema(ApplicationUtility.GlobalDBHelper.ActiveConnection, commandTextLocaftion);
                        foreach (CheckError errObj in arrError)
                        {
                            if (errObj.ErrorLocateInfo == null)
                            {
                                // locationErrorId still advances for an error without location info, so each
                                // location row's F_ID equals the error ID given to the same error
                                // above. E.g. with IDs 101, 102 and 103 and the second error
                                // unlocated, the location rows get 101 and 103.
                                locationErrorId++;
                                continue;
                            }
                            ErrorLoactionInfo locationInfo = errObj.ErrorLocateInfo;
                            DataRow newRow = dsLocatInfo.Tables[0].NewRow();
                            dsLocatInfo.Tables[0].Rows.Add(newRow);
                            newRow.BeginEdit();
                            newRow[ErrorLoactionInfoDAL.Fld_F_ID] = locationErrorId;
                            newRow[ErrorLoactionInfoDAL.Fld_F_ELEMENTTYPE] = Convert.ToInt32(locationInfo.ElementType);
                            newRow[ErrorLoactionInfoDAL.Fld_F_XMin] = locationInfo.XMin;
                            newRow[ErrorLoactionInfoDAL.Fld_F_YMin] = locationInfo.YMin;
                            newRow[ErrorLoactionInfoDAL.Fld_F_XMax] = locationInfo.XMax;
                            newRow[ErrorLoactionInfoDAL.Fld_F_YMax] = locationInfo.YMax;
                            //把Element和SpatialReference转换为字节数组
                            if (locationInfo.Element != null)
                            {
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // A null Element or SpatialReference leaves its column DBNull,
                                    // and InsertRows then leaves that column out of the INSERT.
                                    byte[] databyte = CommonUtil.ReadArcObjectToBytes(locationInfo.Element);
                                    newRow[ErrorLoactionInfoDAL.Fld_F_ELEMENT] = databyte;
                                    ms.Close();
                                }
                            }
                            if (locationInfo.SpatialReference != null)
                            {
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    byte[] databyte = CommonUtil.ReadArcObjectToBytes(locationInfo.SpatialReference);
                                    newRow[ErrorLoactionInfoDAL.Fld_F_SpatialReference] = databyte;
                                    ms.Close();
                                }
                            }
                            newRow.EndEdit();
                            locationErrorId++;
                        }
                        // All of the batch's location rows are inserted after the loop, once the
                        // batch's error rows are already in.
                        InsertRows(ApplicationUtility.GlobalDBHelper.ActiveConnection, dsLocatInfo.Tables[0], ErrorLoactionInfoDAL.TABLE_NAME);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining batches and returns false. No transaction is
                // opened here, so rows already inserted, from earlier batches or earlier in the
                // failing one, remain.
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // Forces a garbage collection after every call, whether it succeeded or not.
                GC.Collect();
            }
        }

        /// <summary>
        /// 获取一定范围内的保存的CheckError结果
        /// </summary>
        /// <param name="lstRunItem"></param>
        /// <param name="startCount"></param>
        /// <param name="endCount"></param>
        /// <returns></returns>
        private List<CheckError> GetCheckError(List<CheckError> lstRunItem,int startCount,int endCount)
        {
            // endCount is a length, not an end index: (list, 400, 50) returns items 400 through
            // 449. A range outside the list makes GetRange throw; the exception is logged and an
            // empty list is returned.
            List<CheckError> arrError = new List<CheckError>();
            try
            {
                List<CheckError> arrCheckError = new List<CheckError>();
                CheckError result = null;
                arrCheckError = lstRunItem.GetRange(startCount, endCount);
                if(arrCheckError==null)
                {
                    return arrCheckError;
                }
                for (int i = 0; i < arrCheckError.Count; i++)
                {
                    result = arrCheckError[i];
                    arrError.Add(result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return arrError;
        }

        /// <summary>
        /// A table with the columns of the query (no rows), inside a DataSet.
        /// </summary>
        private static DataSet FillSchema(DbConnection connection, string commandText)
        {
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add();
            // Opens the connection only if needed and leaves it open afterwards; CommitErrors then
            // passes the same connection to InsertRows.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                // The reader is used only for its column names; the table gets no rows.
                using (DbDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns are typed object, so each value keeps the .NET type it was given
                        // and reaches the INSERT parameter with that type.
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Inserts every row of the table with a parameterised INSERT of its non-null columns.
        /// </summary>
        private static void InsertRows(DbConnection connection, DataTable table, string tableName)
        {
            foreach (DataRow row in table.Rows)
            {
                // Each row gets its own command and INSERT. A row with values in columns A and C
                // and DBNull in B yields INSERT INTO T ([A],[C]) VALUES (@p0,@p1).
                using (DbCommand command = connection.CreateCommand())
                {
                    List<string> names = new List<string>();
                    foreach (DataColumn column in table.Columns)
                    {
                        // Columns that were never assigned stay DBNull and are left out, so the
                        // database applies its own defaults for them.
                        if (row[column] == DBNull.Value || row[column] == null)
                        {
                            continue;
                        }
                        DbParameter parameter = command.CreateParameter();
                        // Parameters are numbered by the count of columns included so far, so the
                        // numbers stay consecutive when columns are skipped and match the marks
                        // built below.
                        parameter.ParameterName = "@p" + names.Count;
                        parameter.Value = row[column];
                        command.Parameters.Add(parameter);
                        names.Add("[" + column.ColumnName + "]");
                    }
                    string[] marks = new string[names.Count];
                    for (int i = 0; i < marks.Length; i++)
                    {
                        marks[i] = "@p" + i;
                    }
                    // The table name and the bracketed column names go into the text as they are;
                    // only the values are passed as parameters.
                    command.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, string.Join(",", names.ToArray()), string.Join(",", marks));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 独立事务
        /// </summary>
        /// <param name="item"></param>
        /// <param name="savedErrorCount">待保存的错误数</param>
        /// <param name="totalErrorCount">所有错误数</param>
        /// <returns></returns>
        public bool SaveErrors2DB(CheckItem item,int savedErrorCount,int totalErrorCount)
        {
            // Saves the first savedErrorCount results one at a time with error.Add. Each error
            // gets the same data file, code, name and level as in CommitErrors, and the
            // previous-version exception lookup of the older overload. savedErrorCount must not
            // exceed the number of results, or the list indexer throws.
            bool result = true;
            CheckError error = null;
            for (int i = 0; i < savedErrorCount; i++)
            {
                error = this.results[i];
                switch (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObjectType)
                {
                    case EnumCheckObjectType.VectorType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.RasterDEMType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DEMDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DEMDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.RasterDOMType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DOMDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DOMDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.MetaDataTypeDLG:
                    case EnumCheckObjectType.MetaDataTypeDOM:
                    case EnumCheckObjectType.MetaDataTypeDEM:
                    case EnumCheckObjectType.MetaDataTypeDRG:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.MetaDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.MetaDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.CatalogType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        error.CheckObjectFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        break;
                    case EnumCheckObjectType.OtherDataType:
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        error.TaskDataFile = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.FoldDataSource.DataFileName;
                        break;
                }
                error.CheckItemCode = item.CheckItemCode;
                error.CheckItemName = item.Name;
                error.FeatureLevel = (enumFeatureLevel)item.ErrorType;
                //如果当前工程时间>1,并且，错误来源是自动质检，则检查该错误在上个工程是否为例外，如果为例外则读取
                //上个工程的信息
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Version > 1 && error.Classify == enumCheckErrorType.AutoCheck)
                {
                    error.IsException = VersionalOperDAL.GetIfException((ApplicationUtility.CurrentRuntime.CurrentTask.Version - 1).ToString(), error.CheckItemCode, error.LayerName, error.ErrorFeatureOID.ToString(), error.ErrorDescription);
                }

                if (result)
                {
                    result = error.Add();
                }
                else
                {
                    error.Add();
                }

                //保存检查项中的错误数量
                int errorTotalCount = CheckError.GetErrorCountConfirmedEx(item.CheckItemCode);
                // After each error the item's summary is rebuilt. The errors confirmed for the
                // item code are counted, the old summary under the item's first rule name is
                // deleted, and a new one is written with that count as both total and saved
                // number. The item must have at least one rule.
                CheckRuleErrorBaseInfo.Delete(ApplicationUtility.GlobalDBHelper,item.CheckItemCode,item.Rules[0].name);
                CheckRuleErrorBaseInfo info = new CheckRuleErrorBaseInfo();
                info.CheckItemCode = item.CheckItemCode;
                info.CheckItemName = item.Name;
                info.RuleName = item.Rules[0].name;
                info.RuleAliasName = item.Rules[0].name;
                info.TotalErrorCount = errorTotalCount;
                info.SavedErrorCount = errorTotalCount;
                info.ClassifyFlag = item.IsManual ? Convert.ToInt32(enumCheckErrorType.ArticialCheck) : Convert.ToInt32(enumCheckErrorType.AutoCheck); ;
                result = info.Insert(ApplicationUtility.GlobalDBHelper);
                // A failed summary insert ends the method with false, and the later results are
                // left unsaved.
                if (!result)
                {
                    return false;
                }
            }
            return result;
        }
        public virtual object CheckControl(CheckItem chkItem, bool isViewCheckResult)
        {
            // The base rule has no control to offer and returns null.
            return null;
        }

        /// <summary>
        /// 获取与图层与检查项归属关系相关的sql条件
        /// </summary>
        /// <param name="pRule"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        public virtual string GetWhereClause(RuleBase pRule,string className)
        {
            // Reads the where clauses of ApplicationUtility.CurCheckItem, not this rule's own
            // WhereClauses. Without any the result is empty text, and the result is trimmed.
            string whereClause = string.Empty;
            if (ApplicationUtility.CurCheckItem.WhereClauses != null)
            {
                whereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(pRule,className);
            }
            return whereClause.Trim();
        }

        /// <summary>
        /// 获取某一个要素类的待检查字段的索引
        /// </summary>
        /// <param name="checkFields"></param>
        /// <param name="checkCls"></param>
        /// <returns></returns>
        public List<int> GetLayerCheckFieldsIndex(CheckFields checkFields, CheckClass checkCls)
        {
            List<int> checkFieldsIndex = new List<int>();
            try
            {
                // Maps the names from GetLayerCheckFields to field indexes of the class's source
                // feature class, in the same order, and drops names the class does not have. Any
                // exception, such as a missing source feature class, is swallowed and the indexes
                // found so far are returned.
                List<string> checkFieldsName = GetLayerCheckFields(checkFields, checkCls.Name);
                IFeatureClass fClass = checkCls.GetSourceFeatureClass();
                int checkIndex = 0;
                foreach (string checkFieldName in checkFieldsName)
                {
                    checkIndex = fClass.Fields.FindField(checkFieldName);
                    if(checkIndex>-1)
                    {
                        checkFieldsIndex.Add(checkIndex);
                    }
                }
            }
            catch
            { 
            
            }
            return checkFieldsIndex;
        }
        /// <summary>
        /// 获取某一个要素类的待检查字段
        /// </summary>
        /// <param name="checkFields"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public List<string> GetLayerCheckFields(CheckFields checkFields,string layerName)
        {
            List<string> checkFieldsName = new List<string>();
            CheckField checkField = null;
            for (int i = 0; i < checkFields.Fields.Count; i++)
            {
                checkField = checkFields[i];
                // The comparison trims both names but is case-sensitive, so "DLTB " matches "DLTB"
                // while "dltb" does not.
                if(checkField.CheckClassName.Trim()==layerName.Trim())
                {
                    checkFieldsName.Add(checkField.Name);
                }
            }
            return checkFieldsName;
        }

        /// <summary>
        ///  根据待检查字段   获取字段所属的分类（图层）
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        public List<CheckClass> GetCheckFieldsClass(CheckFields fields)
        {
            List<CheckClass> checkClassLst = new List<CheckClass>();
            for (int i = 0; i < fields.Fields.Count; i++)
            {
                // Contains uses the classes' own equality, so each class appears once, in the
                // order it is first met.
                if (!checkClassLst.Contains(fields[i].CheckClass))
                {
                    checkClassLst.Add(fields[i].CheckClass);
                }
            }
            return checkClassLst;
        }
        
        /// <summary>
        /// 获取ErrorLocatationInfo
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public ErrorLoactionInfo GetLoacation(IFeature f)
        {
            try
            {
                ErrorLoactionInfo locationInfo = new ErrorLoactionInfo();
                IElement element = null;
                // The element type follows the geometry: point gives a marker element, polygon a
                // polygon element, polyline a line element. Any other geometry type leaves Element
                // null and ElementType at its default.
                switch (f.Shape.GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        element = new MarkerElement();
                        element.Geometry = f.Shape;
                        locationInfo.ElementType = enumElementType.MarkerElement;
                        break;
                    case esriGeometryType.esriGeometryPolygon:
                        element = new PolygonElement();
                        element.Geometry = f.Shape;
                        locationInfo.ElementType = enumElementType.PolygonElement;
                        break;
                    case esriGeometryType.esriGeometryPolyline:
                        element = new LineElement();
                        element.Geometry = f.Shape;
                        locationInfo.ElementType = enumElementType.LineElement;
                        break;
                }
                // When ApplicationUtility.CheckPrjInfo is set, it is stored in place of the
                // feature's own spatial reference.
                if (ApplicationUtility.CheckPrjInfo != null)
                {
                    locationInfo.SpatialReference = ApplicationUtility.CheckPrjInfo;
                }
                else
                {
                    locationInfo.SpatialReference = f.Shape.SpatialReference;
                }
                locationInfo.Element = element;

                return locationInfo;
            }
            catch(Exception ex)
            {
                // Any exception, such as from a feature without a shape, is logged and gives null,
                // so callers must handle a missing location.
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取ErrorLocatationInfo
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        public ErrorLoactionInfo GetLoacation(IGeometry g)
        {
            ErrorLoactionInfo locationInfo = new ErrorLoactionInfo();
            IElement element = null;
            try
            {
                // Same geometry-to-element mapping and spatial reference choice as the IFeature
                // overload, starting from a bare geometry.
                switch (g.GeometryType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        element = new MarkerElement();
                        element.Geometry = g;
                        locationInfo.ElementType = enumElementType.MarkerElement;
                        break;
                    case esriGeometryType.esriGeometryPolygon:
                        element = new PolygonElement();
                        element.Geometry = g;
                        locationInfo.ElementType = enumElementType.PolygonElement;
                        break;
                    case esriGeometryType.esriGeometryPolyline:
                        element = new LineElement();
                        element.Geometry = g;
                        locationInfo.ElementType = enumElementType.LineElement;
                        break;
                }
                if (ApplicationUtility.CheckPrjInfo != null)
                {
                    locationInfo.SpatialReference = ApplicationUtility.CheckPrjInfo;
                }
                else
                {
                    locationInfo.SpatialReference = g.SpatialReference;
                }
                locationInfo.Element = element;
                return locationInfo;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            finally
            {
                element = null;
                CommonUtil.ReleaseComObject(locationInfo);
            }
        }

        /// <summary>
        /// 获取错误要素的唯一号
        /// </summary>
        /// <param name="feature">要素</param>
        /// <returns></returns>
        protected int GetErrorBSMValue(IFeature feature)
        {
            // Returns -1 when the feature has no BSM field, its BSM is null or reading it throws;
            // otherwise the value converted to int.
            object value = -1;
            int fieldIndex = feature.Fields.FindField("BSM");
            if (fieldIndex < 0)
            {
                value = -1;
            }
            else
            {
                try
                {
                    value = feature.get_Value(fieldIndex);
                }
                catch
                {
                    value = -1;
                }
            }
            // A value that is not numeric reaches Convert.ToInt32 outside the try, so its
            // exception goes to the caller.
            return value == DBNull.Value ? -1 : Convert.ToInt32(value);
        }
        /// <summary>
        /// 把错误要素的唯一号赋值给错误对象
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="error"></param>
        protected void SetErrorBSMValue(IFeature feature,ref CheckError error)
        {
            // Reads the BSM field the same way as GetErrorBSMValue: -1 for a missing field or a
            // failed read.
            object value = -1;
            int fieldIndex = feature.Fields.FindField("BSM");
            if (fieldIndex < 0)
            {
                value = -1;
            }
            else
            {
                try
                {
                    value = feature.get_Value(fieldIndex);
                }
                catch
                {
                    value = -1;
                }
            }
            // A -1 or null value leaves the error's ErrorFeatureBSM untouched; any other value is
            // stored as text.
            if(value != DBNull.Value && Convert.ToInt32(value)!=-1)
            {
                error.ErrorFeatureBSM = value.ToString();
            }
            
        }

        /// <summary>
        /// 当对某个要素进行检查时，需要获取其级别
        /// </summary>
        /// <param name="checkCls"></param>
        /// <param name="pFeature"></param>
        /// <param name="errObj"></param>
        public void ProcessErrorLevel(CheckClass checkCls,IFeature pFeature,ref CheckError errObj)
        {
            try
            {
                // GetFeatureLevel decides the level. The error takes it and the matching tally
                // grows by one; any level other than important or VIP counts as normal. If
                // GetFeatureLevel throws, the message goes to the log and no tally changes.
                enumFeatureLevel level =checkCls.GetFeatureLevel(pFeature);
                errObj.FeatureLevel = level;
                switch (level)
                {
                    case enumFeatureLevel.Normal:
                        this._normalErrorCount++;
                        break;
                    case enumFeatureLevel.Important:
                        this._importantErrorCount++;
                        break;
                    case enumFeatureLevel.VIP:
                        this._VipErrorCount++;
                        break;
                    default:
                        this._normalErrorCount++;
                        break;
                }
            }
            catch (Exception ex)
            {
                this.AddLogMessage(ex.Message);
            }
        }
        public void ProcessErrorLevel(enumFeatureLevel featureLevel)
        {
            try
            {
                // Same tally rule as the feature overload, for callers that already know the
                // level; no error object is touched.
                switch (featureLevel)
                {
                    case enumFeatureLevel.Normal:
                        this._normalErrorCount++;
                        break;
                    case enumFeatureLevel.Important:
                        this._importantErrorCount++;
                        break;
                    case enumFeatureLevel.VIP:
                        this._VipErrorCount++;
                        break;
                    default:
                        this._normalErrorCount++;
                        break;
                }
            }
            catch (Exception ex)
            {
                this.AddLogMessage(ex.Message);
            }
        }

        public int GetOldOID(IFeature feat)
        {
            int oLDOID =-1;
            try
            {
                // A null feature gives -1. A feature with an OldOID field gives that value, or -1
                // when it is null, and a feature without the field gives its own OID. An exception
                // is logged and -1 returned.
                if(feat==null)
                {
                    oLDOID = -1;
                    return oLDOID;
                }
                else
                {
                    int index = feat.Fields.FindField("OldOID");
                    if(index>-1)
                    {
                        object valOld = feat.get_Value(index);
                        oLDOID = valOld == DBNull.Value ? -1 : Convert.ToInt32(valOld);
                    }
                    else
                    {
                        oLDOID = feat.OID;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

            }
            return oLDOID;
        }
        public string GetFieldValue(string fldName,IFeature feat)
        {
            string fldVal = string.Empty;
            try
            {
                // A null feature, a missing field, a null value and any exception all give empty
                // text, so an empty result does not tell these cases apart.
                if (feat == null)
                {
                    fldVal = string.Empty;
                    return fldVal;
                }
                else
                {
                    int index = feat.Fields.FindField(fldName);
                    if (index > -1)
                    {
                        object valOld = feat.get_Value(index);
                        fldVal = valOld == DBNull.Value ? "" : Convert.ToString(valOld);
                    }
                    else
                    {
                        fldVal = "";
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

            }
            return fldVal;
        }

        public void SetErrorExtentKeyValue(ref CheckError errObj, IFeature feat)
        {
            string extentKey = "GB";
            string extentValue = "NAME";
            try
            {
                if (feat != null && errObj!=null)
                {
                    // GB is copied into ExtentKey and NAME into ExtentValue. A missing field
                    // leaves that property as it was, while a null value sets empty text.
                    int extentKeyIndex = feat.Fields.FindField(extentKey);
                    int extentValueIndex = feat.Fields.FindField(extentValue);
                    if (extentKeyIndex != -1)
                    {
                        object valKey = feat.get_Value(extentKeyIndex);
                        errObj.ExtentKey = valKey == DBNull.Value ? "" : Convert.ToString(valKey);

                    }
                    if (extentValueIndex != -1)
                    {
                        object valVal = feat.get_Value(extentValueIndex);
                        errObj.ExtentValue = valVal == DBNull.Value ? "" : Convert.ToString(valVal);

                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        public void SetErrorExtentKeyValue(ref CheckError errObj,int oid, IFeatureClass featureClass)
        {
            string extentKey = "GB";
            string extentValue = "NAME";
            try
            {
                // Fetches the single feature with the given OID through the geodatabase helper;
                // when none is found nothing is set. The feature and cursor are released after
                // use.
                int[] oids = { oid };
                IGeoDatabaseBridge gdb = new GeoDatabaseHelperClass();
                IFeatureCursor featCur = gdb.GetFeatures(featureClass, ref oids, true);
                IFeature feat = featCur.NextFeature();
                if (feat != null && errObj!=null)
                {
                    int extentKeyIndex = feat.Fields.FindField(extentKey);
                    int extentValueIndex = feat.Fields.FindField(extentValue);
                    if (extentKeyIndex != -1)
                    {
                        object valKey = feat.get_Value(extentKeyIndex);
                        errObj.ExtentKey = valKey == DBNull.Value ? "" : Convert.ToString(valKey);

                    }
                    if (extentValueIndex != -1)
                    {
                        object valVal = feat.get_Value(extentValueIndex);
                        errObj.ExtentValue = valVal == DBNull.Value ? "" : Convert.ToString(valVal);

                    }
                }

                CommonUtil.ReleaseComObject(feat);
                CommonUtil.ReleaseComObject(featCur);

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 将点坐标串转化为字符串列表
        /// </summary>
        /// <param name="lstCrossPoint">点坐标串</param>
        /// <returns>字符串列表</returns>
        public virtual List<string> ConvertPoints2SerialLst(List<IPoint> lstCrossPoint)
        {
            List<string> pntLstValue = new List<string>();
            foreach (IPoint targPoint in lstCrossPoint)
            {
                // Each point becomes "X,Y" in the current culture's number format: a point at 3.5
                // and 2 gives "3.5,2" where the decimal mark is a dot.
                pntLstValue.Add(string.Format("{0},{1}", targPoint.X, targPoint.Y));
            }

            return pntLstValue;
        }
        /// <summary>
        /// 返回错误对应的字段名
        /// </summary>
        /// <returns></returns>
        public virtual string GetFieldName()
        {
            // The base rule names no field and returns empty text.
            return string.Empty;
        }
        /// <summary>
        ///返回错误图层的ArcGIS相关类型 CheckClass CheckTable CheckDataSet
        /// </summary>
        /// <returns></returns>
        public virtual IFeatureClass GetFeatureClass ()
        {
            // The base rule has no feature class to offer and returns null.
            return null;
        }
        public bool ClearErrorInfo(string checkItemCode)
        {
            try
            {
                // Single quotes in the code are doubled for the filter, so O'K becomes 'O''K', and
                // a null code gives an empty quoted value. Both deletions share one try, so a
                // failure in the first skips the second. The method returns true even then and
                // only logs the exception.
                CheckErrorDAL.Delete(string.Format("{0}='{1}'", CheckErrorDAL.F_CHECKITEMCODE, checkItemCode == null ? null : checkItemCode.Replace("'", "''")));
                //***根据检查项编码清除错误统计信息
                CheckRuleErrorBaseInfo.Delete(ApplicationUtility.GlobalDBHelper, checkItemCode, this.name);

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return true;
        }

        /// <summary>
        /// 图层分类名称转换为图层名称 -- QC
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string TranslateLayerName(string key)
        {
            string alisName = key;

            Dictionary<string, string> lstClassType = new Dictionary<string, string>();

            lstClassType.Add("XZQ", "行政区");
            lstClassType.Add("XZQJX", "行政区界线");
            lstClassType.Add("XZQZJ", "行政区注记");
            lstClassType.Add("JBNTBHQ", "基本农田保护区");
            lstClassType.Add("JBNTBHPK", "基本农田保护片块");
            lstClassType.Add("JBNTBHTB", "基本农田保护图斑");
            lstClassType.Add("JBNTZJ", "基本农田注记");
            lstClassType.Add("JZ", "界桩");
            lstClassType.Add("BHJX", "保护界线");
            lstClassType.Add("BHJXZJ", "保护界线注记");
            lstClassType.Add("JBNTBZP", "基本农田标志牌");
            lstClassType.Add("JBNTBZPZJ", "基本农田标志牌注记");
            lstClassType.Add("JBNTXZDJB", "基本农田现状登记表");
            lstClassType.Add("JBNTBHPKZR", "基本农田保护片块责任扩展表");
            lstClassType.Add("JBNTBHTBZL", "基本农田保护图斑质量扩展表");
            lstClassType.Add("JBNTBHTBZR", "基本农田保护图斑责任扩展表");
            lstClassType.Add("JBNTBHZRYLB", "基本农田保护责任一览表");
            lstClassType.Add("JBNTHRHC", "基本农田划入划出");
            lstClassType.Add("JBNTHRHCZJ", "基本农田划入划出注记");
            lstClassType.Add("DLTB", "地类图斑");
            lstClassType.Add("GHJBNTTZ", "规划基本农田调整");
            lstClassType.Add("XZQGJ", "外部行政区");
            lstClassType.Add("DLTBGJ", "外部地类图斑");

            // The key is matched case-insensitively against a fixed table of layer codes, which is
            // rebuilt on every call; a key not in the table comes back unchanged.
            foreach (KeyValuePair<string, string> kvp in lstClassType)
            {
                if (kvp.Key.ToUpper().Equals(key.ToUpper()))
                {
                    alisName = kvp.Value;
                    break;
                }
            }
            return alisName;
        }

        /// <summary>
        /// 字段名称转换为字段别名
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string TranslateFieldName(string key)
        {
            string alisName = key;

            try
            {
                // Each call opens the Tasks.mdb template under the startup folder, takes the first
                // alias whose field name equals the key, and disconnects. No match, or any
                // exception, returns the key itself; a null alias gives empty text.
                IDBHelper dbHelper = new
                 AccessDBHelper();
                dbHelper.DBPath = Application.StartupPath + @"\Template\Tasks.mdb";
                dbHelper.connect();
                string strSql = string.Format(
                   @"Select top 1 Field_alias from DICLAYERFIELD where Field_name='{0}'", key == null ? null : key.Replace("'", "''"));
                DataTable data = dbHelper.DoQueryEx(strSql);

                if (data.Rows.Count > 0)
                {
                    alisName = data.Rows[0][0].ToString();
                }

                dbHelper.DisConnect();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return key;
            }

            return alisName;
        }

        /// <summary>
        /// Counts this row plus the rows right after it with the same text in colIndex. From row 0,
        /// the values A, A, B, A give 2. The last row always gives 1.
        /// </summary>
        private int GetRowSpanNum(DataTable dt, int rowIndex, int colIndex)
        {
            if (rowIndex == dt.Rows.Count - 1)
            {
                return 1;
            }

            int rowSpanNum = 1;

            string strRow = dt.Rows[rowIndex][colIndex].ToString();

            for (int i = rowIndex + 1; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i][colIndex].ToString() == strRow)
                    rowSpanNum++;
                else
                    break;
            }

            return rowSpanNum;
        }

        /// <summary>
        /// DataTable转换成HTML表格
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="rowSpans"></param>
        /// <returns></returns>
        protected string DataTableToHtmlTable(DataTable dt, List<int> rowSpans)
        {
            // A null table gives empty text; a table without rows still gives the header row, with
            // each header cell 10% wide.
            if (dt == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            sb.Append(@"<table class=MsoNormalTable border=1 cellspacing=0 cellpadding=0 style='width:100%;border-collapse:collapse;border:none'>");

            sb.Append("<thead>");
            sb.Append("<tr style='height:21.05pt'>");

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                sb.Append("<td style='border:solid windowtext 1.0pt;background:#DDDDDD;padding:0cm 5.4pt 0cm 5.4pt;height:21.05pt;width:10%;'>");
                sb.Append("<p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><b><span style='font-size:9.0pt;line-height:150%'>" + dt.Columns[i].ColumnName + "</span></b></p>");
                sb.Append("</td>");

            }
            sb.Append("</tr>");
            sb.Append("</thead>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.Append("<tr style='height:21.65pt'>");

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (rowSpans.Contains(j))
                    {
                        //需要合并
                        // A cell equal to the one above lies inside that cell's span and is not written.
                        if (i > 0 && dt.Rows[i - 1][j].ToString() == dt.Rows[i][j].ToString())
                            continue;
                        // For column values A, A, B this writes a cell with rowspan 2 on the first
                        // row, nothing on the second and rowspan 1 on the third. Only adjacent
                        // equal values merge, so A, B, A gives three separate cells.
                        int rowSpan = GetRowSpanNum(dt, i, j);
                        sb.Append(@"<td rowspan=" + rowSpan + @" style='border:solid windowtext 1.0pt;border-top:none; padding:0cm 5.4pt 0cm 5.4pt;height:21.65pt'>");
                        sb.Append("<p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><span style='font-size:9.0pt;line-height:150%'>" + dt.Rows[i][j].ToString() + "</span></p>");
                        sb.Append("</td>");
                    }
                    else
                    {
                        sb.Append(@"<td style='border:solid windowtext 1.0pt;border-top:none; padding:0cm 5.4pt 0cm 5.4pt;height:21.65pt'>");
                        sb.Append("<p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><span style='font-size:9.0pt;line-height:150%'>" + dt.Rows[i][j].ToString() + "</span></p>");
                        sb.Append("</td>");
                    }
                }
                sb.Append("</tr>");
            }
            sb.Append("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// DataTable转换成HTML表格
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        protected string DataTableToHtmlTable(DataTable dt)
        {
            if (dt == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            sb.Append(@"<table class=MsoNormalTable border=1 cellspacing=0 cellpadding=0 style='width:100%;border-collapse:collapse;border:none'>");

            sb.Append("<thead>");
            sb.Append("<tr style='height:21.05pt'>");

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                sb.Append("<td style='border:solid windowtext 1.0pt;background:#DDDDDD;padding:0cm 5.4pt 0cm 5.4pt;height:21.05pt;width:10%;'>");
                sb.Append("<p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><b><span style='font-size:9.0pt;line-height:150%'>" + dt.Columns[i].ColumnName + "</span></b></p>");
                sb.Append("</td>");

            }
            sb.Append("</tr>");
            sb.Append("</thead>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.Append("<tr style='height:21.65pt'>");

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Same layout as the overload above, without merging: one cell per value.
                    sb.Append(@"<td style='border:solid windowtext 1.0pt;border-top:none; padding:0cm 5.4pt 0cm 5.4pt;height:21.65pt'>");
                    sb.Append("<p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><span style='font-size:9.0pt;line-height:150%'>" + dt.Rows[i][j].ToString() + "</span></p>");
                    sb.Append("</td>");
                }
                sb.Append("</tr>");
            }
            sb.Append("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// 获取要素层的检查分类
        /// </summary>
        /// <returns></returns>
        protected int GetValidCheckClassCount()
        {
            try
            {
                // Counts the check classes whose source feature class can be obtained. Null
                // entries and classes without a source are skipped, and any exception yields 0.
                int count = 0;
                IList<CheckClass> lstCheckCls = this.GetCheckClassList();
                foreach (CheckClass cls in lstCheckCls)
                {
                    if (cls != null)
                    {
                        IFeatureClass checkFeaClass = cls.GetSourceFeatureClass();
                        if (checkFeaClass != null)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                return 0;
            }

        }

        /// <summary>
        /// 获取要素层的检查分类
        /// </summary>
        /// <returns></returns>
        protected int GetValidCheckTableCount()
        {
            try
            {
                int count = 0;
                // The tables come from the second data object of the current task; entries that
                // are not CheckTable come back null from GetCheckTableList and are skipped.
                IList<CheckTable> lstCheckTable = this.GetCheckTableList(ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);
                foreach (CheckTable table in lstCheckTable)
                {
                    if (table != null)
                    {
                        ITable checkTable = table.GetSourceTableClass();
                        if (checkTable != null)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取要素层的检查分类
        /// </summary>
        /// <returns></returns>
        protected IList<CheckClass> GetCheckClassList()
        {

            // The check structure is the second entry of the current task's DataObjectLst; if that
            // entry is missing or is not a CheckDataStruct, the method throws.
            CheckDataStruct checkStruct = ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct;

            ArrayList CheckClassList = checkStruct.ChildItems;//检查分类，数据集分类
            IList<CheckClass> lstCheckCls = new List<CheckClass>();
            // Datasets are flattened one level into their classes. Any other child is added
            // through an as cast, so a child that is not a CheckClass shows up as a null entry,
            // which the callers here skip.
            for (int i = 0; i < CheckClassList.Count; i++)
            {
                if (CheckClassList[i] is CheckDataset)
                {
                    CheckDataset checkDataset = (CheckDataset)CheckClassList[i];
                    foreach (CheckClass checkCls in checkDataset.CheckClassList)
                    {
                        lstCheckCls.Add(checkCls);
                    }
                }
                else
                {
                    lstCheckCls.Add(CheckClassList[i] as CheckClass);
                }
            }

            return lstCheckCls;
        }

        /// <summary>
        /// 获取要素层的检查分类
        /// </summary>
        /// <returns></returns>
        protected IList<CheckClass> GetCheckClassList(CheckDataStruct checkStruct)
        {


            // Same one-level flattening as the parameterless overload, for a structure passed in
            // by the caller.
            ArrayList CheckClassList = checkStruct.ChildItems;//检查分类，数据集分类
            IList<CheckClass> lstCheckCls = new List<CheckClass>();
            for (int i = 0; i < CheckClassList.Count; i++)
            {
                if (CheckClassList[i] is CheckDataset)
                {
                    CheckDataset checkDataset = (CheckDataset)CheckClassList[i];
                    foreach (CheckClass checkCls in checkDataset.CheckClassList)
                    {
                        lstCheckCls.Add(checkCls);
                    }
                }
                else
                {
                    lstCheckCls.Add(CheckClassList[i] as CheckClass);
                }
            }
            return lstCheckCls;
        }

        protected string GetYSDMByTable(CheckTable checkTable)
        {
            string ysbm = string.Empty;
            // The first field named YSDM, ignoring case and surrounding spaces, decides the
            // result: its first code value as text, or empty text when it has no code values. With
            // no such field the result is empty too.
            foreach (CheckField checkField in checkTable.CheckFields)
            {
                if (checkField.Name.Trim().ToUpper().Equals("YSDM"))
                {
                    if (checkField.CodeValues == null || checkField.CodeValues.Count == 0)
                    {
                        return string.Empty;
                    }
                    ysbm = checkField.CodeValues[0].ToString();
                    break;
                }
            }
            return ysbm;
        }
        protected string GetYSDMByClass(CheckClass checkClass)
        {
            string ysbm = string.Empty;
            // Same search as GetYSDMByTable, over the class's own fields.
            foreach (CheckField checkField in checkClass.CheckFields)
            {
                if (checkField.Name.Trim().ToUpper().Equals("YSDM"))
                {
                    if (checkField.CodeValues == null || checkField.CodeValues.Count == 0)
                    {
                        return string.Empty;
                    }
                    ysbm = checkField.CodeValues[0].ToString();
                    break;
                }
            }
            return ysbm;
        }
        /// <summary>
        /// 获取属性表表层的检查分类
        /// </summary>
        /// <returns></returns>
        protected IList<CheckTable> GetCheckTableList(CheckDataStruct checkStruct)
        {
            ArrayList CheckTableList = checkStruct.ChildItems;//检查分类，数据集分类
            IList<CheckTable> lstCheckTab = new List<CheckTable>();
            // Datasets are skipped whole, so tables inside a dataset are not listed. Other
            // children pass through an as cast, so children that are not tables become null
            // entries.
            for (int i = 0; i < CheckTableList.Count; i++)
            {
                if (CheckTableList[i] is CheckDataset)
                {
                    continue;
                }
                else
                {
                    lstCheckTab.Add(CheckTableList[i] as CheckTable);
                }
            }

            return lstCheckTab;
        }
        protected void DisAreaFeatures(IFeatureClass pFeatureClass, double tolerance)
        {
            try
            {
                IFeature pFeature = null;
                // Walks every feature with a non-recycling cursor and deletes each one whose
                // Shape_Area value is at or below the tolerance. A value that does not parse
                // leaves area at 0, so such a feature is deleted whenever the tolerance is 0 or
                // more. An exception is logged and ends the walk.
                IFeatureCursor pFeatureCursor = pFeatureClass.Search(null, false);
                while ((pFeature = pFeatureCursor.NextFeature()) != null)
                {
                    double area = 0;
                    double.TryParse(pFeature.get_Value(pFeature.Fields.FindField("Shape_Area")).ToString(), out area);

                    //进行面积粗差删除
                    if (area <= tolerance)
                    {
                        pFeature.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

        }
        /// <summary>
        /// 获取所有图斑类型
        /// </summary>
        /// <returns></returns>
        protected string GetAllPropertyHtmlTable()
        {
            // Lists the tables of the current task's structure, leaving out null entries and the
            // table named TDLYZYTKZBB in any case. Numbers start at 1 with no gaps for left-out
            // entries. No tables gives empty text, and so does an exception, which is logged.
            IList<CheckTable> lstCheckCls = GetCheckTableList(ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);

            if (lstCheckCls == null || lstCheckCls.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            try
            {
                DataTable dtLayer = new DataTable();
                DataRow drLayer = null;

                //设置列名称
                dtLayer.Columns.Add("序号", Type.GetType("System.String"));
                dtLayer.Columns.Add("要素名称", Type.GetType("System.String"));
                dtLayer.Columns.Add("属性表名", Type.GetType("System.String"));

                int n = 1;

                for (int i = 0; i < lstCheckCls.Count; i++)
                {
                    if (lstCheckCls[i] == null||lstCheckCls[i].Name.ToUpper()=="TDLYZYTKZBB")
                    {
                        continue;
                    }

                    drLayer = dtLayer.NewRow();

                    drLayer["序号"] = n;
                    drLayer["要素名称"] = lstCheckCls[i].Name;
                    drLayer["属性表名"] = lstCheckCls[i].AliasName;

                    dtLayer.Rows.Add(drLayer);

                    n++;
                }

                sb.Append(DataTableToHtmlTable(dtLayer));

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 获取指定的检查层HTMl表格
        /// </summary>
        /// <param name="lstModelCheckClass"></param>
        /// <returns></returns>
        protected string GetCheckListLayerHtmlTable(IList<CheckClass> lstModelCheckClass)
        {
            // Same numbered three-column table for the classes passed in, skipping null entries;
            // null or empty input gives empty text.
            if (lstModelCheckClass == null || lstModelCheckClass.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            try
            {
                DataTable dtLayer = new DataTable();
                DataRow drLayer = null;

                //设置列名称
                dtLayer.Columns.Add("序号", Type.GetType("System.String"));
                dtLayer.Columns.Add("层要素", Type.GetType("System.String"));
                dtLayer.Columns.Add("属性表名", Type.GetType("System.String"));

                int n = 1;

                for (int i = 0; i < lstModelCheckClass.Count; i++)
                {
                    if (lstModelCheckClass[i] == null)
                    {
                        continue;
                    }

                    drLayer = dtLayer.NewRow();

                    drLayer["序号"] = n;
                    drLayer["层要素"] = lstModelCheckClass[i].Name;
                    drLayer["属性表名"] = lstModelCheckClass[i].AliasName;

                    dtLayer.Rows.Add(drLayer);

                    n++;
                }

                sb.Append(DataTableToHtmlTable(dtLayer));
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取所有图层
        /// </summary>
        /// <returns></returns>
        protected string GetAllLayerHtmlTable()
        {
            // Lists the classes of the current task's structure, except null entries and those
            // named XZQ, GHJBNTTZ, DLTBGJ or XZQGJ in any case, numbered from 1 without gaps.
            IList<CheckClass> lstCheckCls = GetCheckClassList(ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);

            if (lstCheckCls == null || lstCheckCls.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            try
            {
                DataTable dtLayer = new DataTable();
                DataRow drLayer = null;

                //设置列名称
                dtLayer.Columns.Add("序号", Type.GetType("System.String"));
                dtLayer.Columns.Add("层要素", Type.GetType("System.String"));
                dtLayer.Columns.Add("属性表名", Type.GetType("System.String"));

                int n = 1;

                for (int i = 0; i < lstCheckCls.Count; i++)
                {
                    if (lstCheckCls[i] == null || lstCheckCls[i].Name.ToUpper()=="XZQ"
                         ||lstCheckCls[i].Name.ToUpper()=="GHJBNTTZ"
                         ||lstCheckCls[i].Name.ToUpper()=="DLTBGJ"
                         ||lstCheckCls[i].Name.ToUpper()=="XZQGJ")
                    {
                        continue;
                    }

                    drLayer = dtLayer.NewRow();

                    drLayer["序号"] = n;
                    drLayer["层要素"] = lstCheckCls[i].Name;
                    drLayer["属性表名"] = lstCheckCls[i].AliasName;

                    dtLayer.Rows.Add(drLayer);

                    n++;
                }

                sb.Append(DataTableToHtmlTable(dtLayer));

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return sb.ToString();
        }
        public virtual string GetHtmlContent()
        {
            // The base rule adds no HTML content.
            return string.Empty;
        }
        public virtual string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID,IFeatureClass targetFeatureClass, int targetFeatureID,ICheckError error)
        {
            // The base rule writes no description for a pair of features.
            return string.Empty;
        }
        /// <summary>
        /// 对datatable进行排序
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="orderFiledNams"></param>
        /// <returns></returns>
        protected string ShowHTMLTable(DataTable dt, string[] orderFiledNams)
        {
            if (dt == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            if (dt == null || dt.Rows.Count == 0)
            {
                return sb.ToString();
            }

            sb.Append(@"<table class=MsoNormalTable border=1 cellspacing=0 cellpadding=0 style='width:100%;border-collapse:collapse;border:none'>");

            sb.Append("<thead>");
            sb.Append("<tr style='height:21.05pt'>");

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                sb.Append("<td style='border:solid windowtext 1.0pt;background:#DDDDDD;padding:0cm 5.4pt 0cm 5.4pt;height:21.05pt;width:10%;'>");
                sb.Append("<p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><b><span style='font-size:9.0pt;line-height:150%'>" + dt.Columns[i].ColumnName + "</span></b></p>");
                sb.Append("</td>");

            }

            sb.Append("</tr>");
            sb.Append("</thead>");

            // Merges the columns named in orderFiledNams as a hierarchy: a column's span counts
            // the rows that match it and every merge column before it in the list. The counts come
            // from a row filter over the whole table, so spans line up only when rows with equal
            // keys are adjacent. The k-th merge column met in table order is paired with the k-th
            // name, so the names must follow column order.
            int[] rowspanListCount = new int[orderFiledNams.Length];  //存储每个合并单元格的个数
            // Counts start at 0 and every merge column is marked as shown, so the first row
            // computes all spans.
            this.InitRowspanListCount(ref rowspanListCount);
            bool[] rowspanListShow = new bool[orderFiledNams.Length]; //存储每个合并单元格的是否显示
            this.InitRowspanListShow(ref rowspanListShow);

            DataTable tableSource = new DataTable();
            tableSource = dt;

            DataView dv;

            string rowValSpanFrmat = "<td rowspan=\"{0}\" style='border:solid windowtext 1.0pt;border-top:none; padding:0cm 5.4pt 0cm 5.4pt;height:21.65pt'><p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><span style='font-size:9.0pt;line-height:150%'>{1}</span></b></p></td>";
            string rowValFormat = "<td align=\"center\" style='border:solid windowtext 1.0pt;border-top:none; padding:0cm 5.4pt 0cm 5.4pt;height:21.65pt'><p class=MsoNormal align=center style='text-align:center;text-indent:0cm'><span style='font-size:9.0pt;line-height:150%'>{0}</span></b></p></td>";
            string orderFiles = string.Empty;
            for (int i = 0; i < tableSource.Rows.Count; i++)
            {
                // An exception in one row is swallowed and the loop goes on with the next row.
                try
                {
                    orderFiles = "";
                    sb.Append("<tr style='height:21.65pt'>");
                    for (int j = 0; j < orderFiledNams.Length; j++)
                    {
                        dv = tableSource.DefaultView;
                        // For values x and p in merge columns A and B, the filters become A='x'
                        // and then A='x' and B='p'; the regex strips the leading " and " from the
                        // first one. Quotes in values are doubled.
                        orderFiles += string.Format(" and {0}='{1}'", orderFiledNams[j], tableSource.Rows[i][orderFiledNams[j]].ToString().Replace("'", "''"));
                        orderFiles = Regex.Replace(orderFiles, @"^\sand\s", "");
                        if (rowspanListShow[j])
                        {
                            // Only a column whose previous span has ended gets a new count. The
                            // filter is set on the table's own DefaultView and stays there after
                            // the method returns.
                            dv.RowFilter = orderFiles;
                            rowspanListCount[j] = dv.Count;
                        }
                    }
                    //写入表格主体内容
                    int orderCount = 0;
                    bool isHaved = false;
                    for (int j = 0; j < tableSource.Columns.Count; j++)
                    {
                        for (int k = 0; k < orderFiledNams.Length; k++)
                        {
                            if (tableSource.Columns[j].ColumnName == orderFiledNams[k])
                            {
                                isHaved = true;
                                break;
                            }
                        }
                        // A merge column writes its cell, with the stored span, only on the row
                        // that starts the span; on the following rows the cell is left out because
                        // the span above covers it.
                        if (isHaved)
                        {
                            if (rowspanListShow[orderCount])
                            {
                                sb.Append(string.Format(rowValSpanFrmat, rowspanListCount[orderCount].ToString(), tableSource.Rows[i][j].ToString()));
                            }
                            orderCount++;
                            isHaved = false;
                        }
                        else
                        {
                            sb.Append(string.Format(rowValFormat, tableSource.Rows[i][j].ToString()));
                        }
                    }
                    sb.Append("</tr>");

                    // Worked example: columns A, B, C merged on A and B, with rows (x,p,1),
                    // (x,p,2), (x,q,3). The first row writes A with span 3 and B with span 2, the
                    // second writes only C, and the third writes B with span 1 and then C.
                    SetRowspanListCountSubtraction(ref rowspanListCount, ref rowspanListShow);
                }
                catch (Exception ex)
                {

                }
            }

            sb.Append("</table>");
            return sb.ToString();
        }

        public void SetRowspanListCountSubtraction(ref int[] rowspanListCount, ref bool[] rowspanListShow)
        {
            for (int i = 0; i < rowspanListCount.Length; i++)
            {
                // Each row uses up one row of every open span; a count reaching 0 means the next
                // row starts a new span for that column.
                rowspanListCount[i] = rowspanListCount[i] - 1;
                if (rowspanListCount[i] == 0)
                {
                    rowspanListShow[i] = true;
                }
                else
                {
                    rowspanListShow[i] = false;
                }
            }

        }

        public void InitRowspanListCount(ref int[] rowspanListCount)
        {
            for (int i = 0; i < rowspanListCount.Length; i++)
            {
                rowspanListCount[i] = 0;
            }
        }

        public void InitRowspanListShow(ref bool[] rowspanListShow)
        {
            for (int i = 0; i < rowspanListShow.Length; i++)
            {
                rowspanListShow[i] = true;
            }
        }

        /// <summary>
        /// 检查辖制区代码编码规则
        /// </summary>
        /// <param name="pFeatClass">辖制区图层信息</param>
        /// <returns></returns>
        protected bool CheckXZQDMViliage(IFeatureClass pFeatClass)
        {
            try
            {
                // Returns true only if every feature has an XZQDM value exactly 12 characters
                // long; the first empty, null or other-length value gives false. An empty feature
                // class gives true, and any exception, such as from a missing XZQDM field, gives
                // false.
                IFeatureCursor pCurosr = pFeatClass.Search(null, false);
                IFeature pFeat = null;
                while ((pFeat = pCurosr.NextFeature()) != null)
                {
                    string xzqdm = pFeat.get_Value(pFeat.Fields.FindField("XZQDM")).ToString();
                    if (string.IsNullOrEmpty(xzqdm))
                    {
                        return false;
                    }
                    else
                    {
                        if (xzqdm.Length != 12)
                        {
                            return false;
                        }
                    }
                }
                ComReleaser.ReleaseCOMObject(pCurosr);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 对要素进行缓冲区分析
        /// </summary>
        /// <param name="pFeatClass">要素图层</param>
        /// <param name="pWorkspace">输出结果的工作空间</param>
        /// <param name="name">输出结果名称</param>
        /// <param name="tolerance">容差</param>
        /// <returns></returns>
        public IFeatureClass GPBuffer(IFeatureClass pFeatClass,IWorkspace pWorkspace,string name,double tolerance)
        {
            try
            {
                // Runs the Buffer tool over the whole class with the tolerance as buffer distance
                // and writes the result into pWorkspace, replacing any class of the same name.
                // Without a name, the input's dataset name plus _Buffer is used, so DLTB gives
                // DLTB_Buffer. The output is opened by that name; any failure is logged and gives
                // null.
                Geoprocessor geoprocessor = new Geoprocessor();

                geoprocessor.OverwriteOutput = true;

                ESRI.ArcGIS.AnalysisTools.Buffer buffer = new ESRI.ArcGIS.AnalysisTools.Buffer();
                buffer.in_features = pFeatClass;

                if (string.IsNullOrEmpty(name))
                {
                    name = (pFeatClass as IDataset).Name + "_Buffer";
                }
                buffer.buffer_distance_or_field = tolerance;

                string fClassName = pWorkspace.PathName + "\\" + name;
                buffer.out_feature_class = fClassName;

                geoprocessor.Execute(buffer, null);

                IFeatureClass bufferFeatClass = (pWorkspace as IFeatureWorkspace).OpenFeatureClass(name);

                return bufferFeatClass;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 清空缓冲区生成的图层
        /// </summary>
        protected void ClearTempMDB()
        {
            IEnumDatasetName emDsName = null;
            IWorkspace pWorkspace = null;
            IFeatureWorkspace fWorkspace = null;
            IDatasetName dsName = null;
            IFeatureClass f = null;
            IDataset d = null;
            try
            {
                // Opens temp.mdb in the startup folder and deletes every feature class in it that
                // reports it can be deleted; datasets of other types are kept. Failures are
                // logged, and the COM objects are released in finally.
                string path = Application.StartupPath + @"\temp.mdb";
                pWorkspace = WorkspaceUtil.OpenPGDB(path);
                fWorkspace = pWorkspace as IFeatureWorkspace;
                emDsName = pWorkspace.get_DatasetNames(esriDatasetType.esriDTAny);
                while ((dsName = emDsName.Next()) != null)
                {
                    if (dsName.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        f = fWorkspace.OpenFeatureClass(dsName.Name);
                        if (f != null)
                        {
                            d = f as IDataset;
                            if (d.CanDelete())
                            {
                                d.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                ComReleaser.ReleaseCOMObject(emDsName);
                ComReleaser.ReleaseCOMObject(pWorkspace);
                ComReleaser.ReleaseCOMObject(fWorkspace);
                ComReleaser.ReleaseCOMObject(dsName);
                ComReleaser.ReleaseCOMObject(f);
                ComReleaser.ReleaseCOMObject(d);
            }
        }

        #endregion

    }
}
