/*
 * Converts a gridded elevation text file into an ESRI ASCII grid and opens the result as a raster
 * dataset. NSDTFTitle.Read parses the first 12 source lines as a header. Read then writes the six
 * ESRI header lines from those values, appends every later source line as a row of values divided
 * by the header's elevation factor, and finally opens the written file through a raster workspace.
 * Both classes use a 12-line header length, so the lines NSDTFTitle parses are exactly the lines
 * WriteBlockToFile skips. Most failures are recorded as text in a log buffer that GetLogInfo
 * returns, and Read reports them as false.
 */
using System;
using System.IO;
using System.Text;
using Valralia.ADF.GIS.IntegrityPlatform;
using Valralia.ADF.GIS.BusinessObject;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;
using System.Runtime.CompilerServices;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 国家基础地理信息数据模型中的格网数字高程模型（NSDTF_DEM）数据读取类
    /// </summary>
    public class NSDTF_DEMReader
    {
        /// <summary>
        /// Progress callback signature: a value within a min–max range plus a message; this reader
        /// raises it once, with all three numbers 0, when the data copy ends.
        /// </summary>
        public delegate void ProgressEventHandler(int iValue, int iMin, int iMax, String message);
        /// <summary>
        /// Receives one line per AddMessage call and is never cleared, so a reader used for several
        /// runs keeps the messages of earlier runs.
        /// </summary>
        StringBuilder logMessage = null;

        /// <summary>
        /// Number of leading source lines treated as header; it must match
        /// NSDTFTitle.titleLineCount, otherwise header lines would be copied as data or the first
        /// data rows dropped.
        /// </summary>
        private int titleLineCount = 12; // 格网头文件行数

        /// <summary>
        /// Holds the parsed header: its extent fields build the ESRI header and its HZoom divides
        /// every data value in WriteLine.
        /// </summary>
        private NSDTFTitle demTitle = null;
        /// <summary>
        /// Backing multicast delegate for OnProgress; it is null until a handler is added.
        /// </summary>
        private ProgressEventHandler cr;

        /// <summary>
        /// Text written as NODATA_VALUE in the ESRI header; WriteBlockToFile and WriteLine compare
        /// against the literal -9999, so changing only this field makes the header disagree with
        /// the data rows.
        /// </summary>
        public String CONST_NODATA_VALUE = "-9999";
        private IRasterDataset targetRasterDataset = null;
        private String sourceDEMFile;
        private String targeASCIIFile;

        private int hZoom = 1;

        /// <summary>
        /// 空构造函数
        /// </summary>
        public NSDTF_DEMReader()
        {
            this.CONST_NODATA_VALUE = "-9999";
            this.hZoom = 1;
            this.logMessage = new StringBuilder();
            this.demTitle = new NSDTFTitle();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sourceFileFullName">原始NSDTF_DEM文件路径</param>
        /// <param name="targetFileFullName">由NSDTF_DEM生成的ASCII文件路径</param>
        public NSDTF_DEMReader(String sourceFileFullName, String targetFileFullName)
            : this()
        {
            // Only stores the paths; nothing is checked until Read calls CheckParaValid.
            this.targeASCIIFile = targetFileFullName;
            this.sourceDEMFile = sourceFileFullName;
        }

        /// <summary>
        /// 进度信息通知事件
        /// </summary>
        public event ProgressEventHandler OnProgress
        {
            // Synchronized takes a lock on this instance, so concurrent add and remove calls
            // cannot lose a handler while the delegate is being recombined.
            [MethodImpl(MethodImplOptions.Synchronized)] // 本事件所有线程中一次只能被调用一次
            add
            {
                cr = (ProgressEventHandler)Delegate.Combine(cr, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)] // 本事件所有线程中一次只能被调用一次
            remove
            {
                cr = (ProgressEventHandler)Delegate.Remove(cr, value);
            }
        }

        /// <summary>
        /// 返回处理过程中的日志信息
        /// </summary>
        /// <returns>过程日志信息</returns>
        public String GetLogInfo()
        {
            return this.logMessage.ToString();
        }

        /// <summary>
        /// 读取国家基础地理信息格网数字高程模型
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public bool Read()
        {
            // Stops before any file is touched when a path is missing; the reason has already been
            // added to the log.
            if (!this.CheckParaValid()) return false;

            // The output folder becomes the raster workspace and the bare name the .prj base name,
            // e.g. D:\out\h48.txt gives D:\out and h48.
            string strTargetWorkspace = System.IO.Path.GetDirectoryName(this.targeASCIIFile);
            string strFileName = System.IO.Path.GetFileNameWithoutExtension(this.targeASCIIFile);
            DateTime sDate, eDate;
            long startTime, endTime;
            ISpatialReference pSpatialReference = null;

            sDate = DateTime.Now;
            startTime = sDate.Ticks;
            // The header must come first: this step deletes any old target and creates the file
            // that WriteBlockToFile later appends to.
            if (!this.WriteASCIITitle(sourceDEMFile, targeASCIIFile)) return false;

            this.WritePrjFile(pSpatialReference, strTargetWorkspace, strFileName);
            // The result of the data copy is not checked here, so success is judged only by
            // whether the written file opens below.
            this.WriteBlockToFile(sourceDEMFile, targeASCIIFile);

            // Opening the written file through a raster workspace both checks that it is readable
            // and yields the dataset exposed by TargetRasterDataset.
            this.targetRasterDataset = OpenRasterDataset(strTargetWorkspace, System.IO.Path.GetFileName(this.targeASCIIFile));

            if (this.targetRasterDataset != null)
            {
                eDate = DateTime.Now;
                endTime = eDate.Ticks;
                // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds,
                // truncated: 25,000,000 ticks logs 2.
                this.AddMessage("读取NSDTF_DEM成功，用时" + (endTime - startTime) / 10000000 + "秒");
                return true;
            }
            else
            {
                this.AddMessage("读取NSDTF_DEM失败，原因：打开结果数据集失败！");
                return false;
            }
        }
        /// <summary>
        /// 获取或设置高程归化
        /// </summary>
        public int HZoom
        {
            get { return hZoom; }
            set { hZoom = value; }
        }
        /// <summary>
        /// 返回由读取NSDTF_DEM生成的目标格网数字高程模型数据集
        /// </summary>
        public IRasterDataset TargetRasterDataset
        {
            get
            {
                // Set by Read from the opened output, and null if that open failed.
                return targetRasterDataset;
            }
            set
            {
                targetRasterDataset = value;
            }
        }

        /// <summary>
        /// 获取或设置原始NSDTF_DEM文件路径，形如：E:\数据采集\DEM及其元数据\h48e081.dem
        /// </summary>
        public String SourceDEMFile
        {
            get { return sourceDEMFile; }
            set { sourceDEMFile = value; }
        }
        /// <summary>
        /// 获取或设置目标ASCII文件路径，形如：E:\数据采集\demOutput\h48e081.txt
        /// </summary>
        public String TargetASCIIFile
        {
            get { return targeASCIIFile; }
            set { targeASCIIFile = value; }
        }

        private void AddMessage(String message)
        {
            logMessage.AppendLine(message);
        }
        /// <summary>
        /// 检查参数有效性
        /// </summary>
        /// <returns></returns>
        private bool CheckParaValid()
        {
            // Only null is rejected here; an empty or missing source path passes and fails later
            // in NSDTFTitle.Read, which checks File.Exists.
            if (this.sourceDEMFile == null)
            {
                this.AddMessage("读取NSDTF_DEM失败，原因：打开原始DEM文件失败！");
                return false;
            }
            else if (string.IsNullOrEmpty(targeASCIIFile))
            {
                this.AddMessage(" 读取NSDTF_DEM失败，请设置正确的输出文件路径！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据格网数字高程模型头文件，创建ESRI ASCII格式的栅格头文件
        /// </summary>
        /// <param name="sourceDEMFile">格网数字高程模型文件</param>
        /// <param name="targetASCIIFile">ASCII格式的栅格头文件</param>
        /// <returns>操作成功返回true，操作失败返回false</returns>
        private bool WriteASCIITitle(string sourceDEMFile, string targetASCIIFile)
        {
            double dCellSizeX = 0.0;
            int nCols = 0;
            int nRows = 0;
            double Xo = 0.0;
            double Yo = 0.0;
            // Parses the 12 header lines into demTitle; a failure here leaves the target file
            // untouched.
            if (!demTitle.Read(sourceDEMFile))
            {
                this.AddMessage(" 读取DEM头文件失败！");
                return false;
            }
            // ESRI ASCII grids have a single square cell size, so only DX is written; DY is used
            // only to place the lower edge.
            dCellSizeX = demTitle.DX;
            nRows = demTitle.Row;
            nCols = demTitle.Col;
            Xo = demTitle.Xo;
            // The header Y is treated as the top edge, so the lower-left corner lies Row cells
            // further down, e.g. Yo 4000000, Row 100 and DY 25 give 3997500.
            Yo = demTitle.Yo - demTitle.Row * demTitle.DY;

            try
            {
                // A stale target is removed. A failed delete is swallowed here but caught by the
                // existence check below, which then reports the target as already present.
                if (File.Exists(targetASCIIFile)) File.Delete(targetASCIIFile);
            }
            catch (Exception)
            {

            }

            if (!File.Exists(targetASCIIFile))
            {
                using (StreamWriter ASCIIFile = File.CreateText(this.targeASCIIFile))
                {
                    // These six lines form the ESRI ASCII grid header; the rows appended later
                    // must supply NROWS rows of NCOLS values each.
                    ASCIIFile.WriteLine("NCOLS         " + nCols);
                    ASCIIFile.WriteLine("NROWS         " + nRows);
                    ASCIIFile.WriteLine("XLLCORNER     " + Xo);
                    ASCIIFile.WriteLine("YLLCORNER     " + Yo);
                    ASCIIFile.WriteLine("CELLSIZE      " + dCellSizeX);
                    ASCIIFile.WriteLine("NODATA_VALUE  " + CONST_NODATA_VALUE);
                    ASCIIFile.Close();
                }

                return true;
            }
            else
            {
                this.AddMessage("读取NSDTF_DEM失败，目标文件已存在！");
                return false;
            }
        }

        /// <summary>
        /// 生成PRJ空间参考文件.
        /// </summary>
        /// <param name="pSpatialReference">空间参考</param>
        /// <param name="strPath">目标文件绝对路径</param>
        /// <param name="strFile">目标文件文件名</param>
        private void WritePrjFile(ISpatialReference pSpatialReference, string strPath, string strFile)
        {
            try
            {
                // Only projected and geographic references produce a file; any other value,
                // including null, writes nothing.
                if (pSpatialReference is IProjectedCoordinateSystem)
                {
                    // The cast requires the object to also implement IProjectedCoordinateSystem2;
                    // if it does not, the cast throws and the catch below only logs it.
                    IProjectedCoordinateSystem2 pProjectCoordinateSystem = (IProjectedCoordinateSystem2)pSpatialReference;

                    // A trailing backslash is added so the parts join correctly, e.g. D:\out with
                    // h48 gives D:\out\h48.prj.
                    if (!strPath.EndsWith("\\")) strPath += "\\";
                    string strFullName = strPath + strFile + ".prj";
                    // An existing .prj is kept as it is and never overwritten.
                    if (!File.Exists(strFullName))
                    {
                        using (StreamWriter pSW = File.CreateText(strFullName))
                        {
                            pSW.WriteLine("Projection  TRANSVERSE");
                            pSW.WriteLine("Zunits      NO");
                            pSW.WriteLine("Units       METERS");
                            pSW.WriteLine("Spheroid    Xian1980");
                            pSW.WriteLine("Xshift      0.0000000000");
                            pSW.WriteLine("Yshift      0.00000000000");
                            pSW.WriteLine("Parameters");
                            // Only the central meridian comes from the reference; every other line
                            // is fixed text.
                            pSW.WriteLine(pProjectCoordinateSystem.get_CentralMeridian(true).ToString());
                            pSW.WriteLine("0  0  0.000");
                            pSW.WriteLine("500000.00000");
                        }
                    }
                }
                else if (pSpatialReference is IGeographicCoordinateSystem)
                {
                    if (!strPath.EndsWith("\\")) strPath += "\\";
                    string strFullName = strPath + strFile + ".prj";
                    if (!File.Exists(strFullName))
                    {
                        using (StreamWriter pSW = File.CreateText(strFullName))
                        {
                            pSW.WriteLine("Projection   GEOGRAPHIC");
                            pSW.WriteLine("Zunitw       NO");
                            pSW.WriteLine("Units        DS");
                            pSW.WriteLine("Spheroid     Xian1980");
                            pSW.WriteLine("Xshift       0.0000000000");
                            pSW.WriteLine("Yshift       0.00000000000");
                            pSW.WriteLine("Parameters");
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure leaves at most a partial .prj and does not stop the conversion.
                LogHelper.Error.Append(exc);
            }
        }

        /// <summary>
        /// 从NSDTF_DEM向ESRI ASCII数字高程模型写入数据块
        /// </summary>
        /// <param name="sourceDEMFile">NSDTF_DEM文件全名</param>
        /// <param name="targeASCIIFile">ESRI ASCII数字高程模型文件</param>
        private void WriteBlockToFile(String sourceDEMFile, String targeASCIIFile)
        {
            // AppendText keeps the header written by WriteASCIITitle, and AutoFlush pushes each
            // row to disk as soon as it is written.
            using (StreamWriter ASCIIFile = File.AppendText(targeASCIIFile))
            {
                ASCIIFile.AutoFlush = true;
                using (StreamReader DEMFile = new StreamReader(sourceDEMFile))
                {
                    string strline = "";
                    int LineCounts = 0;
                    int allRowCount = 0;
                    while ((strline = DEMFile.ReadLine()) != null)
                    {
                        LineCounts++;
                        allRowCount++;
                        if (LineCounts > titleLineCount)
                        {
                            // The source no-data marker -99999 is rewritten as the -9999 declared
                            // in the ESRI header before parsing, so WriteLine passes it through
                            // unscaled.
                            string s = strline.Replace("-99999", "-9999");
                            if (!WriteLine(ASCIIFile, s))
                            {
                                this.AddMessage("写入DEM数据块失败！");
                                break;
                            }
                        }
                    }
                    DEMFile.Close();
                    DEMFile.Dispose();
                }

                // Raised once after all rows, with value, min and max all 0, so listeners learn
                // only that the copy has ended.
                InvokeProgress(0, 0, 0, "转换结束！");
                ASCIIFile.Close();
                ASCIIFile.Dispose();
            }
        }

        /// <summary>
        /// 写一行
        /// </summary>
        /// <param name="ASCII">ASCII码文件</param>
        /// <param name="strLine">一行文本</param>
        /// <returns></returns>
        private bool WriteLine(StreamWriter ASCII, string strLine)
        {
            string strAss = "";
            double dTempValue = 0.0;
            StringBuilder strASCII = new StringBuilder();
            strAss = strLine.Trim();
            // Blank lines write nothing, so they never become empty raster rows.
            if (strAss != "")
            {
                //将连号替换成Ascii码124|
                strAss = strAss.Replace(" ", "|");
                // The cascade shrinks runs of separators to one, e.g. '120||-9999|||135' becomes
                // '120|-9999|135' after the three-bar and two-bar steps.
                strAss = strAss.Replace("|||||||", "|");
                strAss = strAss.Replace("||||||", "|");
                strAss = strAss.Replace("|||||", "|");
                strAss = strAss.Replace("||||", "|");
                strAss = strAss.Replace("|||", "|");
                strAss = strAss.Replace("||", "|");
                //按照空格提取单个数据
                string[] strArr = strAss.Split('|');
                foreach (string strV in strArr)
                {
                    // No-data values keep their text and are not divided; they are followed by one
                    // space, while the other values are followed by two.
                    if (strV == "-9999")
                    {
                        //如果是控制值，则原值不变
                        strASCII.Append(strV + " ");
                    }
                    else if (double.TryParse(strV, out dTempValue))
                    {
                        //如果szValue中的值成功转换为浮点类型
                        strASCII.Append(dTempValue / demTitle.HZoom + "  ");
                    }
                    else
                    {
                        //如果szValue中的值转换为浮点型出现错误
                        strASCII.Append(strV + "  ");
                    }
                }
                // One output row is written per non-blank source line. Parsed values were divided
                // by the header's HZoom, e.g. 1355 with HZoom 10 is written as 135.5. Because the
                // division is done in double, an HZoom of 0 gives infinity or NaN instead of an
                // exception.
                ASCII.WriteLine(strASCII.ToString());
                strASCII.Remove(0, strASCII.Length);
            }
            return true;
        }

        private IRasterDataset OpenRasterDataset(String path, String name)
        {
            IWorkspaceFactory workspaceFactory = null;          
            IRasterWorkspace workspace = null;         

            try
            {
                workspaceFactory = new RasterWorkspaceFactoryClass();
                // The folder is opened as a raster workspace and the file name as the dataset
                // inside it; any exception gives null, which Read reports as a failure.
                workspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(path, 0);
                return workspace.OpenRasterDataset(name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 通知处理进度
        /// </summary>
        /// <param name="iValue">处理进度值</param>
        /// <param name="Title">进度条标题</param>
        private void InvokeProgress(int iValue,int iMin,int iMax, string Title)
        {
            if (this.cr != null)
            {
                cr.Invoke(iValue, iMin, iMax, Title);
            }
        }
    }

    /// <summary>
    /// 国家基础地理信息数据模型中的格网数字高程模型（NSDTF_DEM）头文件信息类
    /// </summary>
    public class NSDTFTitle
    {
        public string DataMark;		//记录数据格式名称
        public string Version;		    //版本号
        public string Unit;			//平面坐标单位
        public double Alpha;			//格网东西向方位（格网沿某方位角方向转动一角度，使格网横线方向与所在投影带纬线方向一致，按纬线方向分幅）

        public int Compress;			//压缩性质（1，2 为有损压缩等，0 为无损压缩）

        public double Xo;				//数据点阵左下角X坐标
        public double Yo;				//数据点阵左下角Y坐标
        public double DX;				//点阵X方向间隔（在平面直角坐标系中为米，在地理坐标系中则为DD.DDDD秒）
        public double DY;				//点阵Y方向间隔（在平面直角坐标系中为米，在地理坐标系中则为DD.DDDD秒）

        public int Row;				//地形剖面数量，或数据行数（X行）
        public int Col;				//每个剖面中包含的高程数量，或数据列数（Y列）

        /// <summary>
        /// Divisor for every data value in NSDTF_DEMReader.WriteLine; it stays 0 when the file has
        /// fewer than 12 lines.
        /// </summary>
        public int HZoom;				//高程归化因子（用于将高程值转换为整型数据）
        /// <summary>
        /// 格网数字高程模型（NSDTF_DEM）行数
        /// </summary>
        private int titleLineCount=12;

        public NSDTFTitle()
        {

        }

        /// <summary>
        /// 读取国家基础地理信息数据模型中的格网数字高程模型（NSDTF_DEM）文件头
        /// </summary>
        /// <param name="sourceDEMFile">NSDTF_DEM文件</param>
        /// <returns>操作成功返回true，失败返回false</returns>
        public bool Read(String sourceDEMFile)
        {
            // A missing file fails before any field is set; an empty path also fails here.
            if (!File.Exists(sourceDEMFile))
                return false;
            using (StreamReader DEMFile = new StreamReader(sourceDEMFile))
            {
                string strline = "";
                int LineCounts = 0;

                while ((strline = DEMFile.ReadLine()) != null)
                {
                    LineCounts++;
                    if (LineCounts > titleLineCount) break;

                    // 第一行
                    if (LineCounts == 1)
                    {
                        this.DataMark = strline.Trim().ToString();
                    }

                    // 第二行
                    if (LineCounts == 2)
                    {
                        this.Version = strline.Trim().ToString();
                    }

                    // 第三行
                    if (LineCounts == 3)
                    {
                        this.Unit = strline.Trim().ToString();
                    }

                    // 第四行
                    if (LineCounts == 4)
                        Double.TryParse(strline.Trim().ToString(), out this.Alpha);

                    // 第五行
                    if (LineCounts == 5)
                        Int32.TryParse(strline.Trim().ToString(), out this.Compress);

                    // 第六行
                    if (LineCounts == 6)
                    {
                        if (!Double.TryParse(strline.Trim().ToString(), out this.Xo))
                            return false;
                    }

                    // 第七行
                    if (LineCounts == 7)
                    {
                        if (!Double.TryParse(strline.Trim().ToString(), out this.Yo))
                            return false;
                    }

                    // 第八行
                    if (LineCounts == 8)
                    {
                        if (!Double.TryParse(strline.Trim().ToString(), out this.DX))
                            return false;
                    }

                    // 第九行
                    if (LineCounts == 9)
                    {
                        if (!Double.TryParse(strline.Trim().ToString(), out this.DY))
                            return false;
                    }

                    // 第十行
                    if (LineCounts == 10)
                    {
                        if (!Int32.TryParse(strline.Trim().ToString(), out this.Row))
                            return false;
                    }

                    // 第十一行
                    if (LineCounts == 11)
                    {
                        if (!Int32.TryParse(strline.Trim().ToString(), out this.Col))
                            return false;
                    }

                    // 第十二行
                    if (LineCounts == 12)
                    {
                        if (!Int32.TryParse(strline.Trim().ToString(), out this.HZoom))
                            return false;
                    }
                }
                DEMFile.Close();
                DEMFile.Dispose();
            }

            // A file with fewer than 12 lines ends the loop early and still returns true, with the
            // missing fields left at 0.
            return true;
        }
    }
}
