/*
 * Wraps checker input as a workspace. DataSourceBase keeps the file path and a lazily opened
 * workspace that ReleaseWorkspace frees. The DEM subclass converts the DEM file named by
 * DataFileName into the current task's work folder through NSDTF_DEMReader. It then opens the
 * folder of the output as a raster workspace. GetRasterDataset must run before Workspace, because
 * the workspace folder comes from TargetDataFileName, which only that call fills. The converted
 * dataset is cached after the first success.
 */
using System;
using Valralia.ADF.MIS.Utility.Log;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesRaster;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 数据源基类，用于检查器，将数据按“数据源”的形式封装起来。
    /// 数据源统一用工作空间来表达，具体到栅格影像，则为Rasterdataset类型
    /// </summary>
    [Serializable]
    public abstract class DataSourceBase
    {
        private string workspacePath;
        /// <summary>
        /// The workspace is not serialized, so a deserialized source starts with no open workspace.
        /// </summary>
        [NonSerialized]
        protected IWorkspace workspace;

        public abstract IWorkspace Workspace { get; }
        
        public string DataFileName
        {
            get
            {
                return this.workspacePath;
            }
            set
            {
                this.workspacePath = value;
            }
        }

        public void ReleaseWorkspace()
        {
            try
            {
                if (this.workspace != null)
                {
                    // Clearing the field after release makes the next Workspace get open a fresh
                    // workspace.
                    ComReleaser.ReleaseCOMObject(this.workspace);

                    this.workspace = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
    }

    /// <summary>
    /// 根据DEM产生自身数据源
    /// </summary>
    public class NSDTF_DEM_RasterDataSource : DataSourceBase
    {

        /// <summary>
        /// The dataset is not serialized, so after deserialization GetRasterDataset converts the
        /// DEM again.
        /// </summary>
        [NonSerialized]
        private IRasterDataset _rasterDataset = null;

        public override IWorkspace Workspace
        {

            get
            {
                // Opens the folder of TargetDataFileName, which is only filled by GetRasterDataset.
                // Until that call it is an empty string.
                if (this.workspace == null)
                {
                    // Any failure makes the getter return null and leaves workspace null, so the
                    // next get tries to open it again.
                    try
                    {

                        IWorkspaceFactory rasterWorkspaceFactory = new RasterWorkspaceFactoryClass();
                        string _ResultRasterPath = Path.GetDirectoryName(this.TargetDataFileName);
                        workspace = rasterWorkspaceFactory.OpenFromFile(_ResultRasterPath, 0);
                    }
                    catch (Exception )
                    {
                        return null;
                    }
                }

                return this.workspace;

            }
        }


        /// <summary>
        /// 获取DEM栅格数据集
        /// </summary>
        /// <returns></returns>
        public IRasterDataset GetRasterDataset()
        {
            try
            {
                // Conversion runs only while nothing is cached; a failed read leaves the field
                // null, so each later call converts again.
                if (this._rasterDataset == null)
                {
                    // The target name is set before converting so that Workspace can open its
                    // folder; it is null when there is no source path or no current task.
                    this.TargetDataFileName = GetTargetDataFileName(this.DataFileName);
                    NSDTF_Dem2ASCII(this.DataFileName, this.TargetDataFileName, out this._rasterDataset);
                }
                return this._rasterDataset;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }

        }

        private string targetDataFileName = "";

        /// <summary>
        /// 成果输出后的地形图文件名
        /// </summary>
        public string TargetDataFileName
        {
            get
            {
                return this.targetDataFileName;
            }
            set
            {
                this.targetDataFileName = value;
            }
        }

        /// <summary>
        /// 获取成果输出后的地形图文件名
        /// </summary>
        /// <param name="sourceFileName"></param>
        public string GetTargetDataFileName(string sourceFileName)
        {
            string targetFileNamed = null;

            if (string.IsNullOrEmpty(sourceFileName)) return targetFileNamed;
            // Without a current runtime or task there is no work folder, so null is returned.
            if (ApplicationUtility.CurrentRuntime == null || ApplicationUtility.CurrentRuntime.CurrentTask == null) return targetFileNamed;

            // Only the source file name is kept, e.g. a source of dem\a.dem with WorkPath w gives
            // w\a.dem.
            targetFileNamed = System.IO.Path.Combine(ApplicationUtility.CurrentRuntime.CurrentTask.WorkPath, Path.GetFileName(sourceFileName));

            return targetFileNamed;
        }

        /// <summary>
        /// 国家基础地理基础数据处理指南
        /// 地形图空间数据DEM转Ascii格式
        /// </summary>
        /// <param name="sourceFileName">输入的DEM文件名，是DataFileName属性的值</param>
        /// <param name="targetFileName">输出的DEM文件名，TargetDataFileName属性的值"</param>
        /**
        DEM2ASCII DEM2ASC >>> 图形文件格式转换，将数字高程模型DEM数据转换成Ascii码矩阵文件。
        1．规则：内部规则
        规则只在DEM数据图层中给出错误记录，不进行约束，并统计任务完成情况。
         **/
        public bool NSDTF_Dem2ASCII(string sourceFileName, string targetFileName, out IRasterDataset rasterDataset)
        {

            rasterDataset = null;

            // An empty source returns false with rasterDataset left null.
            if (string.IsNullOrEmpty(sourceFileName)) return false;

            NSDTF_DEMReader dem2asc = new NSDTF_DEMReader(sourceFileName, targetFileName);

            // The reader does the conversion and exposes the resulting dataset, which is handed
            // out only when Read succeeds.
            bool isOk = dem2asc.Read();

            if (isOk)
            {
                rasterDataset = dem2asc.TargetRasterDataset;

            }

            return isOk;
        }

    }
}
