/*
 * Wraps ArcObjects calls that open data sources and look up datasets inside them, showing most
 * failures in a message box. One group creates a workspace factory for a given format and opens a
 * workspace from a path; another builds workspace-name objects that record only the factory ProgID
 * and path. Lookup methods then take an open workspace, a raster workspace or a workspace name and
 * find a CAD drawing, feature dataset, coverage, feature class, raster dataset, raster catalog or
 * band, mostly by walking an enumeration and comparing names exactly. Searches that find nothing
 * return null, and callers must be ready for null from most openers too.
 */
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesOleDB;
using ESRI.ArcGIS.DataSourcesRaster;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// The class holds no state, so every method works only on its arguments and one instance can
    /// serve any number of calls.
    /// </summary>
    class SpatialDataOperater
    {
        public void Init()
        {
        }
        /// <summary>
        /// 创建SHAPEFILE文件工作空间IWorkspace接口
        /// </summary> 
        /// <param name="filePath">
        /// Shapefile文件目录
        /// </param>
        /// <returns>
        /// 输出SHAPEFILE文件工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenShapeFileWorkSpace(string filePath)
        {
            // Creates a shapefile workspace factory and opens the folder at filePath as a
            // workspace. Only the factory construction is inside the try; OpenFromFile runs after
            // it, so a missing or unreadable folder raises to the caller instead of showing a
            // message box.
            IWorkspaceFactory pWorkspaceFactory = null;
            try
            {
                pWorkspaceFactory = null;
                pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactory();

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // The second OpenFromFile argument is a parent window handle; 0 supplies none.
            return pWorkspaceFactory.OpenFromFile(filePath, 0);
        }

        /// <summary>
        /// 创建目录工作空间IWorkspace接口
        /// </summary> 
        /// <param name="DirPath">
        /// 目录
        /// </param>
        /// <returns>
        /// 输出目录文件工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenDirWorkspace(string DirPath)
        {
            // Same steps and the same shapefile factory as OpenShapeFileWorkSpace, so a plain
            // directory is opened as a shapefile workspace, and open errors likewise reach the
            // caller.
            IWorkspaceFactory pWorkspaceFactory = null;
            try
            {
                pWorkspaceFactory = null;
                pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactory();

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWorkspaceFactory.OpenFromFile(DirPath, 0);
        }

        /// <summary>
        /// 创建个人地理数据库（Access）工作空间IWorkspace接口
        /// </summary>
        /// <param name="PersonalDBFile">
        /// 个人地理数据库的路径
        /// </param>
        /// <returns>
        /// 输出个人地理数据库（Access）工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenPGDBWorkspace(
            string PersonalDBFile)
        {
            IWorkspaceFactory pAccessWorkspaceFactory = null;
            IWorkspace pPWWorkspace = null;
            try
            {
                pAccessWorkspaceFactory = null;
                pAccessWorkspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactory();
                // Here the open call is inside the try, so a missing or locked Access file shows
                // its message and the method returns null; the remaining openers follow this
                // pattern, so callers must check for null.
                pPWWorkspace = pAccessWorkspaceFactory.OpenFromFile(
                    PersonalDBFile, 0);

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);

            }
            return pPWWorkspace;
        }

        /// <summary>
        /// 创建SDE地理数据库工作空间IWorkspace接口
        /// </summary> 
        /// <param name="SDEFile">
        /// SDE连接文件位置
        /// </param>
        /// <returns>
        /// 输出SDE地理数据库工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenSDEWorkspace(string SDEFile)
        {
            IWorkspace pSDEWorkspace = null;
            IWorkspaceFactory pSdeWorkspaceFactory = null;
            try
            {
                // SDEFile is a connection file rather than a data folder; the factory reads the
                // connection settings from it when opening. A failed connection is shown in a
                // message box and null is returned.
                pSdeWorkspaceFactory = new SdeWorkspaceFactory();
                pSDEWorkspace = pSdeWorkspaceFactory.OpenFromFile(
                    SDEFile, 0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pSDEWorkspace;
        }
        /// <summary>
        /// 创建ARC/INFO COVVERAGE（Coverage）工作空间IWorkspace接口
        /// </summary>
        /// <param name="DirPath">
        /// Coverage目录
        /// </param>
        /// <returns>
        /// 输出ARC/INFO COVVERAGE（Coverage）工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenArcinfoWorkspace(string DirPath)
        {
            IWorkspaceFactory pIFWorkspaceFactory = null;
            IWorkspace pIFWorkspace = null;
            try
            {
                pIFWorkspaceFactory = new
                    ESRI.ArcGIS.DataSourcesFile.ArcInfoWorkspaceFactory();
                // Opens a folder of ArcInfo coverages with the same show-and-return-null handling
                // as the Access opener.
                pIFWorkspace = pIFWorkspaceFactory.OpenFromFile(DirPath, 0);

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pIFWorkspace;
        }
        /// <summary>
        /// 创建CAD文件（dwg）工作空间IWorkspace接口
        /// </summary>
        /// <param name="CADFolderPath">
        /// Cad目录
        /// </param>
        /// <returns>
        /// 输出CAD文件（dwg）工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenCADWorkspace(string CADFolderPath)
        {
            IWorkspaceFactory pCadWorkspaceFactory = null;
            IWorkspace pCadWS = null;
            try
            {
                pCadWorkspaceFactory = new CadWorkspaceFactory();
                // The CAD factory opens the folder holding the drawings; single drawings inside it
                // can then be opened with GetCADDataset.
                pCadWS = pCadWorkspaceFactory.OpenFromFile(CADFolderPath, 0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pCadWS;
        }
        /// <summary>
        /// 创建栅格数据（RasterDataset）工作空间IWorkspace接口
        /// </summary>  
        /// <param name="RasterFilePath">
        /// 栅格数据目录
        /// </param>
        /// <returns>
        /// 输出栅格数据（RasterDataset）工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenRasterWorkspace(string RasterFilePath)
        {
            IWorkspaceFactory pRasterWorkspaceFactory = null;
            IWorkspace Ws = null;
            try
            {
                pRasterWorkspaceFactory = new
                    ESRI.ArcGIS.DataSourcesRaster.RasterWorkspaceFactory();
                // Opens a folder of raster files; the workspace this returns can be cast to
                // IRasterWorkspace for the raster-workspace lookups further down.
                Ws = pRasterWorkspaceFactory.OpenFromFile(RasterFilePath, 0);

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);

            }
            return Ws;
        }

        /// <summary>
        /// 文本文件工作空间IWorkspace接口
        /// </summary>  
        /// <param name="TextFilePath">
        /// 文本数据目录
        /// </param>
        /// <returns>
        /// 输出文本文件工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenTextFileWorkspace(string TextFilePath)
        {
            IWorkspaceFactory pWorkspaceFactory = null;
            IWorkspace pWorkspace = null;
            try
            {
                pWorkspaceFactory = new
                    ESRI.ArcGIS.DataSourcesOleDB.TextFileWorkspaceFactory();
                // Opens a folder of text tables through the OLE DB text factory; failures are
                // shown and null returned.
                pWorkspace = pWorkspaceFactory.OpenFromFile(TextFilePath, 0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWorkspace;
        }
        /// <summary>
        /// 创建FILE GDB（FileGDB）工作空间IWorkspace接口
        /// </summary>
        /// <param name="FileGDBFolder">
        /// FILE GDB文件夹路径
        /// </param>
        /// <returns>
        /// 输出FILE GDB（IFWorkspace）设备IWorkspace接口
        /// </returns>
        public IWorkspace OpenFileGDBWorkspace(string FileGDBFolder)
        {
            IWorkspaceFactory pFWorkspaceFactory = null;
            IWorkspace pFWS = null;
            try
            {
                pFWorkspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactory();
                pFWS = pFWorkspaceFactory.OpenFromFile(
                    FileGDBFolder, 0);
            }
            catch (Exception)
            {
                // Unlike the other openers, this catch shows nothing and only returns null, so a
                // bad or missing file geodatabase folder gives null without any message.
                return pFWS;
            }
            return pFWS;
        }
        /// <summary>
        /// 创建StreetMap GDB（StreetMap）工作空间IWorkspace接口
        /// </summary>
        /// <param name="StreetMapFolder">
        /// smdtbl链接文件夹路径
        /// </param>
        /// <returns>
        /// 输出StreetMap GDB（IFWorkspace）设备IWorkspace接口
        /// </returns>
        public IWorkspace OpenStreetMapWorkspace(string StreetMapFolder)
        {
            IWorkspaceFactory pSMAPWorkspaceFactory = null;
            IWorkspace PSMAPWS = null;
            try
            {
                pSMAPWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.StreetMapWorkspaceFactory();
                // Opens a StreetMap folder with the usual show-and-return-null handling.
                PSMAPWS = pSMAPWorkspaceFactory.OpenFromFile(
                    StreetMapFolder, 0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return PSMAPWS;
        }

        /// <summary>
        /// Tin设备工作空间IWorkspace接口
        /// </summary>
        /// <param name="TinFolder">
        /// Tin数据文件夹路径
        /// </param>
        /// <returns>
        /// 输出Tin（IFWorkspace）设备IWorkspace接口
        /// </returns>
        public ITinWorkspace OpenTinWorkspace(string TinFolder)
        {
            IWorkspaceFactory pTinWorkspaceFactory = null;
            ITinWorkspace PTinWS = null;
            try
            {
                pTinWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.TinWorkspaceFactory();
                // The opened workspace is cast to ITinWorkspace inside the try, so a path that
                // opens but lacks that interface is reported the same way as an open failure and
                // null comes back.
                PTinWS = (ITinWorkspace)pTinWorkspaceFactory.OpenFromFile(
                    TinFolder, 0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return PTinWS;
        }
        /// <summary>
        /// 创建Excel表目录工作空间IWorkspace接口
        /// </summary> 
        /// <param name="ExcelFilePath">
        /// 一个Excel表的目录
        /// </param>
        /// <returns>
        /// 输出Excel表工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenExcelWorkspace(string ExcelFilePath)
        {
            IWorkspaceFactory pWorkspaceFactory = null;
            IWorkspace pWorkspace = null;
            try
            {
                pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesOleDB.ExcelWorkspaceFactory();
                // Errors are caught with no message, so an unreadable Excel file simply yields
                // null.
                pWorkspace = pWorkspaceFactory.OpenFromFile(ExcelFilePath, 0); ;
            }
            catch (Exception)
            {
            }
            return pWorkspace;
        }
        /// <summary>
        /// 创建SDC文件工作空间IWorkspace接口
        /// </summary> 
        /// <param name="filePath">
        /// SDC文件目录
        /// </param>
        /// <returns>
        /// 输出SDC文件工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenSDCWorkSpace(string filePath)
        {
            IWorkspaceFactory pWorkspaceFactory = null;
            IWorkspace pWorkspace = null;
            try
            {
                pWorkspaceFactory = null;
                pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.SDCWorkspaceFactory();
                pWorkspace = pWorkspaceFactory.OpenFromFile(filePath, 0);
                // On success the method returns here; the return after the catch is reached only
                // after a failure, when pWorkspace is still null.
                return pWorkspace;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWorkspace;
        }

        /// <summary>
        /// 创建Vpf数据工作空间IWorkspace接口
        /// </summary> 
        /// <param name="VpfFilePath">
        /// 一个Vpf数据的目录
        /// </param>
        /// <returns>
        /// 输出Vpf工作空间IWorkspace接口
        /// </returns>
        public IWorkspace OpenVpfWorkspace(string VpfFilePath)
        {
            IWorkspaceFactory pWorkspaceFactory = null;
            IWorkspace pWorkspace = null;
            try
            {
                pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.VpfWorkspaceFactory();
                // Opens a VPF data folder with the usual show-and-return-null handling.
                pWorkspace = pWorkspaceFactory.OpenFromFile(VpfFilePath, 0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWorkspace;
        }

        #region 工作空间名称
        /// <summary>
        /// 创建SHAPEFILE文件工作空间WorkspaceName
        /// </summary>
        /// <param name="filePath">
        /// Shapefile文件目录
        /// </param>
        /// <returns>
        /// 输出Shape文件目录工作空间的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenShapeFileWorkSpaceName(string filePath)
        {
            // Builds a workspace name rather than a workspace: only the factory ProgID and the
            // path are stored here, and the data source is opened later through the name, for
            // example by GetFeatureDataset(IWorkspaceName, string) or
            // GetRasterDataset(IWorkspaceName, string).
            IWorkspaceName pWSname = new WorkspaceName();
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesFile.ShapefileWorkspaceFactory";
            // Setting the path is the only guarded step; the name object is returned even when
            // that assignment fails, so it may carry no path.
            try { pWSname.PathName = filePath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }
        /// <summary>
        /// 创建Personal Geodatabase工作空间WorkspaceName
        /// </summary>
        /// <param name="PersonalDBFile">
        /// 个人地理数据库的路径
        /// </param>
        /// <returns>
        /// 个人地理数据库的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenPGDBWorkspaceName(string PersonalDBFile)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            // Same pattern with the Access factory ProgID; the path is the personal geodatabase
            // file itself, not a folder.
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesGDB.AccessWorkspaceFactory";
            try { pWSname.PathName = PersonalDBFile; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }
        /// <summary>
        /// 创建SDE Geodatabase工作空间WorkspaceName
        /// </summary>
        /// <param name="SDEFile">
        /// SDE数据库的文件路径
        /// </param>
        /// <returns>
        /// SDE数据库的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenSDEWorkspaceName(string SDEFile)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            // For SDE the stored path is the connection file, which is read only when the name is
            // opened.
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesGDB.SdeWorkspaceFactory";
            try { pWSname.PathName = SDEFile; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }
        /// <summary>
        /// 创建ARC/INFO COVVERAGE（Coverage）工作空间WorkspaceName
        /// </summary>
        /// <param name="DirPath">
        /// Coverage目录
        /// </param>
        /// <returns>
        /// ARC/INFO COVVERAGE（Coverage）的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenArcinfoWorkspaceName(string DirPath)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            // Coverage folder name, same pattern as the shapefile name.
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesFile.ArcInfoWorkspaceFactory";
            try { pWSname.PathName = DirPath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }
        /// <summary>
        /// 创建CAD文件（dwg）工作空间WorkspaceName
        /// </summary>
        /// <param name="CADFolderPath">
        /// Cad目录
        /// </param>
        /// <returns>
        /// DWG工作空间WorkspaceName
        /// </returns>
        public IWorkspaceName OpenCADWorkspaceName(string CADFolderPath)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            // CAD folder name; GetCADDataset(IWorkspaceName, string) opens single drawings through
            // it.
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesFile.CadWorkspaceFactory";
            try { pWSname.PathName = CADFolderPath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }
        /// <summary>
        /// 创建FILE GDB（FileGDB）工作空间WorkspaceName
        /// </summary>
        /// <param name="FileGDBPath">
        /// FILE GDB文件夹路径
        /// </param>
        /// <returns>
        /// FILE GDB（IFWorkspace）设备工作空间WorkspaceName
        /// </returns>
        public IWorkspaceName OpenFileGDBWorkspaceName(string FileGDBPath)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            // File geodatabase name; the path is the geodatabase folder.
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesGDB.FileGDBWorkspaceFactory";
            try { pWSname.PathName = FileGDBPath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }
        /// <summary>
        /// 创建栅格数据集目录工作空间WorkspaceName
        /// </summary>
        /// <param name="RasterDirPath">
        /// 栅格数据集目录
        /// </param>
        /// <returns>
        /// 输出栅格数据集目录工作空间的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenRasterWorkspaceName(string RasterDirPath)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            // Raster folder name; GetRasterDataset(IWorkspaceName, string) opens rasters through
            // it.
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesRaster.RasterWorkspaceFactory";
            try { pWSname.PathName = RasterDirPath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }

        /// <summary>
        /// 创建文本文件数据集目录工作空间WorkspaceName
        /// </summary>
        /// <param name="TextFilePath">
        /// 文本数据集目录
        /// </param>
        /// <returns>
        /// 输出文本文件数据集目录工作空间的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenTextFileWorkspaceName(string TextFilePath)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            // Text file, TIN and VPF names below follow the same pattern, each with its own
            // factory ProgID.
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesOleDB.TextFileWorkspaceFactory";
            try { pWSname.PathName = TextFilePath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }

        /// <summary>
        /// 创建Tin文件数据集目录工作空间WorkspaceName
        /// </summary>
        /// <param name="TinFilePath">
        /// Tin数据集目录
        /// </param>
        /// <returns>
        /// 输出Tin文件数据集目录工作空间的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenTinWorkspaceName(string TinFilePath)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesFile.TinWorkspaceFactory";
            try { pWSname.PathName = TinFilePath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }

        /// <summary>
        /// 创建Vpf文件数据集目录工作空间WorkspaceName
        /// </summary>
        /// <param name="VpfFilePath">
        /// Vpf数据集目录
        /// </param>
        /// <returns>
        /// 输出Vpf文件数据集目录工作空间的WorkspaceName
        /// </returns>
        public IWorkspaceName OpenVpfWorkspaceName(string VpfFilePath)
        {
            IWorkspaceName pWSname = new WorkspaceName();
            pWSname.WorkspaceFactoryProgID = "esriDataSourcesFile.VpfWorkspaceFactory";
            try { pWSname.PathName = VpfFilePath; }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return pWSname;
        }

        #endregion

        /// <summary>
        /// 得到CADDrawingDataset
        /// </summary>
        /// <param name="pCadDwgWorkspace">
        /// CADWorkspace
        /// </param>
        /// <param name="DwgFileName">
        /// DWG(Drawing WorkingSpace) 文件名
        /// </param>
        /// <returns>
        /// DWG(Drawing WorkingSpace) 文件
        /// </returns>
        public ICadDrawingDataset GetCADDataset(ICadDrawingWorkspace pCadDwgWorkspace, string DwgFileName)
        {
            ICadDrawingDataset pCadDataset = null;

            try
            {
                // Opens one drawing by file name from a CAD workspace that is already open; a
                // missing or unreadable drawing is shown and null returned.
                pCadDataset = pCadDwgWorkspace.OpenCadDrawingDataset(DwgFileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return pCadDataset;
        }

        public ICadDrawingDataset GetCADDataset(IWorkspaceName workspaceName, string cadFileName)
        {
            try
            {
                // Builds a CAD drawing name pointing at cadFileName inside the given workspace
                // name, then opens it through IName.Open. The direct cast throws if the opened
                // object is not a drawing dataset, and the catch turns that into a message and
                // null.
                IDatasetName pDatasetName = new ESRI.ArcGIS.DataSourcesFile.CadDrawingName() as IDatasetName;
                pDatasetName.Name = cadFileName;
                pDatasetName.WorkspaceName = workspaceName;
                IName nameObject = pDatasetName as IName;
                return (ICadDrawingDataset)nameObject.Open();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return null;
        }
        /// <summary>
        /// 获取矢量数据集
        /// </summary>
        /// <param name="workspaceName">
        /// 工作空间描述
        /// </param>
        /// <param name="FeatureDatasetName">
        /// 矢量数据集名称
        /// </param>
        /// <returns>
        /// 矢量数据集要素集
        /// </returns>
        public IFeatureDataset GetFeatureDataset(IWorkspaceName workspaceName, string FeatureDatasetName)
        {
            try
            {
                // Same name-then-open steps for a feature dataset; 'as' is used instead of a cast,
                // so an object of another type yields null with no message, while open errors are
                // shown.
                IDatasetName pFeatureDatasetName = new FeatureDatasetName() as IDatasetName;
                pFeatureDatasetName.Name = FeatureDatasetName;
                pFeatureDatasetName.WorkspaceName = workspaceName;
                IName nameObject = pFeatureDatasetName as IName;
                return nameObject.Open() as IFeatureDataset;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return null;
        }

        public IFeatureDataset GetCoverageDataset(IWorkspaceName workspaceName, string CoverageDatasetName)
        {
            try
            {
                // Coverage version: the opened coverage is cast to IFeatureDataset, so a result of
                // another type lands in the catch just like an open failure.
                IDatasetName pCoverageDatasetName = new CoverageName() as IDatasetName;
                pCoverageDatasetName.Name = CoverageDatasetName;
                pCoverageDatasetName.WorkspaceName = workspaceName;
                IName nameObject = pCoverageDatasetName as IName;
                return (IFeatureDataset)nameObject.Open();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return null;
        }

        /// <summary>
        /// 获取点线面的特征类名
        /// </summary>
        /// <param name="pDatasetName">
        /// 要素类所属数据集名
        /// </param>
        /// <returns>
        /// 点线面的特征类名
        /// </returns>
        public IFeatureClassName GetFeatureClassName(IDatasetName pDatasetName)
        {
            // Creates a new feature class name and links it to the parent dataset name; no class
            // name is set here, and a failed link is ignored, so the new name object is always
            // returned.
            IFeatureClassName pFeatureClassName = new FeatureClassName();

            try
            {
                pFeatureClassName.FeatureDatasetName = pDatasetName;
            }
            catch
            {
            }

            return pFeatureClassName;
        }


        /// <summary>
        /// 由工作空间得到点线面特征类IFeatureClass接口
        /// </summary>
        /// <param name="workspace">
        /// 工作空间
        /// </param>
        /// <param name="strFeaDataset">
        /// 点线面特征类所属数据集名
        /// </param>
        /// <param name="strFeaclass">
        /// 点线面特征类名
        /// </param>
        /// <returns>
        /// 点线面要素类IFeatureClass接口
        /// </returns>
        public IFeatureClass GetFeatureClass(IWorkspace workspace, string strFeaDataset, string strFeaclass)
        {
            // Searches two levels by exact, case-sensitive name: first the workspace's direct
            // subsets for one named strFeaDataset, then that dataset's subsets for strFeaclass.
            // The first match is cast to IFeatureClass, classes not inside a dataset of that name
            // are never reached, and a miss returns null. Nothing here is caught, so enumeration
            // or cast errors reach the caller.
            IDataset pDataset = (IDataset)workspace;
            IEnumDataset pEnumDs = pDataset.Subsets;
            pEnumDs.Reset();
            IDataset pDs = pEnumDs.Next();
            while (pDs != null)
            {
                if (pDs.Name == strFeaDataset)
                {
                    // If several top-level datasets carry the name, each is searched in turn until
                    // the class turns up.
                    IEnumDataset pEnumDb = pDs.Subsets;
                    pEnumDb.Reset();
                    IDataset pDb = pEnumDb.Next();
                    while (pDb != null)
                    {
                        if (pDb.Name == strFeaclass)
                        {
                            return (IFeatureClass)pDb;
                        }
                        pDb = pEnumDb.Next();
                    }
                }
                pDs = pEnumDs.Next();
            }
            return null;
        }
        public IFeatureClass GetFeatureClass(IWorkspace pWorkspace, string FeaClsName)
        {
            // Opens by name directly through IFeatureWorkspace with no try, so a missing class or
            // a workspace without that interface raises to the caller instead of returning null.
            IFeatureWorkspace pFeatureWorkspace = (IFeatureWorkspace)pWorkspace;
            return pFeatureWorkspace.OpenFeatureClass(FeaClsName);
        }

        /// <summary>
        /// 获取Coverage要素类的特征类名
        /// </summary>
        /// <param name="pDatasetName">
        /// 要素类所属Coverage实体数据集名
        /// </param> 
        /// <returns>
        /// 点线面的特征类名
        /// </returns>
        public IFeatureClassName GetCoverageFeatureClassName(IDatasetName pDatasetName)
        {
            // Same linking pattern as GetFeatureClassName, using a coverage feature class name.
            IFeatureClassName pFeatureClassName = new
                CoverageFeatureClassName();

            try
            {
                pFeatureClassName.FeatureDatasetName = pDatasetName;
            }
            catch
            {
            }
            return pFeatureClassName;
        }
        /// <summary>
        /// FGDB要素类的特征类名
        /// </summary>
        /// <param name="pDatasetName">
        /// 要素类所属FGDB实体数据集名
        /// </param> 
        /// <returns>
        /// 点线面的特征类名
        /// </returns>
        public IFeatureClassName GetFgdbFeatureClassName(IDatasetName pDatasetName)
        {
            // Same linking pattern with a file geodatabase feature class name.
            IFeatureClassName pFeatureClassName = new ESRI.ArcGIS.DataSourcesGDB.FgdbFeatureClassName();

            try
            {
                pFeatureClassName.FeatureDatasetName = pDatasetName;
            }
            catch
            {
            }
            return pFeatureClassName;
        }
        /// <summary>
        /// 栅格数据集的类名
        /// </summary>
        /// <param name="pDatasetName">
        /// 的数据集明
        /// </param> 
        /// <returns>
        /// 栅格数据集的类名
        /// </returns>
        public IFeatureClassName GetRasterCatalogName(IDatasetName pDatasetName)
        {
            // Same linking pattern with a raster catalog name, handed back through the feature
            // class name interface.
            IFeatureClassName pFeatureClassName = new RasterCatalogName();

            try
            {
                pFeatureClassName.FeatureDatasetName = pDatasetName;
            }
            catch
            {
            }

            return pFeatureClassName;
        }

        /// <summary>
        /// 获取栅格数据集
        /// </summary>
        /// <param name="workspaceName">
        /// 工作空间描述
        /// </param>
        /// <param name="RasterDatasetName">
        /// 栅格数据集名称
        /// </param>
        /// <returns>
        /// 栅格数据集
        /// </returns>
        public IRasterDataset GetRasterDataset(IWorkspaceName workspaceName, string RasterDatasetName)
        {
            try
            {
                // Builds a raster dataset name inside the given workspace name and opens it; 'as'
                // gives null for a result of another type, while open errors are shown and also
                // end in null.
                IDatasetName pRasterDatasetName =
                    new RasterDatasetNameClass() as IDatasetName;
                pRasterDatasetName.Name = RasterDatasetName;
                pRasterDatasetName.WorkspaceName = workspaceName;
                IName nameObject = (pRasterDatasetName as IName);
                return nameObject.Open() as IRasterDataset;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return null;
        }

        /// <summary>
        /// 获取栅格数据集
        /// </summary>
        /// <param name="pRasterWorkspace">
        /// 栅格工作空间
        /// </param>
        /// <param name="RasterDatasetName">
        /// 栅格数据集名称
        /// </param>
        /// <returns>
        /// 栅格数据集
        /// </returns>
        public IRasterDataset GetRasterDataset(IRasterWorkspace pRasterWorkspace, string RasterDatasetName)
        {
            try
            {
                // Opens the raster by name straight from an already open raster workspace;
                // failures are shown and null is returned from the catch.
                IRasterDataset rasterDataset = pRasterWorkspace.OpenRasterDataset(RasterDatasetName);
                return rasterDataset;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取栅格数据集
        /// </summary>
        public IRasterDataset GetRasterDataset(IWorkspace pSDEWorkspace, string strRasterDataset)
        {
            // Lists only the raster datasets directly in the workspace and returns the first whose
            // name matches exactly; there is no try, so enumeration or cast errors reach the
            // caller.
            IEnumDataset pEnumDataset = pSDEWorkspace.get_Datasets(esriDatasetType.esriDTRasterDataset);//得到栅格数据集目录
            IDataset pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                if (pDataset.Name == strRasterDataset)
                {
                    return (IRasterDataset)pDataset;
                }
                pDataset = pEnumDataset.Next();
            }
            pEnumDataset = null;
            pDataset = null;
            return null;
        }
        /// <summary>
        /// 获取栅格数据目录
        /// </summary>
        public IDataset GetRasterCatalog(IWorkspace workspace, string RasterCatalogName)
        {
            // Same search as GetRasterDataset(IWorkspace, string), but over raster catalogs, and
            // the match is returned as a plain IDataset without a cast.
            IEnumDataset pEnumDataset = workspace.get_Datasets(esriDatasetType.esriDTRasterCatalog);//得到栅格数据目录
            IDataset pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                if (pDataset.Name == RasterCatalogName)
                {
                    return pDataset;
                }
                pDataset = pEnumDataset.Next();
            }
            pEnumDataset = null;
            pDataset = null;
            return null;
        }

        /// <summary>
        /// 获取栅格波段
        /// </summary>
        public IRasterBand GetRasterBand(IRasterWorkspace workspace, string strRasterDataset, string strBandName)
        {
            IRasterWorkspace pRasterWorkspace = workspace;
            IRasterDataset pRasterDataset;
            IRasterBandCollection pRasterBandCollection;
            IRasterBand pRasterBand = null;
            try
            {
                // Opens the dataset and asks its band collection for the band by name. Errors here
                // are written to the log rather than shown, and the method then returns null.
                pRasterDataset = pRasterWorkspace.OpenRasterDataset(strRasterDataset);
                pRasterBandCollection = (IRasterBandCollection)pRasterDataset;
                IEnumRasterBand pBands = pRasterBandCollection.Bands;
                pRasterBand = pRasterBandCollection.get_BandByName(strBandName);
            }
            catch (Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }

            pRasterWorkspace = null;
            pRasterDataset = null;
            pRasterBandCollection = null;

            return pRasterBand;
        }
        public IRasterBand GetRasterBand(IWorkspace pSDEWorkspace, string strRasterDataset, string strBandName)
        {
            // Walks the workspace's raster datasets; in each one named strRasterDataset it walks
            // the bands, comparing Bandname exactly, and returns the first hit. If a dataset
            // matches but none of its bands do, the outer loop moves on to later datasets, so null
            // comes back only after every dataset has been checked.
            IEnumDataset pEnumDataset = pSDEWorkspace.get_Datasets(esriDatasetType.esriDTRasterDataset);//得到栅格数据集目录
            IRasterBandCollection pRasterBandCollection = null;
            IEnumRasterBand pEnumRasterBands = null;
            IRasterBand pRasterBand = null;
            IDataset pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                if (pDataset.Name == strRasterDataset)
                {
                    // The dataset is cast straight to IRasterBandCollection with no try, so a
                    // failed cast reaches the caller.
                    pRasterBandCollection = (IRasterBandCollection)pDataset;
                    //波段数
                    pEnumRasterBands = pRasterBandCollection.Bands;
                    pRasterBand = pEnumRasterBands.Next();
                    while (pRasterBand != null)
                    {
                        if (pRasterBand.Bandname == strBandName)
                        {
                            return pRasterBand;
                        }
                        pRasterBand = pEnumRasterBands.Next();
                    }
                }
                pDataset = pEnumDataset.Next();
            }
            pRasterBandCollection = null;
            pEnumRasterBands = null;
            pRasterBand = null;
            pEnumDataset = null;
            pDataset = null;
            return null;
        }

        /// <summary>
        /// 获取矢量数据集
        /// </summary>
        /// <param name="pWorkspace">
        /// 工作空间
        /// </param>
        /// <param name="FeatureDSName">
        /// 矢量数据集名称
        /// </param> 
        /// <returns>
        /// 矢量数据集
        /// </returns>
        public IDataset GetFeatureDataset(IWorkspace pWorkspace, string FeatureDSName)
        {
            IDataset pFeatureDataset = null;
            try
            {
                // Only feature datasets directly in the workspace are listed, and the first exact
                // name match is returned. Any exception is swallowed, so an error and a missing
                // dataset both give null.
                IEnumDataset pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                pEnumDataset.Reset();
                pFeatureDataset = pEnumDataset.Next();
                while (pFeatureDataset != null)
                {
                    if (pFeatureDataset.Name == FeatureDSName)
                    {
                        return pFeatureDataset;
                    }
                    pFeatureDataset = pEnumDataset.Next();
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 获取矢量数据集特征类
        /// </summary>
        /// <param name="pFeatureDatasetName">
        /// 矢量数据集名称
        /// </param>
        /// <returns>
        /// 矢量数据集特征类
        /// </returns>
        public IFeatureClassName GetFeatureClassName(IFeatureDatasetName pFeatureDatasetName, string FeatureClassName)
        {
            IDatasetName pFeatureDataset = (IDatasetName)pFeatureDatasetName;
            // Lists the class names held by the feature dataset name, which opens nothing. The
            // first Next runs before the try, so an error there reaches the caller, while errors
            // inside the loop are swallowed and give null.
            IEnumDatasetName pEnumDatasetName = pFeatureDatasetName.FeatureClassNames;
            IFeatureClassName pFeatureClassName =
                (IFeatureClassName)pEnumDatasetName.Next();
            try
            {
                while (pFeatureClassName != null)
                {
                    IDatasetName pDatasetName =
                        (IDatasetName)pFeatureClassName;
                    // Names are compared exactly, so case and surrounding spaces must match what
                    // the dataset stores.
                    if (pDatasetName.Name == FeatureClassName)
                    {
                        return pFeatureClassName;
                    }
                    pFeatureClassName =
                        (IFeatureClassName)pEnumDatasetName.Next();
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
