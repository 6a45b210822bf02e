/*
 * Builds VectorSpatialReference descriptors from ArcObjects coordinate systems, either created
 * from enum parameters through SpatialReferenceUtil or taken from an existing ISpatialReference.
 * Both builders copy names and the datum, and getDatumRef copies the datum's spheroid through
 * getSpheroidRef. The projected branch also copies the central meridian and false easting and
 * northing, and reads the scale factor from the projection's parameter array with getScale_Factor.
 * Errors in the projected branch are logged and a partly filled descriptor is returned; the
 * geographic branch has no handler.
 */
using System;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.IO;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 坐标系工具类
    /// </summary>
    public class SpatialReferenceHelper
    {
        #region 根据参数生成坐标系
        /// <summary>
        /// 根据指定参数生成坐标系
        /// </summary>
        /// <param name="isGeoCoordinate">问否为地理坐标系</param>
        /// <param name="datumType">大地基准</param>
        /// <param name="prjType">投影类型</param>
        /// <param name="zoneType">高斯投影类型</param>
        /// <param name="zoneNumber">带号</param>
        /// <returns></returns>
        public static VectorSpatialReference getSpatialReference(bool isGeoCoordinate, enumDatum datumType, enumPrjType prjType, enumZoneType zoneType, int zoneNumber)
        {
            VectorSpatialReference vsr = new VectorSpatialReference();
            if (isGeoCoordinate)
            {
                // The created system must be geographic; otherwise the as-cast gives null and
                // reading Datum throws, outside any catch.
                IGeographicCoordinateSystem g = SpatialReferenceUtil.CreateGCSSpatialReference(datumType) as IGeographicCoordinateSystem;
                vsr.EnumSpatialType = enumSpatialReferenceType.GeographyCordinateSystem;
                vsr.DatumRef = getDatumRef(g.Datum);
                vsr.Abbreviation = g.Abbreviation;
                vsr.Alias = g.Alias;
                vsr.Name = g.Name;
                vsr.Remarks = g.Remarks;
            }
            else
            {
                try
                {
                    // Allocates 25 slots for GetParameters to fill. Slots it does not fill stay
                    // null, and getScale_Factor treats the first null as the end of the list.
                    IParameter[] pinsParameters = new IParameter[25];
                    IProjectedCoordinateSystem p = SpatialReferenceUtil.CreatePRJSpatialReference(datumType, prjType, zoneType, zoneNumber) as IProjectedCoordinateSystem;
                    vsr.EnumSpatialType = enumSpatialReferenceType.projectCordinateSystem;
                    // The central meridian is read in degrees.
                    vsr.CentralMeridian = p.get_CentralMeridian(true);
                    vsr.FalseEasting = p.FalseEasting;
                    vsr.FalseNorthing = p.FalseNorthing;
                    vsr.DatumRef = getDatumRef(p.GeographicCoordinateSystem.Datum);
                    vsr.Abbreviation = p.Abbreviation;
                    vsr.Alias = p.Alias;
                    vsr.Name = p.Name;
                    vsr.Remarks = p.Remarks;
                    ((IProjectedCoordinateSystem4GEN)p).GetParameters(ref pinsParameters);
                    vsr.ScaleFactor = getScale_Factor(pinsParameters);
                }
                catch (Exception ex)
                {
                    // After logging, vsr keeps whatever fields were set before the failing step.
                    LogHelper.Error.Append(ex);
                }
            }
            return vsr;
        }
        #endregion

        #region 生成自定义投影参数
        /// <summary>
        /// 生成自定义投影参数
        /// </summary>
        /// <param name="isGeoCoordinate"></param>
        /// <param name="pSR"></param>
        /// <returns></returns>
        public static VectorSpatialReference getDefineSpaitialRenference(bool isGeoCoordinate,ISpatialReference pSR)
        {
            VectorSpatialReference vsr = new VectorSpatialReference();
            // The branch is chosen by isGeoCoordinate, not by the runtime type of pSR, so the flag
            // must match the kind of pSR passed in.
            if (isGeoCoordinate)
            {
                IGeographicCoordinateSystem g = pSR as IGeographicCoordinateSystem;
                vsr.EnumSpatialType = enumSpatialReferenceType.GeographyCordinateSystem;
                vsr.DatumRef = getDatumRef(g.Datum);
                vsr.Abbreviation = g.Abbreviation;
                vsr.Alias = g.Alias;
                vsr.Name = g.Name;
                vsr.Remarks = g.Remarks;
            }
            else
            {
                try
                {
                    IParameter[] pinsParameters = new IParameter[25];
                    IProjectedCoordinateSystem p = pSR as IProjectedCoordinateSystem;
                    vsr.EnumSpatialType = enumSpatialReferenceType.projectCordinateSystem;
                    vsr.CentralMeridian = p.get_CentralMeridian(true);
                    vsr.FalseEasting = p.FalseEasting;
                    vsr.FalseNorthing = p.FalseNorthing;
                    vsr.DatumRef = getDatumRef(p.GeographicCoordinateSystem.Datum);
                    vsr.Abbreviation = p.Abbreviation;
                    vsr.Alias = p.Alias;
                    vsr.Name = p.Name;
                    vsr.Remarks = p.Remarks;
                    ((IProjectedCoordinateSystem4GEN)p).GetParameters(ref pinsParameters);
                    vsr.ScaleFactor = getScale_Factor(pinsParameters);
                }
                catch(Exception ex)
                {
                    LogHelper.Error.Append(ex);
                }
            }
            return vsr;
        }
        #endregion

        #region 根据当前投影的投影参数得到比例因子
        /// <summary>
        /// 根据当前投影的投影参数得到比例因子(不满足条件时返回-1)
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static double getScale_Factor(IParameter[] parameters)
        {
            // Scans in order and returns at the first null slot or at the first parameter named
            // exactly "Scale_Factor". Example: [False_Easting, Scale_Factor=0.9996, null, ...]
            // returns 0.9996, while a null first slot returns -1.
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] == null)
                {
                    return -1.0;
                }
                if (parameters[i].Name=="Scale_Factor")
                {
                    // The value passes through its string form before conversion, so parsing
                    // follows the current culture's number format.
                    return Convert.ToDouble(parameters[i].Value.ToString());
                }
            }
            return -1.0;//未获取到参数信息
        }
        #endregion

        #region 根据参数生成大地坐标系引用文件
        /// <summary>
        /// 根据参数生成大地坐标系引用文件
        /// </summary>
        /// <param name="iDatum"></param>
        /// <returns>DatumReference</returns>
        public static DatumReference getDatumRef(IDatum iDatum)
        {
            // Copies the datum's names and remarks and hands its spheroid to getSpheroidRef; a
            // null datum throws.
            DatumReference dtmRef = new DatumReference();
            dtmRef.Abbreviation = iDatum.Abbreviation;
            dtmRef.AliasName = iDatum.Alias;
            dtmRef.Name = iDatum.Name;
            dtmRef.Remark = iDatum.Remarks;
            dtmRef.SpheroidRef = getSpheroidRef(iDatum.Spheroid);
            return dtmRef;
        }
        #endregion

        #region 根据参数生成椭球参考
        /// <summary>
        /// 根据参数生成椭球参考
        /// </summary>
        /// <param name="iSpheroid"></param>
        /// <returns></returns>
        public static SpheroidReference getSpheroidRef(ISpheroid iSpheroid)
        {
            // Copies the spheroid's names, remarks, flattening and both semi-axes as given; a null
            // spheroid throws.
            SpheroidReference sphRef = new SpheroidReference();
            sphRef.Abbreviation = iSpheroid.Abbreviation;
            sphRef.Alias = iSpheroid.Alias;
            sphRef.Flattening = iSpheroid.Flattening;
            sphRef.Name = iSpheroid.Name;
            sphRef.Remark = iSpheroid.Remarks;
            sphRef.SemiMajorAxis = iSpheroid.SemiMajorAxis;
            sphRef.SemiMinorAxis = iSpheroid.SemiMinorAxis;
            return sphRef;
        }
        #endregion

    }
}
