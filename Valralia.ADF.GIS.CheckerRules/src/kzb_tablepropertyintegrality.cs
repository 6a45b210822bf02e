/*
 * Compares the field schema of each extension table in the check model with the table opened from
 * the data. It records a table-level error for each field the data lacks, each extra field it has,
 * each field whose type does not fit the model type, and, when enabled, a differing field order.
 * Fields listed in ExceptFields are left out of both sides, keyed as upper-case "table.field"
 * strings rebuilt at the start of each Execute. Names are compared upper-cased throughout.
 * TDLYZYTKZBB and JBNTXZDJB are skipped in parameter checking, execution and the HTML summary
 * alike.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using ESRI.ArcGIS.ADF.COMSupport;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;

using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerRules;
namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查《调整版》标准中图层属性表字段的数量、名称、顺序和类型等与《标准》不符的错误
    /// </summary>
    /// 
    [Serializable]
    public class KZB_TablePropertyIntegrality : VectorStructRuleBase
    {
        #region 成员参数

        /// <summary>
        /// Serialized with the rule and false by default, so field order is compared only when a
        /// user turns it on.
        /// </summary>
        protected bool isCheckFieldOrder=false;

        //排除字段
        CheckFields _exceptFields = null;
        //这里只要字段名称不要所属的类
        [NonSerialized]
        List<string> _exceptFieldNames = null;
        #endregion

        #region 构造函数
        public KZB_TablePropertyIntegrality()
        {
            this.name = "KZB_TablePropertyIntegrality";
            this.aliasName = "扩展表字段的数量和字段名称、类型是否符合《调整版》的要求";
            this.category = "空间属性数据标准符合性检查";
            this.helpString = "检查扩展表字段的数量和字段名称、类型是否符合《调整版》的要求";
        }
        #endregion

        #region 公有属性
        [Description("请设置是否检查字段顺序"), DisplayName("是否检查字段顺序"), Category("参数")]
       public  bool IsCheckFieldOrder { get { return isCheckFieldOrder; } set { isCheckFieldOrder = value; } }

        [DisplayName("排除字段"), Category("参数")]
      [Description("用来设置图层中允许没有的属性字段，勾选方式，可多选。")]
       
       public CheckFields ExceptFields
       {
           get { return _exceptFields; }
           set { _exceptFields = value; }
       }
        #endregion
        #region 成员方法：参数检查
        /// <summary>
        /// 检查本规则中的参数项的有效性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Counts tables that cannot be checked: null entries, the two skipped tables, and
            // tables whose source cannot be opened. Parameters are rejected only when every table
            // falls into these groups, and an empty model list also counts (0 == 0). Example: with
            // three model tables, where one is TDLYZYTKZBB and one fails to open, the count is 2
            // of 3, so the check passes.
            IList<CheckTable> lstCheckTables = GetModelCheckTableList();
            int nModelTableCount = 0;
            //所有的图层均不能打开：不进行检查处理
            ITable pTable = null;
            foreach (CheckTable checkTable in lstCheckTables)
            {
                if (checkTable == null)
                {
                    nModelTableCount++;
                    continue;
                }

                //这里不检查基本农田保护相关的两个图层
                if (checkTable.Name.ToUpper() == "TDLYZYTKZBB" || checkTable.Name.ToUpper() == "JBNTXZDJB")
                {
                    nModelTableCount++;
                    continue;
                }

                pTable = checkTable.GetSourceTableClass();
                if (pTable == null)
                {
                    nModelTableCount++;
                }
            }
            if (nModelTableCount == lstCheckTables.Count)
            {
                this.AddLogMessage("待检数据中没有基本农田保护片块责任扩展表或者扩展表名称错误");
                return false;
            }
            return true;
        }
        #endregion
        #region 成员方法：错误检查处理
        /// <summary>
        /// For each usable model table, builds two upper-cased name lists with excluded fields
        /// removed: srcFieldList from the opened table and tarFieldList from the model. Names found
        /// in one list but not the other are reported. Type checks then run on fields present in
        /// both, and the order check, if enabled, uses the missing and added lists collected along
        /// the way. Any exception is logged and returns false; errors already added to results stay
        /// there.
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            ProgressEventArgs progress = new ProgressEventArgs();
            IList<CheckTable> lstModelCheckTables = GetModelCheckTableList();
            int nModelCount = lstModelCheckTables.Count;
            // Count covers every model table, but skipped tables do not advance nProcessCount, so
            // CurrentValue can end below Count.
            progress.Count = nModelCount;
            int nProcessCount = 0;

            //创建异常字段列表
            _exceptFieldNames = new List<string>();
            if (_exceptFields == null)
            {
                _exceptFields = new CheckFields();
            }

            // Each key is CheckClassName and Name, upper-cased and joined by a dot, added only
            // once. Example: class "kzb" with field "Bz" gives "KZB.BZ".
            for (int i = 0; i < _exceptFields.Fields.Count; i++)
            {
                CheckField pField = _exceptFields[i];
                string strValue = pField.CheckClassName.ToUpper() + "." + pField.Name.ToUpper();
                if (!_exceptFieldNames.Contains(strValue))
                {
                    _exceptFieldNames.Add(strValue);
                }
            }

            try
            {
                foreach (var pCheckTable in lstModelCheckTables)//模型里的表
                {
                    if (pCheckTable == null)
                    {
                        continue;
                    }

                    //这里不检查基本农田保护相关的两个图层
                    if (pCheckTable.Name.ToUpper() == "TDLYZYTKZBB" || pCheckTable.Name.ToUpper() == "JBNTXZDJB")
                    {
                        continue;
                    }

                    string modelTableName = pCheckTable.Name;
                    // A table whose source cannot be opened is skipped here without an error;
                    // CheckParaValid fails only when no table can be opened.
                    ITable pTable = pCheckTable.GetSourceTableClass();
                    if (pTable == null)
                    {
                        continue;
                    }

                    //表里去掉异常字段的所有字段
                    ArrayList srcFieldList = new ArrayList();
                    IFields pSrcFields = pTable.Fields;
                    IField pField = null;
                    #region 设计的逻辑比较复杂：把表的字段进行判断是不是排除字段
                    for (int i = 0; i < pSrcFields.FieldCount; i++)
                    {
                        pField = pSrcFields.get_Field(i);
                        // For source fields the key uses the opened dataset's name and is
                        // upper-cased before lookup. An excluded field therefore matches only when
                        // its CheckClassName equals that dataset name apart from case. Only the
                        // bare upper-cased field name enters srcFieldList.
                        string strValue = ((IDataset)pTable).Name + "." + pField.Name;
                        if (!_exceptFieldNames.Contains(strValue.ToUpper()))
                        {
                            srcFieldList.Add(pField.Name.ToUpper());
                        }
                    #endregion
                    }
                    List<string> missedFields = new List<string>();
                    List<string> addedFields = new List<string>();

                    //模型表里所有的字段
                    ArrayList tarFieldList = new ArrayList();
                    foreach (var pCheckField in pCheckTable.CheckFields) //模型里的字段
                    {
                        // Model fields are keyed by their own CheckClassName. An excluded field is
                        // thus removed from both lists and is reported neither as missing nor as
                        // redundant.
                        string strValue = pCheckField.CheckClassName + "." + pCheckField.Name;
                        if (!_exceptFieldNames.Contains(strValue.ToUpper()))
                        {
                            tarFieldList.Add(pCheckField.Name.ToUpper());
                        }
                    }

                    string strName = "";
                    //表中缺陷的字段
                    for (int i = 0; i < tarFieldList.Count; i++)
                    {
                        strName = tarFieldList[i] as string;
                        // Missing means present in the model list but absent from the source list.
                        // Both lists hold upper-case names, so "bz" in the table and "BZ" in the
                        // model count as the same field.
                        if (!srcFieldList.Contains(strName))
                        {
                            missedFields.Add(strName);
                            CheckError pCheckError = new CheckError();
                            pCheckError.Rule = this;
                            pCheckError.LayerName = modelTableName;
                            
                            // Table and field appear both translated and raw; the field name here
                            // is the upper-cased model name.
                            pCheckError.ErrorDescription = string.Format("扩展表{0}({1}){2}({3})字段缺失",
                                TranslateLayerName(modelTableName), modelTableName,
                                TranslateFieldName(strName), strName);
                            pCheckError.FieldName = strName;
                            // The error concerns the table schema, not a row, so both object ids
                            // are set to -1.
                            pCheckError.ErrorOldOID = -1;
                            pCheckError.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Important);
                            results.Add(pCheckError);//add
                        }
                    }
                    //表中冗余的字段
                    for (int i = 0; i < srcFieldList.Count; i++)
                    {
                        strName = srcFieldList[i] as string;
                        // Redundant fields are source names absent from the model. The message
                        // shows only the raw name, because the model has no entry to translate.
                        if (!tarFieldList.Contains(strName))
                        {
                            addedFields.Add(strName);
                            CheckError pCheckError = new CheckError();
                            pCheckError.Rule = this;
                            pCheckError.LayerName = modelTableName;
                            pCheckError.ErrorDescription = string.Format("扩展表{0}({1})字段{2}冗余",
                                TranslateLayerName(modelTableName), modelTableName,
                                strName);
                            pCheckError.ErrorOldOID = -1;
                            pCheckError.ErrorFeatureOID = -1;
                            pCheckError.FieldName = strName;
                            ProcessErrorLevel(enumFeatureLevel.Important);
                            results.Add(pCheckError);//add
                        }
                    }

                    // Type checks walk the model's own field list, so each model field is matched
                    // once. Excluded fields are skipped, and so are fields missing from the table,
                    // which were already reported above.
                    for (int i = 0; i < pCheckTable.CheckFields.Count; i++)
                    {
                        CheckField tarField = pCheckTable.CheckFields[i];
                        string strValue = tarField.CheckClassName + "." + tarField.Name;
                        if (!_exceptFieldNames.Contains(strValue.ToUpper()))
                        {
                            strName = tarField.Name;
                            if (srcFieldList.Contains(strName.ToUpper()))//表中字段在模型中找到，则对字段类型一致性进行检查
                            {
                                // FindField receives the model's spelling of the name; an index of
                                // -1 skips the type check without an error.
                                int index = pSrcFields.FindField(strName);
                                if (index != -1)
                                {
                                    CheckFieldIsRight(pSrcFields.get_Field(index), tarField, modelTableName);
                                }
                            }
                        }
                    }
                    if (isCheckFieldOrder)
                    {
                        // Passes the lists built above. CheckFieldOrder removes entries from them
                        // in place, and they are not read again for this table.
                        CheckFieldOrder(modelTableName, srcFieldList, tarFieldList, missedFields, addedFields);
                    }
                    nProcessCount++;
                    progress.CurrentValue = nProcessCount;
                    InvokeProgress(progress);
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lists each distinct table that owns at least one excluded field: one row per table, with
        /// a running number from 1, its name and its alias. The field names themselves are not
        /// listed. Returns an empty string when no exclusions are set, and also when an exception
        /// is logged, because the HTML is appended only as the last step.
        /// </summary>
        public override string GetHtmlContent()
        {
            if (_exceptFields == null)
            {
                return string.Empty;
            }
            StringBuilder exceptFieldHtml = new StringBuilder();

            try
            {
                    DataTable table = new DataTable();
                    DataRow dr = null;
                    table.Columns.Add("序号", Type.GetType("System.String"));
                    table.Columns.Add("要素名称", Type.GetType("System.String"));
                    table.Columns.Add("属性表名", Type.GetType("System.String"));
                    int nIndex = 1;
                    List<CheckTable> lstCheckTable = new List<CheckTable>();
                    for (int i = 0; i < _exceptFields.Fields.Count; i++)
                    {
                        CheckField chkField = _exceptFields.Fields[i] as CheckField;
                        //这里不检查基本农田保护相关的两个图层
                        if (chkField.CheckTable.Name.ToUpper() == "TDLYZYTKZBB" || chkField.CheckTable.Name.ToUpper() == "JBNTXZDJB")
                        {
                            continue;
                        }

                        // Distinct tables are tracked with List.Contains on CheckTable, so only
                        // the first excluded field of a table adds a row.
                        if (!lstCheckTable.Contains(chkField.CheckTable))
                        {
                            lstCheckTable.Add(chkField.CheckTable);
                            dr = table.NewRow();
                            dr["序号"] = nIndex;
                            dr["要素名称"] = chkField.CheckTable.Name;
                            dr["属性表名"] = chkField.CheckTable.AliasName;
                            table.Rows.Add(dr);
                            nIndex++;

                        }
                    }
                    exceptFieldHtml.Append(DataTableToHtmlTable(table));
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }

            return exceptFieldHtml.ToString();
        }

        #endregion

        #region 属性检查处理

        /// <summary>
        /// Maps each model type to the source types it accepts. Date, blob, geometry, OID and
        /// string need the exact type. Double and float each accept Double or Single, and long and
        /// short each accept Integer or SmallInteger. A model type outside these branches is never
        /// reported, and at most one error is added per field.
        /// </summary>
        private void CheckFieldIsRight(IField srcField, CheckField tarField, string layerName)
        {
            string curFieldName = tarField.Name;
            // The message uses the model field's alias and name, not the source field's.
            string errorInfo = string.Format("扩展表{0}({1})字段{2}({3})类型与《标准》不一致",
                TranslateLayerName(layerName), layerName,
                tarField.AliasName, tarField.Name);
            if (tarField.FieldType == enumFieldType.FieldTDateTime)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeDate)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeBlob)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeBlob)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeDouble)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeDouble && srcField.Type != esriFieldType.esriFieldTypeSingle)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeFloat)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeSingle && srcField.Type != esriFieldType.esriFieldTypeDouble)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeGeometry)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeGeometry)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeLong)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeInteger && srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeOID)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeOID)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeShort)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeInteger && srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeString)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeString)
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.LayerName = layerName;
                    err.ErrorDescription = errorInfo;
                    err.ErrorOldOID = -1;
                    err.ErrorFeatureOID = -1;
                    err.FieldName = curFieldName;
                    ProcessErrorLevel(enumFeatureLevel.Important);
                    results.Add(err);//add
                    return;
                }
            }
        }
        #endregion
        #region 字段顺序检查
        /// <summary>
        /// After fields already reported as missing or added are removed, both lists hold the
        /// fields common to table and model, so a mismatch at any position means the order differs.
        /// Example: model A,B,C against table B,A,C differs at index 0 and yields one error showing
        /// 【B,A,C】 and 【A,B,C】. Only one error is added per table, however many positions differ.
        /// </summary>
        private void CheckFieldOrder(string layerName, ArrayList desFlds, ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {


            ClearUnMatchedFields(ref desFlds, ref defaultFlds, missedFields, AddedFields);

            bool fieldsOrderDifferent = false;
            string desFldsOrderStr = string.Empty;
            string defaultFldsOrderStr = string.Empty;

            for (int i = 0; i < defaultFlds.Count; i++)
            {
                try
                {
                    // If desFlds is shorter, indexing past its end throws, and the catch treats
                    // that as a different order.
                    if (defaultFlds[i].ToString().ToUpper() != desFlds[i].ToString().ToUpper())
                    {
                        fieldsOrderDifferent = true;
                        break;
                    }
                }
                catch (System.Exception e)
                {
                    fieldsOrderDifferent = true;
                    break;
                }


            }
            if (fieldsOrderDifferent)
            {
                defaultFldsOrderStr = GetFieldsOrder(defaultFlds);
                desFldsOrderStr = GetFieldsOrder(desFlds);
                string strError = string.Format("扩展表{0}的字段顺序{1}与规定的顺序{2}不一致！", layerName, desFldsOrderStr, defaultFldsOrderStr);
                CheckError pCheckError = new CheckError();
                pCheckError.Rule = this;
                pCheckError.LayerName = layerName;
                pCheckError.ErrorOldOID = -1;
                pCheckError.ErrorFeatureOID = -1;
                pCheckError.ErrorDescription = strError;
                this.ProcessErrorLevel(enumFeatureLevel.Important);
                this.results.Add(pCheckError);
            }

        }

        /// <summary>
        /// ArrayList.Remove drops only the first equal entry, so a name that appears twice in a
        /// list keeps its second copy. Both lists are changed in place.
        /// </summary>
        private void ClearUnMatchedFields(ref ArrayList desFlds, ref ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            foreach (string str in missedFields)
            {
                defaultFlds.Remove(str);
            }

            foreach (string str in AddedFields)
            {
                desFlds.Remove(str);
            }
        }

        /// <summary>
        /// Joins the names with commas inside 【 and 】; for example, A, B, C becomes 【A,B,C】.
        /// </summary>
        private string GetFieldsOrder(ArrayList fields)
        {
            StringBuilder order = new StringBuilder();
            order.Append("【");
            for (int i = 0; i < fields.Count - 1; i++)
            {
                order.Append(fields[i].ToString() + ",");
            }

            order.Append(fields[fields.Count - 1].ToString() + "】");
            return order.ToString();
        }
        #endregion
    }
}
