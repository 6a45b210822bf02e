/*
 * Reports features that lie outside a standard map sheet's frame, widened by a tolerance.
 * CheckParaValid must run first. It takes the sheet ID from the data file name, builds the frame
 * polygon from it and opens the feature classes of the target dataset. Execute then buffers that
 * frame and turns the buffer's vertices into "X,Y" strings that every error shares as its
 * location. For each feature class it runs a relation query against the buffer and adds one
 * CheckError to results for each matched feature, reporting it as outside the sheet.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Data;
using System.IO;
using ESRI.ArcGIS.ADF;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 检查要素是否在图幅范围内
    /// </summary>
    [Serializable]
    public class CoveredByAreaEx : RuleBase
    {
        #region 字段

        //图幅范围
        [NonSerialized]
        private IPolygon _polyGon;
        /// <summary>
        /// Dataset whose check classes supply the feature classes to test; CheckParaValid fails
        /// when it is null.
        /// </summary>
        private CheckDataset _targetDataSet;
        /// <summary>
        /// Sheet ID taken from the data file name in CheckParaValid and quoted in every error
        /// description.
        /// </summary>
        private string _mapFrameID = string.Empty;
        /// <summary>
        /// Passed unchanged to CommonUtil.GetFreameGeometry alongside the sheet ID when the frame
        /// is built.
        /// </summary>
        private bool _isHaveZoneNumber = true;
        /// <summary>
        /// Buffer distance, in the frame polygon's units, added around the sheet before testing.
        /// With the default 0.01 the frame grows by 0.01 on every side, so a feature overshooting
        /// the edge by less than that is not reported.
        /// </summary>
        private double _tolerance = 0.01;
        
        /// <summary>
        /// Feature classes opened in CheckParaValid and walked by Execute; not serialized, so
        /// CheckParaValid has to run again after deserialization.
        /// </summary>
        [NonSerialized]
        private List<IFeatureClass> featureLayers;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CoveredByAreaEx()
            : base()
        {
            name = "CoveredByAreaEx";
            category = "拓扑检查规则";
            aliasName = "检查要素是否在图幅范围内";
            helpString = "检查要素是否指定在图幅范围内";
        }

        #region Properties

        [DisplayName("是否带带号"), Description("是否带带号"), Category("参数")]
        public bool IsHaveZoneNumber
        {
            get { return _isHaveZoneNumber; }
            set { _isHaveZoneNumber = value; }
        }

        
        [DisplayName("容差"), Description("外图廓容差"), Category("参数")]
        public double Tolerance
        {
            get { return _tolerance; }
            set { _tolerance = value; }
        }

        /// <summary>
        /// 需要进行检查的数据集
        /// </summary>
        [DisplayName("待检查数据集")]
        [Description("需要进行检查的数据集")]
        [Category("参数")]
        public CheckDataset TargetDataSet
        {
            get
            {
                return _targetDataSet;
            }
            set
            {
                _targetDataSet = value;
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// 检查输入参数的合法性
        /// </summary>
        /// <returns>规则是否可以检查</returns>
        public override bool CheckParaValid()
        {
            // The sheet ID is the data file name without folder or extension, and it is stored
            // even when validation fails later on.
            string idFrame = Path.GetFileNameWithoutExtension(
                ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.DataFileName);
            _mapFrameID = idFrame;
            if (_targetDataSet == null)
                return false;

            // The frame polygon is kept in a non-serialized field for Execute; a null result, or a
            // geometry that is not a polygon, fails validation with a log message.
            _polyGon = CommonUtil.GetFreameGeometry(idFrame, _isHaveZoneNumber) as IPolygon;
            if (_polyGon == null)
            {
                AddLogMessage("图幅号不正确,请检查是否标准图幅!");
                return false;
            }

            //设置features
            featureLayers = new List<IFeatureClass>();
            IFeatureClass featureLayer = null;
            // Check classes whose source feature class cannot be opened are logged and skipped, so
            // validation fails only when none of them opens.
            foreach (CheckClass desc in _targetDataSet.CheckClassList)
            {
                featureLayer = desc.GetSourceFeatureClass();
                if (featureLayer == null)
                {
                    AddLogMessage("不能打开图层名称为：" + desc.Name
                        + "的图层，请检查待检数据中是否存在该图层!");
                    continue;
                }
                featureLayers.Add(featureLayer);
            }
            if (featureLayers.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// 功能:检查要素是否在按容差缓冲后的图幅范围内
        /// 要求:对所有的错误都要记录在数据集中
        /// </summary>
        public override bool Execute()
        {
            // Execute reads _polyGon and featureLayers, so it depends on a prior successful
            // CheckParaValid.
            base.Execute();
            //为了处理方便，使用另外一个Polygon，接收“缓冲”的结果
            ITopologicalOperator2 polyTop_OF_PolyGon = _polyGon as ITopologicalOperator2;
            // The frame is buffered outward by the tolerance and then simplified, and every query
            // below uses this widened polygon rather than the raw frame.
            IPolygon polyGon_yuanlai_Area_150Percent = polyTop_OF_PolyGon.Buffer(_tolerance) as IPolygon;
            ((ITopologicalOperator)polyGon_yuanlai_Area_150Percent).Simplify();

            List<string> locationPoints = new List<string>();
            IPointCollection polyGonPtsColll = polyGon_yuanlai_Area_150Percent as IPointCollection;
            IPoint pt = null;
            string ptXY = string.Empty;
            // Each vertex of the buffer becomes one "X,Y" string; the single list is assigned by
            // reference to the errors of every layer.
            for (int xuhao = 0; xuhao < polyGonPtsColll.PointCount; xuhao++)
            {
                pt = polyGonPtsColll.get_Point(xuhao);
                ptXY = string.Format("{0},{1}", pt.X, pt.Y);
                locationPoints.Add(ptXY);
            }

            string temp_fcName ;
            
            
            IQueryFilter spatialFilter ;
            string whereClause;
            IQueryFilter queryFilter;
            IFeatureCursor positionCursor;
            IFeature pPosFeature;
            
            
            foreach (IFeatureClass m_FeaClass in featureLayers)
            {
                temp_fcName = (m_FeaClass as IDataset).Name;
                // The filter uses the DE-9IM pattern "******T**", whose seventh cell pairs the
                // exterior of one geometry with the interior of the other; every feature it
                // returns becomes an error.
                spatialFilter = new SpatialFilterClass();
                (spatialFilter as ISpatialFilter).Geometry = polyGonPtsColll as IGeometry;
                (spatialFilter as ISpatialFilter).SpatialRel = esriSpatialRelEnum.esriSpatialRelRelation;
                ((ISpatialFilter)spatialFilter).SpatialRelDescription = "******T**";
                ((ISpatialFilter)spatialFilter).GeometryField = m_FeaClass.ShapeFieldName;
                // A non-empty where clause for the layer restricts both the count and the spatial
                // search; when it is empty, queryFilter stays null and FeatureCount counts every
                // feature.
                whereClause = GetWhereClause(this,temp_fcName);

                queryFilter = null;
                if (!string.IsNullOrEmpty(whereClause))
                {
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = whereClause;
                    ((ISpatialFilter)spatialFilter).WhereClause = whereClause;
                }
                // TotalCount sums the features considered in each layer, not only those in error.
                TotalCount += m_FeaClass.FeatureCount(queryFilter);
                // The cursor is non-recycling, so each returned feature is a separate object; the
                // cursor is released once this layer's loop ends.
                positionCursor = m_FeaClass.Search(spatialFilter, false);
                pPosFeature = positionCursor.NextFeature();
                int Allcount = 0;
                CheckError pError = null;
                IEnvelope pEnvelop = polyGon_yuanlai_Area_150Percent.Envelope;
                while (pPosFeature != null)
                {
                    Allcount++;
                    pError = new CheckError();
                    pError.ErrorDescription = "要素ID为" + pPosFeature.OID + "的要素不在图幅" + _mapFrameID + "范围内";
                    pError.ErrorFeatureOID = pPosFeature.OID;
                    pError.ErrorOldOID = pPosFeature.OID;
                    pError.LayerName = temp_fcName;
                    pError.Rule = this;
                    pError.ErrLocation=new ErrorLocation();
                    pError.ErrLocation.LocationPoint4Polygon = locationPoints;
                    results.Add(pError);
                    pPosFeature = positionCursor.NextFeature();
                }
                // Allcount counts only this layer's errors and is logged once per layer.
                InvokeLogMessage(null, string.Format("图层{0}共{1}个错误", temp_fcName, Allcount), false);
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(positionCursor);
            }
            return true;
        }
        #endregion
    }
}
