/*
 * Checks how well a polygon layer meets its map-sheet frame at the four corners. CheckParaValid
 * does more than validate: it opens the feature class and builds the frame polygon from the map
 * number and the layer's extent, and Execute depends on both. CheckFeatureClass unions all
 * polygons into one geometry. It then takes the same indexed corner point from that union and from
 * the frame, and records an error for each corner whose distance exceeds Precision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary> 
    /// 目的：图廓检查
    /// 类型：CheckClassRuleBase类型
    /// </summary>
    [Serializable]
    public class PrecisionOfFrameAndLayer : CheckClassRuleBase
    {
        /// <summary>
        /// Largest allowed corner distance, in the coordinate units of the checked layer.
        /// CheckParaValid rejects zero or negative values.
        /// </summary>
        protected double precision;

        /// <summary>
        /// Set in CheckParaValid and read by Execute, so CheckParaValid must run first.
        /// </summary>
        [NonSerialized]
        private IFeatureClass checkFeatureClass;
        /// <summary>
        /// The frame geometry built in CheckParaValid; its corners are the reference points.
        /// </summary>
        [NonSerialized]
        private IGeometry mapPolygon = null;

        public PrecisionOfFrameAndLayer()
        {
           this.name = "PrecisionOfFrameAndLayer";
           this.aliasName = "图廓咬合精度检查";
           this.helpString = "检查指定图层与图廓范围是否满足设定的图廓咬合精度要求。如境界图层(boua)与图廓范围的精度。";
           
        }

        #region 参数设置
        [Description("请设置图廓咬合精度")]
        [DisplayName("图廓咬合精度")]
        [Category("参数")]
        public double Precision
        {
            get { return precision; }
            set { precision = value; }
        }
        #endregion
        
        #region IRule接口
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;
            checkFeatureClass = this.checkFC.GetSourceFeatureClass();
            if (checkFeatureClass == null)
            {
                this.AddLogMessage(string.Format("打开待检查的图层：{0}失败！", checkFC.Name));
                return false;
            }
            // Only polygon layers are accepted, because the corners are taken from the union of
            // their shapes.
            if (checkFeatureClass.ShapeType != ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
            {
                this.AddLogMessage(string.Format("待检查的图层：{0}不是面层！", checkFC.Name));
                return false;
            }

            if (this.precision <= 0)
            {
                this.AddLogMessage("图廓检查精度必须是大于0的数！");
                return false;
            }

            string mapNumber = CommonUtil.getMapNumber();
            IGeoDataset pGeoData = checkFeatureClass as IGeoDataset;
            double pXMax = pGeoData.Extent.XMax;
            // The frame is derived from the map number together with the layer extent's XMax.
            mapPolygon = CommonUtil.GetFreameGeometry(mapNumber, pXMax);
            if (mapPolygon == null || mapPolygon.IsEmpty)
            {
                this.AddLogMessage(string.Format("待检MDB文件名称：{0}命名有误，图廓范围获取失败！", mapNumber));
                return false;
            }
            

            return true;
        }
        
        public override bool Execute()
        {
            if (!base.Execute()) return false;

            // Lazily creates the result list, so errors can be added even if the base class did
            // not set it up.
            if (results == null) results = new List<CheckError>();

            try
            {
                // A failed pass is only logged; Execute still returns true.
                if (!this.CheckFeatureClass(checkFeatureClass))
                {
                    this.AddLogMessage("待检查图层:" + ((IDataset)checkFeatureClass).Name + "检查出错！");
                }
                return true;
            }
            catch (Exception ex)
            {
                this.AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
        }
        
        private bool CheckFeatureClass(IFeatureClass featClass)
        {
            try
            {

                int totalCount = 0;
                int num = 0;
                ProgressEventArgs pe = new ProgressEventArgs();
                // Progress always has four steps, one for each corner.
                totalCount = 4;
                pe.Count = totalCount;
                this.TotalCount = totalCount;
               
                string fcName = ((IDataset)featClass).Name;
                CheckError result;
                double factPrecision;
                // Returns null when the class has no features.
                IGeometry unionGeometry = GetUnionGeometry(featClass);
                IPoint pointData;
                IPoint pointMap;
                IList<IPoint> pPoints = null;
                for (int i = 0; i < 4; i++)
                {
                    num++;                    
                    // The same index i selects the matching corner on the data union and on the
                    // frame, so both sides are compared corner for corner.
                    pointData = CommonUtil.GetFlagPoint(unionGeometry, i); 
                    //原图层的图廓点
                    pointMap = CommonUtil.GetFlagPoint(mapPolygon, i); 
                    //标准图廓点
                    if (this.CheckGeometryPrecision(pointData, pointMap, out factPrecision))
                    {
                        // The error carries both points, data corner first and frame corner
                        // second, in ExtendedAttribute.
                        pPoints = new List<IPoint>();
                        pPoints.Add(pointData);
                        pPoints.Add(pointMap);

                        result = new CheckError();
                        result.Rule = this;
                        result.ErrorFeatureOID = -1;
                        result.ErrorOldOID = -1;
                        result.Tag = null;
                        result.LayerName = fcName;
                        result.ErrorDescription = this.GetErrorDesp(i, factPrecision);
                        result.ExtendedAttribute = pPoints;
                        this.results.Add(result);
                    }
                    pe.CurrentValue = num;
                    this.InvokeProgress(pe);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        //得到所有要素图形的合并图形
        private IGeometry GetUnionGeometry(IFeatureClass featClass)
        {
            IGeometry geomUnion = null;
            IGeometry geom =null;           
			ITopologicalOperator2 topo2 = null;
			ITopologicalOperator2 topoTemp=null;
            IFeatureCursor featCursor = featClass.Search(null, false);
            IFeature feature = featCursor.NextFeature();

            while (feature != null)
            {
                // ShapeCopy is a copy, so simplifying it does not change the stored feature.
                geom = feature.ShapeCopy;

                topoTemp = geom as ITopologicalOperator2;
                topoTemp.IsKnownSimple = false;
                topoTemp.Simplify();               

                if (geomUnion == null)
                {
                    geomUnion = geom;
                }
                else
                {
                    // The running union is simplified again before each Union, because it may have
                    // become non-simple after earlier unions.
                    topo2 = geomUnion as ITopologicalOperator2;

                    topo2.IsKnownSimple = false;
                    topo2.Simplify();
                    geomUnion = topo2.Union(geom);
                }
                feature = featCursor.NextFeature();
            }
            if (System.Runtime.InteropServices.Marshal.IsComObject(featCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(featCursor);
            return geomUnion;
        }

        private bool CheckGeometryPrecision(IPoint dataPoint, IPoint mapPoint, out double pFactPrecision)
        {
            pFactPrecision = 0;
            try
            {
                // 计算误差
                double dY = mapPoint.Y - dataPoint.Y;
                double dX = mapPoint.X - dataPoint.X;
                // Plain Euclidean distance; for example, dX = 3 and dY = 4 give 5.
                pFactPrecision = Math.Sqrt(dX * dX + dY * dY);
                // Returns true when the corner is out of tolerance: a distance of 5 against a
                // precision of 2 produces an error.
                if (pFactPrecision > this.precision) return true;
                return false;
            }
            catch (Exception ex)
            {
                // On an exception it returns false, so that corner is not reported.
                LogHelper.Error.Append(ex);
                return false;
            }
        }
        
        /// <summary>
        /// cornerIndex follows the corner order used in CheckFeatureClass. Any other value gets a generic
        /// label.
        /// </summary>
        private string GetErrorDesp(int cornerIndex, double factPrecision)
        {
            string cornerType;
            switch (cornerIndex)
            {
                case 0:
                    cornerType = "左下角点";
                    break;
                case 1:
                    cornerType = "左上角点";
                    break;
                case 2:
                    cornerType = "右上角点";
                    break;
                case 3:
                    cornerType = "右下角点";
                    break;
                default:
                    cornerType = "角点";
                    break;
            }
           // The message shows the same corner label twice, followed by the measured distance and
           // the configured precision.
           return string.Format("图形{0}与图廓{1}实际精度为{2},大于图廓检查精度{3}！", cornerType, cornerType, factPrecision, this.precision);            
        }


        #endregion

    }
    
}
