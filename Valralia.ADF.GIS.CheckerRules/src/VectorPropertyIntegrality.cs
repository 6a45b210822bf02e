/*
 * Checks each imported layer's attribute fields against the standard field list held by its
 * CheckClass, and records missing fields, extra fields, type mismatches and, optionally, order
 * differences as CheckError entries in results. Execute first turns the ExceptFields selection
 * into upper-case "LAYER.FIELD" keys. For each layer it then builds two upper-case name lists, one
 * of the fields actually in the source feature class and one of the expected fields from
 * CheckFields, leaving out excluded keys and length/area fields. Missing and extra names come from
 * comparing those two lists, types are compared through CheckFieldIsRight, and CheckFieldOrder
 * reuses the lists together with the missing/extra results.
 */
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 图层属性字段完整性检查规则类
    /// </summary>
    [Serializable]
    public class VectorPropertyIntegrality : VectorStructRuleBase
    {
        #region 字段

        /// <summary>
        /// 是否检查字段顺序
        /// </summary>
        protected bool isCheckFieldOrder;
                
        /// <summary>
        /// 排除字段集合
        /// </summary>
        private CheckFields _exceptFields;

        /// <summary>
        /// 排除字段名集合
        /// </summary>
        [NonSerialized]
        private List<string> _exceptFieldNames;

        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化新的图层属性字段完整性检查规则实例
        /// </summary>
        public VectorPropertyIntegrality()
        {
            //设置规则的基本信息
            name = "VectorPropertyIntegrality";
            category = "空间属性数据标准符合性检查";
            aliasName = "图层属性字段的数量和属性字段名称、类型是否符合《调整版》的要求";
        }

        #endregion

        #region 属性

        /// <summary>
        /// 获取或设置是否检查字段顺序
        /// </summary>
        [DisplayName("是否检查字段顺序"), Category("参数"), Description("请设置是否检查字段顺序")]
        public bool IsCheckFieldOrder
        {
            get { return isCheckFieldOrder; }
            set { isCheckFieldOrder = value; }
        }
    
        /// <summary>
        /// 获取或设置排除字段
        /// </summary>
        [Category("参数")]
        [Description("用来设置图层中允许没有的属性字段，勾选方式，可多选。")]
        [DisplayName("排除字段")]
        public CheckFields ExceptFields
        {
            // May be null; Execute replaces a null value with an empty CheckFields before building
            // the exclusion keys.
            get { return _exceptFields; }
            set { _exceptFields = value; }
        }
        
        #endregion
        
        #region 公共函数

        /// <summary>
        /// 执行前的参数验证，返回是否验证通过。
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // The base checks run first, so a base failure returns false before the layer count is
            // looked at.
            if (!base.CheckParaValid())
            {
                return false;
            }

            //如果没有导入任何图层则拒绝执行,以避免当前规则自己关闭工作空间
            if (this.GetValidCheckClassCount() == 0)
            {
                this.AddLogMessage("没有导入任何图层，执行失败");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查规则
        /// </summary>
        /// <returns> 返回是否成功 </returns>
        public override bool Execute()
        {
            // Nothing is reported or added to results when the base execution fails.
            if (!base.Execute()) return false;

            ProgressEventArgs progress = new ProgressEventArgs();
            IList<CheckClass> checkClassList = GetModelCheckClassList();
            int nCount = checkClassList.Count;
            // Count includes every entry in the list, but skipped layers never reach the increment
            // at the end of the loop, so CurrentValue can finish below Count.
            progress.Count = nCount;
            int nCurNum = 0;

            //格式化排除字段名信息
            _exceptFieldNames = new List<string>();
            if (_exceptFields == null) _exceptFields = new CheckFields();
            for (int i = 0; i < _exceptFields.Fields.Count; i++)
            {
                CheckField field = _exceptFields[i];
                // Keys are "CLASSNAME.FIELDNAME" in upper case, e.g. layer "Dltb" with field "Bz"
                // gives "DLTB.BZ". Lookups below upper-case their own keys the same way, so
                // matching ignores case.
                string fname = field.CheckClassName.ToUpper() + "." + field.Name.ToUpper();
                // Duplicate selections collapse to one key.
                if (!_exceptFieldNames.Contains(fname)) _exceptFieldNames.Add(fname);
            }

            foreach (CheckClass checkClass in checkClassList)
            {
                //不处理空图层
                if (checkClass == null || checkClass.Name.ToUpper() == "DLTBGJ" || checkClass.Name.ToUpper() == "GHJBNTTZ" || checkClass.Name.ToUpper() == "XZQGJ" || checkClass.Name.ToUpper() == "JBNTXZDJB") continue;

                string name = checkClass.Name;

                IFeatureClass pFeaClass = checkClass.GetSourceFeatureClass();
                // A layer whose source feature class cannot be obtained is skipped silently, with
                // no error record and no progress update.
                if (pFeaClass == null)
                {
                    continue;
                }

                //获取数据库要素类的字段集
                ArrayList desFlds = new ArrayList();
                IFields pDBFeatureFields = pFeaClass.Fields;
                IField field = null;
                //存储多余字段
                List<String> AddField = new List<String>();
                //存储缺失的字段
                List<String> MissField = new List<String>();

                for (int j = 0; j < pDBFeatureFields.FieldCount; j++)
                {
                    field = pDBFeatureFields.get_Field(j);
                    // The feature class's own length and area fields are left out by comparing
                    // field objects, so they never count as extra fields whatever they are named.
                    if (field != pFeaClass.LengthField && field !=pFeaClass.AreaField)
                    {
                        // The exclusion key for an actual field uses the layer's Name, while the
                        // key for a standard field below uses that field's CheckClassName.
                        string fieldname = checkClass.Name + "." + field.Name;
                        // Names are stored in upper case so the Contains calls below, which are
                        // case-sensitive, match regardless of how the database spells them.
                        if (!_exceptFieldNames.Contains(fieldname.ToUpper())) desFlds.Add(field.Name.ToUpper());
                    }
                }

                //获取默认要素类的字段
                ArrayList defaultFlds = new ArrayList();
                // This list keeps every standard field, including SHAPE_LENGTH and SHAPE_AREA; the
                // type check below walks it rather than defaultFlds.
                List<CheckField> pDefaultFeatureFields = checkClass.CheckFields;

                for (int k = 0; k < checkClass.CheckFields.Count; k++)
                {
                    CheckField pDefaultField = checkClass.CheckFields[k];
                    // Standard length/area fields are dropped by name, matching the way the actual
                    // length/area fields were dropped above.
                    if ((pDefaultField.Name.ToUpper() != "SHAPE_LENGTH") && (pDefaultField.Name.ToUpper() != "SHAPE_AREA"))
                    {
                        string fieldname = pDefaultField.CheckClassName + "." + pDefaultField.Name;
                        if (!_exceptFieldNames.Contains(fieldname.ToUpper())) defaultFlds.Add(pDefaultField.Name.ToUpper());
                    }
                }

                //查找当前数据集中缺失的字段，记录检查结果
                string fieldName = "";
                // A standard name that is not among the actual names gives one "missing" error.
                // Its name is also kept in MissField so the order check can drop it.
                for (int i = 0; i < defaultFlds.Count; i++)
                {
                    fieldName = defaultFlds[i] as string;
                    if (!desFlds.Contains(fieldName))
                    {
                        MissField.Add(fieldName);
                        //出检查错误点
                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.LayerName = name;
                        // The description pairs the translated layer and field names with the raw
                        // upper-case names.
                        error.ErrorDescription = String.Format("{0}({1})图层字段{2}({3})缺失",
                            TranslateLayerName(name), name,
                            TranslateFieldName(fieldName), fieldName);
                        error.FieldName = fieldName;

                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        results.Add(error);
                    }
                }

                //查找当前数据集中多余的字段，记录检查结果
                for (int i = 0; i < desFlds.Count; i++)
                {
                    fieldName = desFlds[i] as string;
                    if (!defaultFlds.Contains(fieldName))
                    {
                        AddField.Add(fieldName);
                        //出检查错误点 
                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.LayerName = name;
                        error.ErrorDescription = String.Format("{0}({1})图层字段{2}冗余",
                            TranslateLayerName(name), name,fieldName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        error.FieldName = fieldName;

                        results.Add(error);
                    }
                }

                #region 检查字段所属的数据类型是否一致

                // Any exception in the type loop is logged and ends type checking for this layer
                // only; the order check and the progress update still run.
                try
                {
                    //对存在的字段检查数据类型是否一致
                    for (int i = 0; i < pDefaultFeatureFields.Count; i++)
                    {
                        CheckField tarField = pDefaultFeatureFields[i];
                        string fieldname = tarField.CheckClassName + "." + tarField.Name;
                        // Excluded fields are skipped here too, using the same key form as
                        // defaultFlds.
                        if (_exceptFieldNames.Contains(fieldname.ToUpper())) continue;
                        fieldName = tarField.Name; 
                        // Only fields present in the actual list are type-checked, so missing
                        // fields, and standard length/area names that match the feature class's
                        // own length/area fields, are not reported twice.
                        if (!desFlds.Contains(fieldName.ToUpper())) continue;
                        // FindField gets the name as written in the standard, not the upper-cased
                        // form; an index of -1 skips the field.
                        int srcFldIdx = pDBFeatureFields.FindField(fieldName);
                        if (srcFldIdx != -1)
                        {
                            IField srcField = pDBFeatureFields.get_Field(srcFldIdx);

                            //检测是否一致,并记录结果检查结果
                            CheckFieldIsRight(srcField, tarField, name);
                        }
                    } 
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                }
               
 
                #endregion

                #region 检查字段顺序是否一致

                // The order check is opt-in through IsCheckFieldOrder. Note that it changes
                // desFlds and defaultFlds in place, so it must stay the last use of those lists.
                if (isCheckFieldOrder)
                {
                    CheckFieldOrder(name, desFlds, defaultFlds, MissField, AddField);
                }
                #endregion

                // Progress is raised once per processed layer, after all of its checks.
                nCurNum = nCurNum + 1;
                progress.CurrentValue = nCurNum;
                InvokeProgress(progress);
            }

            return true;
        }

        /// <summary>
        /// 获取规则描述的Html内容
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            // Uses the base class's table of all layers with no rule-specific content.
            return base.GetAllLayerHtmlTable();
        }

        /// <summary>
        /// 检查源字段和目标字段的类型是否一致，不一致时记录检查结果。
        /// </summary>
        /// <param name="srcField">数据集中的字段对象指针</param>
        /// <param name="tarField">《标准》中的字段对象指针</param>
        /// <param name="layerName">图层名称</param>
        private void CheckFieldIsRight(IField srcField, CheckField tarField, string layerName)
        {
            string fieldName = tarField.Name;

            // The message uses the standard's alias and name, not the actual field's name.
            string msg = String.Format("{0}({1})图层{2}({3})字段类型与《标准》不一致", 
                TranslateLayerName(layerName), layerName,
                tarField.AliasName, tarField.Name);

            // Each branch below checks one expected type and returns, so only one branch applies.
            // An expected type not listed here produces no error.
            if (tarField.FieldType == enumFieldType.FieldTDateTime)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeDate)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                   
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    // Each type mismatch calls ProcessErrorLevel with Normal before the error is
                    // added.
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeBlob)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeBlob)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeDouble)
            {
                // Double and Single are each accepted for either floating-point standard type, so
                // a Single column passes a Double requirement and the reverse.
                if (srcField.Type != esriFieldType.esriFieldTypeDouble && srcField.Type != esriFieldType.esriFieldTypeSingle)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                   
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeFloat)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeSingle && srcField.Type != esriFieldType.esriFieldTypeDouble)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                  
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeGeometry)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeGeometry)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                   
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeLong)
            {
                // Long and Short likewise each accept both Integer and SmallInteger, so width
                // differences between integer columns are never reported.
                if (srcField.Type != esriFieldType.esriFieldTypeInteger && srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                   
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeOID)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeOID)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                   
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeShort)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeInteger && srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                 
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
                return;
            }

            if (tarField.FieldType == enumFieldType.FieldTypeString)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeString)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = msg;
                   
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    ProcessErrorLevel(enumFeatureLevel.Normal);
                    results.Add(error);
                }
            }
        }

        /// <summary>
        /// 当前检出字段顺序与规定顺序不一致情况，对用户有提示要怎样修改数据
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="desFlds"></param>
        /// <param name="defaultFlds"></param>
        /// <param name="missedFields"></param>
        /// <param name="AddedFields"></param>
        private void CheckFieldOrder(string layerName, ArrayList desFlds, ArrayList defaultFlds,List<string> missedFields ,List<string> AddedFields)
        {
            // Missing names are removed from the standard list and extra names from the actual
            // list, leaving the fields both share in their original order. Because ArrayList is a
            // reference type, the caller's lists are changed too.
            ClearUnMatchedFields(ref  desFlds, ref  defaultFlds, missedFields, AddedFields);
            bool differ = false;
            // 比较两个数组中的field名称是否相同
            string stdOrder = string.Empty;
            string curOrder = string.Empty;
            // Compares the two lists position by position over the standard list's length. With
            // standard [A,B,C] and actual [B,A,C,X], X is removed first, and then A against B
            // already differs at index 0.
            for (int i = 0; i < defaultFlds.Count; i++)
            {
                try
                {
                    // If the actual list is shorter, indexing past its end throws, and the catch
                    // below treats that as an order difference.
                    if (defaultFlds[i].ToString().ToUpper() != desFlds[i].ToString().ToUpper())
                    {
                        differ = true;
                        break;
                    }
                }
                catch (Exception)
                {
                    differ = true;
                    break;
                }
            }
            // 添加记录到resultPoints中
            if (differ)
            {
                // differ can only be true after at least one comparison, so defaultFlds holds one
                // or more names at this point.
                stdOrder = GetFieldsOrder(defaultFlds);
                curOrder = GetFieldsOrder(desFlds);
                string msg = string.Format( "图层{0}的字段顺序{1}与规定的顺序{2}不一致！",layerName, curOrder, stdOrder);

                CheckError error = new CheckError();
                error.Rule = this;
                error.LayerName = layerName;
                error.ErrorOldOID = -1;
                error.ErrorFeatureOID = -1;
                error.ErrorDescription = msg;
                ProcessErrorLevel(enumFeatureLevel.Normal);
                results.Add(error);
            }
        }        

        /// <summary>
        ///  提取少字段和多字段之后的字段顺序进行比较，
        /// </summary>
        /// <param name="desFlds"></param>
        /// <param name="defaultFlds"></param>
        /// <param name="missedFields"></param>
        /// <param name="AddedFields"></param>
        private void ClearUnMatchedFields(ref ArrayList desFlds, ref ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            foreach (string field in missedFields)
            {
                // ArrayList.Remove drops only the first matching entry, so a name listed twice in
                // the standard keeps its second copy.
                defaultFlds.Remove(field);
            }
            foreach (string field in AddedFields)
            {
                desFlds.Remove(field);
            }
        }

        /// <summary>
        /// 获取字段名顺序的字符串表示
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private string GetFieldsOrder(ArrayList fields)
        {
            // Builds "【A,B,C】": every item except the last is followed by a comma, and the last
            // one closes the bracket.
            StringBuilder sb = new StringBuilder();
            sb.Append("【");
            for (int i = 0; i < fields.Count - 1; i++)
            {
                sb.Append(fields[i].ToString() + ",");
            }
            // The last item is read at index Count - 1, so the list must not be empty when this
            // runs.
            sb.Append(fields[fields.Count - 1].ToString() + "】");
            return sb.ToString();
        }
        #endregion
    }
}
