/*
 * Flags line features whose length field is below a noise threshold, in the same way as the
 * polygon noise rule. CheckParaValid keeps the line classes of the dataset that can be opened and
 * logs the skipped ones; Execute must follow it. For each class, Execute first records as a
 * CheckError each feature matched by a length condition combined with the configured clause. It
 * then adds that class's count under the configured clause alone to the running total.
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
    /// lstFeatureClass and lstCheckClass are NonSerialized, so after deserialization they are null
    /// until CheckParaValid rebuilds them.
    /// </summary>
    [Serializable]
    public class LineNoiseGeometryCheck : CheckDatasetRuleBase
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

        public LineNoiseGeometryCheck()
        {
            name = "LineNoiseGeometryCheck";
            aliasName = "线噪声检查";
            helpString = "检查指定线图层小于给定长度值的图形";
        }
        /// <summary>
        /// 线噪声检查值
        /// </summary>
        [DisplayName("线噪声检查线最小长度")]
        [Description("请设置线噪声检查线最小长度")]
        [Category("参数")]
        public double NoiseValue
        {
            get
            {
                return noiseValue;
            }
            // No range check is applied. The comparison is strict less-than, and a value of zero
            // or below matches no line of non-negative length.
            set
            {
                noiseValue = value;
            }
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
            //记录线图层类图层数量
            int lineCount = 0;
            //记录非线图层的名称
            string otherLayer = string.Empty;
            IFeatureClass featclass;
            //将需要进行检查的图层列表
            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();
            // Non-line classes are joined with commas for a single log message. Line classes that
            // cannot be opened still raise lineCount, so validation passes even if none of them
            // opened.
            foreach (CheckClass pCheckClass in checkFD.CheckClassList)
            {
                //过滤掉不是线要素的其他图层
                if (pCheckClass.FeatureLayerType != enumFeatureLayerType.FTLine)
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
                //统计线图层图层数量
                lineCount++;
                //从checkclass从获取要素图层，如果图层不存在或为空，则不进行检查
                featclass = pCheckClass.GetSourceFeatureClass();
                if (featclass == null)
                {
                    AddLogMessage("待检数据集中参加检查的图层:"+pCheckClass.Name + "不存在或为空，将不会进行检查！");
                    continue;
                }
                //将图层、字段信息放入到检查列表中
                lstFeatureClass.Add(featclass);
                // Add throws ArgumentException if two check classes yield the same feature class
                // object, and nothing in this method catches it.
                lstCheckClass.Add(featclass, pCheckClass);
            }
            //如果没有线图层类型的图层，返回，不需要检查
            if (lineCount == 0)
            {
                AddLogMessage("待检数据集中参加检查的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }
            //如果存在非线图层的情况，将非线图层图层名输出
            if (otherLayer != "")
            {
                AddLogMessage("待检数据集中参加检查的图层：" + otherLayer + "不是线图层，将不会进行检查！");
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
            int iCount = 0;
            // TotalCount is set once after the loop, replacing any earlier value. It counts the
            // features in scope under the configured clause, not the flagged ones.
            for (int i = 0; i < lstFeatureClass.Count; i++)
            {
                featclass = lstFeatureClass[i];
                //执行实际检查
                CheckFeatureClass(featclass);
                IQueryFilter filter = null;
                string strWhere = GetWhereClause(this, ((IDataset)featclass).Name);
                if (!string.IsNullOrEmpty(strWhere))
                {
                    filter = new QueryFilterClass();
                    filter.WhereClause = strWhere;
                }
                iCount += featclass.FeatureCount(filter);
            }
            TotalCount = iCount;
            return true;
        }

        private bool CheckFeatureClass(IFeatureClass featClass)
        {
            try
            {
                int maxcount = 0;
                int iIndex = 0;
                int lengthValueField = -1;
                IQueryFilter filter = null;
                // lengthValueField receives the index of the length field so each error message
                // can print the feature's length.
                string strWhere = getWhereClause(featClass, ref lengthValueField);
                if (!string.IsNullOrEmpty(strWhere))
                {
                    filter = new QueryFilterClass();
                    filter.WhereClause = strWhere;
                }
                ProgressEventArgs arg = new ProgressEventArgs();
                maxcount = featClass.FeatureCount(filter);
                arg.Count = maxcount;

                // A non-recycling cursor is used because each feature object is stored in the
                // error's Tag and ExtendedAttribute, which a recycling cursor would overwrite on
                // the next row.
                IFeatureCursor cursor = featClass.Search(filter, false);
                IFeature currentFeature = cursor.NextFeature();
                int iOID = 0;
                string strLayerName = ((IDataset)featClass).Name;
                while (currentFeature != null)
                {
                    ++iIndex;
                    CheckError pNew = new CheckError();
                    pNew.ErrorDescription = string.Format("图层{0}的要素：{1}长度指标为{2},小于噪声检查设定值{3}米。",featClass.AliasName,
                        currentFeature.OID, currentFeature.get_Value(lengthValueField).ToString(), noiseValue);
                    pNew.LayerName = strLayerName;
                    pNew.Rule = this;
                    pNew.ErrorFeatureOID = currentFeature.OID;
                    pNew.ErrorOldOID = currentFeature.OID;
                    pNew.Tag = currentFeature;
                    pNew.ExtendedAttribute = currentFeature;
                    // Every returned row is an error, because the length test is done entirely by
                    // the where clause.
                    this.results.Add(pNew);

                    currentFeature = cursor.NextFeature();
                    ++iOID;
                    // CurrentValue runs from 1 up to the count taken before the search, with one
                    // progress event per flagged feature.
                    arg.CurrentValue = iOID;
                    InvokeProgress(arg);
                }

                // Explicit release frees the underlying cursor resources without waiting for the
                // wrapper's finalizer.
                if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and false is returned, so one failing class does not
                // stop Execute.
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
            // Unlike the area rule, the user clause always comes from the base GetWhereClause. The
            // indexer throws KeyNotFoundException for a class that CheckParaValid did not
            // register.
            string strWhere = GetWhereClause(this,lstCheckClass[featClass].Name);

            string whereStr = "";
            indexValueFld = -1;
            // Example: with length field L and NoiseValue 5 the clause is "L <5", and a user
            // clause U gives "L <5 and (U)". Features of exactly the threshold length are not
            // flagged.
            whereStr = featClass.LengthField.Name + " <" + noiseValue;
            // The index is looked up by the same field name used in the clause, so the message
            // prints the value that was compared.
            indexValueFld = featClass.Fields.FindField(featClass.LengthField.Name);
            if (strWhere.Trim() != "")
            {
                whereStr = whereStr + " and (" + strWhere + ")";
            }
            return whereStr;
        }
    }
}
