/*
 * Works out which map sheets border a given sheet and where their data lies, so an edge-matching
 * check can open the neighbours' data. The constructors or InitDLGObject/InitDEMObject take the
 * base sheet number, read the base data path from the current task's check object, ask
 * GetAdjacentMapNumberBase for each neighbour number, and then search the folder above the base
 * data's own folder for a matching .mdb (DLG) or raster file (DEM/DOM). Numbers containing a dash
 * are split into a 10-character standard number plus a block digit 1–9 and handled by Get2KMapNo
 * and Get2KBlockNo; other numbers are stepped by row and column in GetAdjacentMapNumber. The
 * results are kept in fields that IsValid, GetFeatureClass and GetWorkspace read later, so an init
 * call has to run first. Errors in the number arithmetic and the file searches are logged and
 * become empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;
using System.Collections;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 接边处理帮助器
    /// </summary>
    public class BetweenJoinHelper
    {
        /// <summary>
        /// DEM/DOM格式
        /// </summary>
        private string ext ;
        /// <summary>
        /// 获取所有的文件列表
        /// </summary>
        private System.Collections.Generic.List<System.IO.DirectoryInfo> dirList = new System.Collections.Generic.List<DirectoryInfo>();
        #region 属性

        /// <summary>
        /// 底图图幅号
        /// </summary>
        public string BaseMapNum
        {
            // Set by InitDLGObject or InitDEMObject; the DEM constructor hands over a number
            // already cut to 12 or 10 characters. Assigning it through this setter does not
            // recompute any neighbour; only the init methods do that.
            get { return baseMapNum; }
            set { baseMapNum = value; }
        }
        /// <summary>
        /// 底图路径
        /// </summary>
        public string BaseMapDataPath
        {
            // Filled in the init methods from the current task's DLG, DOM or DEM data source. The
            // folder above the one holding this path is the search root for neighbour files, and
            // changing it afterwards does not repeat the search.
            get { return baseMapDataPath; }
            set { baseMapDataPath = value; }
        }
        /// <summary>
        /// 左连接图幅
        /// </summary>
        public string LeftJoinMapNum
        {
            // Empty when no neighbour number could be derived, for example for an undashed number
            // in zone 01, which has no zone to its left, or when the number could not be parsed.
            get { return leftJoinMapNum; }
        }
        /// <summary>
        /// 左连接图路径
        /// </summary>
        public string LeftJoinDataPath
        {
            // Empty when the neighbour number is empty or no matching file was found; IsValid,
            // GetFeatureClass and GetWorkspace all treat an empty path as "no neighbour on this
            // side".
            get { return leftJoinDataPath; }
        }
        /// <summary>
        /// 右连接图幅
        /// </summary>
        public string RightJoinMapNum
        {
            // Empty for an undashed number in zone 60, the last zone the arithmetic allows, or
            // when parsing fails.
            get { return rightJoinMapNum; }
        }
        /// <summary>
        /// 右连接图路径
        /// </summary>
        public string RightJoinDataPath
        {
            // Has no setter, like the left path, so it can only be changed by rerunning an init
            // method.
            get { return rightJoinDataPath; }
        }
        /// <summary>
        /// 顶连接图幅
        /// </summary>
        public string TopJoinMapNum
        {
            // Empty for an undashed number whose letter is 'V' and which is already in its first
            // row, since nothing lies above that.
            get { return topJoinMapNum; }
        }
        /// <summary>
        /// 顶连接图路径
        /// </summary>
        public string TopJoinDataPath
        {
            // Unlike the left and right paths this one can be overwritten from outside, and
            // GetFeatureClass and GetWorkspace open whatever path it holds at the time of the
            // call.
            get { return topJoinDataPath; }
            set { topJoinDataPath = value; }
        }
        /// <summary>
        /// 底连接图幅
        /// </summary>
        public string BottomJoinMapNum
        {
            // Empty for an undashed number whose letter is 'A' and which is already in its last
            // row.
            get { return bottomJoinMapNum; }
        }
        /// <summary>
        /// 底连接图路径
        /// </summary>
        public string BottomJoinDataPath
        {
            // Writable from outside like the top path; the Get methods use the current value
            // without checking that it still matches BottomJoinMapNum.
            get { return bottomJoinDataPath; }
            set { bottomJoinDataPath = value; }
        }
        #endregion
        #region 成员变量
        /// <summary>
        /// 底图图幅号
        /// </summary>
        /// <remarks>2010.12.07基于dlg检查点数据，dem点数据，dem栅格数据检查</remarks>
        private string baseMapNum = "";
        /// <summary>
        /// 底图路径
        /// </summary>
        private string baseMapDataPath = "";
        /// <summary>
        /// 左连接图幅
        /// </summary>
        private string leftJoinMapNum = "";
        /// <summary>
        /// 左连接图路径
        /// </summary>
        private string leftJoinDataPath = "";
        /// <summary>
        /// 右连接图幅
        /// </summary>
        private string rightJoinMapNum = "";
        /// <summary>
        /// 右连接图路径
        /// </summary>
        private string rightJoinDataPath = "";
        /// <summary>
        /// 顶连接图幅
        /// </summary>
        private string topJoinMapNum = "";
        /// <summary>
        /// 顶连接图路径
        /// </summary>
        private string topJoinDataPath = "";
        /// <summary>
        /// 底连接图幅
        /// </summary>
        private string bottomJoinMapNum = "";
        /// <summary>
        /// 底连接图路径
        /// </summary>
        private string bottomJoinDataPath = "";
        #endregion 成员变量

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public BetweenJoinHelper()
        {
        }

        #region 2012直转斜后的接边基础数据及DEM/DOM数据
        /// <summary>
        /// Diagonal neighbours, filled only by InitDEMObject; the DLG constructor leaves them
        /// empty. As on the four sides, the path of each pair is looked up only when its number is
        /// non-empty.
        /// </summary>
        private string _upLeftMapNum = string.Empty;
        public string  UpLeftMapNum 
        {
            get { return _upLeftMapNum; }
            set { _upLeftMapNum = value; }
        }
        private string _upLeftJoinDataPath = string.Empty;
        public string UpLeftJoinDataPath 
        {
            get { return _upLeftJoinDataPath; }
            set { _upLeftJoinDataPath = value; }
        }
        private string _leftDownMapNum = string.Empty;
        public string LeftDownMapNum 
        {
            get { return _leftDownMapNum; }
            set { _leftDownMapNum = value; }
        }
        private string _leftDownJoinDataPath = string.Empty;
        public string LeftDownJoinDataPath
        {
            get { return _leftDownJoinDataPath; }
            set { _leftDownJoinDataPath = value; }
        }
        private string _upRightMapNum = string.Empty;
        public string UpRightMapNum
        {
            get { return _upRightMapNum; }
            set { _upRightMapNum = value; }
        }
        private string _upRightJoinDataPath = string.Empty;
        public string UpRightJoinDataPath 
        {
            get { return _upRightJoinDataPath; }
            set { _upRightJoinDataPath = value; }
        }
        private string _bottomRightMapNum = string.Empty;
        public string BottomRightMapNum 
        {
            get { return _bottomRightMapNum; }
            set { _bottomRightMapNum = value; }
        }
        private string _bottomRightJoinDataPath = string.Empty;
        public string BottomRightJoinDataPath 
        {
            get { return _bottomRightJoinDataPath; }
            set { _bottomRightJoinDataPath = value; }
        }
        /// <summary>
        /// DEM/DOM格式
        /// </summary>
        public string Ext
        {
            // Read by GetDEMDataPathByName to choose the raster format. It must be non-null before
            // InitDEMObject runs, otherwise ToLower throws there and every DEM lookup is logged
            // and returns empty; of the constructors, only the two-argument one sets it before
            // initialising.
            get { return ext; }
            set { ext = value; }
        }
        #endregion

        /// <summary>
        /// 基于dlg检查初始化信息
        /// </summary>
        /// <param name="mapNumber"></param>
        public BetweenJoinHelper(string mapNumber)
        {
            // Resolves only the four side neighbours and their .mdb files; ext stays null, which
            // the DLG path never reads.
            InitDLGObject(mapNumber);
        }
        /// <summary>
        /// 基于dem检查初始化信息
        /// </summary>
        /// <param name="mapNumber"></param>
        /// <param name="sExt"></param>
        public BetweenJoinHelper(string mapNumber,string sExt)
        {
            // ext is assigned before InitDEMObject because the file search inside it reads ext to
            // pick the raster format.
            ext = sExt;
            // The number is cut to the same key length GetDEMDataPathByName applies to file names,
            // 12 characters for dashed numbers and 10 otherwise, so trailing characters do not
            // spoil the later comparison. Example: 'J50E00100201' has no dash and becomes
            // 'J50E001002'. A null mapNumber makes Contains throw, and nothing here catches it.
            if (mapNumber.Contains("-"))
            {
                //2000标准
                if (mapNumber.Length > 12)
                {
                    mapNumber = mapNumber.Substring(0, 12);
                }
            }
            else
            {
                //1980或4998 赋值为1980标准
                if (mapNumber.Length > 10)
                {
                    mapNumber = mapNumber.Substring(0, 10);
                }
            }
            InitDEMObject(mapNumber);
        }
        #endregion

        #region 初始化信息
        /// <summary>
        /// DLG检查的初始化函数
        /// </summary>
        /// <param name="baseMapNum"></param>
        public void InitDLGObject(string baseMapNum)
        {
            //底图图幅号
            this.baseMapNum = baseMapNum;
            // The base is the .mdb file named by the current task's DLG data source; neighbours
            // are searched below the folder that contains this file's folder.
            baseMapDataPath = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.DataFileName;

            //左连接图幅
            leftJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Left);
            // A path is only searched for when a number exists; otherwise the field keeps its
            // current value, which is empty on a freshly built instance.
            if (!string.IsNullOrEmpty(leftJoinMapNum))
            {
                leftJoinDataPath = GetDLGDataPathByName(leftJoinMapNum, baseMapDataPath);
            }

            //右连接图幅
            rightJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Right);
            if (!string.IsNullOrEmpty(rightJoinMapNum))
            {
                rightJoinDataPath = GetDLGDataPathByName(rightJoinMapNum, baseMapDataPath);
            }

            //顶连接图幅
            topJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Top);
            if (!string.IsNullOrEmpty(topJoinMapNum))
            {
                topJoinDataPath = GetDLGDataPathByName(topJoinMapNum, baseMapDataPath);
            }

            //底连接图幅
            bottomJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Bottom);
            if (!string.IsNullOrEmpty(bottomJoinMapNum))
            {
                bottomJoinDataPath = GetDLGDataPathByName(bottomJoinMapNum, baseMapDataPath);
            }
        }

        /// <summary>
        /// DEM检查的初始化函数
        /// </summary>
        /// <param name="baseMapNum"></param>
        public void InitDEMObject(string baseMapNum)
        {
            //底图图幅号
            this.baseMapNum = baseMapNum;
            // The check object type decides which data source supplies the base path. For any type
            // other than DOM or DEM raster, baseMapDataPath keeps its previous value, which is
            // empty on a new instance.
            if (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObjectType == 
                EnumCheckObjectType.RasterDOMType)
            {
                baseMapDataPath = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DOMDataSource.DataFileName;
            }
            else if (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObjectType ==
                EnumCheckObjectType.RasterDEMType)
            {
                baseMapDataPath = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DEMDataSource.DataFileName;
            }
            
            //左连接图幅

            leftJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Left);

            // Every non-empty neighbour number triggers a full format-specific scan of the search
            // root, so one call runs up to eight scans: four sides plus four diagonals.
            if (!string.IsNullOrEmpty(leftJoinMapNum))
            {
                leftJoinDataPath = GetDEMDataPathByName(leftJoinMapNum, baseMapDataPath);
            }

            //右连接图幅
            rightJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Right);

            if (!string.IsNullOrEmpty(rightJoinMapNum))
            {
                rightJoinDataPath = GetDEMDataPathByName(rightJoinMapNum, baseMapDataPath);
            }

            //顶连接图幅
            topJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Top);
            
            if (!string.IsNullOrEmpty(topJoinMapNum))
            {
                topJoinDataPath = GetDEMDataPathByName(topJoinMapNum, baseMapDataPath);
            }  

            //底连接图幅
            bottomJoinMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.Bottom);

            if (!string.IsNullOrEmpty(bottomJoinMapNum))
            {
                bottomJoinDataPath = GetDEMDataPathByName(bottomJoinMapNum, baseMapDataPath);
            }
            #region 斜图接边信息
            //左上
            _upLeftMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.LeftTop);

            // Diagonal numbers come from the same arithmetic with both a row and a column step; if
            // either step hits a grid limit, the number is empty and no search runs.
            if (!string.IsNullOrEmpty(_upLeftMapNum))
            {
                _upLeftJoinDataPath = GetDEMDataPathByName(_upLeftMapNum, baseMapDataPath);
            }
            //左下
            _leftDownMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.LeftBottom);

            if (!string.IsNullOrEmpty(_leftDownMapNum))
            {
                _leftDownJoinDataPath = GetDEMDataPathByName(_leftDownMapNum, baseMapDataPath);
            }
            //右上
            _upRightMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.RightTop);

            if (!string.IsNullOrEmpty(_upRightMapNum))
            {
                _upRightJoinDataPath = GetDEMDataPathByName(_upRightMapNum, baseMapDataPath);
            }
            //右下
            _bottomRightMapNum = GetAdjacentMapNumberBase(baseMapNum, enumMapIDPositionType.RightBottom);

            if (!string.IsNullOrEmpty(_bottomRightMapNum))
            {
                _bottomRightJoinDataPath = GetDEMDataPathByName(_bottomRightMapNum, baseMapDataPath);
            }
            #endregion
        }
        /// <summary>
        /// 检查是否是有效的接边关系
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Only the four side paths count, so a sheet whose only neighbours are diagonal
            // reports false. The check reads stored fields and is meaningful only after an init
            // call.
            if (string.IsNullOrEmpty(leftJoinDataPath) && string.IsNullOrEmpty(rightJoinDataPath) &&
                string.IsNullOrEmpty(topJoinDataPath) && string.IsNullOrEmpty(bottomJoinDataPath))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 获取接边处图层信息
        /// <summary>
        /// 获取接边处表层信息
        /// </summary>
        /// <param name="posType"></param>
        /// <param name="featureClassName"></param>
        /// <returns></returns>
        public IFeatureClass GetFeatureClass(enumMapIDPositionType posType, string featureClassName)
        {
            IFeatureClass pFeatureClass = null;
            IWorkspace pWorkspace = null;
            IFeatureWorkspace pFeatureWorkspace = null;
            // Only Top, Left, Right and Bottom are handled. Diagonal positions fall through the
            // switch and give null even when their paths are set. Each call opens the personal
            // geodatabase through DataTransferManger again.
            switch (posType)
            {
                case enumMapIDPositionType.Top:
                    if (!string.IsNullOrEmpty(topJoinDataPath))
                    {
                        pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(topJoinDataPath);
                        // The as-cast yields null when the workspace is not a feature workspace,
                        // which leads to the null return below.
                        pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
                    }
                    break;
                case enumMapIDPositionType.Left:
                    if (!string.IsNullOrEmpty(leftJoinDataPath))
                    {
                        pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(leftJoinDataPath);
                        
                        pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
                    }
                    break;
                case enumMapIDPositionType.Right:
                    if (!string.IsNullOrEmpty(rightJoinDataPath))
                    {
                        pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(rightJoinDataPath);
                        
                        pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
                    }
                    break;
                case enumMapIDPositionType.Bottom:
                    if (!string.IsNullOrEmpty(bottomJoinDataPath))
                    {
                        pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(bottomJoinDataPath);
                        pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
                    }
                    break;
            }
            // Null here covers an empty path, a diagonal position and a failed cast. There is no
            // try/catch in this method, so an error raised while opening the workspace or the
            // class reaches the caller.
            if (pFeatureWorkspace == null)
            {
                return null;
            }
            // featureClassName is passed through unchanged and opened inside the neighbour's
            // geodatabase.
            pFeatureClass = DataTransferManger.OpenFeatureClass(pFeatureWorkspace, featureClassName);
            return pFeatureClass;
        }

        /// <summary>
        /// 获取接边处工作空间
        /// </summary>
        /// <param name="posType"></param>
        /// <returns></returns>
        public IWorkspace GetWorkspace(enumMapIDPositionType posType)
        {
            IWorkspace pWorkspace = null;
            // Same direction selection as GetFeatureClass, but any exception while opening is
            // caught and turned into null, so a failed open looks the same to the caller as a
            // missing neighbour.
            try
            {
                switch (posType)
                {
                    case enumMapIDPositionType.Top:
                        if (!string.IsNullOrEmpty(topJoinDataPath))
                        {
                            pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(topJoinDataPath);
                        }
                        break;
                    case enumMapIDPositionType.Left:
                        if (!string.IsNullOrEmpty(leftJoinDataPath))
                        {
                            pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(leftJoinDataPath);
                        }
                        break;
                    case enumMapIDPositionType.Right:
                        if (!string.IsNullOrEmpty(rightJoinDataPath))
                        {
                            pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(rightJoinDataPath);
                        }
                        break;
                    case enumMapIDPositionType.Bottom:
                        if (!string.IsNullOrEmpty(bottomJoinDataPath))
                        {
                            pWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(bottomJoinDataPath);
                        }
                        break;
                }
            }
            catch
            {
                return null;
            }
            return pWorkspace;
        }
        #endregion
        #region 私有方法

        /// <summary>
        /// 获取指定图幅DLG数据路径
        /// </summary>
        /// <param name="mapNumber">指定图幅号</param>
        /// <param name="baseFileFullPath">路径:\\1：5万输出DLG数据\20100000\侯后乡.mdb</param>
        /// <returns>指定图幅DLG数据路径</returns>
        private static string GetDLGDataPathByName(string mapNumber, string baseFileFullPath)
        {
            string resultPath = "";
            try
            {
                // Two GetDirectoryName calls climb from the base .mdb to the folder above its own
                // folder; for example 'out\S1\a.mdb' gives 'out'. The search then covers every
                // subfolder of that root, so each sheet's database must be named exactly after its
                // sheet number.
                string directoryName = Path.GetDirectoryName(Path.GetDirectoryName(baseFileFullPath));
                DirectoryInfo dirInfo = new DirectoryInfo(directoryName);
                // The search is recursive; if several files match, the first entry in the returned
                // array is used.
                FileInfo[] foundFiles = dirInfo.GetFiles(mapNumber + ".mdb", SearchOption.AllDirectories);
                if (foundFiles.Length > 0)
                {
                    resultPath = foundFiles[0].FullName;
                }
            }
            catch (Exception ex)
            {
                // A bad or missing folder, or any other failure, is logged and an empty path
                // returned, which callers treat as no neighbour.
                LogHelper.Error.Append(ex);
            }
            return resultPath;
        }

        /// <summary>
        /// 获取指定图幅DEM数据路径，DEM的数据目录结构必须为 \\1：5万输出DEM数据\图幅名称\arcinfo格式图幅
        /// </summary>
        /// <param name="mapNumber">指定图幅号</param>
        /// <param name="baseFileFullPath">路径:\\1：5万输出DEM数据\41902010\dem</param>
        /// <returns>指定图幅DEM数据所在图幅号</returns>
        private string GetDEMDataPathByName(string mapNumber, string baseFileFullPath)
        {
            // Unlike the DLG search, which matches whole file names, this one lists candidates by
            // raster format and compares shortened names, so a file whose name continues past the
            // 10- or 12-character key still matches.
            try
            {
                dirList.Clear();
                string resultPath = "";
                // GetDirectoryName followed by GetParent climbs two levels: for 'out\S1\grid' the
                // search root is 'out', so the neighbours' data must sit under the same root as
                // the base.
                string directoryName = Path.GetDirectoryName(baseFileFullPath);

                //找到根目录
                DirectoryInfo dirInfo = new DirectoryInfo(Directory.GetParent(directoryName).FullName);

                //搜索所有子目录
                enumEsriDemFormat sourceFormatType = ApplicationUtility.EsriFormatType;
                // ext is compared case-insensitively. Any value other than the four listed,
                // including an empty string, selects ArcInfo grid. A null ext throws here and ends
                // in the catch below.
                if (ext.ToLower() == ".bil")
                {
                    sourceFormatType = enumEsriDemFormat.enumBil;
                }
                else if (ext.ToLower() == ".dem")
                {
                    sourceFormatType = enumEsriDemFormat.enumDem;
                }
                else if (ext.ToLower() == ".tif")
                {
                    sourceFormatType = enumEsriDemFormat.enumTif;
                }
                else if (ext.ToLower() == ".img")
                {
                    sourceFormatType = enumEsriDemFormat.enumImg;
                }
                else
                {
                    sourceFormatType=  enumEsriDemFormat.enumArcInfoGrid;
                }
                // The sniffer for the chosen format is pointed at the search root and returns the
                // candidate paths it recognises under it.
                IFilepathSniffer sniffer = FilepathSnifferFactory.CreateSniffer(sourceFormatType);
                sniffer.SetSnifferDirectory(dirInfo.FullName);

                //获取某个目录下的所有文件
                IList<string> foundFilePaths = sniffer.GetFilepathList();//获取文件列表
              
                for (int i = 0; i < foundFilePaths.Count; i++)
                {
                    string fileName = Path.GetFileName(foundFilePaths[i]);
                    // Each candidate's file name is cut to the same key the constructor applies to
                    // the base number, then compared ignoring case. Example: 'J50E001002.tif' has
                    // 14 characters and no dash, so it becomes 'J50E001002' and matches that
                    // sheet. A name of 10 characters or fewer, or a dashed one of 12 or fewer, is
                    // compared whole, extension included.
                    if (fileName.Contains("-")&&fileName.Length>12)
                    {
                        fileName = fileName.Substring(0, 12);
                    }
                    else if (!fileName.Contains("-") && fileName.Length > 10)
                    {
                        fileName = fileName.Substring(0, 10);
                    }
                    if (fileName.Equals(mapNumber, StringComparison.CurrentCultureIgnoreCase))
                    {
                        resultPath = foundFilePaths[i];
                        // The first match in the sniffer's list wins; any later file for the same
                        // sheet is ignored.
                        break;
                    }
                }
                return resultPath;
            }
            catch (Exception ex)
            {
                // Errors are logged and an empty path returned, the same outcome as finding no
                // match.
                LogHelper.Error.Append(ex);
                return string.Empty;
            }
        }
       
        /// <summary>
        /// 获取相邻图号及路径
        /// </summary>
        /// <param name="mapNumber"></param>
        /// <param name="PosType"></param>
        /// <returns></returns>
        private static string GetAdjacentMapNumberBase(string mapNumber, enumMapIDPositionType PosType)
        {
            string strAdjacentMapNum = string.Empty;
            // A dash selects the scheme of a 10-character standard number, a separator and a block
            // digit; every other number goes straight to GetAdjacentMapNumber. mapNumber must not
            // be null.
            if (mapNumber.Contains("-"))
            {
                strAdjacentMapNum = GetAdjacentMapNumber2K(mapNumber, PosType);
            }
            else
            {
                strAdjacentMapNum = GetAdjacentMapNumber(mapNumber, PosType);
            }
            return strAdjacentMapNum;
        }

        /// <summary>
        /// 获得相邻图幅
        /// </summary>
        /// <param name="pNewMapNumber">当前图幅图号</param>
        /// <param name="PosType">接边图号相对当前图号的相对位置类型</param>
        /// <returns>返回相邻图幅</returns>
        private static string GetAdjacentMapNumber(string pNewMapNumber, enumMapIDPositionType PosType)
        {
            try
            {
                int XCode, intH, intScale, intCHCodeLen;

                string strCode;

                string strNeighborCode;

                intCHCodeLen = pNewMapNumber.Length;

                // Fewer than three characters cannot hold the leading letter and two-digit zone
                // parsed next, so empty is returned.
                if (intCHCodeLen < 3)
                {
                    return string.Empty;
                }

                // XCode holds the character code of the leading letter so it can be stepped by
                // one: 'J' plus 1 becomes 'K'. intH is the two digits after it; non-numeric digits
                // throw and end in the catch, which returns empty.
                XCode = System.Convert.ToInt16(System.Convert.ToChar(pNewMapNumber.Substring(0, 1)));

                intH = System.Convert.ToInt16(pNewMapNumber.Substring(1, 2));

                // A 3-character number is treated as scale code 'A'; longer numbers take their
                // fourth character, upper-cased, as the scale code.
                if (intCHCodeLen == 3)
                {
                    strCode = "A";
                }
                else
                {
                    strCode = pNewMapNumber.Substring(3, 1).ToUpper();
                }

                intScale = 0;

                #region 根据分解方式，处理图纬度，且多种分幅转1：100万
                // For codes B to H, intScale is the highest row and column number inside one
                // letter-and-zone cell, the point at which a step wraps into the next cell. Any
                // letter outside A to H returns empty.
                switch (strCode)
                {
                    //100万图幅，不分幅
                    case "A":
                        // For 'A' the letter and zone themselves are stepped: Top raises the
                        // letter up to 'V', Bottom lowers it down to 'A', and Left/Right move the
                        // zone between 1 and 60. Diagonal positions change nothing here.
                        if (PosType == enumMapIDPositionType.Top)
                        {
                            if (Convert.ToChar(XCode).ToString() == "V")
                            {
                                return string.Empty;
                            }
                            XCode += 1;
                        }
                        else if (PosType == enumMapIDPositionType.Bottom)
                        {
                            if (Convert.ToChar(XCode).ToString() == "A")
                            {
                                return string.Empty;
                            }
                            XCode -= 1;
                        }
                        if (PosType == enumMapIDPositionType.Left)
                        {
                            if (intH == 1)
                            {
                                return string.Empty;
                            }
                            intH -= 1;
                        }
                        else if (PosType == enumMapIDPositionType.Right)
                        {
                            if (intH == 60)
                            {
                                return string.Empty;
                            }
                            intH += 1;
                        }
                        break;
                    //50万图幅，2*2
                    case "B":
                        intScale = 2;
                        break;
                    //25万图幅，3*3
                    case "C":
                        intScale = 4;
                        break;
                    //10万图幅，4*4
                    case "D":
                        intScale = 12;
                        break;
                    //5万图幅，8*8
                    case "E":
                        intScale = 24;
                        break;
                    //2.5万图幅，16*16
                    case "F":
                        intScale = 48;
                        break;
                    //1万图幅，32*32
                    case "G":
                        intScale = 96;
                        break;
                    //5000图幅，64*64
                    case "H":
                        intScale = 192;
                        break;
                    default:
                        return string.Empty;
                }
                #endregion

                #region 图号组成
                // A result is composed only for 10-character numbers: letter, two-digit zone,
                // scale code, three-digit row and three-digit column. Every other length returns
                // empty.
                if (intCHCodeLen == 10)
                {
                    // Row and column are parsed from fixed positions; in this code Top decrements
                    // the row, Bottom increments it, Left decrements the column and Right
                    // increments it.
                    int intRow = System.Convert.ToInt16(pNewMapNumber.Substring(4, 3));
                    int intColumn = System.Convert.ToInt16(pNewMapNumber.Substring(7, 3));
                    // Top example: 'J50E001001' is in row 1, so it wraps to the last row (24 for
                    // 'E') of the next letter and gives 'K50E024001'. At letter 'V' there is
                    // nothing above, so empty is returned.
                    if (PosType == enumMapIDPositionType.Top)
                    {
                        if (intRow == 1)
                        {
                            char x = Convert.ToChar(XCode);
                            if (x.ToString() == "V")
                            {
                                return string.Empty;
                            }

                            XCode += 1;
                            intRow = intScale;
                        }
                        else
                        {
                            intRow -= 1;
                        }
                    }
                    else if (PosType == enumMapIDPositionType.Bottom)
                    {
                        // Bottom mirrors Top: at row intScale it moves to row 1 of the previous
                        // letter, and letter 'A' has nothing below it.
                        if (intRow == intScale)
                        {
                            char c = Convert.ToChar(XCode);
                            if (c.ToString() == "A")
                            {
                                return string.Empty;
                            }

                            XCode -= 1;
                            intRow = 1;
                        }
                        else
                        {
                            intRow += 1;
                        }
                    }
                    // Left, Right and the diagonals form a separate if-chain from the Top/Bottom
                    // one above; because PosType holds one value, at most one branch of each chain
                    // runs. Left example: column 1 in zone 50 wraps to column 24 of zone 49 for
                    // scale 'E', and zone 1 has no left neighbour.
                    if (PosType == enumMapIDPositionType.Left)
                    {
                        if (intColumn == 1)
                        {
                            if (intH == 1)
                            {
                                return string.Empty;
                            }
                            intH -= 1;
                            intColumn = intScale;
                        }
                        else
                        {
                            intColumn -= 1;
                        }
                    }
                    else if (PosType == enumMapIDPositionType.Right)
                    {
                        // Right wraps at column intScale to column 1 of the next zone; zone 60 is
                        // the last one, so there it returns empty.
                        if (intColumn == intScale)
                        {
                            if (intH == 60)
                            {
                                return string.Empty;
                            }
                            intH += 1;
                            intColumn = 1;
                        }
                        else
                        {
                            intColumn += 1;
                        }
                    }
                    else if (PosType == enumMapIDPositionType.LeftTop)
                    {
                        // Each diagonal applies the vertical step and then the horizontal one,
                        // each with its own wrap and limit, and hitting either limit returns
                        // empty. Example: LeftTop of 'J50E001001' moves to 'K', row 24, then zone
                        // 49, column 24, giving 'K49E024024'.
                        if (intRow == 1)
                        {
                            char x = Convert.ToChar(XCode);
                            if (x.ToString() == "V")
                            {
                                return string.Empty;
                            }
                            XCode += 1;
                            intRow = intScale;
                        }
                        else
                        {
                            intRow -= 1;
                        }
                        if (intColumn == 1)
                        {
                            if (intH == 1)
                            {
                                return string.Empty;
                            }
                            intH -= 1;
                            intColumn = intScale;
                        }
                        else
                        {
                            intColumn -= 1;
                        }
                    }
                    else if (PosType == enumMapIDPositionType.LeftBottom)
                    {
                        if (intRow == intScale)
                        {
                            char c = Convert.ToChar(XCode);
                            if (c.ToString() == "A")
                            {
                                return string.Empty;
                            }

                            XCode -= 1;
                            intRow = 1;
                        }
                        else
                        {
                            intRow += 1;
                        }
                        if (intColumn == 1)
                        {
                            if (intH == 1)
                            {
                                return string.Empty;
                            }
                            intH -= 1;
                            intColumn = intScale;
                        }
                        else
                        {
                            intColumn -= 1;
                        }
                    }
                    else if (PosType == enumMapIDPositionType.RightTop)
                    {
                        if (intRow == 1)
                        {
                            char x = Convert.ToChar(XCode);
                            if (x.ToString() == "V")
                            {
                                return string.Empty;
                            }
                            XCode += 1;
                            intRow = intScale;
                        }
                        else
                        {
                            intRow -= 1;
                        }
                        if (intColumn == intScale)
                        {
                            if (intH == 60)
                            {
                                return string.Empty;
                            }
                            intH += 1;
                            intColumn = 1;
                        }
                        else
                        {
                            intColumn += 1;
                        }
                    }
                    else if (PosType == enumMapIDPositionType.RightBottom)
                    {
                        if (intRow == intScale)
                        {
                            char c = Convert.ToChar(XCode);
                            if (c.ToString() == "A")
                            {
                                return string.Empty;
                            }
                            XCode -= 1;
                            intRow = 1;
                        }
                        else
                        {
                            intRow += 1;
                        }
                        if (intColumn == intScale)
                        {
                            if (intH == 60)
                            {
                                return string.Empty;
                            }
                            intH += 1;
                            intColumn = 1;
                        }
                        else
                        {
                            intColumn += 1;
                        }
                    }
                    // The zone is padded to two digits and row and column to three, so zone 9
                    // prints as '09' and the result again has 10 characters and can be fed back
                    // into this method.
                    string strAdjacentMapNum = Convert.ToChar(XCode) + intH.ToString("00") + strCode + intRow.ToString("000") + intColumn.ToString("000");
                    return strAdjacentMapNum;
                }
                else
                {
                    return string.Empty;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Parse errors and other exceptions are logged and give empty, the same result as
                // having no neighbour.
                LogHelper.Error.Append(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 2000国家大地坐标系的地形图分幅编码的邻接编码
        /// </summary>
        /// <param name="pNewMapNumber">当前图幅图号</param>
        /// <returns>返回相邻图幅</returns>
        public static string GetAdjacentMapNumber2K(string pNewMapNumber, enumMapIDPositionType PosType)
        {
            string pAdjacentMapNumber = string.Empty;
            try
            {
                // This guard only rejects numbers that are neither 12 characters long nor dashed.
                // Numbers from GetAdjacentMapNumberBase always contain a dash, so a shorter dashed
                // number reaches the Substring calls; they throw, and the catch logs the error and
                // returns empty.
                if (pNewMapNumber.Length != 12 && !pNewMapNumber.Contains("-"))
                {
                    return string.Empty;
                }
                #region 确定当前幅接边图幅图号
                //标准图号
                string strStandardMapNo = pNewMapNumber.Substring(0, 10);
                //图号分区子码
                string strBlockNo = pNewMapNumber.Substring(11, 1);
                // Substring(0, 10) takes the standard number and index 11 the block digit; the
                // character at index 10 is skipped and not checked.
                pAdjacentMapNumber = Get2KMapNo(strStandardMapNo, strBlockNo, PosType);
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return pAdjacentMapNumber;
        }

        /// <summary>
        /// 根据图号和子块号获取邻接图幅号
        /// </summary>
        /// <param name="mapNo"></param>
        /// <param name="blockNo"></param>
        /// <param name="posType"></param>
        /// <returns></returns>
        private static string Get2KMapNo(string mapNo, string blockNo, enumMapIDPositionType posType)
        {
            string adjacentMapNum = string.Empty;
            try
            {
                // Blocks are numbered 1 to 9 in rows of three: 1 2 3 on top, 4 5 6 in the middle,
                // 7 8 9 at the bottom. This switch picks the standard sheet that holds the
                // neighbouring block: a step that leaves the 3×3 grid moves to the adjacent
                // standard sheet, any other step stays in mapNo. Block 5 and unknown digits always
                // stay in mapNo.
                switch (blockNo)
                {
                    case "1"://左上
                        // For corner block 1 a diagonal step may cross only one edge: RightTop
                        // lands in the sheet above, LeftBottom in the sheet to the left, and only
                        // LeftTop reaches the diagonal sheet.
                        switch (posType)
                        {
                            case enumMapIDPositionType.Top:
                            case enumMapIDPositionType.Left:
                            case enumMapIDPositionType.LeftTop:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, posType);
                                break;
                            case enumMapIDPositionType.RightTop:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Top);
                                break;
                            case enumMapIDPositionType.LeftBottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Left);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    case "2"://上
                        // An edge block crosses its own edge in three directions, all into the
                        // same neighbouring sheet; for example block 2 moving LeftTop lands in
                        // block 7 of the sheet above.
                        switch (posType)
                        {
                            case enumMapIDPositionType.Top:
                            case enumMapIDPositionType.LeftTop:
                            case enumMapIDPositionType.RightTop:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Top);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    case "3"://右上
                        // Corner 3 mirrors corner 1: LeftTop goes to the sheet above, RightBottom
                        // to the sheet on the right, and RightTop to the diagonal sheet.
                        switch (posType)
                        {
                            case enumMapIDPositionType.Top:
                            case enumMapIDPositionType.Right:
                            case enumMapIDPositionType.RightTop:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, posType);
                                break;
                            case enumMapIDPositionType.LeftTop:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Top);
                                break;
                            case enumMapIDPositionType.RightBottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Right);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    case "4"://左
                        switch (posType)
                        {
                            case enumMapIDPositionType.Left:
                            case enumMapIDPositionType.LeftTop:
                            case enumMapIDPositionType.LeftBottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Left);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    case "6"://右
                        switch (posType)
                        {
                            case enumMapIDPositionType.Right:
                            case enumMapIDPositionType.RightTop:
                            case enumMapIDPositionType.RightBottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Right);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    case "7"://左下
                        // Corner 7: LeftTop stays in the left sheet and RightBottom in the sheet
                        // below; LeftBottom is the only step into the diagonal sheet.
                        switch (posType)
                        {
                            case enumMapIDPositionType.Left:
                            case enumMapIDPositionType.LeftBottom:
                            case enumMapIDPositionType.Bottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, posType);
                                break;
                            case enumMapIDPositionType.LeftTop:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Left);
                                break;
                            case enumMapIDPositionType.RightBottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Bottom);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    case "8"://下
                        switch (posType)
                        {
                            case enumMapIDPositionType.Bottom:
                            case enumMapIDPositionType.LeftBottom:
                            case enumMapIDPositionType.RightBottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Bottom);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    case "9"://右下
                        // Corner 9: RightTop lands in block 4 of the right sheet, LeftBottom in
                        // block 2 of the sheet below, and RightBottom in block 1 of the diagonal
                        // sheet.
                        switch (posType)
                        {
                            case enumMapIDPositionType.Right:
                            case enumMapIDPositionType.RightBottom:
                            case enumMapIDPositionType.Bottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, posType);
                                break;
                            case enumMapIDPositionType.RightTop:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Right);
                                break;
                            case enumMapIDPositionType.LeftBottom:
                                adjacentMapNum = GetAdjacentMapNumber(mapNo, enumMapIDPositionType.Bottom);
                                break;
                            default:
                                adjacentMapNum = mapNo;
                                break;
                        }
                        break;
                    default:
                        adjacentMapNum = mapNo;
                        break;
                }
                // Get2KBlockNo rewrites blockNo to the neighbour's block, and sheet and block are
                // joined again with a dash: block 1 moving Top gives '<sheet above>-7'. If the
                // block digit cannot be parsed, Get2KBlockNo returns false and the sheet number is
                // returned without a suffix.
                if (Get2KBlockNo(ref blockNo, posType))
                {
                    adjacentMapNum = adjacentMapNum + "-" + blockNo;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return adjacentMapNum;
        }

        /// <summary>
        /// 根据图块子块获取对应接边方向邻接图幅子块
        /// </summary>
        /// <param name="blockNo">当前图块子块</param>
        /// <param name="posType">接边方向</param>
        /// <returns></returns>
        private static bool Get2KBlockNo(ref string blockNo, enumMapIDPositionType posType)
        {
            bool result = true;
            try
            {
                // Top and Bottom move by 3 (one row of blocks), Left and Right by 1 (one column),
                // and wrap to the opposite row or column of the neighbouring sheet: Top on 1 to 3
                // adds 6, giving 7 to 9, and Left on 1, 4 or 7 adds 2, giving 3, 6 or 9.
                switch (posType)
                {
                    case enumMapIDPositionType.Top://左上，上，右上
                        if (blockNo == "1" || blockNo == "2" || blockNo == "3")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 6);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 3);
                        }
                        break;
                    case enumMapIDPositionType.Left://左上，左，左下
                        if (blockNo == "1" || blockNo == "4" || blockNo == "7")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 2);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 1);
                        }
                        break;
                    case enumMapIDPositionType.Right://右上，右，右下
                        if (blockNo == "3" || blockNo == "6" || blockNo == "9")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 2);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 1);
                        }
                        break;
                    case enumMapIDPositionType.Bottom://左下，下，右下
                        if (blockNo == "7" || blockNo == "8" || blockNo == "9")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 6);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 3);
                        }
                        break;
                    // LeftTop: 1 goes to 9 (diagonal sheet), 2 and 3 go to 7 and 8 (sheet above),
                    // 4 and 7 go to 3 and 6 (sheet to the left), and 5, 6, 8, 9 go to 1, 2, 4, 5
                    // inside the same sheet, matching the sheet chosen in Get2KMapNo.
                    case enumMapIDPositionType.LeftTop:
                        if (blockNo == "1")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 8);
                        }
                        else if (blockNo == "2" || blockNo == "3")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 5);
                        }
                        else if (blockNo == "4" || blockNo == "7")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 1);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 4);
                        }
                        break;
                    // LeftBottom: 1 and 4 go to 6 and 9 (left sheet), 7 goes to 3 (diagonal
                    // sheet), 8 and 9 go to 1 and 2 (sheet below), and 2, 3, 5, 6 add 2 inside the
                    // same sheet.
                    case enumMapIDPositionType.LeftBottom:
                        if (blockNo == "1" || blockNo == "4")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 5);
                        }
                        else if (blockNo == "7")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 4);
                        }
                        else if (blockNo == "8" || blockNo == "9")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 7);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 2);
                        }
                        break;
                    // RightTop: 1 and 2 go to 8 and 9 (sheet above), 3 goes to 7 (diagonal sheet),
                    // 6 and 9 go to 1 and 4 (right sheet), and 4, 5, 7, 8 go to 2, 3, 5, 6 inside
                    // the same sheet.
                    case enumMapIDPositionType.RightTop:
                        if (blockNo == "1" || blockNo == "2")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 7);
                        }
                        else if (blockNo == "3")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 4);
                        }
                        else if (blockNo == "6" || blockNo == "9")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 5);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 2);
                        }
                        break;
                    // RightBottom: 9 goes to 1 (diagonal sheet), 3 and 6 go to 4 and 7 (right
                    // sheet), 7 and 8 go to 2 and 3 (sheet below), and 1, 2, 4, 5 go to 5, 6, 8, 9
                    // inside the same sheet.
                    case enumMapIDPositionType.RightBottom:
                        if (blockNo == "9")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 8);
                        }
                        else if (blockNo == "3" || blockNo == "6")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 1);
                        }
                        else if (blockNo == "7" || blockNo == "8")
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) - 5);
                        }
                        else
                        {
                            blockNo = Convert.ToString(Convert.ToInt32(blockNo) + 4);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A block that is not a number makes Convert.ToInt32 throw; that is logged and
                // false returned, so Get2KMapNo adds no suffix. A position outside the eight
                // handled leaves blockNo unchanged and still returns true.
                LogHelper.Error.Append(ex);
                result = false;
            }
            return result;
        }
        #endregion
    }

    /// <summary>
    /// ArcInfoGrid类型识别
    /// </summary>
    public class EsriArcinfoGridFormat : EsriRasterDataDirectoryFormatSniffer
    {
        /// <summary>
        /// ArcInfoGrid类型识别
        /// </summary>
        public EsriArcinfoGridFormat()
        {
            // These five .adf names are the component files of an ArcInfo binary grid folder; they
            // are stored in the NeccessaryFiles member inherited from
            // EsriRasterDataDirectoryFormatSniffer.
            this.NeccessaryFiles = new string[] { @"dblbnd.adf", @"hdr.adf", @"sta.adf", @"w001001.adf", @"w001001x.adf"};
        }
    }

}
