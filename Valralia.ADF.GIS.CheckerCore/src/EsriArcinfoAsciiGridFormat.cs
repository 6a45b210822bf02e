/*
 * Finds Esri ArcInfo ASCII grid files by walking the sniffer directory tree and collecting each
 * matching file path once. GetFilepathList first calls checkDirectory, then clears the shared
 * dirList and lets GetDirInfo fill it depth-first. It then scans the top level of each listed
 * directory for the .asc pattern held in NecessaryFileExtensions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region EsriArcinfoAsciiGridFormat
    public class EsriArcinfoAsciiGridFormat : EsriRasterDataFileFormatSniffer
    {
        /// <summary>
        /// Filled by GetDirInfo and read by GetFilepathList; it is cleared at the start of each
        /// GetFilepathList call, so it only reflects the latest scan.
        /// </summary>
        internal List<DirectoryInfo> dirList = new List<DirectoryInfo>();
        public EsriArcinfoAsciiGridFormat()
        {
            NecessaryFileExtensions = new String[] { "*.asc" };
        }
        public override IList<string> GetFilepathList()
        {
            checkDirectory();
            IList<string> resultList = new List<string>();
            //dynamic check all EsriArc/Info Ascii Grid format
            DirectoryInfo dir = new DirectoryInfo(this._snifferDirectory);

            dirList.Clear();
            GetDirInfo(dir);
            FileInfo[] files;
            foreach (DirectoryInfo d in dirList)
            {
                files = d.GetFiles("*" + NecessaryFileExtensions[0], SearchOption.TopDirectoryOnly);
                foreach (FileInfo file in files)
                {
                    // Full paths are deduplicated, so a directory listed twice does not contribute
                    // its files twice.
                    if (!resultList.Contains(file.FullName))
                    {
                        resultList.Add(file.FullName);
                    }
                }
            }
            return resultList;
        }

        private void GetDirInfo(DirectoryInfo dir)
        {
            if (!dirList.Contains(dir)) dirList.Add(dir);
            DirectoryInfo[] templist = dir.GetDirectories("*", SearchOption.TopDirectoryOnly);
            if (templist.Length > 0)
            {
                foreach (DirectoryInfo d in templist)
                {
                    // Attributes are compared for exact equality, so only directories whose flags
                    // are exactly Hidden|Directory or Hidden|System|Directory are skipped; a
                    // hidden directory that also carries Archive is still walked.
                    if (d.Attributes == (FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory)
                         || d.Attributes == (FileAttributes.Hidden | FileAttributes.Directory))
                    {
                        continue;
                    }
                    GetDirInfo(d);
                    if (!dirList.Contains(d)) dirList.Add(d);
                }
            }
            else
            {
                if (!dirList.Contains(dir)) dirList.Add(dir);
            }
        }
    } 
    #endregion
}
