/*
 * Reads the properties of an ArcGIS raster dataset into a flat object whose public members feed a
 * property grid and an XML export. RasterProperty.Init stores the dataset and runs
 * GetRasterProperty, which opens the default raster and fills fields from the raster props, the
 * bands, the dataset's pyramid and colour-map state, the spatial reference and the first band's
 * statistics. Helper methods turn the ArcObjects values into display strings. RemoteRasterPropetry
 * adds connection details read from the dataset's workspace after Init has run. Each ExportToXML
 * rebuilds a fresh instance from the stored dataset and serializes it to a file picked in a save
 * dialog, while RasterProp only creates a UserRasterProperty control on demand and hands it the
 * dataset.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Carto;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Valralia.ADF.GIS.CheckerUI
{
    /*******
      *栅格数据属性表
      *************/
    public class RasterProp
    {
        /// <summary>
        /// Stays null until Init first runs; later calls reuse the same control and only refill it.
        /// </summary>
        public UserRasterProperty m_frmRasterProperty = null;

        public RasterProp()
        {
        }

        /// <summary>
        /// The control is created only when none exists, and it is filled only for a non-null
        /// dataset, so a null argument still leaves a created but empty control. Any exception from
        /// either step is discarded, so m_frmRasterProperty can be set even when filling failed.
        /// </summary>
        public void Init(IRasterDataset pRasterDataset)
        {
            try
            {
                if (m_frmRasterProperty == null)
                {
                    m_frmRasterProperty = new UserRasterProperty();
               }
                if (pRasterDataset != null)
                {
                    m_frmRasterProperty.InitForm(pRasterDataset);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Flat snapshot of one raster dataset. Every public property carries ReadOnly, Category,
    /// DisplayName and an XmlElement name, so the grid groups them under those category labels and
    /// XmlSerializer writes each as an element with that label. Values come only from Init; until
    /// then the strings are empty, the band count and cell sizes are -1, and the extent and
    /// statistics are 0.
    /// </summary>
    [Serializable]
    public class RasterProperty : IRasterProperty
    {
        #region 变量区
        /// <summary>
        /// Source for every read: Init sets it, and ExportToXML reuses it to build a fresh copy.
        /// XmlSerializer skips private fields, so it is never written to the XML.
        /// </summary>
        private IRasterDataset m_RasterDataset = null;
        private String m_Raster = String.Empty;
        private String m_DataType = String.Empty;
        private String m_Folder = String.Empty;
        /// <summary>
        /// Public field, so XmlSerializer writes it alongside the properties. In this class it is
        /// always RDTUnknown after Init; only RemoteRasterPropetry sets another value.
        /// </summary>
        public enumRasterDataType RasterType = enumRasterDataType.RDTUnknown;

        private String m_Server = String.Empty;
        private String m_User = String.Empty;
        private String m_Instance = String.Empty;
        private String m_Database = String.Empty;
        private String m_Version = String.Empty;

        private String m_Columns = String.Empty;
        private String m_Rows = String.Empty;
        private Double m_Uncompressed_Size = 0.0;

        private Int32 m_Number_of_Bands = -1;
        private Double m_Cellsize_X = -1;
        private Double m_Cellsize_Y = -1;
        private String m_Format = String.Empty;
        private String m_Source_Type = String.Empty;
        private String m_Pixel_Type = String.Empty;
        private String m_Pixel_Depth = String.Empty;
        private String m_NoData_Value = String.Empty;
        private String m_Colormap = String.Empty;
        private String m_Pyramids = String.Empty;
        private String m_Compression = String.Empty;

        private Double m_Top = 0.0;
        private Double m_Left = 0.0;
        private Double m_Right = 0.0;
        private Double m_Bottom = 0.0;

        private String m_SpatialReference = String.Empty;
        private String m_Linear_Unit = String.Empty;
        private String m_Angular_Unit = String.Empty;
        private String m_Datum = String.Empty;
        private String m_False_Easting = String.Empty;
        private String m_False_Northing = String.Empty;
        private String m_Central_Meridian = String.Empty;
        private String m_Scale_Factor = String.Empty;
        private String m_Latitude_Of_Origin = String.Empty;

        private String m_Build_Parameters = String.Empty;
        private Double m_Min = 0.0;
        private Double m_Max = 0.0;
        private Double m_Mean = 0.0;
        private Double m_Std_dev = 0.0;
        private Double m_Classes = 0.0;
        #endregion
        #region 方法区
        public RasterProperty()
        {

        }
        /// <summary>
        /// Must run before any property means anything. GetRasterProperty stops at its first
        /// exception, so fields set before the failure keep their new values and later ones keep
        /// their defaults; nothing reaches the caller.
        /// </summary>
        public void Init(IRasterDataset pRasterDataset)
        {
            this.m_RasterDataset = pRasterDataset;
            RasterType = GetRasterProperty();
        }
        #region 公共属性
        [ReadOnly(true),
        XmlElement("栅格名"),
        Category("数据源"),
        DisplayName("栅格"),
        Browsable(true)
        ]
        public virtual string Raster
        {
            get { return m_Raster; }
            set { m_Raster = value; }
        }

        [Browsable(true),
        XmlElement("数据类型"),
        ReadOnly(true),
        Category("数据源"),
        DisplayName("数据类型")]
        public virtual string DataType
        {
            get { return m_DataType; }
            set { m_DataType = value; }
        }

        [ReadOnly(true),
        XmlElement("列数"),
        Category("栅格信息"),
        DisplayName("列数"),
        Browsable(true)]
        public String Columns
        {
            get { return m_Columns; }
            set { m_Columns = value; }
        }
        [ReadOnly(true),
        XmlElement("行数"),
        Category("栅格信息"),
        DisplayName("行数"),
        Browsable(true)]
        public String Rows
        {
            get { return m_Rows; }
            set { m_Rows = value; }
        }
        [ReadOnly(true),
        XmlElement("波段数"),
        Category("栅格信息"),
        DisplayName("波段数"),
        Browsable(true)]
        public Int32 Number_of_Bands
        {
            get { return m_Number_of_Bands; }
            set { m_Number_of_Bands = value; }
        }
        [ReadOnly(true),
        XmlElement("X方向分辨率"),
        Category("栅格信息"),
        DisplayName("X方向分辨率"),
        Browsable(true)]
        public Double Cellsize_X
        {
            get { return m_Cellsize_X; }
            set { m_Cellsize_X = value; }
        }
        [ReadOnly(true),
        XmlElement("Y方向分辨率"),
        Category("栅格信息"),
        DisplayName("Y方向分辨率"),
        Browsable(true)]
        public Double Cellsize_Y
        {
            get { return m_Cellsize_Y; }
            set { m_Cellsize_Y = value; }
        }
        [ReadOnly(true),
        XmlElement("无压缩大小"),
        Category("栅格信息"),
        DisplayName("无压缩大小"),
        Browsable(true)]
        public Double Uncompressed_Size
        {
            get { return m_Uncompressed_Size; }
            set { m_Uncompressed_Size = value; }
        }
        [ReadOnly(true),
        XmlElement("格式"),
        Category("栅格信息"),
        DisplayName("格式"),
        Browsable(true)]
        public String Format
        {
            get { return m_Format; }
            set { m_Format = value; }
        }
        [ReadOnly(true),
        XmlElement("源类型"),
        Category("栅格信息"),
        DisplayName("源类型"),
        Browsable(true)]
        public String Source_Type
        {
            get { return m_Source_Type; }
            set { m_Source_Type = value; }
        }
        [ReadOnly(true),
        XmlElement("像素类型"),
        Category("栅格信息"),
        DisplayName("像素类型"),
        Browsable(true)]
        public String Pixel_Type
        {
            get { return m_Pixel_Type; }
            set { m_Pixel_Type = value; }
        }
        [ReadOnly(true),
        XmlElement("像素深度"),
        Category("栅格信息"),
        DisplayName("像素深度"),
        Browsable(true)]
        public String Pixel_Depth
        {
            get { return m_Pixel_Depth; }
            set { m_Pixel_Depth = value; }
        }
        [ReadOnly(true),
        XmlElement("空值"),
        Category("栅格信息"),
        DisplayName("空值"),
        Browsable(true)]
        public String NoData_Value
        {
            get { return m_NoData_Value; }
            set { m_NoData_Value = value; }
        }
        [ReadOnly(true),
        XmlElement("颜色表"),
        Category("栅格信息"),
        DisplayName("颜色表"),
        Browsable(true)]
        public String Colormap
        {
            get { return m_Colormap; }
            set { m_Colormap = value; }
        }
        [ReadOnly(true),
        XmlElement("金字塔"),
        Category("栅格信息"),
        DisplayName("金字塔"),
        Browsable(true)]
        public String Pyramids
        {
            get { return m_Pyramids; }
            set { m_Pyramids = value; }
        }
        [ReadOnly(true),
        XmlElement("压缩"),
        Category("栅格信息"),
        DisplayName("压缩"),
        Browsable(true)]
        public String Compression
        {
            get { return m_Compression; }
            set { m_Compression = value; }
        }

        /// <summary>
        /// Top and Bottom take the extent envelope's YMax and YMin, Left and Right its XMin and
        /// XMax.
        /// </summary>
        [ReadOnly(true),
        XmlElement("上"),
        Category("影像范围"),
        DisplayName("上"),
        Browsable(true)]
        public Double Top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }
        [ReadOnly(true),
        XmlElement("左"),
        Category("影像范围"),
        DisplayName("左"),
        Browsable(true)]
        public Double Left
        {
            get { return m_Left; }
            set { m_Left = value; }
        }
        [ReadOnly(true),
        XmlElement("右"),
        Category("影像范围"),
        DisplayName("右"),
        Browsable(true)]
        public Double Right
        {
            get { return m_Right; }
            set { m_Right = value; }
        }
        [ReadOnly(true),
        XmlElement("下"),
        Category("影像范围"),
        DisplayName("下"),
        Browsable(true)]
        public Double Bottom
        {
            get { return m_Bottom; }
            set { m_Bottom = value; }
        }

        [ReadOnly(true),
        XmlElement("空间参考"),
        Category("空间参考"),
        DisplayName("空间参考"),
        Browsable(true)]
        public String SpatialReference
        {
            get { return m_SpatialReference; }
            set { m_SpatialReference = value; }
        }
        [ReadOnly(true),
        XmlElement("线性单位"),
        Category("空间参考"),
        DisplayName("线性单位"),
        Browsable(true)]
        public String Linear_Unit
        {
            get { return m_Linear_Unit; }
            set { m_Linear_Unit = value; }
        }
        [ReadOnly(true),
        XmlElement("角度单位"),
        Category("空间参考"),
        DisplayName("角度单位"),
        Browsable(true)]
        public String Angular_Unit
        {
            get { return m_Angular_Unit; }
            set { m_Angular_Unit = value; }
        }
        [ReadOnly(true),
        XmlElement("基准面"),
        Category("空间参考"),
        DisplayName("基准面"),
        Browsable(true)]
        public String Datum
        {
            get { return m_Datum; }
            set { m_Datum = value; }
        }
        [ReadOnly(true),
        XmlElement("东偏"),
        Category("空间参考"),
        DisplayName("东偏"),
        Browsable(true)]
        public String False_Easting
        {
            get { return m_False_Easting; }
            set { m_False_Easting = value; }
        }
        [ReadOnly(true),
        XmlElement("北偏"),
        Category("空间参考"),
        DisplayName("北偏"),
        Browsable(true)]
        public String False_Northing
        {
            get { return m_False_Northing; }
            set { m_False_Northing = value; }
        }
        [ReadOnly(true),
        XmlElement("中央经线"),
        Category("空间参考"),
        DisplayName("中央经线"),
        Browsable(true)]
        public String Central_Meridian
        {
            get { return m_Central_Meridian; }
            set { m_Central_Meridian = value; }
        }
        [ReadOnly(true),
        XmlElement("比例系数"),
        Category("空间参考"),
        DisplayName("比例系数"),
        Browsable(true)]
        public String Scale_Factor
        {
            get { return m_Scale_Factor; }
            set { m_Scale_Factor = value; }
        }
        [ReadOnly(true),
        XmlElement("起始纬度"),
        Category("空间参考"),
        DisplayName("起始纬度"),
        Browsable(true)]
        public String Latitude_Of_Origin
        {
            get { return m_Latitude_Of_Origin; }
            set { m_Latitude_Of_Origin = value; }
        }

        [ReadOnly(true),
        XmlElement("构建参数"),
        Category("统计信息"),
        DisplayName("构建参数"),
        Browsable(true)]
        public String Build_Parameters
        {
            get { return m_Build_Parameters; }
            set { m_Build_Parameters = value; }
        }
        [ReadOnly(true),
        XmlElement("最小值"),
        Category("统计信息"),
        DisplayName("最小值"),
        Browsable(true)]
        public Double Min
        {
            get { return m_Min; }
            set { m_Min = value; }
        }
        [ReadOnly(true),
        XmlElement("最大值"),
        Category("统计信息"),
        DisplayName("最大值"),
        Browsable(true)]
        public Double Max
        {
            get { return m_Max; }
            set { m_Max = value; }
        }
        [ReadOnly(true),
        XmlElement("平均值"),
        Category("统计信息"),
        DisplayName("平均值"),
        Browsable(true)]
        public Double Mean
        {
            get { return m_Mean; }
            set { m_Mean = value; }
        }
        [ReadOnly(true),
        XmlElement("标准偏差"),
        Category("统计信息"),
        DisplayName("标准偏差"),
        Browsable(true)]
        public Double Std_dev
        {
            get { return m_Std_dev; }
            set { m_Std_dev = value; }
        }
        [ReadOnly(true),
        XmlElement("类"),
        Category("统计信息"),
        DisplayName("类"),
        Browsable(true)]
        public Double Classes
        {
            get { return m_Classes; }
            set { m_Classes = value; }
        }

        #endregion
        #region 公共方法

        /// <summary>
        /// Does not serialize this instance. It builds a new RasterProperty from m_RasterDataset,
        /// so the file reflects the dataset as read now, not values set on this object through the
        /// setters. Exceptions from reading, the dialog or writing are logged through LogHelper and
        /// not shown to the user.
        /// </summary>
        public virtual void ExportToXML()
        {
            try
            {
                RasterProperty p = new RasterProperty();
                p.Init(m_RasterDataset);
                XmlSerializer serializer = new XmlSerializer(typeof(RasterProperty));
                SaveFileDialog w = new SaveFileDialog();
                w.Filter = "XML文件(*.xml)|*.xml";
                w.CheckPathExists = true;

                // The suggested file name drops everything up to the first dot. For example,
                // "SDE.DEM" gives IndexOf 3, then Substring(4) = "DEM", so "DEM.xml". A name with
                // no dot (IndexOf -1), or one that starts with a dot (IndexOf 0), is used whole.
                if (m_Raster.IndexOf(".") > 0)
                {
                    w.FileName = m_Raster.Substring(m_Raster.IndexOf(".") + 1) + ".xml";
                }
                else
                {
                    w.FileName = m_Raster + ".xml";
                }
                // A file is written only when the user confirms with a non-empty path; cancelling
                // writes nothing and raises no error.
                if (w.ShowDialog() == DialogResult.OK && w.FileName.Length > 0)
                {
                    StreamWriter writer = new StreamWriter(w.FileName);
                    serializer.Serialize(writer, p);
                    writer.Close();
                }
                p = null;
            }
            catch (Exception eX)
            {
                LogHelper.Error.Append(eX);
            }
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// The reads run in a fixed order inside one try. The default raster, its band collection
        /// and band 0 come first because later steps use them, so a raster whose first band cannot
        /// be read stops before any field is filled. Returns RasterType, which it has just reset to
        /// RDTUnknown, on success and on failure alike.
        /// </summary>
        private enumRasterDataType GetRasterProperty()
        {
            RasterType = enumRasterDataType.RDTUnknown;
            try
            {
                //打开栅格
                IRaster pRaster = null;
                pRaster = m_RasterDataset.CreateDefaultRaster();
                IRasterBandCollection pRasterCol = null;
                pRasterCol = pRaster as IRasterBandCollection;
                IRasterBand pRasterBand;
                pRasterBand = pRasterCol.Item(0);
                //数据集信息
                IDataset pDataset;
                pDataset = m_RasterDataset as IDataset;
                IWorkspace pWSpace;
                pWSpace = pDataset.Workspace;
                m_Raster = pDataset.Name;
                //获取栅格属性Properties
                IRasterProps props = null;
                props = (IRasterProps)pRaster;
                //获得栅格宽度--列数，高度--行数
                m_Columns = props.Width.ToString();
                m_Rows = props.Height.ToString();
                //波段数量
                m_Number_of_Bands = pRasterCol.Count;
                //栅格单元大小
                m_Cellsize_X = props.MeanCellSize().X;
                m_Cellsize_Y = props.MeanCellSize().Y;
                ////栅格格式
                m_Format = m_RasterDataset.Format;
                ////栅格源类型
                m_Source_Type = "连续";
                ////像素类型
                m_Pixel_Type = GetPixelType(props.PixelType);
                m_Pixel_Depth = GetPixelDepth(props.PixelType);
                //栅格NoData值(无效值)
                m_NoData_Value = GetNoDataValue(props);
                //颜色表
                m_Colormap = GetColormapInfo(pRasterCol);
                //影像金字塔状态以及等级
                m_Pyramids = GetPyramidsInfo();
                //压缩
                m_Compression = m_RasterDataset.CompressionType;

                //影像范围-左右上下
                IEnvelope pEnv;
                // The extent is copied only when the props return an envelope; otherwise all four
                // sides stay 0.
                pEnv = props.Extent;
                if (pEnv != null)
                {
                    m_Top = pEnv.YMax;
                    m_Left = pEnv.XMin;
                    m_Bottom = pEnv.YMin;
                    m_Right = pEnv.XMax;
                }
                ////空间参考
                ISpatialReference pRef;
                pRef = props.SpatialReference;
                if (pRef != null)
                {
                    m_SpatialReference = pRef.Name;
                    // Projected and geographic references fill opposite fields: a projected one
                    // sets the linear unit and projection parameters and blanks the angular unit
                    // and datum, while a geographic one does the reverse. A reference of any other
                    // kind sets only m_SpatialReference to its name.
                    if (pRef is IProjectedCoordinateSystem)
                    {
                        IProjectedCoordinateSystem pProject = (IProjectedCoordinateSystem)pRef;
                        m_Linear_Unit = pProject.CoordinateUnit.Name;
                        m_Angular_Unit = String.Empty;
                        m_Datum = String.Empty;
                        m_False_Easting = pProject.FalseEasting.ToString();
                        m_False_Northing = pProject.FalseNorthing.ToString();
                        m_Central_Meridian = pProject.get_CentralMeridian(true).ToString();
                        m_Scale_Factor = pProject.ScaleFactor.ToString();
                        // CentralParallel is read in its own try, so a failure there leaves
                        // m_Latitude_Of_Origin unchanged and the statistics below are still read.
                        try
                        {
                            m_Latitude_Of_Origin = pProject.CentralParallel.ToString();
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else if (pRef is IGeographicCoordinateSystem)
                    {
                        IGeographicCoordinateSystem pProject = (IGeographicCoordinateSystem)pRef;
                        m_Linear_Unit = String.Empty;
                        m_Angular_Unit = pProject.CoordinateUnit.Name;
                        m_Datum = pProject.Datum.Name;
                        m_False_Easting = String.Empty;
                        m_False_Northing = String.Empty;
                        m_Central_Meridian = String.Empty;
                        m_Scale_Factor = String.Empty;
                        m_Latitude_Of_Origin = String.Empty;
                    }
                }
                ////统计信息
                IRasterStatistics pStats = null;
                // Statistics come only from the first band, and only when it reports having them.
                // Otherwise Build_Parameters stays empty and Min, Max, Mean and Std_dev stay 0;
                // Classes is 0 either way.
                pRasterBand.HasStatistics(out bool bHas);
                if (bHas)
                {
                    pStats = pRasterBand.Statistics;
                    m_Build_Parameters = GetBuildParameters(pStats);
                    m_Min = pStats.Minimum;
                    m_Max = pStats.Maximum;
                    m_Mean = pStats.Mean;
                    m_Std_dev = pStats.StandardDeviation;
                    m_Classes = 0;
                }
                return RasterType;
            }
            catch (Exception eX)
            {
                return RasterType;
            }
        }

        /// <summary>
        /// Builds one display line from the skip factors and the ignored values. For example,
        /// SkipFactorY = 1 and SkipFactorX = 2 with no ignored values give "忽略列: 1 忽略行: 2 忽略值: ".
        /// On an exception it returns the text built so far.
        /// </summary>
        private String GetBuildParameters(IRasterStatistics statistics)
        {
            String strBuildParamas = "";
            try
            {
                strBuildParamas = "忽略列: " + statistics.SkipFactorY.ToString();
                strBuildParamas += " 忽略行: " + statistics.SkipFactorX.ToString();
                strBuildParamas += " 忽略值: ";
                if (statistics.IgnoredValues != null)
                {
                    strBuildParamas += statistics.IgnoredValues.ToString();
                }
            }
            catch (Exception eX)
            {
            }
            return strBuildParamas;
        }

        private String GetNoDataValue(IRasterProps pRasterProps)
        {
            try
            {
                String noData = "";

                return noData;
            }
            catch (Exception eX)
            {
                return "";
            }
        }

        /// <summary>
        /// Casts the dataset to IRasterPyramid. When pyramids are present it casts again to
        /// IRasterPyramid2 and reports the level and resampling method: level 3 gives "金字塔等级:3
        /// 重采样方法:" followed by the method's enum name. When pyramids are absent it returns "缺失".
        /// </summary>
        private String GetPyramidsInfo()
        {
            try
            {
                //用来创建栅格金字塔，或者用于管理已存在的栅格金字塔
                IRasterPyramid pRasPyraid;
                pRasPyraid = (IRasterPyramid)m_RasterDataset;//limit raster
                if (pRasPyraid.Present == true)
                {
                    IRasterPyramid2 pRasPyraid2;
                    pRasPyraid2 = (IRasterPyramid2)pRasPyraid;
                    return "金字塔等级:"+ pRasPyraid2.PyramidLevel +" 重采样方法:" + pRasPyraid2.PyramidResamplingMethod.ToString();
                }
                else
                {
                    return "缺失";
                }
            }
            catch
            {
                return "已构建";
            }
        }

        /// <summary>
        /// Scans the bands in order and reports only the first band that has a colour map, by the
        /// first of its colours (OLE colours). No colour map on any band, or any error, gives "缺失".
        /// </summary>
        private String GetColormapInfo(IRasterBandCollection pRasterCol)
        {
            try
            {
                bool bHas;

                IRasterBand pBand = null;
                IRasterColormap pColormap = null;
                for (int i = 0; i < pRasterCol.Count; i++)
                {
                    pBand = pRasterCol.Item(i);
                    pBand.HasColormap(out bHas);
                    if (bHas)
                    {
                        pColormap = pBand.Colormap;
                        Object colors = pColormap.Colors;
                        // Colors is read as an array of OLE colour integers, and only element 0 is
                        // converted. OLE colours keep red in the low byte, so 255 gives "R:255 G:0
                        // B:0" and 0xFF0000 gives "R:0 G:0 B:255". An empty array makes
                        // GetValue(0) throw, which ends in "缺失".
                        System.Drawing.Color color = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(((Array)colors).GetValue(0)));
                        return "R:" + color.R + " G:" + color.G + " B:" + color.B;
                    }
                }

                return "缺失";
            }
            catch (Exception eX)
            {
                return "缺失";
            }
        }
        #region 栅格格式
        /// <summary>
        /// Maps each pixel type to a readable name; any value not listed falls back to the enum
        /// member's own name.
        /// </summary>
        private String GetPixelType(rstPixelType type)
        {
            switch (type)
            {
                case rstPixelType.PT_UNKNOWN: return "未知";
                case rstPixelType.PT_U1: return "1 bit";
                case rstPixelType.PT_U2: return "2 bit";
                case rstPixelType.PT_U4: return "4 bit";
                case rstPixelType.PT_UCHAR: return "unsigned 8 bit";
                case rstPixelType.PT_CHAR: return "signed 8 bit";
                case rstPixelType.PT_USHORT: return "unsigned 16 bit";
                case rstPixelType.PT_SHORT: return "signed 16 bit";
                case rstPixelType.PT_ULONG: return "unsigned 32 bit";
                case rstPixelType.PT_LONG: return "signed 32 bit";
                case rstPixelType.PT_FLOAT: return "float";
                case rstPixelType.PT_DOUBLE: return "double";
                case rstPixelType.PT_COMPLEX: return "complex";
                case rstPixelType.PT_DCOMPLEX: return "double precision complex";
                default: return type.ToString();
            }
        }

        /// <summary>
        /// Gives bits per pixel, so signed and unsigned types of the same width share one string
        /// (PT_CHAR and PT_UCHAR both give "8 bit"). The two complex types and any unlisted value
        /// give an empty string.
        /// </summary>
        private String GetPixelDepth(rstPixelType type)
        {
            switch (type)
            {
                case rstPixelType.PT_UNKNOWN: return "未知";
                case rstPixelType.PT_U1: return "1 bit";
                case rstPixelType.PT_U2: return "2 bit";
                case rstPixelType.PT_U4: return "4 bit";
                case rstPixelType.PT_UCHAR: return "8 bit";
                case rstPixelType.PT_CHAR: return "8 bit";
                case rstPixelType.PT_USHORT: return "16 bit";
                case rstPixelType.PT_SHORT: return "16 bit";
                case rstPixelType.PT_ULONG: return "32 bit";
                case rstPixelType.PT_LONG: return "32 bit";
                case rstPixelType.PT_FLOAT: return "32 bit";
                case rstPixelType.PT_DOUBLE: return "64 bit";
                default: return "";
            }

        }
        #endregion
        private void InitProperty(enumRasterDataType pType)
        {
            switch (pType)
            {
                case enumRasterDataType.RDTLocalDatabase:
                    break;
                case enumRasterDataType.RDTRemoteDatabase:
                    break;
                case enumRasterDataType.RDTFileSystem:
                    break;
                case enumRasterDataType.RDTUnknown:
                    break;
                default:
                    break;
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Raster snapshot for datasets in a remote database workspace. It inherits every raster field
    /// from RasterProperty and adds server, user, instance, database and version from the workspace
    /// connection properties. Only the dataset constructor fills it; the parameterless one leaves
    /// every field at its default.
    /// </summary>
    [Serializable]
    public class RemoteRasterPropetry : RasterProperty, IRasterProperty
    {
        #region 变量区
        /// <summary>
        /// Separate from the base class's private field of the same name. The dataset constructor
        /// sets this one directly and the base one through Init, and getDataSource and ExportToXML
        /// read this one.
        /// </summary>
        private IRasterDataset m_RasterDataset = null;
        private String m_Server = String.Empty;
        private String m_User = String.Empty;
        private String m_Instance = String.Empty;
        private String m_Database = String.Empty;
        private String m_Version = String.Empty;
        #endregion
        #region 方法区
        #region
        /// <summary>
        /// XmlSerializer requires this parameterless constructor for the type. An instance made
        /// this way has a null dataset, so ExportToXML on it fails inside its try and shows an
        /// error.
        /// </summary>
        public RemoteRasterPropetry()
        {
        }
        /// <summary>
        /// Order matters: Init reads the raster and resets RasterType to RDTUnknown, so
        /// getDataSource must run after it for RDTRemoteDatabase and the data type to stick. An
        /// exception from getDataSource is not caught here and leaves the constructor.
        /// </summary>
        public RemoteRasterPropetry(IRasterDataset pRasterDataset)
        {
            this.m_RasterDataset = pRasterDataset;

            this.Init(pRasterDataset);
            this.getDataSource();
        }
        #endregion
        #region 公共属性
        [Category("SDE信息"),
        XmlElement("服务器"),
        DisplayName("服务器"),
        Browsable(true),
        ReadOnly(true)]
        public String Server
        {
            get { return m_Server; }
            set { m_Server = value; }
        }
        [Category("SDE信息"),
        XmlElement("用户"),
        DisplayName("用户"),
        Browsable(true),
        ReadOnly(true)]
        public String User
        {
            get { return m_User; }
            set { m_User = value; }
        }

        [Category("SDE信息"),
        XmlElement("实例"),
        DisplayName("实例"),
        Browsable(true),
        ReadOnly(true)]
        public String Instance
        {
            get { return m_Instance; }
            set { m_Instance = value; }
        }

        [Category("SDE信息"),
        XmlElement("数据库"),
        DisplayName("数据库"),
        Browsable(true),
        ReadOnly(true)]
        public String Database
        {
            get { return m_Database; }
            set { m_Database = value; }
        }
        [Category("SDE信息"),
        XmlElement("版本"),
        DisplayName("版本"),
        Browsable(true),
        ReadOnly(true)]
        public String Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// Acts only for a remote database workspace. For any other workspace type the connection
        /// fields and DataType stay empty and RasterType stays RDTUnknown.
        /// </summary>
        private void getDataSource()
        {
            IDataset pDataset = null;
            IWorkspace pWS = null;
            pDataset = (IDataset)this.m_RasterDataset;
            pWS = pDataset.Workspace;
            if (pWS.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                RasterType = enumRasterDataType.RDTRemoteDatabase;
                DataType = "SDE栅格";
                m_Server = pWS.ConnectionProperties.GetProperty("SERVER").ToString();
                m_User = pWS.ConnectionProperties.GetProperty("USER").ToString();
                m_Instance = pWS.ConnectionProperties.GetProperty("INSTANCE").ToString();
                // DATABASE alone is read under its own try, so a failure there leaves m_Database
                // empty and VERSION is still read. A failure on SERVER, USER, INSTANCE or VERSION
                // goes to the caller and skips the keys after it.
                try
                {
                    m_Database = pWS.ConnectionProperties.GetProperty("DATABASE").ToString();
                }
                catch (Exception eX)
                {
                }
                m_Version = pWS.ConnectionProperties.GetProperty("VERSION").ToString();
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Rebuilds a fresh remote instance from the dataset, so the export always re-reads the
        /// connection details. Errors are shown to the user.
        /// </summary>
        public override void ExportToXML()
        {
            try
            {
                RemoteRasterPropetry p = new RemoteRasterPropetry(this.m_RasterDataset);
                // Serializing as the derived type writes the inherited raster elements together
                // with the connection elements.
                XmlSerializer serializer = new XmlSerializer(typeof(RemoteRasterPropetry));
                SaveFileDialog w = new SaveFileDialog();
                w.Filter = "XML文件(*.xml)|*.xml";
                w.CheckPathExists = true;

                // Same file-name rule as the base export: the text after the first dot, so
                // "GIS.DEM" suggests "DEM.xml".
                if (this.Raster.IndexOf(".") > 0)
                {
                    w.FileName = this.Raster.Substring(this.Raster.IndexOf(".") + 1) + ".xml";
                }
                else
                {
                    w.FileName = this.Raster + ".xml";
                }
                if (w.ShowDialog() == DialogResult.OK && w.FileName.Length > 0)
                {
                    StreamWriter writer = new StreamWriter(w.FileName);
                    serializer.Serialize(writer, p);
                    writer.Close();
                }
                p = null;
            }
            catch (Exception eX)
            {
                DevMessageUtil.ShowErrorMessage(eX.Message);
            }
        }
        #endregion
        #endregion
    }
}
