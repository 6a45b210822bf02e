/*
 * Checks whether the fields of each check table's source table match the standard field
 * definitions in that table's CheckFields. Tables named TDLYZYTKZBB or JBNTXZDJB are skipped, as
 * is any TABLE.FIELD pair listed in ExceptFields. For each table, Execute builds upper-case lists
 * of the actual and the standard field names and derives the missing and extra names from them. It
 * can then compare the order of the common fields, and it checks each standard field that exists:
 * non-numeric fields by length, Double and Single fields by the decimal places of every stored
 * value. Every finding becomes a CheckError in results with both OIDs set to -1, CheckParaValid
 * must find at least one usable table, and GetHtmlContent lists the tables the exceptions refer
 * to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using System.Data;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{

    /// <summary>
    /// 扩展表属性字段的长度、小数点是否符合《调整版》
    /// </summary>
    [Serializable]
    public class KZB_DataFieldQualityChecker : VectorStructRuleBase
    {
        /// <summary>
        /// When true, Execute passes each table's name lists to CheckFieldOrder before the length
        /// and precision checks; the constructor never sets it, so it starts false.
        /// </summary>
        protected bool isCheckFieldOrder;
        /// <summary>
        /// Configured exceptions; may be null, in which case Execute replaces it with an empty
        /// CheckFields and GetHtmlContent returns an empty string. Execute turns it into the
        /// upper-case TABLE.FIELD keys kept in _exceptFieldNames.
        /// </summary>
        private CheckFields _exceptFields;
        //排除字段名集合
        private List<string> _exceptFieldNames;

        /// <summary>
        /// 规则构造函数
        /// </summary>
        public KZB_DataFieldQualityChecker()
        {
            name = "KZB_DataFieldQualityChecker";
            category = "空间属性数据标准符合性检查";
            this.aliasName = "扩展表属性字段的长度、小数位数是否符合《调整版》的要求";
            this.helpString = "扩展表属性字段的长度、小数位数是否符合《调整版》的要求";
        }

        #region 属性
        [Category("参数"), DisplayName("是否检查字段顺序"), Description("请设置是否检查字段顺序")]
        public bool IsCheckFieldOrder
        {
            get { return this.isCheckFieldOrder; }
            set { this.isCheckFieldOrder = value; }
        }

        /// <summary>
        /// 排除的字段
        /// </summary> 
        [DisplayName("排除字段")]
        [Category("参数")]
        [Description("用来设置图层中允许没有的属性字段，勾选方式，可多选。")]
        public CheckFields ExceptFields
        {
            get { return _exceptFields; }
            set { _exceptFields = value; }
        }

        #endregion

        #region 重载函数

        /// <summary>
        /// 检查参数是否合法
        /// </summary>
        /// <returns>是否合法</returns>
        public override bool CheckParaValid()
        {
            //判断参数是否设置
            if (!base.CheckParaValid())
            {
                return false;
            }
            // A table counts as skipped when it is null, when its name equals TDLYZYTKZBB or
            // JBNTXZDJB ignoring case, or when it has no source table; Execute repeats the same
            // three tests.
            IList<CheckTable> lstClasses = this.GetModelCheckTableList();
            int skippedCount = 0;
            foreach (CheckTable checkTable in lstClasses)
            {

                if (checkTable == null)
                {
                    skippedCount++;
                    continue;
                }
                //待检数据中过滤出基本农田保护片块责任扩展表/基本农田现状登记表
                if (checkTable.Name.ToUpper() == "TDLYZYTKZBB" || checkTable.Name.ToUpper() == "JBNTXZDJB")
                {
                    skippedCount++;
                    continue;
                }
                ITable pTable = checkTable.GetSourceTableClass();
                //如果不是要素层则跳过
                if (pTable == null)
                {
                    skippedCount++;
                    continue;
                }
            }

            // Fails only when every table was skipped: with 3 tables of which 2 are skipped,
            // validation passes, and an empty list also fails because 0 equals 0.
            if (skippedCount == lstClasses.Count)
            {
                this.AddLogMessage("待检数据中没有基本农田保护片块责任扩展表或者扩展表名称错误");
                return false;
            }
            return true;
        }

        #region

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }   
            
            ProgressEventArgs progress = new ProgressEventArgs();
             //待检查图层
            IList<CheckTable> checkTableList = this.GetModelCheckTableList();
            // total counts every table in the list, including those skipped below, while current
            // advances only for tables that reach the end of the loop body.
            int total = checkTableList.Count;
            progress.Count = total;
            int current = 0;

            // The exception keys are rebuilt on every run so later edits to ExceptFields take
            // effect. A field with CheckTableName abc and Name xy gives the key ABC.XY, and
            // duplicates are stored once. Both lookups below build the same TABLE.FIELD form and
            // upper-case it before searching.
            _exceptFieldNames = new List<string>();
            if (_exceptFields == null)
            {
                _exceptFields = new CheckFields();
            }

            for (int i = 0; i < _exceptFields.Fields.Count; i++)
            {
                CheckField def = _exceptFields[i];
                string strFieldName = def.CheckTableName.ToUpper() + "." + def.Name.ToUpper();
                if (!_exceptFieldNames.Contains(strFieldName))
                {
                    _exceptFieldNames.Add(strFieldName);
                }
            }

            // An exception from any table, including the one rethrown by CheckFieldIsRight, ends
            // the loop for all remaining tables and is logged, and Execute still returns true with
            // the errors found so far.
            try
            {
                foreach (CheckTable checkTable in checkTableList)
                {
                    if (checkTable == null)
                    {
                        continue;
                    }
                    if (checkTable.Name.ToUpper() == "TDLYZYTKZBB" || checkTable.Name.ToUpper() == "JBNTXZDJB")
                    {

                        continue;
                    }
                    string strTableName = "";
                    ITable checkTableClass = null;
                    strTableName = checkTable.Name;
                    checkTableClass = checkTable.GetSourceTableClass();
                    if (checkTableClass == null)
                    {
                        continue;
                    }
                    // Actual field names in table order, upper-cased; the exception key here uses
                    // the dataset name of the source table rather than checkTable.Name.
                    ArrayList arrayDesFlds = new ArrayList();
                    IFields pFields = checkTableClass.Fields;
                    IField pField = null;
                    List<string> missedFields = new List<string>();
                    List<string> AddedFields = new List<string>();
                    for (int i = 0; i < pFields.FieldCount; i++)
                    {
                        pField = pFields.get_Field(i);
                        string sTableField = (checkTableClass as IDataset).Name + "." +  pField.Name;
                        if (!_exceptFieldNames.Contains(sTableField.ToUpper()))
                        {
                            arrayDesFlds.Add(pField.Name.ToUpper());
                        }
                    }

                    // Standard field names in definition order, upper-cased, minus the excepted
                    // ones; the exception key here uses CheckTableName.
                    ArrayList arrayDefaultFlds = new ArrayList();
                    CheckField checkField = null;
                    for (int i = 0; i < checkTable.CheckFields.Count; i++)
                    {
                        checkField = checkTable.CheckFields[i];
                        string sTableField = checkField.CheckTableName + "." +  checkField.Name;
                        if (!_exceptFieldNames.Contains(sTableField.ToUpper()))
                        {
                            arrayDefaultFlds.Add(checkField.Name.ToUpper());
                        }
                    }
                    
                    string strFldName = "";
                    // missedFields holds standard names absent from the table, and AddedFields
                    // holds table names absent from the standard: standard A,B,C against actual
                    // A,C,D gives missed B and added D.
                    for (int j = 0; j < arrayDefaultFlds.Count; j++)
                    {
                        strFldName = arrayDefaultFlds[j] as string;
                        if (!arrayDesFlds.Contains(strFldName))
                        {
                            missedFields.Add(strFldName);
                        }
                    }
                    for (int j = 0; j < arrayDesFlds.Count; j++)
                    {
                        strFldName = arrayDesFlds[j] as string;
                        if (!arrayDefaultFlds.Contains(strFldName))
                        {
                            AddedFields.Add(strFldName);
                        }
                    }
                    // CheckFieldOrder removes names from these same two ArrayList instances, but
                    // it only drops names the other list lacks, so every standard field that
                    // exists in the table is still found by the loop below.
                    if (isCheckFieldOrder)
                    {
                        CheckFieldOrder(strTableName, arrayDesFlds, arrayDefaultFlds, missedFields, AddedFields);
                    }
                   
                    //遍历所有标准库的定义的字段
                    for (int j = 0; j < checkTable.CheckFields.Count; j++)
                    {
                        CheckField checkFieldDestination = checkTable.CheckFields[j];
                        string sTableField = checkFieldDestination.CheckTableName + "." + checkFieldDestination.Name;
                         // Excepted fields must be filtered again because this loop walks
                         // checkTable.CheckFields directly rather than arrayDefaultFlds.
                         if (!_exceptFieldNames.Contains(sTableField.ToUpper()))
                         {
                             //图层字段名称
                             strFldName = checkFieldDestination.Name;
                             // The upper-cased standard name is matched against the actual list.
                             // FindField then looks up the position using the name as written in
                             // the standard, and an index of -1 skips the field.
                             if (arrayDesFlds.Contains(strFldName.ToUpper()))
                             {
                                 //字段存在
                                 int index = pFields.FindField(strFldName);
                                 if (index != -1)
                                 {
                                     //检查字段的必要性和合理性
                                     CheckFieldIsRight(pFields.get_Field(index), checkFieldDestination, strTableName);

                                 }
                             }
                         }
                    }
                   
                    current++;
                    progress.CurrentValue = current;
                    this.InvokeProgress(progress);
                    
                }

            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 生成界面表
        /// </summary>
        /// <returns>string 表格内容</returns>
        public override string GetHtmlContent()
        {
            if (this._exceptFields == null)
            {
                return string.Empty;
            }
            StringBuilder strHTML = new StringBuilder();
            try
            {

                DataTable dtTable = new DataTable();
                DataRow newRow = null;
                dtTable.Columns.Add("序号", System.Type.GetType("System.String"));
                dtTable.Columns.Add("要素名称", System.Type.GetType("System.String"));
                dtTable.Columns.Add("属性表名", System.Type.GetType("System.String"));
                int iCount = 1;
                // Each table appears once however many excepted fields it has. Rows are numbered
                // from 1 in the order the tables are first met, and TDLYZYTKZBB and JBNTXZDJB are
                // left out as in Execute.
                List<CheckTable> layerNameList = new List<CheckTable>();
                for (int i = 0; i < _exceptFields.Fields.Count; i++)
                {
                    CheckField def = _exceptFields.Fields[i] as CheckField;
                    if (def.CheckTable.Name.ToUpper() == "TDLYZYTKZBB" || def.CheckTable.Name.ToUpper() == "JBNTXZDJB")
                    {

                        continue;
                    }
                    if (layerNameList.Contains(def.CheckTable))
                    {
                        continue;
                    }
                    layerNameList.Add(def.CheckTable);
                    newRow = dtTable.NewRow();
                    newRow["序号"] = iCount;
                    newRow["要素名称"] = def.CheckTable.Name;
                    newRow["属性表名"] = def.CheckTable.AliasName;
                    dtTable.Rows.Add(newRow);
                    iCount++;
                }
                strHTML.Append(DataTableToHtmlTable(dtTable));

            }
            catch (Exception ex)
            {
                // On an exception the error is logged and whatever was appended so far, possibly
                // nothing, is returned.
                LogHelper.Error.Append(ex);
            }
            return strHTML.ToString();
        }  

        /// <summary>
        /// 检查字段值的精度
        /// </summary>
        /// <param name="srcField"></param>
        /// <param name="tarField"></param>
        /// <param name="layerName"></param>
        private void CheckPrecision(IField srcField, CheckField tarField, string layerName)
        {
            try
            {
                // Reads every row of the standard field's source table with no filter, and for
                // each row locates srcField by name.
                ITable srcTable = tarField.GetSourceTable();
                ICursor pCursor = srcTable.Search(null, false);
                IRow row = null;
                while ((row = pCursor.NextRow()) != null)
                {
                    // A null value converts to an empty string and is skipped. Decimal places are
                    // the characters after the first '.', so 12.345 against a FloatLength of 2
                    // gives 3 and one error; each offending row yields its own error, none
                    // carrying the row's OID.
                    string str = row.get_Value(row.Fields.FindField(srcField.Name)).ToString();
                    if (!string.IsNullOrEmpty(str))
                    {
                        string[] str2 = str.Split('.');
                        if (str2.Length > 1)
                        {
                            if (str2[1].Length > tarField.FloatLength)
                            {
                                CheckError checkError = new CheckError();
                                checkError.Rule = this;
                                checkError.LayerName = layerName;
                                checkError.ErrorDescription = string.Format("{0}({1})表格字段{2}({3})的小数位数错误，应该为{4}，实际为{5}", TranslateLayerName(layerName),layerName,  tarField.AliasName, tarField.Name,  tarField.FloatLength, str2[1].Length);
                                checkError.ErrorOldOID = -1;
                                checkError.ErrorFeatureOID = -1;
                                checkError.FieldName = tarField.Name;
                                results.Add(checkError);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged and ends the scan for this field without reaching
                // Execute.
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 检查字段的必要性和合理性
        /// </summary>
        /// <param name="tarField"></param>
        private void CheckFieldIsRight(IField srcField, CheckField tarField, string layerName)
        {
            try
            {

                string strFieldOldName = tarField.Name;
                // Only non-numeric types have their length compared. Double, Single, Integer and
                // SmallInteger are exempt. Any other type must match the standard length exactly:
                // standard 50, actual 30 reports an error saying it should be 50 and is 30. Double
                // and Single values have their decimal places checked by CheckPrecision instead.
                if (srcField.Type != esriFieldType.esriFieldTypeDouble &&
                    srcField.Type != esriFieldType.esriFieldTypeInteger &&
                    srcField.Type != esriFieldType.esriFieldTypeSingle &&
                    srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                   if (tarField.Length != srcField.Length)
                    {
                        CheckError checkError = new CheckError();
                        checkError.Rule = this;
                        checkError.LayerName = layerName;
                       checkError.ErrorDescription = string.Format("扩展表{0}({1})字段{2}的长度错误，应该为{3}，实际为{4}", TranslateLayerName(layerName), layerName, tarField.Name, tarField.Length, srcField.Length);

                        checkError.ErrorOldOID = -1;
                        checkError.ErrorFeatureOID = -1;
                        checkError.FieldName = strFieldOldName;
                        results.Add(checkError);
                    } 
                }
                else if (srcField.Type == esriFieldType.esriFieldTypeDouble || srcField.Type == esriFieldType.esriFieldTypeSingle)
                {
                    // Integer and SmallInteger fields fall through both branches and get no check
                    // at all.
                    CheckPrecision(srcField, tarField, layerName);
                }
            }
            catch (Exception e)
            {
                // The original exception is replaced by a new one carrying only its message, and
                // that one propagates to Execute's catch.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// 检查字段排列顺序
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="desFlds"></param>
        /// <param name="defaultFlds"></param>
        /// <param name="missedFields"></param>
        /// <param name="AddedFields"></param>
        private void CheckFieldOrder(string layerName, ArrayList desFlds, ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            // After this call both lists hold only the common names, each in its own order, so a
            // position-by-position comparison is meaningful.
            ClearUnMatchedFields(ref desFlds, ref defaultFlds, missedFields, AddedFields);
            bool bError = false;
            string strDefaultFlds = string.Empty;
            string destFlds = string.Empty;
            // The first differing position sets bError: for common standard A,B,C and actual A,C,B
            // the mismatch is at index 1. An index past the end of desFlds throws and is also
            // treated as a mismatch.
            for (int i = 0; i < defaultFlds.Count; i++)
            {
                try
                {
                    if (defaultFlds[i].ToString().ToUpper() != desFlds[i].ToString().ToUpper())
                    {
                        bError = true;
                        break;
                    }
                }
                catch (Exception)
                {
                    bError = true;
                    break;
                }
            }

            if (bError)
            {
                // Both orders are taken after the clearing, so the message shows only the common
                // fields.
                strDefaultFlds = GetFieldsOrder(defaultFlds);
                destFlds = GetFieldsOrder(desFlds);
                string strMsg = string.Format("图层{0}的字段顺序{1}与规定的顺序{2}不一致！", layerName, destFlds, strDefaultFlds);

                //记录错误结果
                CheckError err = new CheckError();

                err.Rule = this;
                err.LayerName = layerName;
                err.ErrorOldOID = -1;
                err.ErrorFeatureOID = -1;
                err.ErrorDescription = strMsg;
                // A field-order mismatch is recorded at level Normal.
                this.ProcessErrorLevel(enumFeatureLevel.Normal);
                //添加结果到结果集
                results.Add(err);
            }
        }

        /// <summary>
        /// 清除不匹配的字段
        /// </summary>
        /// <param name="desFlds">目标数据集的图层</param>
        /// <param name="defaultFlds">阀值图层</param>
        /// <param name="missedFields">缺失字段</param>
        private void ClearUnMatchedFields(ref ArrayList desFlds, ref ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            //缺失图层的字段

            foreach (string missf in missedFields)
            {
                // The lists are changed in place, so the caller's instances see the removals;
                // ArrayList.Remove drops only the first matching entry.
                defaultFlds.Remove(missf);
            }

            //多余的字段
            foreach (string addf in AddedFields)
            {
                desFlds.Remove(addf);
            }
        }

        /// <summary>
        /// 获取字段数组的排列次序，拼接成字符串
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private string GetFieldsOrder(ArrayList fields)
        {
            // Joins the names with commas inside 【】, so A,B,C becomes 【A,B,C】; the last name is
            // appended separately so no trailing comma appears.
            StringBuilder strFields = new StringBuilder();
            strFields.Append("【");
            for (int i = 0; i < fields.Count - 1; i++)
            {
                strFields.Append(fields[i].ToString() + ",");
            }
            strFields.Append(fields[fields.Count - 1].ToString() + "】");
            return strFields.ToString();
        }

        #endregion
    }
}
