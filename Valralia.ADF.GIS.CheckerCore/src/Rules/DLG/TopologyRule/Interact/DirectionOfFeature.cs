/*
 * Checks the orientation of contour lines whose code field matches a configured set of codes. Each
 * selected contour is buffered on its left side and then on its right side, using the contour
 * interval as the distance. Other contours touching each buffer are fetched. The lowest elevation
 * found on the left is compared with the highest found on the right. A contour whose left
 * neighbours all lie above its right neighbours is reported as wrongly oriented. The layer,
 * interval, elevation field, code field and code set come from the properties, and CheckParaValid
 * tests them before Execute uses them.
 */
using System;
using System.Collections.Generic;

using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Windows.Forms;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerForm.Utility;
using System.Data;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules.DLG.TopologyRule.Interact
{
    /// <summary>
    /// 根据等高线判断地物的方向是否正确。
    /// </summary>
    [Serializable]
    public class DirectionOfFeature : RuleBase
    {

        private CheckClass _contourLineLayer = null;
        private double _contourValue;
        private CheckField _contourValueField = null;
        //国标码字段
        private CheckField _GBField;
        /// <summary>
        /// The values held here become the list inside the IN clause that Execute builds on the
        /// code field.
        /// </summary>
        private EnumValues _Dictionary;


        public DirectionOfFeature()
        {
            name = "DirectionOfFeature";
            category = "拓扑检查规则";
            aliasName = "根据等高线判断坎等地物的方向";
            helpString = "根据等高线判断坎等地物的方向";
        }

        [DisplayName("等高线")]
        [Description("等高线图层")]
        [Category("参数")]
        public CheckClass ContourLineLayer
        {
            get { return _contourLineLayer; }
            set { _contourLineLayer = value; }
        }

        [DisplayName("等高距(米)")]
        [Description("等高距")]
        [Category("参数")]
        public double ContourValue
        {
            get { return _contourValue; }
            set 
            {
                // The interval is used as the buffer distance in GetBufferFeatures, so only
                // positive values are kept.
                if (value <= 0)
                    throw new Exception("等高距必须大于0"); 
                _contourValue = value; 
            }
        }

        [Description("高程字段")]
        [DisplayName("高程字段")]
        [Category("参数")]
        public CheckField ContourValueField
        {
            get { return _contourValueField; }
            set { _contourValueField = value; }
        }

        [DisplayName("国标码字段")]
        [Description("国标码字段,支持数字格式和文本格式")]
        [Category("参数")]
        public CheckField GBField
        {
            get { return _GBField; }
            set { 
                // Only text and numeric field types are accepted. In Execute, the field type
                // decides whether each code is quoted in the where clause.
                if(value.FieldType != enumFieldType.FieldTypeString && 
                    value.FieldType != enumFieldType.FieldTypeDouble && 
                    value.FieldType != enumFieldType.FieldTypeFloat && 
                    value.FieldType != enumFieldType.FieldTypeLong && 
                    value.FieldType != enumFieldType.FieldTypeShort
                    )
                    throw new Exception("国标码字段类型不合理");
                _GBField = value;
            }
        }

        [Description("国标码集合")]
        [DisplayName("国标码")]
        [Category("参数")]
        public EnumValues Dictionary
        {
            get { return _Dictionary; }
            set { _Dictionary = value; }
        }

        public override bool CheckParaValid()
        {
            if (base.CheckParaValid() == false)
            {
                return false;
            }

            // Execute and GetBufferFeatures dereference all four parameters without further
            // checks, so each must be set.
            if (_contourLineLayer == null || _contourValueField == null || _GBField == null || _Dictionary == null)
            {
                return false;
            }
            // Left and right buffers only have a meaning for lines, so any other layer type is
            // refused.
            if (_contourLineLayer.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                return false;
            }
            return true;

        }

        public override bool Execute()
        {
            base.Execute();

            //获得等高线的数据
            IFeatureClass ContourLineClass = _contourLineLayer.GetSourceFeatureClass();

            IQueryFilter queryFilter = new QueryFilterClass();
            string condition = string.Empty;
            // Builds the comma-separated IN list. For a text field, the codes A and O'B become
            // 'A','O''B', since embedded quotes are doubled. For a numeric field, only values that
            // parse as invariant-culture numbers are kept, so 1.5 and x give just 1.5.
            foreach (string strTemp in _Dictionary.Values.Values)
            {
                if (_GBField.FieldType == enumFieldType.FieldTypeString)
                    condition += string.Format("'{0}'" + ",", (strTemp ?? string.Empty).Replace("'", "''"));
                else
                {
                    double numericValue;
                    if (double.TryParse(strTemp, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out numericValue))
                        condition += string.Format("{0}" + ",", strTemp);
                }
            }
            // Each entry is appended with a trailing comma; trimming removes the final one, so
            // 'A','B', becomes 'A','B'.
            condition = condition.Trim(new char[] { ',' });
            queryFilter.WhereClause = _GBField.Name + "  in (" + condition + ")";

            //添加总数量
            TotalCount = ContourLineClass.FeatureCount(queryFilter);

            //获得等高类型的数据
            //创建游标
            IFeatureCursor ContourLineCursor = ContourLineClass.Search(queryFilter, true);
            // The search above uses a recycling cursor. This works here because each contour is
            // only read for its OID and Shape before the next call.
            IFeature ContourLineFeature = null;

            ISpatialFilter spatialFilter = new SpatialFilterClass();
            // One buffer builder is shared by every GetBufferFeatures call. Each call sets the
            // side before building, so the left setting does not carry over into the right buffer.
            IBufferConstruction bufferConstruction = new BufferConstructionClass();

            //获得索引
            int ic = ContourLineClass.Fields.FindField(_contourValueField.Name);
            // Every neighbour's elevation is read through this index, so the elevation field must
            // exist on the contour class.
            if (ic == -1)
            {
                return false;
            }

            //获得等高线数据
            ContourLineFeature = ContourLineCursor.NextFeature();

            while (null != ContourLineFeature)
            {
                int oid = ContourLineFeature.OID;

                //获得左边最小值
                IFeatureCursor featureCursorLeft = GetBufferFeatures(esriBufferConstructionSideEnum.esriBufferLeft, _contourValue, bufferConstruction, ContourLineFeature.Shape, ContourLineClass, oid);
                // The left side is summarised by its lowest elevation. If no neighbour touches the
                // left buffer, the result is negative infinity.
                double minLeftValue = getMiniValue(featureCursorLeft, ic);
                if (System.Runtime.InteropServices.Marshal.IsComObject(featureCursorLeft)) System.Runtime.InteropServices.Marshal.ReleaseComObject(featureCursorLeft);

                //获得右边最大值
                IFeatureCursor featureCursorRight = GetBufferFeatures(esriBufferConstructionSideEnum.esriBufferRight, _contourValue, bufferConstruction, ContourLineFeature.Shape, ContourLineClass, oid);
                // The right side is summarised by its highest elevation, or positive infinity when
                // it is empty. The comparison below flags a contour only when every left neighbour
                // is above every right one: for example, left 110 and 115 against right 95 and 100
                // gives 110 > 100. An empty side always makes the test false.
                double maxRightValue = getMaxValue(featureCursorRight, ic);
                if (System.Runtime.InteropServices.Marshal.IsComObject(featureCursorRight)) System.Runtime.InteropServices.Marshal.ReleaseComObject(featureCursorRight);

                //比较大小
                if (minLeftValue > maxRightValue)
                {
                    //生成检查错误对象
                    CheckError errorObject = new CheckError();
                    errorObject.ErrorDescription = string.Format("ID为{0}的地物朝向错误", ContourLineFeature.OID.ToString());
                    errorObject.ErrorFeatureOID = ContourLineFeature.OID;
                    errorObject.ErrorOldOID = ContourLineFeature.OID;
                    errorObject.LayerName = _contourLineLayer.Name;
                    errorObject.Rule = this;
                    results.Add(errorObject);
                    // Only the first wrongly oriented contour is reported; the loop ends here, and
                    // the cursor is released below.
                    break;
                }
                ContourLineFeature = ContourLineCursor.NextFeature();
            }
            if (System.Runtime.InteropServices.Marshal.IsComObject(ContourLineCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(ContourLineCursor);
            return true;
        }

        /// <summary>
        /// Returns the smallest elevation among rows with a value. An empty cursor gives negative
        /// infinity, so an empty left side can never exceed the right side. If every row read is
        /// null, double.MaxValue is returned unchanged.
        /// </summary>
        private double getMiniValue(IFeatureCursor cur, int fieldIndex)
        {
            double minValue = double.MaxValue;
            IFeature featureTemp = cur.NextFeature();
            if (featureTemp == null)
            {
                return double.NegativeInfinity;
            }
            while (null != featureTemp)
            {
                object value = featureTemp.get_Value(fieldIndex);
                if (value == null || value is DBNull)
                {
                    featureTemp = cur.NextFeature();
                    continue;
                }
                // The value is converted through its string form, so a text field holding numbers
                // also works. Text that is not a number throws a FormatException.
                double doubleValue = Convert.ToDouble(value.ToString());
                if (doubleValue < minValue)
                {
                    minValue = doubleValue;
                }
                featureTemp = cur.NextFeature();
            }
            return minValue;
        }

        /// <summary>
        /// Mirrors getMiniValue. It returns the largest elevation found, positive infinity for an
        /// empty cursor, and double.MinValue when every row read is null.
        /// </summary>
        private double getMaxValue(IFeatureCursor cur, int fieldIndex)
        {
            double maxValue = double.MinValue;
            IFeature featureTemp = cur.NextFeature();
            if (featureTemp == null)
            {
                return double.PositiveInfinity;
            }
            while (null != featureTemp)
            {
                object value = featureTemp.get_Value(fieldIndex);
                if (value == null || value is DBNull)
                {
                    featureTemp = cur.NextFeature();
                    continue;
                }
                double doubleValue = Convert.ToDouble(value.ToString());
                if (doubleValue > maxValue)
                {
                    maxValue = doubleValue;
                }
                featureTemp = cur.NextFeature();
            }
            return maxValue;
        }


        /// <summary>
        /// Builds a one-sided buffer of the contour with round ends. It then returns a
        /// non-recycling cursor over contours in the same class that intersect the buffer. The
        /// caller releases the cursor.
        /// </summary>
        private IFeatureCursor GetBufferFeatures(esriBufferConstructionSideEnum side, Double distance, IBufferConstruction bufferObj, IGeometry geometry, IFeatureClass layer, int oid)
        {
            ISpatialFilter spatialFilter = new SpatialFilterClass();
            IBufferConstructionProperties properties = bufferObj as IBufferConstructionProperties;
            properties.SideOption = side;
            properties.EndOption = esriBufferConstructionEndEnum.esriBufferRound;
            bufferObj = properties as IBufferConstruction;

            //创建bag对象            
            IGeometryCollection inputBag = new GeometryBagClass();
            object missing = Type.Missing;
            inputBag.AddGeometry(geometry, ref missing, ref missing);

            IGeometryCollection outputBag = new GeometryBagClass();
            // Only one geometry goes into the bag, so the buffer read at index 0 belongs to the
            // given contour.
            bufferObj.ConstructBuffers(inputBag as IEnumGeometry, distance, outputBag);

            spatialFilter.Geometry = outputBag.get_Geometry(0);
            spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
            // Contours with elevation 0 are also excluded, so 0 cannot serve as a real height. The
            // feature itself lies on both side buffers and is left out.
            spatialFilter.WhereClause = _contourValueField.Name + " IS NOT NULL AND " + _contourValueField.Name + " <> 0 AND " + layer.OIDFieldName + " <> " + oid;
            return layer.Search(spatialFilter, false);
        }

    }
}
