/*
 * Describes one check error record: the rule and check item that raised it; the layer, related
 * layer, field and feature involved; exception, confirmation and modification flags; a location
 * and an image; and accuracy details for plane position, elevation point and contour elevation
 * errors. An implementation also loads other records by a where clause or by check item code and
 * error type. It adds, updates or deletes itself, each reporting success as a bool.
 */
using System.Collections.Generic;
using System.Drawing;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查报错接口定义
    /// </summary>
    public interface ICheckError
    {
        #region 检查错误信息
        int ID { get; set; }
        Rules.IRule Rule { get; set; }
        string CheckItemCategory { get; set; }
        string CheckItemCode { get; set; }
        /// <summary>
        /// Declared as an int rather than a bool; the meaning of its values is set by
        /// implementations.
        /// </summary>
        int IsTopoRule { get; set; }
        string ExceptionDesc { get; set; }
        bool IsException { get; set; }
        bool IsConfimed { get; set; }
        string ErrorLevel { get; set; }
        string ErrorDescription { get; set; }
        string LayerName { get; set; }
        string RelatedLayerName { get; set; }
        string FieldName { get; set; }
        string ErrorFeatureBSM { get; set; }
        int ErrorFeatureOID { get; set; }
        int ErrorOldOID { get; set; }
        string RelatedFeatures { get; set; }
        string TaskDataFile { get; set; }
        string CheckObjectFile { get; set; }

        object Tag { get; set; }
        Image ErrorImage { get; set; }
        ErrorLocation ErrLocation { get; set; }
        object ExtendedAttribute { get; set; }
        string ExtentKey { get; set; }
        string ExtentValue { get; set; }
        bool IsModify { get; set; }
        string ModifyDesc { get; set; }
        string CheckItemName { get; set; }
        enumFeatureLevel FeatureLevel { get; set; }
        enumCheckErrorType Classify { get; set; }
        //地图精度扩展
        ErrorLoactionInfo ErrorLocateInfo { get; set; }
        PlanePositionPrecision PositionPrecisionInfo { get; set; }
        ElevationPointError ElevationPointErrorInfo { get; set; }
        ContourElevationError ContourElevationErrorInfo { get; set; }
        double ErrorInValue { get; set; }
        int ErrorFeatureLevel { get; set; }
        #endregion

        #region 基本方法
        IList<ICheckError> Select(string whereClause);
        IList<ICheckError> SelectViaItemID(string code, enumCheckErrorType type);
        /// <summary>
        /// Returns object, so callers cast the copy back to ICheckError.
        /// </summary>
        object Clone();

        bool Add();
        bool Update();
        bool Delete();
        bool UpdateException();
        #endregion
    }
}
