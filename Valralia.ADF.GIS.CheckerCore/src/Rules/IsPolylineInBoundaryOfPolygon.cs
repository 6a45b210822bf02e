/*
 * Topology rule that checks every line of one feature class against each polygon class of a
 * dataset for lying on a polygon boundary. Execute loads the filtered lines into memory keyed by
 * OID, then for each usable polygon class runs one spatial-relation query per line. Depending on
 * IsInBoundaryofPolygon, a line is reported when no polygon matches or when at least one does, and
 * the matching polygon OIDs go into the error text. Errors accumulate in the inherited results
 * list and progress is raised after each tested line; polygon classes that are missing or not
 * polygons are logged and skipped.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using System.Data;
using System.ComponentModel;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
	/// <summary>
	/// 线是否在面的边界上
	/// </summary>
	[global::System.Serializable]
	public class IsPolylineInBoundaryOfPolygon :RuleBase
	{
        /// <summary>
        /// Both parameters are set through the property grid; the dataset's CheckClassList supplies
        /// the polygon classes to test against.
        /// </summary>
        private CheckDataset _lstPolygonDataset;
        private CheckClass _lineClass;

        /// <summary>
        /// When true, a line is an error if no polygon in a class matches the "on boundary"
        /// relation; when false, a line is an error if some polygon matches it.
        /// </summary>
        private bool _isInBoundaryofPolygon;

		public IsPolylineInBoundaryOfPolygon()
		{
			name = "IsPolylineInBoundaryOfPolygon";
            category = "拓扑检查规则";
            aliasName = "线是否在面的边界上";
		}

        /// <summary>
        /// DisplayName, Description and Category control how the property grid labels and groups
        /// this parameter.
        /// </summary>
        [Description("输入面图层集合")]
        [DisplayName("面图层集合")]
        [Category("参数")]
        public CheckDataset LstPolygonDataset
        {
            get { return _lstPolygonDataset; }
            set
            {
                _lstPolygonDataset = value;
            }

        }

        [DisplayName("线图层")]
        [Description("输入线图层")]
        [Category("参数")]
        public CheckClass LineClass
        {
            get { return _lineClass; }
            set { _lineClass = value; }
        }

        [DisplayName("线是否在面的边界上")]
        [Category("参数")]
        [Description("线是否在面的边界上")]
        public bool IsInBoundaryofPolygon
        {
            get { return _isInBoundaryofPolygon; }
            set { _isInBoundaryofPolygon = value; }
        }

        /// <summary>
        /// Checks run in order: base, line class, then at least one polygon class; the first
        /// failure logs a message and returns false. Shape types are checked only later, in
        /// Execute.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (_lineClass == null)
            {
                this.AddLogMessage("请选择图层");
                return false;
            }

            if (_lstPolygonDataset == null || _lstPolygonDataset.CheckClassList.Count <= 0)
            {
                this.AddLogMessage("请选择面图层");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 线是否在面的边界上
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            base.Execute();
            // Repeats the parameter checks without logging, so a call that skipped CheckParaValid
            // returns false here.
            if (_lstPolygonDataset == null || _lstPolygonDataset.CheckClassList.Count <= 0)
            {
                return false;
            }

            if (_lineClass == null)
            {
                return false;
            }

            CheckClass lineCheckClass = _lineClass;
            if (lineCheckClass == null || lineCheckClass.GetSourceFeatureClass() == null)
            {
                this.AddLogMessage("指定线图层不存在");
                return false;
            }

            // Only polyline classes go on; any other shape type is logged and the run stops before
            // a query.
            if (lineCheckClass.GetSourceFeatureClass().ShapeType != esriGeometryType.esriGeometryPolyline)
            {
                this.AddLogMessage("" + lineCheckClass.AliasName + "不是线图层");
                return false;
            }

            // All lines passing the rule's where clause are loaded once; ShapeCopy keeps each
            // geometry valid after the recycling cursor moves on.
            Dictionary<int, IGeometry> lineList = this.GetListLines(lineCheckClass.GetSourceFeatureClass());
            // Reused for every query: each boundary check clears it first, so after a call it
            // holds only that call's polygon OIDs.
            List<int> featureOidLst = new List<int>();

            // TotalCount counts lines, not line and polygon class pairs.
            this.TotalCount = lineList.Count;

            ProgressEventArgs progressEventArgs = new ProgressEventArgs();
            // Expected steps are lines times polygon classes, e.g. 50 lines and 3 classes give
            // 150; i advances only inside usable classes, so with one class skipped it stops at
            // 100.
            progressEventArgs.Count = lineList.Count * this._lstPolygonDataset.CheckClassList.Count;

            IFeatureClass polyFeaClass = null;
            int i = 0;
            IPolyline line;
            foreach (CheckClass polyCheckClass in this._lstPolygonDataset.CheckClassList)
            {
                polyFeaClass = polyCheckClass.GetSourceFeatureClass();
                if (polyCheckClass == null || polyFeaClass == null)
                {
                    // A missing class is logged and the loop moves on to the next polygon class.
                    this.AddLogMessage("指定面图层不存在");
                }
                else
                {
                    if (polyFeaClass.ShapeType != esriGeometryType.esriGeometryPolygon)
                    {
                        this.AddLogMessage("" + polyCheckClass.AliasName + "不是面图层");
                    }
                    else
                    {
                        foreach (int oid in lineList.Keys)
                        {
                            ++i;
                            // A shape that is not a polyline becomes null and is skipped without
                            // an error or progress event, though it still advances i.
                            line = lineList[oid] as IPolyline;

                            if (line != null)
                            {
                                if (this._isInBoundaryofPolygon)
                                {
                                    // One error can be raised per line per polygon class. In this
                                    // mode the OID list is empty when the line is reported, since
                                    // it is reported only when nothing matched.
                                    if (!InBoundaryofPolygon(line, polyFeaClass, ref featureOidLst))
                                    {
                                        this.SetCheckError(oid, lineCheckClass, polyCheckClass, featureOidLst);
                                    }
                                }
                                else
                                {
                                    // Here the line is reported when some polygon matched, and
                                    // those polygon OIDs go into the message. In both modes a
                                    // query that throws before deciding yields false and so is
                                    // reported.
                                    if (!NotINBoundaryofPolygon(line, polyFeaClass, ref featureOidLst))
                                    {
                                        this.SetCheckError(oid, lineCheckClass, polyCheckClass, featureOidLst);
                                    }

                                }
                                progressEventArgs.CurrentValue = i;
                                this.InvokeProgress(progressEventArgs);
                            }
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// 检测线是否完全处于指定面图层图形的边界上
        /// </summary>
        /// <param name="line"></param>
        /// <param name="feaClass"></param>
        /// <param name="polyOidLst"></param>
        /// <returns></returns>
        private bool InBoundaryofPolygon(IPolyline line, IFeatureClass feaClass, ref List<int> polyOidLst)
        {
            bool retFlag = false;

            try
            {
                // Cleared before the null checks, so even an early return never leaves OIDs from
                // the previous line.
                polyOidLst.Clear();
                //参数判空
                if (line == null)
                {
                    return false;
                }

                if (feaClass == null)
                {
                    return false;
                }

                //空间查询
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                // The nine characters form a DE-9IM pattern, where T demands a non-empty
                // intersection, F an empty one and * accepts either.
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelRelation;
                spatialFilter.SpatialRelDescription = "FTFFTF***";
                spatialFilter.GeometryField = feaClass.ShapeFieldName;
                spatialFilter.Geometry = line;

                // The same rule-specific where clause narrows the polygons, looked up by this
                // class's dataset name.
                spatialFilter.WhereClause = this.GetWhereClause(this, ((IDataset)feaClass).Name);
                // Only OIDs are read from each row, so the recycling cursor's reuse of feature
                // objects does not matter here.
                IFeatureCursor cursor = feaClass.Search(spatialFilter, true);
                IFeature anotherFeature = cursor.NextFeature();
                if (anotherFeature != null)
                {
                    // The result is fixed by the first row; the loop below only gathers OIDs.
                    retFlag = true;
                }

                while (anotherFeature != null)
                {
                    polyOidLst.Add(anotherFeature.OID);
                    anotherFeature = cursor.NextFeature();
                }

                ReleaseCursor(cursor as ICursor);
            }
            catch (System.Exception ex)
            {
                // The exception is logged and the current flag returned, so a failure before the
                // first row counts as no match.
                this.AddLogMessage(ex.Message);
            }

            return retFlag;
        }

        /// <summary>
        /// 检测线是否完全不处于指定面图层图形的边界上
        /// </summary>
        /// <param name="line"></param>
        /// <param name="feaClass"></param>
        /// <param name="polyOidLst"></param>
        /// <returns></returns>
        private bool NotINBoundaryofPolygon(IPolyline line, IFeatureClass feaClass, ref List<int> polyOidLst)
        {
            // Same query as InBoundaryofPolygon, but true only when no polygon has the line on
            // its boundary; the polygons that do are left in polyOidLst for the error.
            bool retFlag = false;

            try
            {
                polyOidLst.Clear();
                //参数判空
                if (line == null)
                {
                    return false;
                }

                if (feaClass == null)
                {
                    return false;
                }

                //空间查询
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelRelation;
                spatialFilter.SpatialRelDescription = "FTFFTF***";
                spatialFilter.GeometryField = feaClass.ShapeFieldName;
                spatialFilter.Geometry = line;

                spatialFilter.WhereClause = this.GetWhereClause(this, ((IDataset)feaClass).Name);
                IFeatureCursor cursor = feaClass.Search(spatialFilter, true);
                IFeature anotherFeature = cursor.NextFeature();
                if (anotherFeature == null)
                {
                    retFlag = true;
                }

                while (anotherFeature != null)
                {
                    polyOidLst.Add(anotherFeature.OID);
                    anotherFeature = cursor.NextFeature();
                }

                ReleaseCursor(cursor as ICursor);
            }
            catch (System.Exception ex)
            {
                // A failure after a row was read returns false, so the line is reported with the
                // OIDs gathered so far.
                this.AddLogMessage(ex.Message);
            }

            return retFlag;
        }


        /// <summary>
        /// 获取图层里所有线
        /// </summary>
        /// <param name="feaClass"></param>
        /// <returns></returns>
        private Dictionary<int, IGeometry> GetListLines(IFeatureClass feaClass)
        {
            Dictionary<int, IGeometry> lineList = new Dictionary<int, IGeometry>();

            if (feaClass == null)
            {
                return lineList;
            }

            IQueryFilter queryFilter = new QueryFilterClass();
            // Uses the same GetWhereClause filter as the polygon queries, keyed by this class's
            // dataset name.
            queryFilter.WhereClause = this.GetWhereClause(this, ((IDataset)feaClass).Name);
            IFeatureCursor cursor = feaClass.Search(queryFilter, true);
            IFeature feature = cursor.NextFeature();
            while (feature != null)
            {
                lineList.Add(feature.OID, feature.ShapeCopy);
                feature = cursor.NextFeature();
            }
            ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
            return lineList;
        }

        /// <summary>
        /// 释放cursor
        /// </summary>
        /// <param name="cursor"></param>
        private void ReleaseCursor(ICursor cursor)
		{
			// Null-safe wrapper around ComReleaser.ReleaseCOMObject for query cursors.
			if(cursor != null)
			{
				ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
			}
			cursor = null;
		}

        private void SetCheckError(int oid, CheckClass lineCheckClass, CheckClass polyCheckClass, List<int> polyOidLst)
        {
            // Display names fall back to Name when AliasName is null or empty, while LayerName and
            // RelatedLayerName always use Name.
            string lineAliasName = string.IsNullOrEmpty(lineCheckClass.AliasName) ? lineCheckClass.Name : lineCheckClass.AliasName;
            string polyAliasName = string.IsNullOrEmpty(polyCheckClass.AliasName) ? polyCheckClass.Name : polyCheckClass.AliasName;

            string polyFeaOids = string.Empty;
            // Polygon OIDs are joined with semicolons: [12, 40] builds "12;40;" and TrimEnd makes
            // it "12;40"; an empty list gives an empty string.
            foreach (int polyOid in polyOidLst)
            {
                polyFeaOids += polyOid.ToString() + ";";
            }
            polyFeaOids = polyFeaOids.TrimEnd(';');

            CheckError error = new CheckError();
            error.Rule = this;
            error.Tag = "";
            error.ErrorFeatureOID = oid;
            error.ErrorOldOID = oid;
            error.LayerName = lineCheckClass.Name;
            error.RelatedLayerName = polyCheckClass.Name;
            // The wording follows the mode: in boundary mode it says the line is not on the listed
            // polygons' boundary, otherwise that it is.
            if (_isInBoundaryofPolygon)
            {
                error.ErrorDescription = "线图层[" + lineAliasName + "]OID为" + oid + "的线不在图层[" + polyAliasName + "]OID为" + polyFeaOids + "的图形的边界上";
            }
            else
            {
                error.ErrorDescription = "线图层[" + lineAliasName + "]OID为" + oid + "的线在图层[" + polyAliasName + "]OID为" + polyFeaOids + "的图形的边界上";
            }

            results.Add(error);
        }

        /// <summary>
		/// 设置检查错误
		/// </summary>
		/// <param name="oid">错误的ID</param>
		/// <param name="feaClass">错误的图层</param>
		/// <param name="relationClass">关联的图层</param>
		private void SetCheckError(int oid, IFeatureClass feaClass, IFeatureClass relationClass)
		{
			CheckError error = new CheckError();
			error.Rule = this;
			error.Tag = "";
			error.ErrorFeatureOID = oid;
			error.ErrorOldOID = oid;
			// Layer names come from the dataset names, and the description uses the first class's
			// alias.
			error.LayerName = ((IDataset)(feaClass)).Name;
			error.RelatedLayerName = ((IDataset)(relationClass)).Name;
            if (_isInBoundaryofPolygon)
            {
                error.ErrorDescription = "ID为" + oid + "线不在" + feaClass.AliasName + "图层的任何图形的边界上";
            }
            else
            {
                error.ErrorDescription = "ID为" + oid + "线在" + feaClass.AliasName + "图层某个图形的边界上";
            }
            results.Add(error);
		}
		
		/// <summary>
		/// 设置检查错误
		/// </summary>
		/// <param name="desc">检查错误的描述</param>
		private void SetCheckError(string desc)
		{
			CheckError error = new CheckError();
			error.Rule = this;
			error.Tag = "";
			// An OID of -1 marks an error not tied to any feature; the text goes to ExceptionDesc
			// instead of ErrorDescription.
			error.ErrorFeatureOID = -1;
			error.ErrorOldOID = -1;
			error.ExceptionDesc = desc;
			results.Add(error);
		}
	}
}
