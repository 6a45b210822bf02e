/*
 * Reports line features whose interiors cross into polygon features. Execute loads both source
 * feature classes and runs the base checks. CheckFeatureClass then walks the line features under
 * the configured where clause and asks CheckFeatureValue for the polygons each line's interior
 * meets, recording one CheckError per crossing line. GetPointInAreaInterior supplies the error
 * location, using IsLineEndPointInAreaBoundy to pick an overlap endpoint that lies away from the
 * polygon boundary. Progress is reported once per line feature.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
namespace Valralia.ADF.GIS.CheckerCore.Rules
{
	/// <summary>
	/// 线不允许穿过面规则。
	/// 检查类型定义里，线图层为源图层，面要素为参考图层。
	///	按线面图层的图层一一建立检查项
	/// </summary>
	///
    [Serializable]
	public class LineNoCrossArea : RuleBase
	{
		protected CheckClass originClass;
		protected CheckClass destinationClass;
		/// <summary>
		/// Not serialized; both fields are refilled from OriginClass and DestinationClass at the
		/// start of each Execute.
		/// </summary>
		[NonSerialized]
		private IFeatureClass lineFeatureClass;
		[NonSerialized]
		private IFeatureClass areaFeatureClass;


		#region 构造函数
		public LineNoCrossArea()
		{
			AliasName = "线要素不允许穿过面要素";
			Name = "LineNoCrossArea";
			helpString = "线要素不允许穿过面要素：如道路线不能伸入房屋面内。";
			category = "拓扑检查规则基类";
		}
		#endregion

		#region 属性定义
		//待检图层
		[System.ComponentModel.Description("需要进行检查的源图层")]
		[System.ComponentModel.DisplayName("源检查图层")]
		[System.ComponentModel.Category("参数")]
		public virtual CheckClass OriginClass
		{
			get
			{
				return originClass ;
			}
			set
			{
				originClass = value;
			}
		}

		//待检查的参考图层
		[System.ComponentModel.DisplayName("参照检查图层")]
		[System.ComponentModel.Description("需要进行检查的参照图层")]
		[System.ComponentModel.Category("参数")]
		public virtual CheckClass DestinationClass
		{
			get
			{
				return destinationClass ;
			}
			set
			{
				destinationClass = value;
			}
		}

		

		#endregion

		#region 逻辑实现

		/// <summary>
		/// The base checks run first. After that the origin must be a line layer and the
		/// destination a polygon layer, and a failure logs the name of the wrong layer.
		/// </summary>
		public override bool CheckParaValid()
		{
			if (!base.CheckParaValid())
			{
				return false;
			}

			if (this.OriginClass .FeatureLayerType  != enumFeatureLayerType.FTLine )
			{
				this.AddLogMessage("待检数据的源图层："+this.OriginClass .Name +"不是线图层，无法进行检查！");
				return false;
			}
			if (this.destinationClass .FeatureLayerType  != enumFeatureLayerType.FTPolygon  )
			{
				this.AddLogMessage ("待检数据的参照图层："+this.DestinationClass .Name +"不是面图层，无法进行检查！");
				return false;
			}
			return true;
		}

		//执行检查
		public override bool Execute()
		{
			// Both classes are read before base.Execute runs, so they are set even when that call
			// returns false.
			lineFeatureClass = this.OriginClass .GetSourceFeatureClass () as IFeatureClass ;
			areaFeatureClass = this.DestinationClass .GetSourceFeatureClass () as IFeatureClass ;

			if (!base.Execute())
			{
				return false;
			}
			if (results == null)
			{
				results = new List<CheckError>();
			}

			try
			{
				// A false result here is only logged and Execute still returns true; only an
				// exception makes it return false.
				if (!this.CheckFeatureClass (lineFeatureClass ,areaFeatureClass))
				{
					this.AddLogMessage ("待检查图层:"+(lineFeatureClass as IDataset ).Name+"检查出错！");
				}
				
				return true;
			}
			catch (Exception err)
			{
				this.AddLogMessage ("检查出现异常！信息："+err .Message );
				return false;
			}
		}

		//逐要素进行检查
		private bool CheckFeatureClass(IFeatureClass featClass, IFeatureClass areaFeatClass)
		{
			try
			{
				int count = 0;
				int currentIndex = 0;
				IQueryFilter pQueryFilter = null;
				// The same where clause helper filters both layers, each by its own name. An empty
				// clause leaves the filter null, so every feature is counted and searched.
				string whereClause = GetWhereClause(this, (featClass as IDataset).Name);
				if(!string.IsNullOrEmpty(whereClause))
				{
					pQueryFilter = new QueryFilterClass();
					pQueryFilter.WhereClause = whereClause;
				}
				ProgressEventArgs args = new ProgressEventArgs();
				count = featClass.FeatureCount(pQueryFilter);
				args.Count = count;
				TotalCount = count;
				IFeatureCursor pCur = featClass.Search(pQueryFilter, false);
				IFeature feature = pCur.NextFeature();
				string selFeatureClassName = (featClass as IDataset).Name;
				string intersectFeatureClassName = (areaFeatClass as IDataset).Name;
				string FeatureClassAlias = (areaFeatClass as IDataset).Name;
				IFeature intersectFeature = null;
				while (feature != null)
				{
					currentIndex++;
					List<IFeature> intersectFeatures = CheckFeatureValue(feature.ShapeCopy , areaFeatClass);
					//首先求折线和面的内部相交，是否有线端点在多边形的内部部分，
					if (intersectFeatures.Count>0)
					{
						// The break at the end of the body means only the first polygon returned
						// produces an error, so each crossing line is reported once.
						for (int i = 0; i < intersectFeatures.Count ;i ++)
						{
							intersectFeature = intersectFeatures[i];
							CheckError checkerr = new CheckError();
							checkerr.Rule = this;
							checkerr.ErrorFeatureOID = feature.OID;
							checkerr.ErrorOldOID = feature.OID;
							checkerr.Tag = feature;
							checkerr.LayerName = selFeatureClassName;
							checkerr.RelatedLayerName = intersectFeatureClassName; 
							checkerr.ErrorDescription = "线要素" + feature.OID + "穿过 图层: [" + areaFeatClass.AliasName + "]的面要素" + intersectFeature.OID;
							checkerr.ErrLocation=new ErrorLocation ();
							// Holds at most one "x,y" string; it is empty when no endpoint away
							// from the boundary is found.
							checkerr.ErrLocation .LocationPoints =GetPointInAreaInterior(feature ,intersectFeature);
							{
								this.results.Add(checkerr);
							}
							break;
						}
						
						
					}
				
					args.CurrentValue = currentIndex;
					InvokeProgress(args);
					feature = pCur.NextFeature();
				}
				ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCur);
				return true;
			}
			catch (Exception err)
			{
				LogHelper.Error.Append(err);
				return false;
			}
		}

		private List<IFeature> CheckFeatureValue(IGeometry pGeo, 
			IFeatureClass pFeatClass)
		{
			List<IFeature> results=new List<IFeature>();
			try
			{
				ISpatialFilter filter =new SpatialFilterClass();
				filter.Geometry =pGeo;
				filter.GeometryField  =pFeatClass .ShapeFieldName ;
				filter.SpatialRel =esriSpatialRelEnum.esriSpatialRelRelation;
				// The DE-9IM pattern "T********" requires only that the interiors of the line and
				// the polygon intersect. A line that merely touches a polygon's boundary is
				// therefore not returned.
				filter.SpatialRelDescription ="T********";
				//过滤条件
				string whereClause = GetWhereClause(this, (pFeatClass as IDataset).Name);
				if(!string.IsNullOrEmpty(whereClause))
				{
					filter.WhereClause = whereClause;
				}
				// The cursor is non-recycling, so each feature added to the list stays a distinct
				// object after the cursor moves on.
				IFeatureCursor curFeature =  pFeatClass .Search(filter,false  );
				IFeature feature=curFeature.NextFeature ();
				while(feature!=null)
				{
					{
						results.Add (feature );
					}
					feature=curFeature.NextFeature ();
				}
				ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject (curFeature);
				return results;
			}
			catch (Exception err)
			{
				LogHelper.Error.Append(err);
				// On failure the error is logged and the polygons found so far are returned.
				return results;
			}
		}

		

		//得线在面内部的点的坐标
		private List<string> GetPointInAreaInterior(IFeature pLineFeature, IFeature pAreaFeature)
		{
			List<string>  strResult = new List<string>();

			try
			{
				//找线端点在面内的折线
				ITopologicalOperator4 topo = pLineFeature.ShapeCopy  as ITopologicalOperator4;
				// The intersection is taken at dimension 1, so the result is the part of the line
				// that lies inside or along the polygon.
				IGeometry geoIntersect = topo.Intersect(pAreaFeature.ShapeCopy,esriGeometryDimension.esriGeometry1Dimension );

				//找到这条线后，找出端点不在面边界，也不在面外的线端点，求出端点坐标
				if(geoIntersect.GeometryType !=esriGeometryType.esriGeometryPoint)
				{
					if(geoIntersect.GeometryType ==esriGeometryType.esriGeometryPolyline)
					{
						IPolyline pPolyline = geoIntersect as IPolyline;
						IPolygon pPolygon1 = (pAreaFeature.ShapeCopy) as IPolygon;
						// The from-point is used if it lies more than 1e-4 from the boundary;
						// otherwise the to-point gets the same test. If both ends lie on the
						// boundary, no point is added. Example: if the overlap starts on a house
						// wall and ends inside the house, the to-point is reported.
						if(IsLineEndPointInAreaBoundy(pPolygon1,pPolyline.FromPoint , 1e-4)==false)
						{
							string srlLoc = pPolyline.FromPoint.X.ToString() + "," + pPolyline.FromPoint.Y.ToString();
							strResult.Add(srlLoc);
						}
						else if(IsLineEndPointInAreaBoundy(pPolygon1,pPolyline.ToPoint , 1e-4)==false)
						{
							string srlLoc = pPolyline.ToPoint.X.ToString() + "," + pPolyline.ToPoint.Y.ToString();
							strResult.Add(srlLoc);
						}
					}
				}
				
			}
			catch
			{

			}
			// Also reached after an error in the geometry work, which is swallowed and leaves the
			// list empty.
			return strResult;
		}
		/// <summary>
		/// 判断线的端点是否在搜索半径之内的多边形的边界上。这个要求作为多边形的内外转换的边界的交线，由于浮点数计算精度的原因，不能要求交线的两个端点在多边形的边界上
		/// 往上偏移一个搜索半径，如果中心点处在这个范围之内，那么就认为是在边上
		/// </summary>
		/// <param name="polygon"></param>
		/// <param name="queryPoint"></param>
		/// <param name="searchRadius"></param>
		/// <returns></returns>
		private bool IsLineEndPointInAreaBoundy(IPolygon polygon , IPoint queryPoint , double  searchRadius)
		{
			double hitDistance = 0;
			int hitPartIndex = 0;
			int boundryHitSegmentIndex = 0;
			bool boundryHit = false;

			IHitTest hitTest =(IHitTest) polygon;
			// Tests against the boundary part only; true means the point lies within searchRadius
			// of some boundary segment. The query point is also passed as the hit-point output.
			return hitTest.HitTest(queryPoint,searchRadius,esriGeometryHitPartType.esriGeometryPartBoundary,queryPoint,ref hitDistance,ref hitPartIndex,ref boundryHitSegmentIndex,ref boundryHit);
		}

		#endregion
	}
}
