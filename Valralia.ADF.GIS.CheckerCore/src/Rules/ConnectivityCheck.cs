//连通性检查

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using DevExpress.XtraEditors;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using ESRI.ArcGIS.ADF;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// Groups the features of one line layer by their values in the chosen fields and reports each
    /// group whose lines, merged, do not form one connected piece; the grouping and the
    /// connectivity test are done by SummaryObjectCollection.
    /// </summary>
    [Serializable]
    public class ConnectivityCheck : RuleBase
    {
        #region private fields

        private CheckFields _lineLayerFields;      //待检查的图层
        #endregion
        public ConnectivityCheck()
        {
            category = "拓扑检查规则";
            name = "ConnectivityCheck";
            aliasName = "连通性检查";
            helpString = "相同属性的要素在必须连通";
        }

        #region 参数

        /// <summary>
        /// 线图层字段
        /// </summary>
        /// <value>The line layer fields.</value>
        [DisplayName("线图层字段")]
        [Description("待检查的线图层字段"), Category("参数")]
        public CheckFields LineLayerFields
        {
            get
            {
                return _lineLayerFields;
            }
            set
            {
                // Collects the distinct class names of the fields that carry a check class; fields
                // with no check class are not counted, so they never trigger the one-layer
                // message.
                IList<string> fieldTablNames = new List<string>();
                foreach (CheckField field in value.Fields)
                {
                    if (field.CheckClass != null)
                    {
                        if (!fieldTablNames.Contains(field.CheckClassName))
                        {
                            fieldTablNames.Add(field.CheckClassName);
                        }
                    }
                }

                // When the fields come from two or more layers, the dialog is shown and the setter
                // returns, so the previous selection stays in place.
                if (fieldTablNames.Count > 1)
                {
                    DevMessageUtil.ShowMessageDialog("只能从一个图层中选择字段。");
                    return;
                }

                foreach (CheckField field in value.Fields)
                {
                    // Blob, geometry and unknown fields are refused as not comparable; a single
                    // such field rejects the whole assignment and keeps the old value.
                    if (field.FieldType == enumFieldType.FieldTypeBlob || field.FieldType == enumFieldType.FieldTypeGeometry ||
                        field.FieldType == enumFieldType.FieldTypeUnknown)
                    {
                        DevMessageUtil.ShowMessageDialog("存在不可比较的字段，如：二进制、几何字段、未知字段");
                        return;
                    }
                }
                _lineLayerFields = value;
            }
        }
        #endregion

        /// <summary>
        /// 检查参数合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // A null selection and a selection with zero fields both make the rule invalid.
            if (_lineLayerFields == null || _lineLayerFields.Fields.Count == 0)
            {
                return false;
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
                return false;
            int currentNum = 0;
            ProgressEventArgs tmpArgs = new ProgressEventArgs();
            SummaryObjectCollection summaryObjCollection = new SummaryObjectCollection();
            // The source class and the where clause both come from the first field; the setter
            // only accepts field sets whose check classes share one class name.
            IFeatureClass featClass = _lineLayerFields[0].GetSourceFeatureClass();
            IQueryFilter queryFilter = null;
            string whereclause = null;
            // An empty where clause leaves queryFilter null, so both the count and the search
            // cover every feature in the class.
            if (!string.IsNullOrEmpty(whereclause = GetWhereClause(this, _lineLayerFields[0].CheckClassName)))
            {
                queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = whereclause;
            }
            tmpArgs.Count = featClass.FeatureCount(queryFilter);
            // Assigned, not added to, so TotalCount holds only this layer's count.
            TotalCount = tmpArgs.Count;
            IFeatureCursor featureCursor = featClass.Search(queryFilter, false);
            IFeature feature = featureCursor.NextFeature();
            IList<object> values;
            while (feature != null)
            {
                currentNum++;
                values = new List<object>();
                for (int i=0;i<_lineLayerFields.Fields.Count;i++)
                {
                    // Each feature's key is its values in the chosen fields, in selection order.
                    // For example, fields A and B with values "x" and 3 give the key ["x", 3], and
                    // every feature with that same pair joins one group.
                    values.Add(feature.get_Value(feature.Fields.FindField(_lineLayerFields[i].Name)));
                }
                summaryObjCollection.Add(values, feature.OID);

                feature = featureCursor.NextFeature();
                tmpArgs.CurrentValue = currentNum;
                InvokeProgress(tmpArgs);
            }
            ComReleaser.ReleaseCOMObject(featureCursor);
            // GetErrors unions each group's shapes and returns only the groups whose lines do not
            // join into one piece.
            IList<SummaryObject> errorSummaryObjs = summaryObjCollection.GetErrors(featClass);    //最终获取问题
            CheckError checkError = null;
            string errDesc = string.Empty;
            foreach (SummaryObject sO in errorSummaryObjs)
            {
                checkError = new CheckError();
                #region
                // A group of one feature is skipped even if GetErrors returned it, so the separate
                // parts of a single feature are not reported here.
                if (sO.OIDs.Count > 1)    //连通性问题，OID数量必须大于1
                {
                    string oids = string.Empty;
                    for (int i = 0; i < sO.OIDs.Count; i++)
                    {
                        oids = oids + sO.OIDs[i].ToString() + "、";
                    }
                    // Trim drops the trailing separator: OIDs 4 and 9 give "4、9、" and then "4、9".
                    oids = oids.Trim('、');
                    errDesc = string.Format("要素OID为：{0}的要素之间不连通", oids);
                    checkError.ErrorDescription = errDesc;
                    // The error belongs to the whole group rather than to one feature, so both
                    // feature OIDs are -1 and the members go into RelatedFeatures as a comma list.
                    checkError.ErrorFeatureOID = -1;
                    checkError.ErrorOldOID = -1;
                    checkError.RelatedFeatures = sO.getOIDString();
                    checkError.LayerName = _lineLayerFields[0].CheckClassName;
                    checkError.ErrLocation = sO.errorLocation;
                    checkError.Rule = this;
                    results.Add(checkError);
                }
                #endregion
            }
            return true;
        }
    }
}
