/*
 * Compares the schema of each feature class and table in the check model with the fields the model
 * prescribes. For each layer it collects actual and prescribed field names in upper case, reports
 * every prescribed field that is missing and every actual field that is not prescribed, then
 * checks the type of each field present on both sides. For feature classes only, an optional order
 * check removes the missing and extra names and compares what remains position by position.
 * Findings are schema-level CheckError entries with OIDs of -1, and progress advances one step per
 * class or table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Xml.Serialization;
using System.ComponentModel;
using Valralia.ADF.MIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 属性完整性
    /// </summary>
    [Serializable]
    public class PropertyIntegrality : StructRuleBase
    {
        #region 参数
        /// <summary>
        /// Backs IsCheckFieldOrder; it is false by default, so the order comparison is skipped
        /// unless configured.
        /// </summary>
        protected bool isCheckFieldOrder = false;

        [CategoryAttribute("参数"),
         DisplayName("是否检查字段顺序"),
         DescriptionAttribute("请设置是否检查字段顺序")]
        public bool IsCheckFieldOrder
        {
            get { return isCheckFieldOrder; }
            set { isCheckFieldOrder = value; }
        }
        #endregion

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public PropertyIntegrality()
            : base()
        {
            name = "ProIntegrality";
            aliasName = "属性完整性";
        }

        #region 覆盖重载函数
        /// <summary>
        /// 检查配置参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Adds no checks beyond those of the base rule.
            if (!base.CheckParaValid())
                return false;

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // A failed base Execute ends the check before any layer is read.
            if (!base.Execute())
            {
                return false;
            }

            ProgressEventArgs e = new ProgressEventArgs();
            // The progress total is classes plus tables, e.g. 3 classes and 2 tables give 5. The
            // counter advances only for layers that were opened, so a skipped layer leaves
            // progress short of the total.
            IList<CheckClass> classList = GetModelCheckClassList();
            IList<CheckTable> tableList = GetModelCheckTableList();
            int classCount = classList.Count;
            int tableCount = tableList.Count;
            e.Count = classCount + tableCount;
            int currObj = 0;
            foreach (CheckClass checkClass in classList)
            {
                // Null model entries are skipped without a log message.
                if (checkClass == null)
                    continue;
                string layerName = checkClass.Name;
                IFeatureClass pFeatCls = checkClass.GetSourceFeatureClass();
                // A layer missing from the data source is logged and skipped; no CheckError is
                // recorded for it.
                if (pFeatCls == null)
                {
                    AddLogMessage("* 质检数据源中不存在图层[" + checkClass.Name + "]!");
                    continue;
                }
                // Actual names are upper-cased so that comparisons with the model ignore case;
                // e.g. a source field Name and a model field NAME match.
                ArrayList desFlds = new ArrayList();
                IFields fields = pFeatCls.Fields;
                IField field = null;
                // Missing and extra names are gathered per layer for CheckFieldOrder; fresh lists
                // per layer keep one layer's names out of the next.
                List<string> missedFields = new List<string>();
                List<string> AddedFields = new List<string>();
                for (int i = 0; i < fields.FieldCount; i++)
                {
                    field = fields.get_Field(i);
                    desFlds.Add(field.Name.ToUpper());
                }

                ArrayList defaultFlds = new ArrayList();
                //查找规定的字段列表
                CheckField cField = null;
                // Prescribed names come from the model's CheckFields in their configured order,
                // which is the order the order check expects.
                for (int i = 0; i < checkClass.CheckFields.Count; i++)
                {
                    cField = checkClass.CheckFields[i];
                    defaultFlds.Add(cField.Name.ToUpper());
                }

                //查找缺失字段
                string fldName = "";
                for (int i = 0; i < defaultFlds.Count; i++)
                {
                    fldName = defaultFlds[i] as string;
                    // Contains compares strings by value, so a prescribed name listed twice in the
                    // model is reported twice if it is absent.
                    if (!desFlds.Contains(fldName))
                    {
                        missedFields.Add(fldName);
                        //添加检查结果
                        CheckError curEs = new CheckError();
                        curEs.Rule = this;
                        curEs.LayerName = layerName;
                        curEs.ErrorDescription = string.Format("字段{0}缺失", fldName);
                        curEs.FieldName = fldName;
                        // OIDs of -1 mark the error as belonging to the layer schema rather than
                        // to a feature.
                        curEs.ErrorOldOID = -1;
                        curEs.ErrorFeatureOID = -1;
                        results.Add(curEs);
                    }
                }

                //查找冗余的字段
                for (int i = 0; i < desFlds.Count; i++)
                {
                    // This reverse pass flags every source field that the model does not list,
                    // including the object ID or shape field when the model omits them.
                    fldName = desFlds[i] as string;
                    if (!defaultFlds.Contains(fldName))
                    {
                        AddedFields.Add(fldName);
                        CheckError curEs = new CheckError();
                        curEs.Rule = this;
                        curEs.LayerName = layerName;
                        curEs.ErrorDescription = string.Format("字段{0}冗余", fldName);
                        curEs.ErrorOldOID = -1;
                        curEs.ErrorFeatureOID = -1;
                        curEs.FieldName = fldName;
                        results.Add(curEs);
                    }
                }

                //检查字段类型
                for (int i = 0; i < checkClass.CheckFields.Count; i++)
                {
                    // Types are checked only for fields present in the source. The lookup uses the
                    // model's original spelling, and a -1 index skips the check.
                    cField = checkClass.CheckFields[i];
                    fldName = cField.Name;
                    if (desFlds.Contains(fldName.ToUpper()))
                    {
                        int index = fields.FindField(fldName);
                        if (index != -1)
                            CheckFieldIsRight(fields.get_Field(index), cField, layerName);
                    }
                }
                //检查字段顺序
                if (isCheckFieldOrder)
                {
                    // The missing and extra lists are passed along so that the order check
                    // compares only names both sides share.
                    CheckFieldOrder(layerName, desFlds, defaultFlds, missedFields, AddedFields);
                }
                // Progress advances after all checks for the layer, including the order check.
                currObj++;
                e.CurrentValue = currObj;
                InvokeProgress(e);
            }


            // Tables go through the same missing, redundant and type steps, but no order check is
            // made for them.
            foreach (CheckTable checkTable in tableList)
            {
                if (checkTable == null)
                    continue;
                string layerName = checkTable.Name;
                ITable pTable = checkTable.GetSourceTableClass();
                // Tables are opened through GetSourceTableClass; a missing table is logged with
                // the same message as a missing layer.
                if (pTable == null)
                {
                    AddLogMessage("* 质检数据源中不存在图层[" + layerName + "]!");
                    continue;
                }
                ArrayList desFlds = new ArrayList();
                IFields fields = pTable.Fields;
                IField field = null;
                List<string> missedFields = new List<string>();
                List<string> AddedFields = new List<string>();
                for (int i = 0; i < fields.FieldCount; i++)
                {
                    field = fields.get_Field(i);
                    desFlds.Add(field.Name.ToUpper());
                }

                ArrayList defaultFlds = new ArrayList();
                //查找规定的字段列表
                CheckField cField = null;
                for (int i = 0; i < checkTable.CheckFields.Count; i++)
                {
                    cField = checkTable.CheckFields[i];
                    defaultFlds.Add(cField.Name.ToUpper());
                }

                //查找缺失字段
                string fldName = "";
                for (int i = 0; i < defaultFlds.Count; i++)
                {
                    fldName = defaultFlds[i] as string;
                    if (!desFlds.Contains(fldName))
                    {
                        missedFields.Add(fldName);                        
                        //添加检查结果
                        CheckError curEs = new CheckError();
                        curEs.Rule = this;
                        curEs.LayerName = layerName;
                        curEs.ErrorDescription = string.Format("字段{0}缺失", fldName);
                        curEs.FieldName = fldName;
                        curEs.ErrorOldOID = -1;
                        curEs.ErrorFeatureOID = -1;
                        results.Add(curEs);
                    }
                }

                //查找冗余的字段
                for (int i = 0; i < desFlds.Count; i++)
                {
                    fldName = desFlds[i] as string;
                    if (!defaultFlds.Contains(fldName))
                    {
                        AddedFields.Add(fldName);
                        CheckError curEs = new CheckError();
                        curEs.Rule = this;
                        curEs.LayerName = layerName;
                        curEs.ErrorDescription = string.Format("字段{0}冗余", fldName);
                        curEs.ErrorOldOID = -1;
                        curEs.ErrorFeatureOID = -1;
                        curEs.FieldName = fldName;
                        results.Add(curEs);
                    }
                }

                //检查字段类型
                for (int i = 0; i < checkTable.CheckFields.Count; i++)
                {
                    cField = checkTable.CheckFields[i];
                    fldName = cField.Name;
                    if (desFlds.Contains(fldName.ToUpper()))
                    {
                        int index = fields.FindField(fldName);
                        if (index != -1)
                            CheckFieldIsRight(fields.get_Field(index), cField, layerName);
                    }
                }

                currObj++;
                e.CurrentValue = currObj;
                InvokeProgress(e);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 检查字段类型是否正确
        /// </summary>
        /// <param name="srcField">质检数据字段</param>
        /// <param name="tarField">标准字段</param>
        /// <param name="layerName">图层名</param>
        private void CheckFieldIsRight(IField srcField, CheckField tarField, string layerName)
        {
            // Maps each model field type to one geodatabase type and records a single error when
            // they differ, e.g. a model FieldTypeLong against an esriFieldTypeSmallInteger field.
            // A model type not listed here produces no error.
            string fldName = tarField.Name;
            if (tarField.FieldType == enumFieldType.FieldTDateTime)
            {
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDate)
                {
                    //添加检查结果
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeBlob)
            {
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeBlob)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeDouble)
            {
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDouble)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeFloat)
            {
                // FieldTypeFloat is matched against the single-precision geodatabase type.
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSingle)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeGeometry)
            {
                // Geometry fields are compared too, so a model that lists the shape field also has
                // that field's type checked.
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeGeometry)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeLong)
            {
                // FieldTypeLong corresponds to esriFieldTypeInteger, and FieldTypeShort below
                // corresponds to esriFieldTypeSmallInteger.
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeInteger)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeOID)
            {
                // The object ID field must have the OID type, not merely an integer type.
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeOID)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeShort)
            {
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSmallInteger)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeString)
            {
                if (srcField.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeString)
                {
                    CheckError curEs = new CheckError();
                    curEs.Rule = this;
                    curEs.LayerName = layerName;
                    curEs.ErrorDescription = string.Format("字段{0}类型与数据模型类型不一致！", tarField.Name);
                    curEs.ErrorOldOID = -1;
                    curEs.ErrorFeatureOID = -1;
                    curEs.FieldName = fldName;
                    results.Add(curEs);
                    return;
                }
            }
        }

        /// <summary>
        /// 检查字段顺序
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="desFlds"></param>
        /// <param name="defaultFlds"></param>
        /// <param name="missedFields"></param>
        /// <param name="AddedFields"></param>
        private void CheckFieldOrder(string layerName, ArrayList desFlds, ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            //先将缺失的字段和冗余的字段均清掉
            ClearUnMatchedFields(ref desFlds, ref defaultFlds, missedFields, AddedFields);

            // Example: a model of A,B,C against a source of B,A,D gives C as missing and D as
            // extra. A,B is then compared with B,A, position 0 differs, and one error lists both
            // orders.
            bool bMisOrdered = false;
            //开始从第一个字段进行顺序检查
            for (int i = 0; i < defaultFlds.Count; i++)
            {
                // An index past the end of the source list throws and is caught as a misorder, so
                // a source list left shorter than the model is reported instead of ending the
                // check.
                try
                {
                    if (defaultFlds[i].ToString().ToUpper() != desFlds[i].ToString().ToUpper())
                    {
                        bMisOrdered = true;
                        break;
                    }
                }
                catch (Exception)
                {
                    // The loop stops at the first mismatch, so at most one order error is raised
                    // per layer.
                    bMisOrdered = true;
                    break;
                }
            }
            // Both strings stay empty and nothing is recorded when every shared field is in place.
            string pStandardFields = string.Empty;
            string pCheckFields = string.Empty;
            if (bMisOrdered)
            {
                // Both lists are the cleared ones, so the message shows only the shared fields, in
                // their two orders.
                pStandardFields = GetFieldsOrder(defaultFlds);
                pCheckFields = GetFieldsOrder(desFlds);
                string strErrorDescription = string.Format("图层{0}的字段顺序{1}与规定的顺序{2}不一致！", layerName, pCheckFields, pStandardFields);
                // One layer-level error is added, with no field name set, unlike the per-field
                // errors.
                CheckError checkError = new CheckError();
                checkError.Rule = this;
                checkError.LayerName = layerName;
                checkError.ErrorOldOID = -1;
                checkError.ErrorFeatureOID = -1;
                checkError.ErrorDescription = strErrorDescription;
                results.Add(checkError);
            }
        }

        /// <summary>
        /// 清空不能匹配的字段
        /// </summary>
        /// <param name="desFlds"></param>
        /// <param name="defaultFlds"></param>
        /// <param name="missedFields"></param>
        /// <param name="AddedFields"></param>
        private void ClearUnMatchedFields(ref ArrayList desFlds, ref ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            // ArrayList.Remove drops only the first equal entry. Names match exactly because the
            // missing and extra names were taken from the same upper-cased lists. The lists are
            // changed in place, and Execute does not read them again afterwards.
            foreach (string missField in missedFields)
            {
                defaultFlds.Remove(missField);
            }
            foreach (string addField in AddedFields)
            {
                desFlds.Remove(addField);
            }
        }

        /// <summary>
        /// 获取字段顺序提示文字
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private string GetFieldsOrder(ArrayList fields)
        {
            // Builds a bracketed, comma-separated list, e.g. A and B give 【A,B】. The last item is
            // appended after the loop so that no trailing comma appears.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("【");
            for (int i = 0; i < fields.Count - 1; i++)
            {
                sb.Append(fields[i].ToString() + ",");
            }
            // The closing bracket is attached to the last element, so the list must hold at least
            // one entry.
            sb.Append(fields[fields.Count - 1].ToString() + "】");
            return sb.ToString();
        }        
    }
}
