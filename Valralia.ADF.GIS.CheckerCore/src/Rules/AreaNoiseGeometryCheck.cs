/*
 * Flags polygon features whose area field is below a noise threshold. CheckParaValid must run
 * first: it keeps only the polygon classes of the dataset that can be opened, filling
 * lstFeatureClass and lstCheckClass, and logs the names of skipped classes. Execute sums feature
 * counts under the configured where clause into TotalCount. CheckFeatureClass then queries each
 * class with an area condition plus that clause and records each returned feature as a CheckError.
 * A failure inside one class is logged and that class is abandoned, while the remaining classes
 * still run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.General;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// The class list and map are NonSerialized, so they are null after deserialization until
    /// CheckParaValid rebuilds them.
    /// </summary>
    [Serializable]
    public class AreaNoiseGeometryCheck : CheckDatasetRuleBase
    {
        /// <summary>
        /// 需要检查的所有图层列表
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        /// <summary>
        /// 检查类列表
        /// </summary>
        [NonSerialized]
        protected Dictionary<IFeatureClass, CheckClass> lstCheckClass;
        /// <summary>
        /// 噪声检查值
        /// </summary>
        protected double noiseValue = 0.01;
        /// <summary>
        /// 面噪声检查面积
        /// </summary>
        [Category("参数")]
        [DisplayName("面噪声检查面最小面积")]
        [Description("请设置面噪声检查面最小面积")]
        public double NoiseValue
        {
            get
            {
                return noiseValue;
            }
            // No range check is applied. The query compares with strict less-than, so with 0.01 a
            // feature of exactly 0.01 is not flagged, and a value of zero or below matches no
            // feature with a non-negative area.
            set
            {
                noiseValue = value;
            }
        }

        /// <summary>
        /// Only name, alias and help text are set; the threshold keeps its 0.01 default.
        /// </summary>
        public AreaNoiseGeometryCheck()
        {
            name = "AreaNoiseGeometryCheck";
            aliasName = "面噪声检查";
            helpString = "检查指定面图层小于给定面积值的图形";
        }
        /// <summary>
        /// 检查参数
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            //记录面图层类图层数量
            int polygonCount = 0;
            //记录非面图层的名称
            string otherLayer = string.Empty;
            IFeatureClass featclass;
            //将需要进行检查的图层列表
            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();
            // Non-polygon classes are gathered into one comma-separated list for a single log
            // line. Polygon classes that cannot be opened still raise polygonCount, so validation
            // passes even when none of them opened and the list stays empty.
            foreach (CheckClass pCheckClass in checkFD.CheckClassList)
            {
                //过滤掉不是面要素的其他图层
                if (pCheckClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    if (string.IsNullOrEmpty(otherLayer))
                    {
                        otherLayer = pCheckClass.Name;
                    }
                    else
                    {
                        otherLayer = otherLayer + "," + pCheckClass.Name;
                    }
                    continue;
                }
                //统计面图层图层数量
                polygonCount++;
                //从checkclass从获取要素图层，如果图层不存在或为空，则不进行检查
                featclass = pCheckClass.GetSourceFeatureClass();
                if (featclass == null)
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + pCheckClass.Name + "不存在或为空，将不会进行检查！");
                    continue;
                }
                //将图层、字段信息放入到检查列表中
                lstFeatureClass.Add(featclass);
                // Add throws ArgumentException if two check classes yield the same feature class
                // object, and nothing in this method catches it.
                lstCheckClass.Add(featclass, pCheckClass);
            }
            //如果没有面图层类型的图层，返回，不需要检查
            if (polygonCount == 0)
            {
                AddLogMessage("待检数据集中参加检查的图层：" + checkFD.ToString() + "均不是面图层，将不会进行检查！");
                return false;
            }
            //如果存在非面图层的情况，将非面图层图层名输出
            if (otherLayer != "")
            {
                AddLogMessage("待检数据集中参加检查的图层：" + otherLayer + "不是面图层，将不会进行检查！");
            }
            return true;
        }
        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            IFeatureClass featclass = null;
            string strWhere = string.Empty;
            IQueryFilter filter = null;
            //判断执行前对检查图层count进行累加
            for (int i = 0; i < lstFeatureClass.Count; i++)
            {
                featclass = lstFeatureClass[i];
                // The count uses only the configured clause, not the area condition, so TotalCount
                // is the number of features in scope rather than the number of errors.
                strWhere = GetWhereClause(this, ((IDataset)featclass).Name);
                if (!string.IsNullOrEmpty(strWhere))
                {
                    filter = new QueryFilterClass();
                    filter.WhereClause = strWhere;
                }
                else
                {
                    filter = null;
                }
                TotalCount = TotalCount + featclass.FeatureCount(filter);
            }
            //循环执行每个图层的检查
            for (int i = 0; i < lstFeatureClass.Count; i++)
            {
                featclass = lstFeatureClass[i];
                CheckFeatureClass(featclass);
            }
            return true;
        }

        private bool CheckFeatureClass(IFeatureClass featClass)
        {
            try
            {
                int maxcount = 0;
                int iIndex = 0;
                int areaValueField = -1;
                IQueryFilter filter = null;
                // areaValueField receives the index of the area field so each error message can
                // print the feature's area.
                string strWhere = getWhereClause(featClass, ref areaValueField);
                if (!string.IsNullOrEmpty(strWhere))
                {
                    filter = new QueryFilterClass();
                    filter.WhereClause = strWhere;
                }
                ProgressEventArgs arg = new ProgressEventArgs();
                maxcount = featClass.FeatureCount(filter);
                arg.Count = maxcount;

                // A non-recycling cursor is used because each feature object is kept in the
                // error's Tag and ExtendedAttribute; a recycling cursor would reuse one object for
                // every row.
                IFeatureCursor cursor = featClass.Search(filter, false);
                IFeature currentFeature = cursor.NextFeature();
                int iOID = 0;
                string strLayerName = ((IDataset)featClass).Name;
                string areaValue = string.Empty;
                while (currentFeature != null)
                {
                    ++iIndex;
                    areaValue = currentFeature.get_Value(areaValueField).ToString();
                    CheckError pNew = new CheckError();
                    pNew.ErrorDescription = string.Format("图层{0}的要素：{1}面积指标为{2},小于噪声检查设定值{3}平米。", featClass.AliasName,
                        currentFeature.OID, currentFeature.get_Value(areaValueField).ToString(), noiseValue);
                    pNew.LayerName = strLayerName;
                    pNew.Rule = this;
                    pNew.ErrorFeatureOID = currentFeature.OID;
                    pNew.ErrorOldOID = currentFeature.OID;
                    pNew.Tag = currentFeature;
                    pNew.ExtendedAttribute = currentFeature;
                    // Every returned row is an error, because the area test is done entirely by
                    // the where clause.
                    this.results.Add(pNew);

                    currentFeature = cursor.NextFeature();
                    
                    // One progress event is raised per flagged feature, with CurrentValue running
                    // from 1 up to the count taken before the search.
                    ++iOID;
                    arg.CurrentValue = iOID;
                    InvokeProgress(arg);
                }

                // Releasing the COM cursor frees its database resources at once instead of waiting
                // for the wrapper to be collected.
                if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);

                return true;
            }
            catch (Exception ex)
            {
                // The class is abandoned with false, and Execute moves on to the next class
                // without reading the result.
                LogHelper.Error.Append(ex);
                return false;
            }
        }
        /// <summary>
        /// 拼接判别语句
        /// </summary>
        /// <param name="featClass"></param>
        /// <returns></returns>
        private string getWhereClause(IFeatureClass featClass, ref int indexValueFld)
        {
            string strWhere = "";
            // The user clause comes from the current check item only when it has clause settings;
            // otherwise it stays empty.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                // The indexer throws KeyNotFoundException for a feature class that CheckParaValid
                // did not register.
                strWhere = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, this.lstCheckClass[featClass].Name);
            }

            string whereStr = "";
            indexValueFld = -1;
            // Example: with area field A, NoiseValue 0.01 and user clause U, the result is "A
            // <0.01 and (U)"; without U it is "A <0.01".
            whereStr = featClass.AreaField.Name + " <" + noiseValue;
            indexValueFld = featClass.Fields.FindField(featClass.AreaField.Name);
            if (strWhere.Trim() != "")
            {
                whereStr = whereStr + " and (" + strWhere + ")";
            }
            return whereStr;
        }
    }
}
