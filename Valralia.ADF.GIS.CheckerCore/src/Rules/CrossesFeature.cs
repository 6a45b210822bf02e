/*
 * Holds one contour feature that crosses a river, along with the crossing point and its distance
 * along that river. It also reads the feature's elevation from a named field.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 要素相交几何图形
    /// </summary>
    public class CrossesFeature
    {
        public int Index = -1;
        /// <summary>
        /// 交点
        /// </summary>
        public IPoint CrossPoint;

        /// <summary>
        /// 要素
        /// </summary>
        public IFeature  RelFeature;

        /// <summary>
        /// 点到起点的距离
        /// </summary>
        public double DistanceToFromPoint;

        public CrossesFeature()
        {
        }


        public CrossesFeature(IFeature feature)
        {
            RelFeature = feature;
        }

        public double GetElevValue(string elevFieldName)
        {
            double elev = 0;
            object objElev = null;

            int index = RelFeature.Fields.FindField(elevFieldName);
            if (index > -1)
            {
                objElev = RelFeature.get_Value(index);
            }

            elev = System.Convert.ToDouble(objElev);
            return elev;
        }
    }
}
