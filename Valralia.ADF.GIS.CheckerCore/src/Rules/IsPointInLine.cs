/*
 * Checks every point of one point feature class against each polyline class in a dataset, and
 * records an error wherever the point's on-line state, within the tolerance, differs from the
 * expected IsInLine flag. Execute checks the point class and loads all filtered point shapes once
 * through GetPoints, keyed by OID. It then loops over line classes on the outside and points on
 * the inside, so one point can collect one error per line class. IsHasError hands the geometric
 * test to PointLineRelation, and SetCheckError appends each mismatch to the shared results list.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// Marked serializable, so the parameter fields below are saved together with the rule.
    /// </summary>
    [global::System.Serializable]
    public class IsPointInLine : RuleBase
    {
        /// <summary>
        /// Point class under test; its source feature class must have point shape type, or Execute
        /// logs a message and returns false.
        /// </summary>
        private CheckClass _pointClass;
        /// <summary>
        /// 输入点图层
        /// </summary>
        [global::System.ComponentModel.DisplayName("点图层")]
        [global::System.ComponentModel.Category("参数")]
        [global::System.ComponentModel.Description("输入点图层")]
        public CheckClass PointClass
        {
            get { return _pointClass; }
            set { _pointClass = value; }
        }

        /// <summary>
        /// Line classes to test against; Execute reads this without its own null check, so it
        /// relies on CheckParaValid having rejected a null or empty dataset.
        /// </summary>
        private CheckDataset _lstLineDataset;
        /// <summary>
        /// 输入线图层集合
        /// </summary>
        [global::System.ComponentModel.Description("输入点图层集合")]
        [global::System.ComponentModel.Category("参数")]
        [global::System.ComponentModel.DisplayName("线图层集合")]
        public CheckDataset LstLineDataset
        {
            get { return _lstLineDataset; }
            set { _lstLineDataset = value; }
        }

        /// <summary>
        /// Search distance handed to PointLineRelation; it defaults to 0.01, and CheckParaValid
        /// fails when it is zero or below.
        /// </summary>
        private double _tolerate = 0.01d;
        /// <summary>
        /// 容差
        /// </summary>
        [global::System.ComponentModel.Category("参数")]
        [global::System.ComponentModel.Description("容差")]
        [global::System.ComponentModel.DisplayName("容差")]
        public double Tolerate
        {
            get { return _tolerate; }
            set { _tolerate = value; }
        }

        /// <summary>
        /// Expected outcome. True makes points that lie off every line the errors; false makes
        /// points that lie on a line the errors.
        /// </summary>
        private bool _isInLine;
        /// <summary>
        /// 点是否在线上
        /// </summary>
        [global::System.ComponentModel.Description("点是否在线上")]
        [global::System.ComponentModel.DisplayName("点是否在线上")]
        [global::System.ComponentModel.Category("参数")]
        public bool IsInLine
        {
            get { return _isInLine; }
            set { _isInLine = value; }
        }

        public IsPointInLine()
        {
            this.name = "IsPointInLine";
            this.category = "拓扑检查规则";
            this.aliasName = "点是否在线上检查";

            this.helpString = "点是否在线上";
        }

        #region RuleBase 成员

        /// <summary>
        /// Stops at the first missing parameter, logs its prompt and returns false, so each call
        /// shows at most one message.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;
            if (_pointClass == null)
            {
                AddLogMessage("请设置点图层");
                return false;
            }
            if (_lstLineDataset == null || _lstLineDataset.CheckClassList.Count <= 0)
            {
                AddLogMessage("请设置线图层");
                return false;
            }
            if (_tolerate <= 0.0d)
            {
                AddLogMessage("请设置容差");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            if (!(base.Execute()))
                return false;
            CheckClass pPointClass = _pointClass;
            // A null or unresolved point class ends the run before any points are read.
            if (pPointClass == null || pPointClass.GetSourceFeatureClass() == null)
            {
                this.AddLogMessage("指定点图层不存在");
                return false;
            }
            //判断图层是否点图层类型
            if (pPointClass.GetSourceFeatureClass().ShapeType != esriGeometryType.esriGeometryPoint)
            {
                AddLogMessage("" + pPointClass.GetSourceFeatureClass().AliasName + "图层不是点图层");
                return false;
            }

            // Points are read once and reused for every line class, as OID mapped to a shape copy.
            Dictionary<int, IGeometry> lstPointGeometry = GetPoints(pPointClass.GetSourceFeatureClass());
            //统计点数
            int pointCount = lstPointGeometry.Count;
            //激活进度条
            this.TotalCount = pointCount;
            // Progress has one step per point per line class; for example, 3 line classes and 200
            // points give a Count of 600.
            ProgressEventArgs args = new ProgressEventArgs();
            args.Count = _lstLineDataset.CheckClassList.Count * pointCount;
            // Kept across all line classes, so CurrentValue keeps rising toward Count instead of
            // restarting for each class.
            int progressCounter = 0;

            foreach (CheckClass pLineClass in _lstLineDataset.CheckClassList)
            {
                // A bad line class is logged and skipped, and the remaining line classes are still
                // checked.
                if (pLineClass == null || pLineClass.GetSourceFeatureClass() == null)
                {
                    this.AddLogMessage("指定线图层不存在");
                    continue;
                }
                //判断图层是否线图层类型
                if (pLineClass.GetSourceFeatureClass().ShapeType != esriGeometryType.esriGeometryPolyline)
                {
                    AddLogMessage("" + pLineClass.GetSourceFeatureClass().AliasName + "图层不是线图层");
                    continue;
                }

                foreach (int pID in lstPointGeometry.Keys)
                {
                    // Advanced for every key before the shape test, so the step total matches the
                    // Count set above.
                    progressCounter++;

                    // The as cast gives null for a shape that is not an IPoint, and that point is
                    // passed over without an error.
                    IPoint tPoint = lstPointGeometry[pID] as IPoint;
                    if (tPoint != null)
                    {
                        // The test is made per line class, so a point that lies off the lines of
                        // two classes gives two errors.
                        if (IsHasError(tPoint, pLineClass.GetSourceFeatureClass()))
                        {
                            SetCheckError(pID, pPointClass.GetSourceFeatureClass(), pLineClass.GetSourceFeatureClass());
                        }
                        args.CurrentValue = progressCounter;
                        this.InvokeProgress(args);
                    }
                }
            }
            // Returns true even when every line class was skipped; those problems appear only in
            // the log.
            return true;
        }

        /// <summary>
        /// 获得要素的点几何
        /// </summary>
        /// <param name="feaClass"></param>
        /// <returns></returns>
        private Dictionary<int, IGeometry> GetPoints(IFeatureClass feaClass)
        {
            Dictionary<int, IGeometry> lstPoint = new Dictionary<int, IGeometry>();
            if (feaClass == null)
                return lstPoint;
            IQueryFilter qfPoints = new QueryFilterClass();
            //获取条件语句
            string strWhereCls = GetWhereClause(this, ((IDataset)feaClass).Name);
            // The rule's filter for this class is applied only when one is defined; otherwise
            // every feature is read.
            if (!string.IsNullOrEmpty(strWhereCls))
                qfPoints.WhereClause = strWhereCls;
            // The recycling cursor reuses one feature object, so ShapeCopy is stored to keep each
            // geometry after the cursor moves on.
            IFeatureCursor ftCursor = feaClass.Search(qfPoints, true);
            IFeature feature = ftCursor.NextFeature();
            while (feature != null)
            {
                // Add throws on a duplicate key; OIDs are unique within a class, so each feature
                // fills one slot.
                lstPoint.Add(feature.OID, feature.ShapeCopy);
                feature = ftCursor.NextFeature();
            }
            // Frees the cursor's COM reference; this is reached only when the loop ends without an
            // exception.
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(ftCursor);
            return lstPoint;
        }

        /// <summary>
        /// 判断点是否在线上
        /// </summary>
        /// <param name="point"></param>
        /// <param name="feaClass"></param>
        private bool IsHasError(IPoint point, IFeatureClass feaClass)
        {
            // A new relation object is built for each point and line class, carrying the inputs to
            // IsPointInLineMethod.
            PointLineRelation pointLineRelation = new PointLineRelation();
            pointLineRelation.InPoint = point;
            pointLineRelation.InFeaClass = feaClass;
            pointLineRelation.Tolerate = _tolerate;
            //获取条件语句
            pointLineRelation.WhereClause = GetWhereClause(this, ((IDataset)feaClass).Name);

            // An error is a mismatch between the actual and the expected result. For example, with
            // IsInLine true, a point on no line returns false here, which differs from true, so it
            // is reported.
            if (pointLineRelation.IsPointInLineMethod() == _isInLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records one feature-level error. The point OID fills both OID fields, and the related
        /// layer names the line class the point failed against.
        /// </summary>
        private void SetCheckError(int oid, IFeatureClass feaClass, IFeatureClass realtionClass)
        {
            CheckError pError = new CheckError();
            pError.Rule = this;
            pError.Tag = "";
            pError.ErrorFeatureOID = oid;
            pError.ErrorOldOID = oid;
            pError.LayerName = ((IDataset)feaClass).Name;
            pError.RelatedLayerName = ((IDataset)realtionClass).Name;
            // The wording follows the expected state: under IsInLine true, an error means the
            // point lies on no line of that class.
            if (_isInLine)
                pError.ErrorDescription = "ID为" + oid + "点不在" + realtionClass.AliasName + "图层的任何线上";
            else
                pError.ErrorDescription = "ID为" + oid + "点在" + realtionClass.AliasName + "图层的任何线上";
            this.results.Add(pError);
        }

        /// <summary>
        /// 为有问题的要素类记录检查错误
        /// </summary>
        /// <param name="desc"></param>
        private void SetCheckError(string desc)
        {
            // Builds a class-level error. OID -1 marks that no single feature is meant, and the
            // text goes to ExceptionDesc.
            CheckError pError = new CheckError();
            pError.Rule = this;
            pError.Tag = "";
            pError.ErrorFeatureOID = -1;
            pError.ErrorOldOID = -1;
            pError.ExceptionDesc = desc;

            this.results.Add(pError);
        }
        #endregion
    }
}
