/*
 * Builds every working-folder and config-file path once from the executable's startup folder, then
 * prepares those folders on disk. EnsureSysDirectorys empties the Temp folder by deleting it, then
 * creates it and the other working folders through helpers that log and swallow any I/O error, so
 * startup carries on.
 */
using System;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class SystemPathUtility
    {
        /// <summary>
        /// Static fields initialize in textual order, so AppRootFolder must stay above the fields
        /// built from it; later reassigning it does not update them.
        /// </summary>
        public static string AppRootFolder = System.Windows.Forms.Application.StartupPath;
        public static string SchemeFolder = AppRootFolder + "\\Scheme";
        public static string TempFolder = AppRootFolder + "\\Temp";
        public static string DataStructFolder = AppRootFolder + "\\DataModel";
        public static string TemplateCheckItems = AppRootFolder + "\\CheckItems";
        public static string TaskFolder = AppRootFolder + "\\Task";
        public static string TemplateFolder = AppRootFolder + "\\Template";
        public static string PlugInFolder = AppRootFolder + "\\PlugIn";
        public static string QualityModelFolder = AppRootFolder + "\\QualityModel";
        public static string CatalogModelFolder = AppRootFolder + "\\CatalogModel";
        public static string IndexDiagramFolder = AppRootFolder + "\\IndexDiagram";
        /// <summary>
        /// For an executable named Checker.exe this gives the root folder plus
        /// "\Checker_MetadataFileParserConfig.xml".
        /// </summary>
        public static string XmlConfigFilePath = AppRootFolder + "\\" +
            Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath) + "_MetadataFileParserConfig.xml";

        /// <summary>
        /// 确保系统目录文件夹建立起来
        /// </summary>
        public static void EnsureSysDirectorys()
        {
            // Deleting before creating leaves Temp empty after each call; if the delete fails, the
            // old contents stay.
            DeleteDirectory(TempFolder);
            CreateDirectory(SchemeFolder);
            CreateDirectory(TempFolder);
            CreateDirectory(DataStructFolder);
            CreateDirectory(TemplateCheckItems);
            CreateDirectory(TaskFolder);
            CreateDirectory(TemplateFolder);
            CreateDirectory(PlugInFolder);
            CreateDirectory(QualityModelFolder);
            CreateDirectory(CatalogModelFolder);
        }

        /// <summary>
        /// 如果文嘉嘉不存在则创建新路径文件夹
        /// </summary>
        /// <param name="path">路径</param>
        public static void CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so callers cannot tell whether the folder now exists.
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="path">路径</param>
        public static void DeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // Passing true removes nested files and folders; without it a non-empty folder
                    // would throw.
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
    }
}
