/*
 * Checks that features whose special field holds one of a set of configured values have a
 * non-empty value in each checked field. GetDicFilters turns the configured values into a
 * comma-separated SQL literal list, quoted according to the special field's type. Execute wraps
 * that list in "<field> in (...)" and joins it with each layer's where clause. It then counts the
 * matching features in every layer to size the progress bar. Finally it scans each layer and calls
 * Validate on every feature, adding a CheckError for each empty value. Execute depends on
 * _specialField and dicValues being set, which CheckParaValid checks.
 */
using System;
using System.Data;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.GIS.CheckerCore;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查特定字段值不为空检查,比如在道路图层中要求名称字段中值为"海淀区小关路"的字段的非位为空
    /// </summary>
    [Serializable]
    public class NotNullInSpecialFeatutre : FieldsRuleBase
    {
        
        /// <summary>
        /// The field whose value selects which features are checked; it is set through
        /// SpecialField, which refuses blob, geometry and unknown field types.
        /// </summary>
        protected CheckerCore.CheckField _specialField;
        //特定字段值
        protected CheckerCore.EnumValues dicValues;
        /// <summary>
        /// 构造函数，初始化name和aliasName
        /// </summary>
        public NotNullInSpecialFeatutre()
        {
            name = "NotNullInSpecialFeatutre";
            aliasName = "特定字段值的非空检查";
            helpString = "特定字段值满足某一条件的要素的必填字段非空检查";
        }

        #region 私有函数
        /// <summary>
        /// 根据字段类型生成字段特定字段的筛选条件字符串
        /// </summary>
        /// <returns>生成的字符串</returns>
         private string GetDicFilters()
        {
    
            string retValue = string.Empty;
            // Only the values of the inner Values collection are used, in enumeration order, and
            // each becomes one entry of the IN list.
            foreach (string str in this.dicValues.Values .Values)
            {
                //字符串
                if (_specialField.FieldType == CheckerCore.enumFieldType.FieldTypeString)
                {
                    // Single quotes are doubled so a value such as O'Brien becomes 'O''Brien'. A
                    // null value formats as an empty string and yields ''.
                    retValue += string.Format("'{0}',", str == null ? str : str.Replace("'", "''"));
                }
                    //OID
                else if (_specialField.FieldType == CheckerCore.enumFieldType.FieldTypeOID)
                {
                    // Numeric and OID values are inserted unquoted as given, for example values 1
                    // and 2 on a long field give "1,2,". Any field type not listed here
                    // contributes nothing.
                    retValue += string.Format("{0},", str);
                }
                    //浮点型
                else if (_specialField.FieldType == CheckerCore.enumFieldType.FieldTypeFloat)
                {
                    retValue += string.Format("{0},", str);
                }
                    //数字
                else if (_specialField.FieldType == CheckerCore.enumFieldType.FieldTypeShort)
                {
                    retValue += string.Format("{0},", str);
                }
                    //浮点数
                else if (_specialField.FieldType == CheckerCore.enumFieldType.FieldTypeDouble)
                {
                    retValue += string.Format("{0},", str);
                }
                    //数字 
                else if (_specialField.FieldType == CheckerCore.enumFieldType.FieldTypeLong)
                {
                    retValue += string.Format("{0},", str);
                }

            }

            // Removes the trailing comma. With no values, or a field type not listed above, the
            // result is empty and Execute stops with a log message.
            retValue = retValue.TrimEnd(new char[] { ',' });
            return retValue;
        }

        #region 私有函数

        /// <summary>
        /// 检查Feature指定字段对应的值是满足格式要求。
        /// </summary>
        /// <param name="pFeature">要检查的Feature</param>
        /// <param name="fldName">要检查的字段</param>
        /// <param name="errMsg">字段值不满足要求时返回的错误信息</param>
        /// <returns>检查结果</returns>
        private bool Validate(ESRI.ArcGIS.Geodatabase.IFeature pFeature, string fldName, ref string errMsg)
        {
            bool isValid=true;
            string valueTemp = string.Empty;
            int fldIndex = pFeature.Fields.FindField(fldName);
            
            // A null field value is returned as DBNull, whose ToString is empty, so it counts as
            // empty; Trim makes whitespace-only text count as empty too.
            valueTemp = pFeature.get_Value(fldIndex).ToString().Trim();
            if (string.IsNullOrEmpty(valueTemp))
            {
                isValid = false;
                // errMsg is written only when the value is empty, so on a valid feature the
                // caller's previous message is left as it was.
                errMsg = string.Format("要素{0}字段{1}的值为空", pFeature.OID, fldName);
            }

            return isValid;
        }

        #endregion



        #endregion

        #region 公共属性

        /// <summary>
        /// 特定字段
        /// </summary>
         [System.ComponentModel.Description("特定的字段")]
        [System.ComponentModel.DisplayName("特定字段")]
        [System.ComponentModel.Category("特定字段设置")]
        public CheckerCore.CheckField SpecialField
        {
            get { return _specialField; }
            set 
            {

                // Rejected types show a message dialog and return, leaving the previous special
                // field in place.
                if (value.FieldType == CheckerCore.enumFieldType.FieldTypeBlob 
                    || value.FieldType == CheckerCore.enumFieldType.FieldTypeGeometry 
                    || value.FieldType == CheckerCore.enumFieldType.FieldTypeUnknown)
                {
                    Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("存在不可比较的字段，如：二进制、几何字段、未知字段");
                    return;
                }
                _specialField = value; 
            }
        }
        /// <summary>
        /// 字典
        /// </summary>
        [System.ComponentModel.DisplayName("特定字段值")]
        [System.ComponentModel.Description("满足特定字段的值")]
        [System.ComponentModel.Category("特定字段设置")]
        public CheckerCore.EnumValues DicValues
        {
            get { return dicValues; }
            set { dicValues = value; }
        }
       
        #endregion
        #region 重写基类接口

        /// <summary>
        /// 规则参数检查
        /// </summary>
        /// <returns>检查结果</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (_specialField == null)
            {
                this.AddLogMessage("未设置特定字段！");
                return false;
            }
            // Both the value container and its inner Values collection must exist; an empty
            // collection still passes here and is caught later by the empty filter check in
            // Execute.
            if (this.dicValues == null || dicValues.Values == null)
            {
                this.AddLogMessage("未设置特定字段值！");
                return false;
            }

            return true;
        }


        /// <summary>
        /// 执行指定检查项的规则
        /// </summary>
        /// <returns>执行结果</returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
 
            //获取检查项总记录数，用于计算进度条的值
            int totalCount = 0;
            int curCount = 0;
            ESRI.ArcGIS.Geodatabase.IFeatureClass pFeatureClass = null;
            ESRI.ArcGIS.Geodatabase.IFeatureCursor pFeatureCursor = null;
            ESRI.ArcGIS.Geodatabase.IQueryFilter qf = null;
            string tempWhereClause = string.Empty;
            //取得字典过滤条件
            string dicFilter= GetDicFilters();
            // An empty filter would produce "in ()", so the rule stops here instead of querying.
            if (string.IsNullOrEmpty(dicFilter))
            {
                this.AddLogMessage("特定字段值无法生成筛选条件！");
                return false;
            }
            //融合对共分类设置的过滤条件
            string retV = string.Format("{0} in ({1})", _specialField.Name, dicFilter);
            // First pass: only counts matching features across all checked fields, to set the
            // progress total before any feature is read.
            foreach (CheckerCore.CheckField cf in existFields)
                {
                    pFeatureClass = cf.GetSourceFeatureClass();
                    qf = new ESRI.ArcGIS.Geodatabase.QueryFilterClass();
                    tempWhereClause = getWhereClause(cf);
                    if (!string.IsNullOrEmpty(tempWhereClause))
                    {
                        // The layer's own clause is put in parentheses so that an OR inside it
                        // cannot escape the AND with the IN condition.
                        qf.WhereClause = retV + " and (" + tempWhereClause + ")";
                    }
                    else
                    {
                        qf.WhereClause = retV;
                    }
                    totalCount += pFeatureClass.FeatureCount(qf);
                }
           
            //进程进度初始化
            CheckerCore.ProgressEventArgs progressArgs = new CheckerCore.ProgressEventArgs();
            progressArgs.Count = totalCount;
            // The total is stored both in the progress arguments and in the rule's TotalCount.
            TotalCount = totalCount;
            ////以下为真正的检查过程
            //存储每条检查结果
            CheckerCore.CheckError error = null;
            //循环查询结果集，进行空值检查
            foreach (CheckerCore.CheckField cf in existFields)
            {
                pFeatureClass = cf.GetSourceFeatureClass();
                qf = new ESRI.ArcGIS.Geodatabase.QueryFilterClass();
                // The where clause for the scan comes from the inherited GetWhereClause, keyed by
                // this rule and the layer's check class name.
                string strTemp = GetWhereClause(this, cf.CheckClassName);
                if (!string.IsNullOrEmpty(strTemp))
                {
                    qf.WhereClause = retV + " and (" + strTemp + ")";
                }
                else
                {
                    qf.WhereClause = retV;
                }
                // A recycling cursor reuses one feature object for each NextFeature, which is
                // enough here because only the OID is copied into the error.
                pFeatureCursor = pFeatureClass.Search(qf, true);
                ESRI.ArcGIS.Geodatabase.IFeature pFeature = pFeatureCursor.NextFeature();
                string errMsg = "";
                while (pFeature != null)
                {
                    curCount++;
                    // The checked field is looked up by cf.Name on every feature, and each empty
                    // value adds one CheckError.
                    if (!Validate(pFeature, cf.Name, ref errMsg))
                    {
                        //构造result
                        error = new CheckerCore.CheckError();
                        error.ErrorFeatureOID = pFeature.OID;
                        error.ErrorOldOID = pFeature.OID;
                        error.Rule = this;
                        error.FieldName = cf.Name;
                        error.LayerName = cf.CheckClassName;
                        error.ErrorDescription = string.Format("图层{0}:{1}", cf.CheckClassName, errMsg);
                        results.Add(error);
                    }
                    //调用进度
                    progressArgs.CurrentValue = curCount;
                    // Progress is reported once per feature, counting across all layers, so the
                    // final value equals the number of features scanned.
                    InvokeProgress(progressArgs);
                    pFeature = pFeatureCursor.NextFeature();
                }
            }
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureCursor);
            return true;
        }
        /// <summary>
        /// 获取当前检查项中图层的where字句
        /// </summary>
        /// <param name="field">字段名</param>
        /// <returns>where字句</returns>
        private string getWhereClause(CheckerCore.CheckField field)
        {
            string retV = "";
            // The clauses come from the application-wide current check item. An empty string is
            // returned when that item has no where clauses configured, and Execute then filters by
            // the IN condition alone.
            if (Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses != null
                 && Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                // The lookup is keyed by this rule and the field's check class name.
                retV = CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, field.CheckClass.Name);
            }
            return retV;

        }
        #endregion
    }
}
