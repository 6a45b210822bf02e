/*
 * Finds data files under _snifferDirectory by file extension. GetFilepathList checks the folder,
 * rebuilds dirList by walking the directory tree in GetDirInfo, then match scans each collected
 * directory. With one extension, a matching file is kept if it is an .mdb or has no other file
 * sharing its base name. With several, a file of the first extension is kept only when files with
 * the same base name and every other extension sit beside it. dirList is instance state cleared on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class EsriRasterDataFileFormatSniffer : EsriRasterDataSniffer 
    {
        
        #region 成员变量&属性
        /// <summary>
        /// Set by subclasses: element 0 is the search pattern for candidate files and any further
        /// elements are companion extensions; an empty list makes match return nothing.
        /// </summary>
        internal IList<string> NecessaryFileExtensions;
        /// <summary>
        /// Filled by GetDirInfo and read by match; being instance state, it is shared by every call
        /// on the same object.
        /// </summary>
        internal List<DirectoryInfo> dirList = new List<DirectoryInfo>();
        #endregion

        #region 实现基类方法
        /// <summary>
        /// 从指定文件夹中，根据esri栅格格式的文件类型，查找所有符合格式的的文件列表 
        /// </summary>
        /// <returns></returns>
        public override IList<string> GetFilepathList()
        {
            // 检查文件夹是否合法
            checkDirectory();           
            DirectoryInfo rootdir = new DirectoryInfo(_snifferDirectory);
            dirList.Clear();
            GetDirInfo(rootdir);
            return match(rootdir);
        }

    
        internal IList<string> match(DirectoryInfo dir)
        {
            IList<string> fileList = new List<string>();
            foreach (DirectoryInfo subdir in dirList)
            {
                //遍历文件夹下所有的待识别文件
                if (NecessaryFileExtensions.Count==1)
                {
                    FileInfo[] files = subdir.GetFiles("*" + NecessaryFileExtensions[0], SearchOption.TopDirectoryOnly);
                    foreach (FileInfo file in files)
                    {
                        // A non-MDB file is kept only if it is the sole file with its base name in
                        // its directory, e.g. dem.adf alone is kept but dem.adf beside dem.xml is
                        // not.
                        if (System.IO.Path.GetExtension(file.FullName).ToUpper()!=".MDB")
                        {
                            //获取栅格文件，不含后缀名
                            string name = System.IO.Path.GetFileNameWithoutExtension(file.FullName);

                            //搜索栅格文件, 如*.adf等，为了避免有Esri格式数据的同名但格式非Esri的文件
                            FileInfo[] samenamefiles = subdir.GetFiles(name + ".*", SearchOption.TopDirectoryOnly);
                            if (samenamefiles.Length == 1)
                            {
                                if (!fileList.Contains(file.FullName))
                                    fileList.Add(file.FullName);
                            }

                        }
                        else
                        {
                            fileList.Add(file.FullName);
                        }
                    }
                }
                else if (NecessaryFileExtensions.Count>1)
                {
                    //搜索*.adf文件
                    FileInfo[] adffiles = subdir.GetFiles("*" + NecessaryFileExtensions[0], SearchOption.TopDirectoryOnly);
                    //搜索文件夹下所有文件
                    FileInfo[] afiles = subdir.GetFiles("*", SearchOption.AllDirectories);
                    List<string> sAllfile = new List<string>();

                    ////先将所有读取的文件名+文件后缀(忽略大小写)存在列表中
                    foreach (FileInfo f in afiles)
                    {
                        if (sAllfile.BinarySearch(f.FullName, StringComparer.OrdinalIgnoreCase) < 0)
                        {
                            sAllfile.Add(f.FullName);
                        }

                    }
                    //声明对象
                    string path = "";
                    bool bFindScc = true;
                    // Sorting with the same case-insensitive comparer that the later BinarySearch
                    // uses is what makes the companion lookups valid.
                    sAllfile.Sort(StringComparer.OrdinalIgnoreCase);
                    //遍历搜索栅格文件是否存在其他栅格文件
                    foreach (FileInfo adf in adffiles)
                    {
                        bFindScc = true;
                        for (int i = 1; i < NecessaryFileExtensions.Count; i++)
                        {
                            // Companion extensions are appended verbatim to the base name, so they
                            // need their leading dot; with {".adf", ".hdr"}, d\dem.adf is kept
                            // only if d\dem.hdr exists, matched ignoring case.
                            path = adf.DirectoryName + @"\" + Path.GetFileNameWithoutExtension(adf.FullName) + NecessaryFileExtensions[i];
                            // sAllfile已排序，可用二分法检索
                            if (sAllfile.BinarySearch(path, StringComparer.OrdinalIgnoreCase) < 0)
                            {
                                bFindScc = false;
                                break;
                            }
                        }
                        if (bFindScc && !fileList.Contains(adf.FullName))
                        {
                            fileList.Add(adf.FullName);
                        }
                    }
                }
            }
            return fileList;
        }
        #endregion

        #region 内部方法
        
        /// <summary>
        /// 获取文件夹信息
        /// </summary>
        /// <param name="dir"></param>
        private void GetDirInfo(DirectoryInfo dir)
        {
            // Adds the given directory, then recurses into each subdirectory that passes the
            // hidden check, so every reachable folder ends up in dirList.
            if (!dirList.Contains(dir))
            {
                dirList.Add(dir);
            }
            DirectoryInfo[] subDirs = dir.GetDirectories("*", SearchOption.TopDirectoryOnly);
            if (subDirs.Length > 0)
            {
                foreach (DirectoryInfo subdir in subDirs)
                {
                    // The attribute test is exact equality, so only directories whose attributes
                    // are exactly Hidden|Directory or Hidden|System|Directory are skipped; a
                    // hidden folder with another flag such as Archive is still walked.
                    if (subdir.Attributes != (FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory) 
                        && subdir.Attributes != (FileAttributes.Hidden | FileAttributes.Directory) )
                    {
                        GetDirInfo(subdir);
                        if (!dirList.Contains(subdir))
                        {
                            dirList.Add(subdir);
                        }
                    }
                }
            }
            else
            {
                if (!dirList.Contains(dir))
                {
                    dirList.Add(dir);
                }
            }
        } 
        #endregion
    }
}
