/*
 * Builds ArcObjects spatial references for the 1954, 1980 and 2000 coordinate systems: geographic
 * systems and zone-based projected systems measured in meters. Each public projected getter only
 * picks a projection type and name strings, then delegates to CreateProjectedSpatialRef. That
 * method derives the false easting and central meridian from the zone interval and zone number,
 * fills in the projection's default parameters, and defines the system over the geographic system
 * the caller passes in. The 1954 and 1980 geographic systems come from the factory's predefined
 * types, while the 2000 one is defined by hand from a spheroid and a datum.
 */
using System;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class EsriSpatialRefUtil
    {
        public EsriSpatialRefUtil()
        {
        }

        /// <summary>
        /// 西安1980高斯克吕格投影坐标系
        /// </summary>
        public static ISpatialReference GetSpatialRef1980PCS(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            return CreateProjectedSpatialRef((int)esriSRProjectionType.esriSRProjection_GaussKruger,
                "1980CGCS", "1980_GaussKruger", "GaussKruger", "GaussKruger is the projection",
                iZoneInterval, iZoneNo, bWithZoneNum, gcs);
        }

        public static ISpatialReference GetSpatialRef1980PCSUTM(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            return CreateProjectedSpatialRef((int)esriSRProjectionType.esriSRProjection_TransverseMercator,
                "1980CGCS", "1980_GaussKruger", "GaussKruger", "GaussKruger is the projection",
                iZoneInterval, iZoneNo, bWithZoneNum, gcs);
        }

        /// <summary>
        /// 北京1954高斯克吕格投影坐标系
        /// </summary>
        public static ISpatialReference GetSpatialRef1954PCS(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            return CreateProjectedSpatialRef((int)esriSRProjectionType.esriSRProjection_GaussKruger,
                "1954CGCS", "1954_GaussKruger", "GaussKruger", "GaussKruger is the projection",
                iZoneInterval, iZoneNo, bWithZoneNum, gcs);
        }

        public static ISpatialReference GetSpatialRef1954PCSUTM(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            return CreateProjectedSpatialRef((int)esriSRProjectionType.esriSRProjection_GaussKruger,
                "1954CGCS", "1954_GaussKruger", "GaussKruger", "GaussKruger is the projection",
                iZoneInterval, iZoneNo, bWithZoneNum, gcs);
        }

        /// <summary>
        /// 国家2000高斯克吕格投影坐标系
        /// </summary>
        public static ISpatialReference GetSpatialRef2000PCS(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            return CreateProjectedSpatialRef((int)esriSRProjectionType.esriSRProjection_GaussKruger,
                "2000CGCS", "2000_GaussKruger", "GaussKruger", "GaussKruger is the projection",
                iZoneInterval, iZoneNo, bWithZoneNum, gcs);
        }

        /// <summary>
        /// Transverse Mercator with UTM naming, using the same zone arithmetic as the Gauss-Kruger
        /// getters.
        /// </summary>
        public static ISpatialReference GetSpatialRef2000PCSUTM(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            return CreateProjectedSpatialRef((int)esriSRProjectionType.esriSRProjection_TransverseMercator,
                "2000CGCS", "2000_UTM", "UTM", "UTM is the projection",
                iZoneInterval, iZoneNo, bWithZoneNum, gcs);
        }

        /// <summary>
        /// 按投影类型、分带方式和带号创建投影坐标系
        /// </summary>
        private static ISpatialReference CreateProjectedSpatialRef(int projectionType, string pcsName, string pcsAlias,
            string pcsAbbreviation, string pcsRemarks, int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            try
            {
                // The system object is created first and is filled in only by the Define call at
                // the end.
                IProjectedCoordinateSystem pcs = new ProjectedCoordinateSystemClass();
                ISpatialReferenceFactory factory = new SpatialReferenceEnvironmentClass();

                double metersPerUnit = 1d;
                string unitName = "Meter";
                // The meter unit is redefined with the name "Meter" and 1 meter per unit before it
                // is used as the projected unit.
                IUnit unit = factory.CreateUnit((int)esriSRUnitType.esriSRUnit_Meter);
                ((ILinearUnitEdit)unit).DefineEx(unitName, null, null, null, ref metersPerUnit);
                IProjection projection = factory.CreateProjection(projectionType);

                // Define takes every argument by ref as object, hence these boxed locals; usage is
                // passed as an empty string.
                object name = pcsName;
                object geographicCs = gcs;
                object projectedUnit = unit;
                object projectionObj = projection;
                object alias = pcsAlias;
                object abbreviation = pcsAbbreviation;
                object remarks = pcsRemarks;
                object usage = "";

                double falseEasting = 500000d;
                double centralMeridian = 0d;
                //带号加在东偏移量前面
                if (bWithZoneNum)
                {
                    string easting = falseEasting.ToString();
                    easting = iZoneNo.ToString() + easting;
                    falseEasting = Convert.ToDouble(easting);
                }
                // For a 3-degree interval the central meridian is 3 times the zone number (zone 39
                // gives 117). For a 6-degree interval it is 6 times the zone number minus 3 (zone
                // 20 gives 117). Any other interval leaves it at 0.
                if (iZoneInterval == 3)
                {
                    centralMeridian = 3 * iZoneNo;
                }
                else if (iZoneInterval == 6)
                {
                    centralMeridian = 6 * iZoneNo - 3;
                }

                // The projection's default parameter array is edited in place: index 0 gets the
                // false easting, index 2 the central meridian, and indexes 1, 3 and 4 are set to
                // 0, 1 and 0. This needs the projection to return at least five parameters in that
                // order.
                IParameter[] parameters = ((IProjectionGEN)projection).GetDefaultParameters();
                ((IParameterEdit)parameters[0]).Value = falseEasting;
                ((IParameterEdit)parameters[1]).Value = 0d;
                ((IParameterEdit)parameters[2]).Value = centralMeridian;
                ((IParameterEdit)parameters[3]).Value = 1d;
                ((IParameterEdit)parameters[4]).Value = 0d;
                object parameterObj = parameters;
                // If Define throws, the error is logged here and pcs is still returned; any
                // exception earlier in the method is logged by the outer catch, which returns
                // null.
                try
                {
                    ((IProjectedCoordinateSystemEdit)pcs).Define(ref name, ref alias, ref abbreviation, ref remarks, ref usage,
                        ref geographicCs, ref projectedUnit, ref projectionObj, ref parameterObj);
                }
                catch (Exception ex)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                }
                return pcs;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 西安1980地理坐标系
        /// </summary>
        public static ISpatialReference GetSpatialRef1980GCS()
        {
            // Uses the factory's predefined Xian 1980 geographic system; there is no try block, so
            // factory exceptions reach the caller.
            ISpatialReferenceFactory factory = new SpatialReferenceEnvironmentClass();
            ISpatialReference spatialRef = null;
            spatialRef = factory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_Xian1980);
            return spatialRef;
        }

        /// <summary>
        /// 北京1954地理坐标系
        /// </summary>
        public static ISpatialReference GetSpatialRef1954GCS()
        {
            // Uses the factory's predefined Beijing 1954 geographic system, with the same lack of
            // error handling as the 1980 getter.
            ISpatialReferenceFactory factory = new SpatialReferenceEnvironmentClass();
            ISpatialReference spatialRef = null;
            spatialRef = factory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_Beijing1954);
            return spatialRef;
        }

        /// <summary>
        /// 国家2000地理坐标系
        /// </summary>
        public static ISpatialReference GetSpatialRef2000GCS()
        {
            // Built by hand: a spheroid from a semi-major axis and a flattening, a datum on that
            // spheroid, the Greenwich prime meridian and degree units; the spheroid, the datum and
            // the system all share the name GCS2000.
            try
            {
                ISpatialReferenceFactory3 factory = new SpatialReferenceEnvironmentClass();
                IGeographicCoordinateSystem gcs = null;
                ISpheroid spheroid = new SpheroidClass();
                IDatum datum = new DatumClass();

                string gcsName = "GCS2000";
                // The semi-major axis is in meters and the flattening is a plain ratio; both go to
                // DefineEx by ref.
                double semiMajorAxis = 6.378137e+06;
                double flattening = 0.003352810681182319;
                ((ISpheroidEdit)spheroid).DefineEx(gcsName, null, null, null, ref semiMajorAxis, ref flattening);
                ((IDatumEdit)datum).DefineEx(gcsName, null, null, null, spheroid);

                IUnit unit = factory.CreateUnit((int)esriSRUnitType.esriSRUnit_Degree);
                IPrimeMeridian primeMeridian = factory.CreatePrimeMeridian((int)esriSRPrimeMType.esriSRPrimeM_Greenwich);
                gcs = new GeographicCoordinateSystemClass();
                IGeographicCoordinateSystemEdit gcsEdit = gcs as IGeographicCoordinateSystemEdit;
                // The degree unit created by the factory serves as the system's angular unit
                // through IAngularUnit.
                IAngularUnit angularUnit = unit as IAngularUnit;

                string alias = "国家2000坐标系";
                string abbreviation = "GCS_2000";
                string remarks = "国家2000坐标系";
                string usage = "2000";
                // If DefineEx fails, the method returns null without logging; other failures in
                // the method are logged by the outer catch before it returns null.
                try
                {
                    gcsEdit.DefineEx(gcsName, alias, abbreviation, remarks, usage, datum, primeMeridian, angularUnit);
                }
                catch
                {
                    return null;
                }
                return gcs;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }
    }
}
