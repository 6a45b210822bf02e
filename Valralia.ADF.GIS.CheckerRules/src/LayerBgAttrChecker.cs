/*
 * Compares, for each row of a reference table, a recorded area with the sum of an area field over
 * polygon features whose code starts with the same 16-character key. It then reports feature keys
 * that have no row in the table. CheckParaValid resolves the feature class, the table and their
 * fields into non-serialized fields, and Execute and CheckTBNotInTable read those fields, so
 * validation must run on the same instance before execution. Execute records every key it compared
 * in a list and passes it to CheckTBNotInTable, which skips those keys. Both passes add CheckError
 * entries with both OIDs set to -1.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查图层内的属性是否等于图层内某指定字段面积的统计值 。
    /// </summary>
    [Serializable]
    public class LayerBgAttrChecker : RuleBase
    {
        /// <summary>
        /// Table field whose value's first 16 characters form each row's key; rows with a shorter
        /// value are ignored.
        /// </summary>
        const string CONST_BHPKBH = "BHPKBH";
        /// <summary>
        /// Feature-class field matched against that key by prefix in Execute, and grouped on its
        /// first 16 characters in the reverse pass.
        /// </summary>
        const string CONST_JBNTTBBH = "JBNTTBBH";
        /// <summary>
        /// These resolved objects are set only by CheckParaValid and are not serialized, so they
        /// stay null after deserialization until validation runs again.
        /// </summary>
        [NonSerialized]
        ITable checkTB;
        [NonSerialized]
        IField checkTBField;
        [NonSerialized]
        IFeatureClass checkFC;
        [NonSerialized]
        IField checkFCField;
        CheckField _checkFCField;
        CheckField _checkTbField;
        /// <summary>
        /// Absolute difference at or above which a mismatch is reported; in the reverse pass, also
        /// the smallest per-key sum that is reported.
        /// </summary>
        double _tolerence;
        public LayerBgAttrChecker()
        {
            this.name = "LayerBgAttrChecker";
            this.aliasName = "基本农田现状登记表和基本农田保护图斑图层统计结果是否一致";
            this.category = "图数一致性检查";
            this.helpString = "此规则用于检查基本农田现状登记表中记录的基本农田面积是否和基本农田保护图斑层中基本农田面积之和是否一致";
        }


        [Description("检查图层及字段")]
        [DisplayName("检查图层及字段")]
        [Category("参数")]
        public CheckField SrcCheckField
        {
            get { return _checkFCField; }
            set
            {
                _checkFCField = value;
            }
        }

        [DisplayName("参考表格及字段")]
        [Description("参考表格及字段")]
        [Category("参数")]
        public CheckField RefCheckField
        {
            get { return _checkTbField; }
            set
            {
                _checkTbField = value;
            }
        }

        [Description("容差")]
        [Category("参数")]
        [DisplayName("容差")]
        public double Tolerence
        {
            get { return _tolerence; }
            set
            {
                _tolerence = value;
            }
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;

            // An empty name counts as unset, the same as null.
            if (_checkFCField == null || _checkFCField.Name == "")
            {
                base.AddLogMessage("检查图层及字段未设置！");
                return false;
            }
            checkFC = _checkFCField.GetSourceFeatureClass();
            if (checkFC == null)
            {
                base.AddLogMessage("检查图层不存在！");
                return false;
            }
            if (checkFC.ShapeType != esriGeometryType.esriGeometryPolygon)
            {
                base.AddLogMessage("检查图层必须为面层！");
                return false;
            }
            checkFCField = _checkFCField.GetSourceField();
            if (checkFCField == null)
            {
                base.AddLogMessage("检查字段不存在！");
                return false;
            }


            if (_checkTbField == null || _checkTbField.Name == "")
            {
                base.AddLogMessage("土地利用主要调控指标表未设置！");
                return false;
            }
            checkTB = _checkTbField.GetSourceTable();

            if (checkTB == null)
            {
                base.AddLogMessage("土地利用主要调控指标表不存在或者表名称错误");
                return false;
            }
            checkTBField = _checkTbField.GetSourceTableField();
            if (checkTBField == null)
            {
                base.AddLogMessage("土地利用主要调控指标表不存在或者表名称错误");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            try
            {
                base.Execute();

                //检查记录的合理性
                int tbIndexBHCZ = checkTB.FindField(checkTBField.Name);
                // The prefix field is checked once here, while the table's key field is looked up
                // per row further down.
                int pIndexTTBH = checkFC.Fields.FindField(CONST_JBNTTBBH);

                if (pIndexTTBH < 0)
                {
                    base.AddLogMessage(string.Format("缺少字段{0}", CONST_JBNTTBBH));
                    return false;
                }

                List<string> IDsChecked = new List<string>();

                ICursor rowCursor = checkTB.Search(null, false);
                IRow pRow = null;
                while ((pRow = rowCursor.NextRow()) != null)
                {
                    // Looked up on every row; if the table lacks the field, the first row ends
                    // Execute with false.
                    int pIndexBHPKBH = pRow.Fields.FindField(CONST_BHPKBH);
                    if (pIndexBHPKBH < 0)
                    {
                        base.AddLogMessage(string.Format("缺少字段{0}", CONST_BHPKBH));
                        return false;
                    }
                    string pKbhValue = pRow.get_Value(pIndexBHPKBH).ToString();

                    // Example: an 18-character key is cut to its first 16, and features whose code
                    // starts with those 16 are summed; a 15-character key is skipped and never
                    // recorded as checked.
                    if (pKbhValue.Length >= 16)
                    {
                        // Recorded before the comparison, so the reverse pass skips this key even
                        // when the sums match.
                        IDsChecked.Add(pKbhValue.Substring(0,16));
                        decimal sourceValue = CommonUtil.GetDecimalValue(pRow.get_Value(tbIndexBHCZ));
                        IQueryFilter queryFilter = new QueryFilterClass();
                        // Single quotes in the key are doubled so the LIKE literal stays intact,
                        // and the trailing % matches any suffix. Two table rows sharing a key each
                        // run this query and are compared separately against the same sum.
                        queryFilter.WhereClause = string.Format("\"{0}\" like '{1}%'", CONST_JBNTTBBH, pKbhValue.Substring(0, 16).Replace("'", "''"));

                        ICursor resultCursor = (ICursor)checkFC.Search(queryFilter, false);
                        IDataStatistics dataStatistics = new DataStatisticsClass();
                        dataStatistics.Field = checkFCField.Name;
                        dataStatistics.Cursor = resultCursor;
                        // Reading Statistics consumes the cursor, which is released right after.
                        IStatisticsResults statResults = dataStatistics.Statistics;
                        ComReleaser.ReleaseCOMObject(resultCursor);

                        decimal comResult = new decimal(0);
                        // If the sum's text does not parse, TryParse leaves comResult at zero.
                        decimal.TryParse(statResults.Sum.ToString(), out comResult);
                        decimal d = Math.Abs(comResult - sourceValue);
                        // Example: a recorded 100.00 and a sum of 100.005 with tolerance 0.01 give
                        // d = 0.005 and no error. A sum of 100.01 gives d = 0.01 and, because the
                        // test is >=, an error.
                        if (d >= decimal.Parse(Tolerence.ToString()))
                        {
                            CheckError checkError = new CheckError();
                            checkError.Rule = this;
                            checkError.LayerName = ((IDataset)checkFC).Name;
                            checkError.ErrorDescription = string.Format("基本农田现状登记表({2})中基本农田保护片块编号({3})为{0}的记录基本农田面积({4})值为{1}，基本农田保护图斑图层({5})中对应基本农田面积({4})之和为{6}，二者相差{7}，不一致",
                                pKbhValue, sourceValue, CommonUtil.GetNameFromXMLFiedName(checkTB.Name,false), BaseConsts.STR_CHECK_JBNTXZDJB_KBPKBH, CommonUtil.GetNameFromXMLFiedName(checkTBField.Name,false), CommonUtil.GetNameFromXMLFiedName(checkFC.Name,false), comResult, d);
                            checkError.FieldName = SrcCheckField.Name;
                            // No single feature is attached to this error, so both OIDs are -1.
                            checkError.ErrorOldOID = -1;
                            checkError.ErrorFeatureOID = -1;
                            results.Add(checkError);
                        }
                    }
                }
                
                //反过来检查，检查图层存在的记录在检查表里没有的记录
                CheckTBNotInTable(IDsChecked);
                ComReleaser.ReleaseCOMObject(rowCursor);
            }
            catch (Exception e)
            {
                // Any exception is logged and turns into false; errors already added to results
                // stay.
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sums the area field per 16-character key over features whose key was not compared in
        /// Execute, then reports each such key as a mismatch against a table value of zero.
        /// </summary>
        private bool CheckTBNotInTable(List<string> IDsChecked)
        {
            ICursor checkFCCursor = null;
            try
            {
                int pIndexTTBH = checkFC.Fields.FindField(CONST_JBNTTBBH);
                if (pIndexTTBH < 0)
                {
                    base.AddLogMessage(string.Format("缺少字段{0}", CONST_JBNTTBBH));
                    return false;
                }

                Dictionary<string, decimal> allIDs = new Dictionary<string, decimal>();

                int fcIndexBHCZ = checkFC.FindField(checkFCField.Name);
                checkFCCursor = (ICursor)checkFC.Search(null, false);
                IRow checkFCRow = checkFCCursor.NextRow();
                decimal sourceValue = new decimal(0);
                string bhpkbh = "";
                while (checkFCRow != null)
                {
                    bhpkbh = checkFCRow.get_Value(pIndexTTBH).ToString();

                    // Codes shorter than 16 characters cannot form a key and are skipped.
                    if (bhpkbh.Length < 16)
                    {
                        checkFCRow = checkFCCursor.NextRow();
                        continue;
                    }

                    bhpkbh = bhpkbh.Substring(0, 16);

                    // Keys that have a table row were already compared in Execute.
                    if (IDsChecked.Contains(bhpkbh))
                    {
                        checkFCRow = checkFCCursor.NextRow();
                        continue;
                    }

                    // Values that do not parse as decimal, such as a null read back as an empty
                    // string, are left out of the sum instead of failing.
                    if(decimal.TryParse(checkFCRow.get_Value(fcIndexBHCZ).ToString(),out sourceValue))
                    {
                        if (allIDs.ContainsKey(bhpkbh))
                        {
                            allIDs[bhpkbh] += sourceValue;
                        }
                        else
                        {
                            allIDs.Add(bhpkbh, sourceValue);
                        }
                    }
                    checkFCRow = checkFCCursor.NextRow();
                }

                //得到了所有的面积，现在检查哪些面积不小于容差
                foreach (string id in allIDs.Keys)
                {
                    // The table side counts as 0, so the difference is the sum itself. Example:
                    // features with 3.0 and 2.0 under one unmatched key give 5.0, which is
                    // reported when the tolerance is 5.0 or less.
                    if (allIDs[id] < decimal.Parse(Tolerence.ToString()))
                        continue;
                    CheckError checkError = new CheckError();
                    checkError.Rule = this;
                    checkError.LayerName = ((IDataset)checkFC).Name;
                    checkError.ErrorDescription = string.Format("基本农田保护图斑图层({0})中基本农田图斑编号({1})前16位为{2}的记录，基本农田面积({3})之和为{4}，基本农田现状登记表({5})中对应基本农田面积({3})值为0，二者相差{4}，不一致。", 
                        CommonUtil.GetNameFromXMLFiedName(checkFC.Name,false), CommonUtil.GetNameFromXMLFiedName(CONST_JBNTTBBH,false), id,CommonUtil.GetNameFromXMLFiedName(checkFCField.Name), allIDs[id], CommonUtil.GetNameFromXMLFiedName(checkTB.Name,false));
                    checkError.FieldName = SrcCheckField.Name;
                    checkError.ErrorOldOID = -1;
                    checkError.ErrorFeatureOID = -1;
                    results.Add(checkError);
                }
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early return for a missing field.
                ComReleaser.ReleaseCOMObject(checkFCCursor);
            }
        }
    }
}
