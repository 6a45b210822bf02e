/*
 * Checks each point feature against a reference class within a buffer distance, where a nearby
 * feature only counts if configured attribute fields match. Execute wraps the reference class in a
 * layer of a new in-memory map, so SelectByShape can select its features inside each point's
 * buffer. It then passes the selection to CompareAttribute. CompareAttribute uses
 * CompareTwoFeatureAttr to find selected features whose attributes match the point's, and adds
 * errors to the shared results list according to MustNotHaveFeature. Because only matching
 * features count, a nearby feature with different values is not an error when MustNotHaveFeature
 * is true.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.UIHelper;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 点缓冲检查规则
    /// </summary>
    [Serializable]
    public class PointBufferCheck : RuleBase
    {
        private CheckClass _layerPoint;
        /// <summary>
        /// Field lists for the point and reference classes; CompareTwoFeatureAttr pairs their names
        /// by position.
        /// </summary>
        private CheckFields _pointCheckFields;
        private CheckFields _destCheckFields;
        /// <summary>
        /// Buffer radius around each point; stays 0 until set, and the setter rejects values at or
        /// below zero.
        /// </summary>
        private double _bufferDistance;
        private CheckClass _destCheckClass;
        /// <summary>
        /// False, the default, requires a matching feature within the buffer; true forbids one.
        /// </summary>
        private bool _MustNotHaveFeature;

        public PointBufferCheck()
        {
            aliasName = "点缓冲检查";
            category = "拓扑检查规则";
            name = "PointBufferCheck";
            helpString = "点要素在一定范围内是否有要素存在";
        }

        [System.ComponentModel.DisplayName("点图层")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("点图层")]
        public CheckClass LayerPoint
        {
            get { return _layerPoint; }
            set
            {
                // A non-point layer shows a message and returns without assigning, keeping the
                // previous layer.
                if (value.FeatureLayerType != enumFeatureLayerType.FTPoint)
                {
                    Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("必须为点图层");
                    return;
                }
                _layerPoint = value;
            }
        }

        [System.ComponentModel.DisplayName("点图层检查字段")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("点图层检查字段,只有点要素一定范围内必须有要素设置才有意义")]
        public CheckFields PointCheckFields
        {
            get { return _pointCheckFields; }
            set { _pointCheckFields = value; }
        }

        [System.ComponentModel.DisplayName("参照图层检查字段")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("参照图层检查字段,只有点要素一定范围内必须有要素设置才有意义")]
        public CheckFields DestCheckFields
        {
            get { return _destCheckFields; }
            set { _destCheckFields = value; }
        }

        [System.ComponentModel.DisplayName("缓冲距离(米)")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("缓冲距离")]
        public double BufferDistance
        {
            get { return _bufferDistance; }
            set 
            {
                // An invalid distance only shows a message and leaves the old value.
                if (value <= 0) 
                {
                    Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("缓冲距离不能小于等于零");
                    return; 
                }
                _bufferDistance = value; 
            }
        }

        [System.ComponentModel.DisplayName("参考检查图层")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("参考检查图层")]
        public CheckClass DestCheckClass
        {
            get { return _destCheckClass; }
            set { _destCheckClass = value; }
        }

        [System.ComponentModel.Description("True：点要素一定范围内不能有要素；False：点要素一定范围内必须有要素")]
        [System.ComponentModel.DisplayName("检查选项")]
        [System.ComponentModel.Category("参数")]
        public bool MustNotHaveFeature
        {
            get { return _MustNotHaveFeature; }
            set { _MustNotHaveFeature = value; }
        }

        public override bool CheckParaValid()
        {
            //对参数有效性进行检验
            if (_layerPoint == null || _destCheckClass == null)
            {
                AddLogMessage("参与检查的点图层或参照检查图层不能为空！");
                return false;
            }
            // Besides the layer-type check in the setter, the underlying source class must exist
            // and store point geometry.
            IFeatureClass checkClass = _layerPoint.GetSourceFeatureClass();
            if (checkClass == null)
            {
                AddLogMessage("参与检查的点图层为空！");
                return false;
            }
            if (checkClass.ShapeType != esriGeometryType.esriGeometryPoint)
            {
                AddLogMessage("参与检查的源图层必须为点层！");
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            try
            {
                base.Execute();
                //初始化一个Map
                IMap mp = new MapClass();
                // The reference class is wrapped in a feature layer in a new map, so map selection
                // by shape can run against it. The map holds only this layer, so its selection
                // always comes from the reference class.
                IFeatureClass fc = _destCheckClass.GetSourceFeatureClass();
                IFeatureLayer fl = new FeatureLayerClass();
                fl.FeatureClass = fc;
                fl.Name = fc.AliasName;
                mp.AddLayer(fl);

                //准备检查属性
                IFeatureClass checkClass = _layerPoint.GetSourceFeatureClass();
                IQueryFilter tqf = null;
                string whereClause = GetWhereClause(this, _layerPoint.Name);
                if (!string.IsNullOrEmpty(whereClause)) 
                {
                    tqf = new QueryFilterClass();
                    tqf.WhereClause = whereClause;
                }
                // Non-recycling cursor, so each point feature stays valid while selection and
                // comparison run for it.
                IFeatureCursor fea = checkClass.Search(tqf, false);
                IFeature feat = null;
                // Selection settings shared by all points: the intersects relation, with each
                // selection replacing the previous one instead of adding to it.
                ISelectionEnvironment rsEnv = new SelectionEnvironmentClass();
                rsEnv.PointSelectionMethod = esriSpatialRelEnum.esriSpatialRelIntersects;
                rsEnv.CombinationMethod = esriSelectionResultEnum.esriSelectionResultNew;

                feat = fea.NextFeature();
                ProgressEventArgs e = new ProgressEventArgs();
                // Same filter as the cursor, so the progress total and TotalCount equal the number
                // of points visited.
                e.Count = checkClass.FeatureCount(tqf);
                e.CurrentValue = 0;
                InvokeProgress(e);
                this.TotalCount = e.Count;
                while (feat != null)
                {
                    e.CurrentValue = e.CurrentValue + 1;
                    InvokeProgress(e);
                    ITopologicalOperator tpt = (ITopologicalOperator)feat.ShapeCopy;
                    IGeometry geom = tpt.Buffer(_bufferDistance);
                    // Cleared before each point so the selection and its count belong to the
                    // current buffer only.
                    mp.ClearSelection();
                    // Passing false for justOne selects every reference feature the buffer
                    // intersects.
                    mp.SelectByShape(geom, rsEnv, false);
                    CompareAttribute(feat, mp.FeatureSelection, mp.SelectionCount);

                    feat = fea.NextFeature();
                }

                // Releases the cursor's COM object once the scan ends.
                if (System.Runtime.InteropServices.Marshal.IsComObject(fea)) System.Runtime.InteropServices.Marshal.ReleaseComObject(fea);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 比较属性
        /// </summary>
        /// <param name="orgFeature">图层source检查图层的最原始的要素信息,要素的OID</param>
        /// <param name="pSelecion">空间查询得到的结果要素集</param>
        /// <param name="selectionCount">结果要素个数</param>
        private void CompareAttribute(IFeature orgFeature, ISelection pSelecion, int selectionCount)
        {
            //如果没有要素落在buffer区里面
            if (selectionCount == 0 && !this._MustNotHaveFeature)
            {
                //增加因为check层中没有记录
                CheckError err = new CheckError();
                // Reached only when the buffer is empty and a feature is required; with
                // MustNotHaveFeature true an empty buffer passes.
                err.ErrorDescription = "OBJECTID为" + orgFeature.OID + "的要素周围没有要素";
                err.ErrorFeatureOID = orgFeature.OID;
                err.ErrorOldOID = orgFeature.OID;
                err.Rule = this;
                err.LayerName = _layerPoint.Name;
                err.RelatedLayerName = _destCheckClass.Name;
                base.results.Add(err);
            }

            //如果有要素落在buffer区里面，则对附属表属性进行比较
            if (selectionCount > 0)
            {
                // isEqual records that at least one selected feature matches the point's fields.
                // equalsOIDList keeps matching OIDs in forbidden mode, and buffOIDList collects
                // visited OIDs for the error text.
                bool isEqual = false;
                List<int> equalsOIDList = new List<int>();
                List<int> buffOIDList = new List<int>();
                IEnumFeature feature = (IEnumFeature)pSelecion;
                ((IEnumFeatureSetup)feature).AllFields = true;
                // AllFields is set just before this so the enumerated features carry every field
                // value for the comparison; Reset starts at the first selected feature.
                feature.Reset();
                IFeature Feature = feature.Next();
                while (Feature != null)
                {
                    if (CompareTwoFeatureAttr(orgFeature, Feature))
                    {
                        isEqual = true;
                        if (this._MustNotHaveFeature)
                        {
                            equalsOIDList.Add(Feature.OID);
                        }
                        else
                        {
                            // In required mode one match is enough, so the scan stops here, and
                            // the matching OID is not added to buffOIDList.
                            break;
                        }
                    }
                    buffOIDList.Add(Feature.OID);
                    Feature = feature.Next();
                }
                // A match in required mode passes. No match in required mode lists every buffered
                // OID, and a match in forbidden mode lists the matching OIDs. No match in
                // forbidden mode adds nothing. Example: the buffer holds OIDs 5 and 7 and only 7
                // matches; required mode stops at 7 with no error, while forbidden mode reports 7.
                if (isEqual && !this._MustNotHaveFeature)
                    return;
                else if (!isEqual && !this._MustNotHaveFeature)
                {
                    //错误OID ，周围要素的OID
                    string temp = string.Empty;
                    for (int i = 0; i < buffOIDList.Count; i++)
                    {
                        temp += buffOIDList[i].ToString() + ",";
                    }
                    // Removes the trailing separator: OIDs 3 and 8 build "3,8," and become "3,8".
                    temp = temp.TrimEnd(',');
                    CheckError err = new CheckError();
                    err.ErrorDescription = string.Format("OBJECTID为{0}的要素周围有要素:{1},但指定的属性不相同", orgFeature.OID, temp);
                    err.ErrorFeatureOID = orgFeature.OID;
                    err.ErrorOldOID = orgFeature.OID;
                    err.Rule = this;
                    err.LayerName = _layerPoint.Name;
                    err.RelatedLayerName = _destCheckClass.Name;
                    base.results.Add(err);
                    return;
                }
                else if (isEqual && this._MustNotHaveFeature)
                {
                    string temp = string.Empty;
                    for (int i = 0; i < equalsOIDList.Count; i++)
                    {
                        temp +=equalsOIDList[i].ToString() + ",";
                    }
                    temp = temp.TrimEnd(',');
                    CheckError err = new CheckError();
                    err.ErrorDescription = string.Format("OBJECTID为{0}的要素周围有OID为{1}的要素", orgFeature.OID, temp);
                    err.ErrorFeatureOID = orgFeature.OID;
                    err.ErrorOldOID = orgFeature.OID;
                    err.Rule = this;
                    err.LayerName = _layerPoint.Name;
                    err.RelatedLayerName = _destCheckClass.Name;
                    base.results.Add(err);
                }
            }
        }
        /// <summary>
        /// 两个要素的配置字段属性的值设置不等返回false
        /// </summary>
        /// <param name="orgFeature">原始要素</param>
        /// <param name="targetFeature">比较要素</param>
        /// <returns></returns>
        private bool CompareTwoFeatureAttr(IFeature orgFeature, IFeature targetFeature)
        {
            // Field name lists for the reference and point layers are fetched through
            // GetLayerCheckFields on every call.
            List<string> fields = this.GetLayerCheckFields(_destCheckFields, _destCheckClass.Name);
            List<string> fieldsOrg = this.GetLayerCheckFields(_pointCheckFields, _layerPoint.Name);

            // Fields are paired by position up to the shorter list: point fields A and B against
            // reference field X compare only A with X. If either list is empty, the loop is
            // skipped and every feature counts as a match.
            int count = fieldsOrg.Count < fields.Count ? fieldsOrg.Count : fields.Count;
            for (int i = 0; i < count; i++)
            {
                int origIndex = orgFeature.Fields.FindField(fieldsOrg[i]);
                int checkIndex = targetFeature.Fields.FindField(fields[i]);
                // A field name missing from either feature makes the pair unequal.
                if (origIndex == -1 || checkIndex == -1)
                    return false;

                //获取比较字段属性值
                string origFieldValue = orgFeature.get_Value(origIndex).ToString().Trim();
                // Values are compared as trimmed strings, so text "12 " in one class equals "12"
                // in the other.
                string checkFieldValue = targetFeature.get_Value(checkIndex).ToString().Trim();
                if (origFieldValue != checkFieldValue)
                {
                    return false;
                }
            }
            // Every compared field pair held equal values.
            return true;
        }
    }
}
