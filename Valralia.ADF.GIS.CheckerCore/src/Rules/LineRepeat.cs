/*
 * Checks every line feature class in Layers for features that repeat another line in the same
 * class within Tolerance, and writes one CheckError per repeated pair into results. CheckParaValid
 * must run before Execute, because it is the only place that builds _checkLayers from the line
 * entries of Layers. Execute first totals the feature counts of all classes, honouring each
 * class's where clause, so progress can run from 1 to that total. It then calls CheckLine per
 * class, passing one counter by reference so numbering continues across classes. A pair counts as
 * repeated when each line lies inside the other's buffer of width Tolerance.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线重复检查
    /// </summary>
    [Serializable]
    public class LineRepeat : RuleBase
    {
        #region "------------------ 构造函数 --------------------"
        /// <summary>
        /// 线重复检查
        /// </summary>
        public LineRepeat()
        {
            name = "LineRepeat";
            aliasName = "线重复检查";
            category = "拓扑检查规则";
            helpString = "线图层的线和该层内其他线要素不能重复";
        }
        #endregion

        #region ------------------ 属性相关方法 --------------------
        /// <summary>
        /// 带检查的线图层列表
        /// </summary>
        private CheckDataset _Layers;
        [System.ComponentModel.DisplayName("待检查图层")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("待检查线图层")]
        public CheckDataset Layers
        {
            get
            {
                return _Layers;
            }
            set
            {
                _Layers = value;
            }
        }

        /// <summary>
        /// 检查容差
        /// </summary>
        private double _tolerance = 0.01;
        [System.ComponentModel.DisplayName("检查容差")]
        [System.ComponentModel.Category("参数")]
        public double Tolerance
        {
            get
            {
                return _tolerance;
            }
            set
            {
                // A value of zero or less only shows a message and returns, so the previous
                // tolerance stays; setting 0 while the default is active keeps 0.01.
                if (value <= 0)
                {
                    Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("容差不能小于等于0");
                    return;
                }
                _tolerance = value;
            }
        }

        /// <summary>
        /// 待检查的线图层列表
        /// </summary>
        [NonSerialized]
        private List<IFeatureClass> _checkLayers;
        #endregion

        #region ------------------ RuleBase类的方法重载 --------------------
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // The list is rebuilt on each validation, so entries from an earlier run do not carry
            // over.
            _checkLayers = new List<IFeatureClass>();

            if (_Layers == null || _Layers.CheckClassList.Count == 0)
            {
                this.AddLogMessage("未设置检查的线图层");
                return false;
            }

            IFeatureClass fClass = null;
            for (int i = 0; i < _Layers.CheckClassList.Count; i++)
            {
                //线图层
                if (_Layers.CheckClassList[i].FeatureLayerType == enumFeatureLayerType.FTLine)
                {
                    // Only line-type entries reach here, and entries whose source class comes back
                    // null are skipped without a message.
                    fClass = (IFeatureClass)_Layers.CheckClassList[i].GetSourceFeatureClass();
                    if (fClass != null)
                    {
                        _checkLayers.Add(fClass);
                    }
                }
                else
                {
                    this.AddLogMessage("名称为：" + _Layers.CheckClassList[i].Name + " 的图层不是线图层");
                }
            }
            // Returns true even when every entry was rejected as non-line; Execute then counts
            // zero features and runs no checks.
            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            int total = 0;
            // This pass only sums counts so that args.Count holds the grand total before any
            // feature is visited.
            for (int i = 0; i < _checkLayers.Count; i++)
            {

                IQueryFilter queryFilter = null;

                //获取图层自身设置的空间过滤和属性过滤
                string whereClause = GetWhereClause(this, ((IDataset)_checkLayers[i]).Name);
                if (!String.IsNullOrEmpty(whereClause))
                {
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = whereClause;
                }
                // With no where clause the filter stays null and every feature in the class is
                // counted.
                total += _checkLayers[i].FeatureCount(queryFilter);
            }

            ProgressEventArgs args = new ProgressEventArgs();
            args.Count = total;

            // Shared by every CheckLine call through ref, so with two classes of 10 and 5 features
            // progress runs 1 to 15 instead of restarting at 1.
            int iCurrent = 0;
            try
            {
                for (int i = 0; i < _checkLayers.Count; i++)
                {
                    CheckLine(_checkLayers[i], args, ref iCurrent);
                }
            }
            catch (System.Exception e)
            {
                // A COM or geometry failure ends the whole run here; errors already added to
                // results stay there.
                AddLogMessage(e.Message);
                return false;
            }
            return true;
        }
        #endregion

        #region ------------------ 私有方法 --------------------
        /// <summary>
        /// 线重复检查
        /// </summary>
        /// <param name="pFcls">线图层</param>
        /// <param name="args">事件参数</param>
        /// <param name="iCurrent">当前的检查次数</param>
        private void CheckLine(IFeatureClass pFcls, ProgressEventArgs args, ref int iCurrent)
        {
            IQueryFilter queryFilter = null;
            CheckError errorItem = null;

            string layerName = ((IDataset)pFcls).Name;

            //获取图层自身设置的空间过滤和属性过滤
            string whereClause = GetWhereClause(this, layerName);
            if (!String.IsNullOrEmpty(whereClause))
            {
                queryFilter = new QueryFilterClass();
                queryFilter.WhereClause = whereClause;
            }

            ITopologicalOperator pTopOpertor = null;
            IGeometry pGeometry = null;
            // A non-recycling cursor is used, so each returned feature stays valid while the
            // nested search below runs.
            IFeatureCursor ifeatureCursor = pFcls.Search(queryFilter, false);
            IFeature ifeature = ifeatureCursor.NextFeature();
            // Holds OIDs of features already used as the outer feature; skipping them as
            // candidates reports each pair once, so A–B is written while visiting A and is not
            // written again as B–A.
            IList<int> pCheckedOIDs = new List<int>();
            IRelationalOperator relationOperator = null;
            while (ifeature != null)
            {
                // Lets the Windows message loop process pending events, such as repaints for the
                // progress shown, during the long scan.
                System.Windows.Forms.Application.DoEvents();
                iCurrent++;
                args.CurrentValue = iCurrent;
                InvokeProgress(args);
                pTopOpertor = ifeature.Shape as ITopologicalOperator;
                // Buffer of the outer line; the Contains filter below returns only features lying
                // entirely inside it, that is within Tolerance of this line.
                pGeometry = pTopOpertor.Buffer(this._tolerance);

                ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;
                pSpatialFilter.GeometryField = pFcls.ShapeFieldName;
                pSpatialFilter.Geometry = pGeometry;
                IFeatureCursor feautreFilterCursor = pFcls.Search(pSpatialFilter, false);
                IFeature filterF = feautreFilterCursor.NextFeature();
                while (filterF != null)
                {
                    if (pCheckedOIDs.Contains(filterF.OID))
                    {
                        filterF = feautreFilterCursor.NextFeature();
                        continue;
                    }
                    //把要素的BUFFER和BUFFER做包含判断
                    pTopOpertor = filterF.Shape as ITopologicalOperator;
                    // Second half of the two-way test: the candidate's own buffer must also
                    // contain the outer line, so a short segment lying along a longer line is not
                    // reported.
                    pGeometry = pTopOpertor.Buffer(this._tolerance);
                    relationOperator = pGeometry as IRelationalOperator;
                    if (relationOperator == null)
                    {
                        filterF = feautreFilterCursor.NextFeature();
                        continue;
                    }
                    // The outer feature always lies inside its own buffer and would otherwise be
                    // reported as a repeat of itself.
                    if (ifeature.OID != filterF.OID)
                    {
                        if (relationOperator.Contains(ifeature.Shape) == true)
                        {
                            errorItem = new CheckError();
                            errorItem.ErrorDescription = string.Format("要素ID为{0}的要素和ID为{1}的要素重复", ifeature.OID, filterF.OID);
                            // Both OID fields take the outer feature, and the candidate goes only
                            // into RelatedFeatures.
                            errorItem.ErrorFeatureOID = ifeature.OID;
                            errorItem.ErrorOldOID = ifeature.OID;
                            errorItem.LayerName = layerName;
                            errorItem.RelatedFeatures = filterF.OID.ToString();
                            errorItem.Rule = this;
                            SetErrorExtentKeyValue(ref errorItem, ifeature);
                            this.results.Add(errorItem);
                        }
                    }
                    filterF = feautreFilterCursor.NextFeature();
                }
                // The inner cursor is released on every outer iteration, so open cursors do not
                // pile up over a large class.
                if (System.Runtime.InteropServices.Marshal.IsComObject(feautreFilterCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(feautreFilterCursor);

                // Added only after all of this feature's candidates are checked, so it can still
                // pair with any later feature.
                pCheckedOIDs.Add(ifeature.OID);
                ifeature = ifeatureCursor.NextFeature();
            }
            if (System.Runtime.InteropServices.Marshal.IsComObject(ifeatureCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(ifeatureCursor);
        }
        #endregion
    }
}
