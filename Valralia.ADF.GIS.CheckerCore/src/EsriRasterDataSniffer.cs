using System;
using System.Collections.Generic;
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 在指定目录下查找某种格式数据的基类。
    /// </summary>
    public abstract class EsriRasterDataSniffer : IFilepathSniffer
    {
        /// <summary>
        /// Empty until SetSnifferDirectory is called, and checkDirectory rejects that.
        /// </summary>
        protected string _snifferDirectory = string.Empty;

        public void SetSnifferDirectory(string snifferPath)
        {
            // Not checked here; GetFilepathList checks it through checkDirectory.
            _snifferDirectory = snifferPath;
        }

        public abstract IList<string> GetFilepathList();

        /// <summary>查找目录未设置或不存在时抛出异常</summary>
        protected void checkDirectory()
        {
            if (string.IsNullOrEmpty(_snifferDirectory))
            {
                throw new ArgumentException("未设置查找目录。");
            }
            if (!Directory.Exists(_snifferDirectory))
            {
                throw new DirectoryNotFoundException("查找目录不存在：" + _snifferDirectory);
            }
        }
    }

    /// <summary>
    /// 以目录为单位的数据格式（如 ArcInfo Grid）：目录中含有全部必需文件时，该目录即为一个数据。
    /// </summary>
    public class EsriRasterDataDirectoryFormatSniffer : EsriRasterDataSniffer
    {
        internal string[] NeccessaryFiles = new string[0];

        public override IList<string> GetFilepathList()
        {
            checkDirectory();
            List<string> result = new List<string>();
            Collect(new DirectoryInfo(_snifferDirectory), result);
            return result;
        }

        private void Collect(DirectoryInfo dir, List<string> result)
        {
            // An empty NeccessaryFiles list starts all at false, so no folder matches.
            bool all = NeccessaryFiles.Length > 0;
            foreach (string name in NeccessaryFiles)
            {
                if (!File.Exists(Path.Combine(dir.FullName, name)))
                {
                    all = false;
                    break;
                }
            }
            if (all)
            {
                // A matching folder is still searched below it, so nested data folders are each
                // reported, parent first.
                result.Add(dir.FullName);
            }
            // Hidden folders are walked here too, unlike in the file sniffers. A folder that
            // cannot be listed throws.
            foreach (DirectoryInfo sub in dir.GetDirectories())
            {
                Collect(sub, result);
            }
        }
    }

    /// <summary>Shapefile 数据（.shp 及其 .shx、.dbf）</summary>
    public class EsriShapeFormat : EsriRasterDataFileFormatSniffer
    {
        public EsriShapeFormat()
        {
            // ".shp" is the main file. A match for x.shp needs x.shx and x.dbf beside it.
            NecessaryFileExtensions = new string[] { ".shp", ".shx", ".dbf" };
        }
    }

    /// <summary>VCT 交换格式数据</summary>
    public class EsriVCTFormat : EsriRasterDataFileFormatSniffer
    {
        public EsriVCTFormat()
        {
            NecessaryFileExtensions = new string[] { ".vct" };
        }
    }
}
