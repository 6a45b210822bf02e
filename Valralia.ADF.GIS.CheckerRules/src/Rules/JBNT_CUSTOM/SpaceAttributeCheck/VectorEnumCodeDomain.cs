/*
 * Checks that the values of configured layer fields fall inside each field's list of allowed
 * codes, and reports every feature whose value does not. CheckParaValid must run first: it keeps
 * only the fields whose feature class opens, in existFields. Execute reads that list, sums the
 * expected number of hits for the progress total, then calls CheckBySQLQuery for each field with
 * codes. getWhereClause builds the query that selects only violating features. GetHtmlContent
 * writes the rule's HTML description, listing the configured fields and the code tables read from
 * a local Access database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules.Rules.JBNT_CUSTOM.SpaceAttributeCheck
{
    /// <summary>
    /// 字段值域限制检查
    /// </summary>
    [Serializable]
    public class VectorEnumCodeDomain : RuleBase
    {
        /// <summary>
        /// Rule parameter holding the configured fields; each CheckField supplies its layer, field
        /// name, alias, type and allowed codes.
        /// </summary>
        private CheckFields _enumCheckFields;

        /// <summary>
        /// Filled by CheckParaValid with the fields whose source feature class opened. Because it
        /// is [NonSerialized], it is null after deserialization until CheckParaValid runs again,
        /// and Execute and getAllCount depend on it.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;

        // 要求检查是否需要检查空值
        private bool _hasCheckNull = true;

        /// <summary>
        /// Sets the rule's identity strings; aliasName also appears in the first progress message
        /// of Execute.
        /// </summary>
        public VectorEnumCodeDomain()
        {
            name = "VectorEnumCodeDomain";
            aliasName = "图层字段枚举值检查";
            category = "空间属性数据标准符合性检查";
            helpString = "字段取值是否符合《调整版》中规定的枚举范围。 ";
        }

        [Description("检查字段")]
        [DisplayName("检查字段")]
        [Category("参数")]
        public CheckFields EnumCheckFields
        {
            get { return _enumCheckFields; }
            set { _enumCheckFields = value; }
        }

        /// <summary>
        /// When true, nulls count as violations, and for string fields so do empty strings, since
        /// '' is not in the code list; when false, getWhereClause excludes both.
        /// </summary>
        [DisplayName("是否检查空值")]
        [Category("参数")]
        [Description("是否检查空值")]
        public bool HasCheckNull
        {
            get
            {
                return _hasCheckNull;
            }
            set
            {
                _hasCheckNull = value;
            }
        }
        /// <summary>
        /// 检查规则参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {

            // Base validation runs first; any failure there ends the check before fields are
            // inspected.
            if (!base.CheckParaValid())
            {
                return false;
            }
            //判断传入的图层是否有效
            if (base.GetValidCheckClassCount() == 0)
            {
                base.AddLogMessage("没有导入任何图层，执行失败");
                return false;
            }
            //判断加载的规则中是否有规则
            if (this._enumCheckFields == null || this._enumCheckFields.Fields.Count == 0)
            {
                base.AddLogMessage("未设置检查字段！");
                return false;
            }


            //获取定义的图层
            existFields = new List<CheckField>();
            IFeatureClass pFClass;
            // Fields whose feature class cannot be opened are dropped without a message;
            // validation fails only when none remain.
            foreach (CheckField pField in this._enumCheckFields.Fields)
            {
                pFClass = pField.GetSourceFeatureClass();
                if (pFClass != null)
                {
                    existFields.Add(pField);
                }
            }

            //判断存在图层的合法性
            if (existFields.Count == 0)
            {
                base.AddLogMessage(string.Format("规则定义的所有图层均打开失败！"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行属性检查
        /// </summary>
        public override bool Execute()
        {
            try
            {
                base.Execute();
                // iCount is passed by ref to every CheckBySQLQuery call, so progress keeps
                // counting across fields instead of restarting per layer.
                int iTotal = 0;
                int iCount = 0;
                ProgressEventArgs progressArgs = new ProgressEventArgs();

                // The total is the sum of the per-field FeatureCount of the violation query, so
                // the progress bar reaches it once every matched feature is reported.
                iTotal = getAllCount(existFields);
                base.TotalCount = iTotal;
                progressArgs.Count = iTotal;

                progressArgs.Message = "开始执行" + aliasName;
                base.InvokeProgress(progressArgs);

                //循环各个图层
                foreach (CheckField pField in existFields)
                {
                    ArrayList codeArray = pField.CodeValues;
                    // Only fields that have a code list and whose value type is FieldValueDefault are
                    // checked here; all others are passed over.
                    if (codeArray == null || codeArray.Count == 0 || pField.FieldValueType != enumFieldValueType.FieldValueDefault)
                    {
                        continue;
                    }

                    // 按照条件查询方式统计
                    this.CheckBySQLQuery(pField, ref iCount, progressArgs);
                }
                // Per-field results from CheckBySQLQuery are not inspected; the method returns
                // false only when an exception escapes.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failing query or a null existFields, is logged and ends
                // the run with false.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取检查规则的描述信息
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            // Copies all configured fields, not just existFields, so the description lists fields
            // even when their layer failed to open.
            List<CheckField> pCheckFields = new List<CheckField>();

            if (this._enumCheckFields != null)
            foreach (CheckField pField in this._enumCheckFields.Fields)
            {
                pCheckFields.Add(pField);
            }

            if (pCheckFields == null || pCheckFields.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sbContent = new StringBuilder();
            string sql = "";
            // Intro paragraph in Word-style HTML; the centered div opened next is closed just
            // before the return.
            sbContent.Append("<p class=MsoNormal>&nbsp;&nbsp;&nbsp;&nbsp;检查表<span lang=EN-US style='font-family:&quot;Times New Roman&quot;, &quot;serif&quot;'>1</span>中所列图层字段的枚举值是否正确。</p>");
            sbContent.Append("<div style=\"width:100%; text-align:center;\">");
            sbContent.Append("<p class=MsoCaption><span style='font-family:黑体; font-size:14px;'>表1 字段取值为代码的字段</span></p>");
            DataTable pResultDt = new DataTable();
            DataRow pRow = null;
            pResultDt.Columns.Add("图层名称", System.Type.GetType("System.String"));
            pResultDt.Columns.Add("属性表名", System.Type.GetType("System.String"));
            pResultDt.Columns.Add("字段名称", System.Type.GetType("System.String"));
            pResultDt.Columns.Add("字段代码", System.Type.GetType("System.String"));
            for (int i = 0; i < pCheckFields.Count; i++)
            {
                pRow = pResultDt.NewRow();
                // Column one shows the translated layer name and column two the raw class name.
                pRow["图层名称"] = this.TranslateLayerName(pCheckFields[i].CheckClassName);
                pRow["属性表名"] = pCheckFields[i].CheckClassName;
                pRow["字段名称"] = pCheckFields[i].AliasName;
                pRow["字段代码"] = pCheckFields[i].Name;
                pResultDt.Rows.Add(pRow);
            }
            // These two column names are handed to ShowHTMLTable together with the table of
            // fields.
            string[] sColumns = { "图层名称", "属性表名" };
            sbContent.Append(this.ShowHTMLTable(pResultDt, sColumns));
            #region 代码表添加

            // Code tables come from Template\Tasks.mdb under the application's startup folder, not
            // from the checked data.
            IDBHelper pMDB = new AccessDBHelper();
            pMDB.DBPath = Application.StartupPath + "\\Template\\Tasks.mdb";
            pMDB.connect();
            try
            {

                //质量等级
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表2 质量等级代码表（ZLDJDM取值应在列“代码”值范围内）</span></p>");
                // Each table queries DICDETAIL by its F_DICKEY and renames F_COCE and F_NAME to
                // Chinese column headers for display.
                sql = "Select F_COCE as 代码,F_NAME as 农用地等级 from DICDETAIL where F_DICKEY='农用地等级代码'";
                pResultDt = new DataTable();
                // DoQueryEx's result replaces the freshly created DataTable.
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                //土地利用现状分类表
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表3 土地利用现状分类表（DLBM、KCDLBM取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 土地利用现状分类表 from DICDETAIL where F_DICKEY='土地利用现状分类表'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));
                
                // 权属性质
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表4 权属性质代码表（QSXZ取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 权属性质 from DICDETAIL where F_DICKEY='权属性质代码'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                // 耕地类型
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表5 耕地类型代码表（GDLX取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 耕地类型 from DICDETAIL where F_DICKEY='耕地类型'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                // 基本农田类型
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表6 基本农田类型代码表（JBNTLX取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 基本农田类型 from DICDETAIL where F_DICKEY='基本农田类型代码'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                //坡度级别
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表7 坡度级别代码表（PDJB取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 坡度级别 from DICDETAIL where F_DICKEY='坡度级别代码表'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                //扣除类型
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表8 扣除类型代码表（KCLX取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 扣除类型 from DICDETAIL where F_DICKEY='扣除类型'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                //地类备注
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表9 地类备注代码表（DLBZ取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 地类备注 from DICDETAIL where F_DICKEY='地类备注'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                //标志牌类型
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表10 标志牌类型代码表（BZPLX取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 标志牌类型 from DICDETAIL where F_DICKEY='标志牌类型代码'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                //划入划出类型
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表11 划入划出类型代码表（HRHCLXDM取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 划入划出类型 from DICDETAIL where F_DICKEY='划入划出类型代码'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));

                //划入划出原因
                sbContent.Append("<p><span lang=X-NONE style='line-height:150%;font-family:黑体; font-size:14px;'>表12 划入划出原因代码表（HRHCYY取值应在列“代码”值范围内）</span></p>");
                sql = "Select F_COCE as 代码,F_NAME as 划入划出原因 from DICDETAIL where F_DICKEY='划出原因'";
                pResultDt = new DataTable();
                pResultDt = pMDB.DoQueryEx(sql);
                sbContent.Append(this.DataTableToHtmlTable(pResultDt));
                
            }
            catch (Exception ex)
            {
                // A failing query stops the remaining code tables, but the HTML already appended
                // is still returned.
                LogHelper.Error.Append(ex);
            }
            finally
            {
                // The connection is closed whether or not the queries succeeded.
                if (pMDB.IsConnected())
                {
                    pMDB.DisConnect();
                }
            }


            #endregion
            sbContent.Append("</div>");
            return sbContent.ToString();
        }


        /// <summary>
        /// 使用SQL查询方式获取不符合值域范围的要素并记录
        /// </summary>
        /// <param name="checkField"></param>
        /// <param name="iCount"></param>
        /// <param name="progressArgs"></param>
        /// <returns></returns>
        private bool CheckBySQLQuery(CheckField checkField, ref int iCount, ProgressEventArgs progressArgs)
        {
            // The where clause selects only out-of-range features; an empty clause means nothing
            // to query, so the field counts as passed.
            string strWhere = this.getWhereClause(checkField);
            if (string.IsNullOrEmpty(strWhere))
            {
                return true;
            }

            string sCodeList = "";
            for (int j = 0; j < checkField.CodeValues.Count; j++)
            {
                sCodeList = sCodeList + checkField.CodeValues[j] + ",";
            }
            sCodeList = sCodeList.Substring(0, sCodeList.Length - 1);

            IQueryFilter pQueryFilter = new QueryFilterClass();
            pQueryFilter.WhereClause = strWhere;

            IFeatureClass pFeatureClass = checkField.GetSourceFeatureClass();
            // 图层中不存在字段
            if (pFeatureClass.Fields.FindField(checkField.Name) < 0)
            {
                return false;
            }

            // A non-recycling cursor gives a separate feature object per row, which is needed
            // because each error keeps its feature in Tag.
            IFeatureCursor pFeatureCursor = pFeatureClass.Search(pQueryFilter, false);
            CheckError pError = null;
            IFeature currentFeature = null;
            while ((currentFeature = pFeatureCursor.NextFeature()) != null)
            {
                // Every feature returned here already violates the code list, so each one becomes
                // an error with no further comparison.
                iCount++;
                if (currentFeature.Fields.FindField(checkField.Name) >= 0)
                {
                    string sFieldValue = currentFeature.get_Value(currentFeature.Fields.FindField(checkField.Name)).ToString();
                    // The BSM field is required for error records; if it is missing, a message is
                    // logged and this field stops with false, while Execute moves on to the next
                    // field.
                    int index = currentFeature.Fields.FindField("BSM");
                    if (index < 0)
                    {
                        this.AddLogMessage("缺少标识码字段");
                        return false;
                    }
                    string sBSM = currentFeature.get_Value(index).ToString();
                    pError = new CheckError();
                    pError.Rule = this;
                    pError.ErrorFeatureBSM = sBSM;
                    pError.LayerName = checkField.CheckClassName;
                    // A blank or whitespace value is shown as "空" so the message never shows an
                    // empty value.
                    pError.ErrorDescription = string.Format("{0}({1})图层标识码(BSM)为{2}的要素字段{3}({4})的取值为{5}，取值不在《标准》定义的代码之中",
                        this.TranslateLayerName(checkField.CheckClassName), checkField.CheckClassName, sBSM, checkField.AliasName, checkField.Name, string.IsNullOrEmpty(sFieldValue.Trim()) ? "空" : sFieldValue);
                    pError.FieldName = checkField.Name;
                    pError.ErrorFeatureOID = currentFeature.OID;
                    pError.ErrorOldOID = currentFeature.OID;
                    // Location information for the error comes from the base-class helper
                    // GetLoacation.
                    pError.ErrorLocateInfo = this.GetLoacation(currentFeature);
                    pError.Tag = currentFeature;

                    results.Add(pError);
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);
                }
            }
            // The cursor is released only after the loop finishes normally.
            ComReleaser.ReleaseCOMObject(pFeatureCursor);

            return true;
        }

        /// <summary>
        /// Sums over existFields the number of features matching each field's violation query; any
        /// exception is logged and the total becomes 0.
        /// </summary>
        private int getAllCount(List<CheckField> pFields)
        {
            try
            {
                int count = 0;

                IFeatureClass pFClass;
                IQueryFilter pFilter = null;

                string sWhere;
                foreach (CheckField pField in existFields)
                {
                    // Fields whose where clause is empty add nothing to the count.
                    sWhere = getWhereClause(pField);
                    if (!string.IsNullOrEmpty(sWhere))
                    {
                        pFilter = new QueryFilterClass();
                        pFilter.WhereClause = sWhere;
                        pFClass = pField.GetSourceFeatureClass();
                        // FeatureCount runs the same where clause as CheckBySQLQuery, so the total
                        // equals the number of errors expected.
                        count += pFClass.FeatureCount(pFilter);
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }
        }

        /// <summary>
        /// 获取值域筛选条件
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private string getWhereClause(CheckField checkField)
        {
            try
            {
                // The layer's related condition from the base class, looked up by class name, is
                // ANDed onto the code condition further down.
                string sRelWhere = this.GetWhereClause(this, checkField.CheckClassName); //图层关联属性

                // 构造限值条件内容
                string sExtendWhere = string.Empty; //限值条件
                System.Collections.ArrayList codeArray = checkField.CodeValues;
                // With no codes, sExtendWhere stays empty, and the field is skipped unless a
                // related condition is set.
                if (codeArray != null && codeArray.Count > 0)
                {
                    // 限制值域
                    if (checkField.FieldType != enumFieldType.FieldTypeString && checkField.FieldType != enumFieldType.FieldTypeString)
                    {
                        sExtendWhere = checkField.Name + " not in( ";
                        for (int i = 0; i < codeArray.Count; i++)
                        {
                            sExtendWhere = sExtendWhere + "" + codeArray[i].ToString() + ",";
                        }
                        sExtendWhere = sExtendWhere.Substring(0, sExtendWhere.Length - 1) + ") ";
                        // With HasCheckNull off, nulls are excluded explicitly, since "not in"
                        // alone does not select null rows in SQL.
                        sExtendWhere = _hasCheckNull ? "(" + sExtendWhere + " or " + checkField.Name + " is null)" : sExtendWhere + " and " + checkField.Name + "  is not null ";
                    }
                    else
                    {
                        // Code fields are compared case-insensitively with quotes doubled; for
                        // example codes "011" and "012" give "upper(DLBM) not in( '011','012') and
                        // DLBM not in ('') and DLBM is not null" when HasCheckNull is off.
                        sExtendWhere = "upper(" + checkField.Name + ") not in( ";
                        for (int i = 0; i < codeArray.Count; i++)
                        {
                            sExtendWhere = sExtendWhere + "'" + codeArray[i].ToString().ToUpper().Replace("'", "''") + "',";
                        }
                        // TrimEnd removes the comma after the last quoted code before the list is
                        // closed.
                        sExtendWhere = sExtendWhere.TrimEnd(',') + ") ";
                        // Unless HasCheckNull is set, empty strings and nulls are left out, so
                        // missing values are not reported here as out-of-range codes.
                        if (_hasCheckNull)
                        {
                            sExtendWhere = "(" + sExtendWhere + " or " + checkField.Name + " is null)";
                        }
                        else
                        {
                            sExtendWhere = sExtendWhere + " and " + checkField.Name + " not in ('')";
                            sExtendWhere = sExtendWhere + " and " + checkField.Name + " is not null";
                        }
                    }
                }

                // Both parts are wrapped in parentheses, so the "or" inside the null test cannot
                // bind to the related condition.
                if (sRelWhere.Trim() != "")
                {
                    sExtendWhere = string.Format("({0}) and ({1})", sExtendWhere, sRelWhere);
                }
                return sExtendWhere;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // Errors yield an empty clause, which callers treat as nothing to check.
                return "";
            }
        }
    }
}
