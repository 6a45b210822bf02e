/*
 * Validates a delivered directory tree against a catalog model of GwDataObject nodes and reports
 * each mismatch as a CheckError. Execute resolves the task's check path, and CheckCatalog then
 * walks it in a fixed order: missing folders and files, folder naming, file format and naming,
 * whether data opens and carries the expected area code and year, and finally redundant folders.
 * These passes share _modelRootPath and the _sumbitSticCount tallies. A second chain, CheckResult,
 * builds the expected outputs per result and scale, groups delivered files by map sheet number,
 * and reports results or files missing for each sheet. AddIntegrality turns the tallies into
 * summary lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.TopologyRule;
using ESRI.ArcGIS.Geometry;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Constant;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.DataSourcesFile;
using System.IO;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.ADF;

namespace Valralia.ADF.GIS.CheckerRules.Rules
{
    /// <summary>
    /// Of this class's own fields, only _dataObject is persisted when the rule is serialized. All
    /// the working state below is marked NonSerialized and is rebuilt on each run.
    /// </summary>
    [Serializable]
    public class CatalogIntegrality : RuleBase    //目录及文件规范性
    {
        /// <summary>
        /// Root of the catalog model. Only CheckParaValid sets it, so Execute depends on that call
        /// having succeeded first.
        /// </summary>
        private GwDataObject _dataObject;
        /// <summary>
        /// Root reference used to shorten error paths. CheckCatalog first stores the root folder's
        /// name, but CheckMissFolder then overwrites it with the full check path. The later passes
        /// locate it with IndexOf or cut by its length, so they rely on that full-path value.
        /// </summary>
        [NonSerialized]
        private string _modelRootPath;//当前检查目录模型根目录名称
        //将提交的文件归集到对应的提交成果及对应的图幅号
        //键值对：key为图幅号，value为成果名称与文件列表的映射
        [NonSerialized]
        private Dictionary<string, Dictionary<string, List<string>>> _dicMapInfo;
        /// <summary>
        /// 此次没有检查的成果
        /// </summary>
        [NonSerialized]
        private List<string> _lstResultName;//应检查的成果文件夹名称
        /// <summary>
        ///  应该提交的文件集合
        /// </summary>
        [NonSerialized]
        private Dictionary<string, Dictionary<enumMapScale, List<GwDataObject>>> _dicResult;

        /// <summary>
        /// 提交统计
        /// </summary>
        [NonSerialized]
        private SumbitStatisticCount _sumbitSticCount;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public CatalogIntegrality()
        {
            // Name is the rule identifier, while AliasName, category and HelpString are the
            // display texts for the rule, its group and its help.
            Name = "CatalogIntegrality";
            AliasName = "目录及文件规范性";
            category = "数据完整性检查";
            HelpString = "检查汇交数据组织目录以及数据文件命名是否符合汇交要求";
        }

        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Base validation runs first, and a failure there stops the method before the catalog
            // model is read.
            if (!base.CheckParaValid())
            {
                return false;
            }

            // The catalog model comes from the current task's scheme. Execute reuses this
            // reference, so it holds whatever model was current when the parameters were checked.
            _dataObject = ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject;
            if (_dataObject == null)
            {
                // A missing model is reported as a log message rather than a check error, and the
                // rule does not run.
                AddLogMessage("未设置目录模型！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行规则
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            // The delivered root is the task's CheckFilePath. The same value is passed again to
            // CheckMissFolder, which stores it in _modelRootPath.
            string strPath = ApplicationUtility.CurrentRuntime.CurrentTask.CheckFilePath;
            DirectoryInfo pDirInfo = new DirectoryInfo(strPath);
            try
            {
                // CheckMissFolder and CheckFolderName catch their own exceptions, but one escaping
                // from CheckFileName, CheckDataValidity or CheckRedundanceFolder ends the run
                // here: it is logged and the rule returns false.
                CheckCatalog(pDirInfo, _dataObject);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查目录结构
        /// </summary>
        /// <param name="curObj">当前对象，DataObject类型</param>
        /// <returns></returns>
        private void CheckCatalog(DirectoryInfo dir, GwDataObject curDataObject)
        {
            // dirs lists only the root's immediate subfolders, which is the level CheckMissFolder
            // and CheckFolderName work on. The other passes take the DirectoryInfo and list the
            // disk again themselves.
            DirectoryInfo[] dirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            //增加模型根文件夹名称
            _modelRootPath = dir.Name;
            ///初始化提交统计
            _sumbitSticCount = new SumbitStatisticCount();
            // The order matters. CheckMissFolder sets _modelRootPath to the full check path, which
            // the path trimming in CheckDataValidity needs. The tallies were recreated just above,
            // so counts from an earlier run do not carry over.
            CheckMissFolder(dirs, curDataObject, ApplicationUtility.CurrentRuntime.CurrentTask.CheckFilePath);
            CheckFolderName(dirs, curDataObject);
            CheckFileName(dir, curDataObject, string.Empty);
            CheckDataValidity(dir, curDataObject);
            // CheckRedundanceFolder recurses through every level, whereas CheckMissFolder looks
            // only one level below the root.
            CheckRedundanceFolder(dir, curDataObject);
        }

        /// <summary>
        /// 是否完整图
        /// </summary>
        /// <param name="lstMapNo"></param>
        /// <returns></returns>
        private bool CheckIntegrality(List<string> lstMapNo)
        {
            // For each result name, counts how many sheets in lstMapNo have at least one delivered
            // file, and collects sheets delivered outside lstMapNo. Needs _dicMapInfo from
            // GetAllFile and _sumbitSticCount from CheckCatalog. Any exception is logged and the
            // method still returns true.
            try
            {
                string mapNo = string.Empty;
                foreach (KeyValuePair<string, Dictionary<string, List<string>>> pair in _dicMapInfo)
                {
                    mapNo = pair.Key;
                    // Example: lstMapNo holds sheets A and B, and _dicMapInfo holds A, B and C. A
                    // and B add to DicSumbitCount, while C goes to NotInExtentMap.
                    if (lstMapNo.Contains(mapNo))
                    {
                        foreach (KeyValuePair<string, List<string>> pair2 in pair.Value)
                        {
                            if (_sumbitSticCount.DicSumbitCount.ContainsKey(pair2.Key))
                            {
                                // A result name whose list is empty for this sheet is not counted.
                                // GetAllFile seeds such empty lists for every expected result that
                                // was not delivered.
                                if (pair2.Value.Count != 0)
                                {
                                    _sumbitSticCount.DicSumbitCount[pair2.Key] += 1;
                                }
                            }
                            else
                            {
                                if (pair2.Value.Count != 0)
                                {
                                    // A result's first sheet that has files starts its count at 1.
                                    int myNo = 1;
                                    _sumbitSticCount.DicSumbitCount.Add(pair2.Key, myNo);
                                }
                            }
                        }
                        // The continue skips the out-of-extent step, so a sheet lands in
                        // NotInExtentMap only when lstMapNo lacks it.
                        continue;
                    }
                    _sumbitSticCount.NotInExtentMap.Add(mapNo);
                }
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return true;
        }

        /// <summary>
        /// 统计提交情况
        /// </summary>
        /// <param name="lstMapNo"></param>
        /// <returns></returns>
        private List<string> AddIntegrality(List<string> lstMapNo)
        {
            // Builds summary lines from the tallies in a fixed order: per-result submission
            // counts, out-of-extent sheets, format errors, naming errors, missing files, then
            // files that fail to open.
            List<string> lstRtn = new List<string>();
            try
            {
                // The tallies are created only in CheckCatalog. Before that runs, the field is
                // null and an empty list is returned.
                if (_sumbitSticCount == null)
                {
                    return lstRtn;
                }
                string resultName = string.Empty;
                //添加提交不全的记录
                foreach (KeyValuePair<string, int> pair in _sumbitSticCount.DicSumbitCount)
                {
                    resultName = pair.Key;
                    // Adds one line per result counted by CheckIntegrality. The expected number of
                    // sheets is lstMapNo.Count and the delivered number is the counted value. The
                    // line is added whatever the two numbers are.
                    lstRtn.Add(string.Format("{0}中{1}提交不齐全，应提交{2}幅{1}，实际提交{3}幅{1}", _modelRootPath, resultName, lstMapNo.Count, pair.Value));
                }
                //添加不在提交范围内结果
                if (_sumbitSticCount.NotInExtentMap.Count > 0)
                {
                    string mapNo = string.Empty;
                    for (int i = 0; i < _sumbitSticCount.NotInExtentMap.Count; i++)
                    {
                        // Sheet numbers are joined with the Chinese enumeration comma, and the
                        // trailing one is cut below. For example, A and B give "A、B、" and then
                        // "A、B".
                        mapNo += _sumbitSticCount.NotInExtentMap[i] + "、";
                    }
                    if (!string.IsNullOrEmpty(mapNo))
                    {
                        mapNo = mapNo.Substring(0, mapNo.Length - 1);
                    }
                    lstRtn.Add(string.Format("{0}等{1}幅数据不在提交范围内", mapNo, _sumbitSticCount.NotInExtentMap.Count));
                }
                //添加格式不正确结果
                foreach (KeyValuePair<string, int> pair in _sumbitSticCount.DicFormatCount)
                {
                    // Each of the four remaining tallies gives one line per result name that has a
                    // count. For example, a count of 3 under result R reports 3 files for R.
                    resultName = pair.Key;
                    lstRtn.Add(string.Format("{0}成果中有{1}个数据文件的格式不正确", resultName, pair.Value));
                }
                //添加命名不正确结果
                foreach (KeyValuePair<string, int> pair in _sumbitSticCount.DicNameCount)
                {
                    resultName = pair.Key;
                    lstRtn.Add(string.Format("{0}成果中有{1}个数据文件的命名不正确", resultName, pair.Value));
                }
                //添加缺少文件数
                foreach (KeyValuePair<string, int> pair in _sumbitSticCount.DicMissFileCount)
                {
                    resultName = pair.Key;
                    lstRtn.Add(string.Format("{0}成果中缺少{1}个数据文件", resultName, pair.Value));
                }
                //添加有效性无效个数
                foreach (KeyValuePair<string, int> pair in _sumbitSticCount.DicValidityCount)
                {
                    resultName = pair.Key;
                    lstRtn.Add(string.Format("{0}成果中有{1}个数据文件打不开", resultName, pair.Value));
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return lstRtn;
        }

        /// <summary>
        /// 检查缺少文件夹
        /// </summary>
        /// <param name="dirs">考核文件夹</param>
        /// <param name="curDataObject">模型中对应的对象</param>
        /// <returns></returns>
        private bool CheckMissFolder(DirectoryInfo[] dirs, GwDataObject curDataObject, string parentPath)
        {
            // Replaces the root name set by CheckCatalog with the full check path. CheckMissFile
            // then looks for this value inside each folder's FullName.
            _modelRootPath = parentPath;
            // The message names the model parent and the missing child by their model names, not
            // by names on disk.
            string errDesc = @"..\{0}中{1}文件夹缺失";
            string dirName = string.Empty;
            bool isCheck = false;
            try
            {
                foreach (GwDataObject obj in curDataObject.ChildObjects)
                {
                    // Model children named like quality-check task or result folders are never
                    // required, so they are skipped.
                    if (obj.Name.Contains("质检任务_")|| obj.Name.Contains("质检结果"))
                    {
                        continue;
                    }
                    // Reset for each model child. The returned value is only the flag of the last
                    // child examined, and CheckCatalog ignores it.
                    isCheck = false;
                    //判断文件夹是否和模型对象匹配
                    foreach (DirectoryInfo dir in dirs)
                    {
                        if (dir.Name.Contains("质检任务_")|| obj.Name.Contains("质检结果"))
                        {
                            continue;
                        }
                        dirName = dir.Name;
                        // Only the first folder that matches the model child is checked for
                        // missing files; later matches are passed over.
                        if (obj.IsMatchName(dirName))
                        {
                            //匹配
                            isCheck = true;
                            //检查是否存在缺少文件
                            FileInfo[] files = dir.GetFiles();
                            // CheckMissFile looks only at files directly inside this folder, so
                            // missing files are searched for one level below the root and no
                            // deeper.
                            CheckMissFile(files, obj,dir.FullName);
                            break;
                        }
                    }
                    //缺少文件夹
                    if (!isCheck)
                    {
                        string parameter = curDataObject.Name;
                        AddError(string.Format(errDesc, parameter, obj.Name));
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is logged, and the remaining model children are not examined.
                LogHelper.Error.Append(e);
            }
            return isCheck;
        }

        /// <summary>
        /// 检查缺少的文件
        /// </summary>
        /// <param name="files"></param>
        /// <param name="curDataObject"></param>
        /// <param name="parentpath"></param>
        /// <returns></returns>
        private bool CheckMissFile(FileInfo[] files, GwDataObject curDataObject, string parentpath)
        {
            // _modelRootPath holds the full check path here, so IndexOf normally finds it at the
            // start and curPath is the whole folder path. Path.GetFileName below then keeps only
            // the folder's own name for the message. If the root is not found, Substring(-1)
            // throws outside the try, and CheckMissFolder's handler logs it.
            string strPath = parentpath;
            int pos = strPath.IndexOf(_modelRootPath);
            string curPath = strPath.Substring(pos);
            string errDesc = @"..\{0}中{1}文件缺失";
            string fileName = string.Empty;
            string fileExt = string.Empty;
            bool isCheck = false;
            try
            {
                //判断文件是否和模型对象匹配
                foreach (GwDataObject obj in curDataObject.ChildObjects)
                {
                    // Each model child passes if any file in the folder satisfies IsMatchFile,
                    // given its name without the extension plus the extension.
                    isCheck = false;
                    foreach (FileInfo file in files)
                    {
                        fileName = Path.GetFileNameWithoutExtension(file.Name);
                        fileExt = Path.GetExtension(file.Name);
                        if (obj.IsMatchFile(fileName, fileExt))
                        {
                            isCheck = true;
                            break;
                        }
                    }
                    //缺少文件
                    // Only files are reported here: a necessary subfolder never matches a file, so
                    // it is passed over and the children after it are still checked.
                    if (!isCheck && obj.Necessary && obj.ObjectType == EnumObjectType.DataFile)
                    {
                        // The expected name shown in the error replaces the survey-area
                        // placeholder with the task's administrative code followed by the data
                        // year. For example, code X and year Y give XY.
                        string areaCode = ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + ApplicationUtility.CurrentRuntime.CurrentTask.DataYear;
                        fileName = obj.Name + ((DataFile)obj).FileExtension;
                        // The quality-check report and the quality-check result record are named
                        // literally. Other files use CustomNameRuler; if DataNameRuler is null,
                        // the call throws, the handler below logs it, and the children after this
                        // one are not checked.
                        if(obj.Name == "质量检查报告" || obj.Name == "质量检查结果记录")
                        {
                            fileName = obj.Name.ToString() + ((DataFile)obj).FileExtension;
                        }
                        else
                        {
                            fileName = obj.DataNameRuler.CustomNameRuler.ToString().Replace("[测区号]", areaCode) + ((DataFile)obj).FileExtension;
                        }
                        string parameter = Path.GetFileName(curPath);
                        // Any placeholder still left in the name is removed before the message is
                        // built.
                        AddError(string.Format(errDesc, parameter, fileName.Replace("[测区号]", "")));
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return isCheck;
        }

        /// <summary>
        /// 检查多余的文件夹
        /// </summary>
        /// <param name="parentDir"></param>
        /// <param name="curDataObject"></param>
        private bool CheckRedundanceFolder(DirectoryInfo parentDir, GwDataObject curDataObject)
        {
            // Recurses through the whole tree. Each subfolder must match a child of the current
            // model node, and a matching subfolder is then checked against that child in turn.
            DirectoryInfo[] dirs = parentDir.GetDirectories();
            string errDesc = @"..\{0}中{1}文件夹冗余";
            string dirName = string.Empty;
            bool isExit = false;
            foreach (DirectoryInfo dir in dirs)
            {
                // Quality-check task and result folders are ignored at every level.
                if (dir.Name.Contains("质检任务_")|| dir.Name.Contains("质检结果"))
                {
                    continue;
                }
                isExit = false;
                dirName = dir.Name;
                foreach (GwDataObject obj in curDataObject.ChildObjects)
                {
                    // Only the first matching model child is followed.
                    if (obj.IsMatchName(dirName))
                    {
                        CheckRedundanceFolder(dir, obj);
                        isExit = true;
                        break;
                    }
                }
                if (!isExit)
                {
                    string parameter = curDataObject.Name;
                    AddError(string.Format(errDesc, parameter, dirName));
                }
            }
            // Returns the flag of the last folder examined. For a folder with no subfolders, it
            // returns false.
            return isExit;
        }

        /// <summary>
        /// 检查文件夹命名格式
        /// </summary>
        /// <param name="dirs"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool CheckFolderName(DirectoryInfo[] dirs, GwDataObject curDataObject)
        {
            try
            {
                // With no subfolders at the root, there is nothing to name-check.
                if (dirs.Length < 1)
                {
                    return true;
                }
                string dirName = string.Empty;
                foreach (GwDataObject obj in curDataObject.ChildObjects)
                {
                    // Only folder children are compared. Every subfolder matching one is checked,
                    // not just the first, and the subfolder's name becomes the result name for the
                    // tallies.
                    if (obj.ObjectType == EnumObjectType.DataFolder)
                    {
                        foreach (DirectoryInfo dir in dirs)
                        {
                            dirName = dir.Name;
                            if (obj.IsMatchName(dirName))
                            {
                                // This filter runs after the match, so a quality-check task folder
                                // that matches a model folder is still skipped.
                                if (dirName.Contains("质检任务_") || obj.Name.Contains("质检结果"))
                                {
                                    continue;
                                }
                                //递归验证
                                CheckFolderNameValidity(dir, obj, dirName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return true;
        }

        /// <summary>
        /// 检查文件名称及文件夹名称合法
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObjcet"></param>
        /// <returns></returns>
        private bool CheckFolderNameValidity(DirectoryInfo dir, GwDataObject curDataObjcet, string resultName)
        {
            // Checks every subfolder of dir against the model node in one of two ways, depending
            // on whether the node also declares files. All errors found here add to the naming
            // tally under resultName.
            DirectoryInfo[] dirsChild = dir.GetDirectories();
            string dirName = string.Empty;
            bool isExit = false;
            string errDesc = string.Empty;
            string resName = string.Empty;//报错的资源名
            string scale = string.Empty;
            foreach (DirectoryInfo oneDir in dirsChild)
            {
                // Reset on each pass, because the redundancy branch below overwrites errDesc.
                errDesc = @"..\{0}名称不正确";
                // When the node declares any file child, a subfolder only needs to match some
                // folder child, and matching folders are not descended into.
                if (IsHaveFile(curDataObjcet))
                {
                    ///若有文件则检查此文件夹是否在模型中有对应项

                    if (!CheckFolderIsObject(oneDir, curDataObjcet))
                    {
                        errDesc = @"..\{0}中{1}文件夹冗余";
                        resName = oneDir.Name;
                        string parentName = curDataObjcet.Name;
                        AddError(string.Format(errDesc, curDataObjcet.Name, resName));
                        AddNameValidityCount(resultName);
                    }
                }

                else
                {
                    // Otherwise the subfolder must match a folder child. A match that has its own
                    // subfolders is checked recursively, and one without is accepted as it is.
                    isExit = false;
                    dirName = Path.GetFileName(oneDir.FullName);
                    scale = string.Empty;
                    foreach (GwDataObject objChild in curDataObjcet.ChildObjects)
                    {
                        if (objChild.ObjectType == EnumObjectType.DataFolder)
                        {
                            // The hint is shown only when no child matched, so the loop has run
                            // fully and the hint comes from the last folder child with a
                            // StanderMapNo rule.
                            if (objChild.DataNameRuler != null && objChild.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.StanderMapNo)
                            {
                                scale = string.Format("应为{0}图幅号", EnumMapHelper.GetStringFromEnum(objChild.DataNameRuler.Scale));
                            }
                            if (objChild.IsMatchName(dirName))
                            {
                                if (oneDir.GetDirectories().Length > 0)
                                {
                                    CheckFolderNameValidity(oneDir, objChild, resultName);
                                }
                                isExit = true;
                                break;
                            }
                        }
                    }
                    if (!isExit)
                    {
                        if (string.IsNullOrEmpty(scale))
                        {
                            AddError(string.Format(errDesc, dirName));
                        }
                        else
                        {
                            // Appends the hint after a comma, telling which scale's map sheet
                            // number was expected.
                            AddError(string.Format(errDesc + "，{1}", dirName, scale));
                        }

                        AddNameValidityCount(resultName);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 判断是否有文件对象
        /// </summary>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool IsHaveFile(GwDataObject curDataObject)
        {
            // Returns true as soon as one direct child is a data file. A node with no children
            // counts as having none.
            bool isHaveFile = false;
            if (!curDataObject.HasChildren)
            {
                return isHaveFile;
            }
            foreach (GwDataObject obj in curDataObject.ChildObjects)
            {
                if (obj.ObjectType == EnumObjectType.DataFile)
                {
                    isHaveFile = true;
                    break;
                }
            }
            return isHaveFile;
        }

        /// <summary>
        /// 检查文件夹是否为对象
        /// </summary>
        /// <param name="dir">文件夹</param>
        /// <param name="curDataObjcet">模型中对应的目录</param>
        /// <returns></returns>
        private bool CheckFolderIsObject(DirectoryInfo dir, GwDataObject curDataObjcet)
        {
            // Only folder children count. A subfolder that matches only a file child is still
            // reported as redundant by the caller.
            string dirName = dir.Name;
            bool isExit = false;
            foreach (GwDataObject objChild in curDataObjcet.ChildObjects)
            {
                //文件夹
                if (objChild.ObjectType == EnumObjectType.DataFolder)
                {
                    if (objChild.IsMatchName(dirName))
                    {
                        isExit = true;
                        break;
                    }
                }
            }
            return isExit;
        }

        /// <summary>
        /// 检查文件名称合法性
        /// </summary>
        /// <returns></returns>
        private bool CheckFileName(DirectoryInfo dir, GwDataObject curDataObject, string resultName)
        {
            // Recursive pass over files. Each file in dir is tested against the file children of
            // curDataObject for format and for naming, then each subfolder is followed into every
            // model child it matches.
            DirectoryInfo[] dirsChild = dir.GetDirectories();
            FileInfo[] filesChild = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            string fileName = string.Empty;
            string errDesc = @"..\{0}中{1}文件冗余";
            //判断文件是否和模型对象匹配
            foreach (FileInfo file in filesChild)
            {
                // Thumbnail caches, JPEG world files and auxiliary files are skipped, as is
                // anything inside a quality-check task or result folder. The tests compare
                // lower-cased names, so letter case does not matter.
                if (file.Name.ToLower() == "thumbs.db" || file.Name.ToLower().EndsWith(".jgw") || file.Name.ToLower().EndsWith(".jgwx") ||
                    file.Name.ToLower().EndsWith(".aux") || file.Name.ToLower().EndsWith(".aux.xml") || file.Directory.Name.Contains("质检任务_") || file.Directory.Name.Contains("质检结果"))
                {
                    continue;
                }
                fileName = file.Name;
                // A file whose name and extension match no file child is reported as redundant and
                // counted as a format error.
                if (!CheckFileFormatValidity(file, curDataObject))
                {
                    AddError(string.Format(errDesc, curDataObject.Name, fileName));
                    AddFormatValidityCount(resultName);
                }

                // The naming test compares the name alone, so a file with the right name but an
                // unexpected extension fails the format test and passes this one. Naming failures
                // here are counted but add no error message.
                if (!CheckFileNameValidity(file, curDataObject))
                {
                    AddNameValidityCount(resultName);
                }
            }
            //判断文件夹名称是否和模型对象匹配
            string curDirName = string.Empty;
            foreach (DirectoryInfo dirChild in dirsChild)
            {
                curDirName = dirChild.Name;
                foreach (GwDataObject objChild in curDataObject.ChildObjects)
                {
                    // Children marked IsCheckObject are not descended into, so their contents are
                    // not name-checked by this pass.
                    if (objChild.IsMatchName(curDirName) && !objChild.IsCheckObject)
                    {
                        // A necessary folder directly under a data package supplies the result
                        // name that the tallies below it are kept under.
                        if (objChild.ParentObject.ObjectType == EnumObjectType.DataPackage && objChild.Necessary)
                        {
                            resultName = curDirName;
                        }
                        CheckFileName(dirChild, objChild, resultName);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 检查文件格式有效性
        /// </summary>
        /// <param name="file"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool CheckFileFormatValidity(FileInfo file, GwDataObject curDataObject)
        {
            // file.Extension keeps the leading dot. For example, "a.mdb" splits into "a" and
            // ".mdb", the same split IsMatchFile receives elsewhere.
            string fileName = Path.GetFileNameWithoutExtension(file.Name);
            string fileExt = file.Extension;

            // Extensions excused by IsExtException pass without being compared to the model.
            if (IsExtException(fileExt))
            {
                return true;
            }


            bool isPass = false;
            //判断文件是否和模型对象匹配
            foreach (GwDataObject objChild in curDataObject.ChildObjects)
            {
                if (objChild.ObjectType == EnumObjectType.DataFile)
                {
                    if (objChild.IsMatchFile(fileName, fileExt))
                    {
                        isPass = true;
                        break;
                    }
                }
            }
            return isPass;
        }

        /// <summary>
        /// 检查文件名称合法性
        /// </summary>
        /// <param name="file"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool CheckFileNameValidity(FileInfo file, GwDataObject curDataObject)
        {
            // Unlike the format check, only the base name is compared, through IsMatchName.
            string fileName = Path.GetFileNameWithoutExtension(file.Name);
            string fileExt = file.Extension;

            if (IsExtException(fileExt))
            {
                return true;
            }


            //判断文件是否和模型对象匹配
            bool isPass = false;
            foreach (GwDataObject objChild in curDataObject.ChildObjects)
            {
                if (objChild.ObjectType == EnumObjectType.DataFile)
                {
                    if (objChild.IsMatchName(fileName))
                    {
                        isPass = true;
                        break;
                    }
                }
            }
            return isPass;
        }

        /// <summary>
        /// 排除掉由内部程序生成的文件
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private bool IsFilterOutFileNames(string FileName)
        {
            // Returns true for files the checker itself writes: task (.cktsk) and log files,
            // error.mdb, topology.mdb, and a database named after the current task. The file name
            // is lower-cased, but the task name is compared as stored.
            string extStr = Path.GetExtension(FileName);
            string fileStr = Path.GetFileName(FileName);
            if (extStr.ToLower() == ".cktsk" || extStr.ToLower() == ".log" || fileStr.ToLower() == "error.mdb" || fileStr.ToLower() == "topology.mdb"
                || fileStr.ToLower() == ApplicationUtility.CurrentRuntime.CurrentTask.Name + ".mdb")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 添加成果命名结果错误个数统计
        /// </summary>
        /// <param name="resultName"></param>
        private void AddNameValidityCount(string resultName)
        {
            // Counts per result name, starting at 1 for a name not yet seen. Requires
            // _sumbitSticCount to have been created by CheckCatalog.
            if (_sumbitSticCount.DicNameCount.ContainsKey(resultName))
            {
                _sumbitSticCount.DicNameCount[resultName] += 1;
            }
            else
            {
                _sumbitSticCount.DicNameCount.Add(resultName, 1);
            }
        }

        /// <summary>
        /// 添加成果格式结果错误个数统计
        /// </summary>
        /// <param name="resultName"></param>
        private void AddFormatValidityCount(string resultName)
        {
            // Uses the same counting scheme as the naming tally, kept in DicFormatCount.
            if (_sumbitSticCount.DicFormatCount.ContainsKey(resultName))
            {
                _sumbitSticCount.DicFormatCount[resultName] += 1;
            }
            else
            {
                _sumbitSticCount.DicFormatCount.Add(resultName, 1);
            }
        }

        /// <summary>
        /// 检测数据有效性
        /// </summary>
        /// <param name="dir"></param>
        private bool CheckDataValidity(DirectoryInfo dir, GwDataObject curDataObject)
        {
            // Files at this level get two checks with no result name: whether each opens as its
            // model type, and whether its name carries the task's area code and year. Because no
            // result name is set, their open failures are reported but not tallied. Subfolders
            // other than quality-check ones are handled by CheckDataFolderValidity.
            DirectoryInfo[] dirsChild = dir.GetDirectories();
            FileInfo[] filesChild = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            string resultName = string.Empty;
            foreach (FileInfo file in filesChild)
            {
                CheckDataFileValidity(file, curDataObject, resultName);
                //检查矢量数据文件名命名是否正确

                CheckDataName_XZDM_DataYear(file, curDataObject, resultName);
            }
            foreach (DirectoryInfo dirChild in dirsChild)
            {
                if (dirChild.Name.Contains("质检任务_") || dirChild.Name.Contains("质检结果"))
                {
                    continue;
                }
                CheckDataFolderValidity(dirChild, curDataObject, resultName);
            }
            return true;
        }

        /// <summary>
        /// 检测矢量数据文件名中是否配置了行政代码及数据年份
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private void CheckDataName_XZDM_DataYear(FileInfo file, GwDataObject curDataObject, string resultName)
        {
            string errDesc = @"..\{0}名称错误";
            // Cuts off the root path and the separator after it to give a relative path. For
            // example, root "R\Root" and file "R\Root\A\b.shp" give "A\b.shp". This needs
            // _modelRootPath to hold the full path set by CheckMissFolder.
            string curPath = file.FullName.Substring((_modelRootPath.Length + 1));
            if (!CheckDataName_XZDM_DataYear(file.FullName, curDataObject))
            {
                AddError(string.Format(errDesc, curPath));
            }
        }

        /// <summary>
        /// 检测矢量数据文件名中是否配置了行政代码及数据年份
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private bool CheckDataName_XZDM_DataYear(string filePath, GwDataObject curDataObject)
        {
            // Files in a folder named exactly "1.矢量数据" are read with the shapefile name layout;
            // all other files use the general file layout.
            bool isVectorFormat = new DirectoryInfo(Path.GetDirectoryName(filePath)).Name == "1.矢量数据";

            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string fileExt = Path.GetExtension(filePath);

            //判断文件是否和模型对象匹配
            bool isPass = false;
            foreach (GwDataObject objChild in curDataObject.ChildObjects)
            {
                if (objChild is DataFile)
                {
                    if (objChild.IsMatchFile(fileName, fileExt))
                    {
                        isPass = true;
                        break;
                    }
                }
            }
            // Files that match no data-file child pass, since this check does not cover them. The
            // two quality-check documents below also pass.
            if (isPass)
            {
                if (fileName == "质量检查报告" || fileName == "质量检查结果记录")
                {
                    return true;
                }
                string xzdm = ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm;
                string year = ApplicationUtility.CurrentRuntime.CurrentTask.DataYear;

                // For a shapefile's .xml sidecar such as "abc.shp.xml", the base name is
                // "abc.shp". TrimEnd then drops trailing '.', 's', 'h' and 'p' characters, so the
                // name is checked without the .shp part.
                if (fileName.ToLower().EndsWith(".shp") && fileExt.ToLower() == ".xml")
                {
                    fileName = fileName.ToLower().TrimEnd(".shp".ToCharArray());
                }
                // Names shorter than 10 characters fail outright. Longer names must yield the
                // administrative code directly followed by the data year; for example, code X and
                // year Y must give XY.
                if (fileName.Length >= 10)
                {
                    if (isVectorFormat)
                    {
                        if (CommonUtil.Get_XJ_XZQDM_Year_From_Shape(fileName) != xzdm + year)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (CommonUtil.Get_XJ_XZQDM_Year_From_File(fileName) != xzdm + year)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 检测数据文件有效性
        /// </summary>
        private void CheckDataFileValidity(FileInfo file, GwDataObject curDataObject,string resultName)
        {
            // Adds an "open failed" error for a file that fails ChekDataValidity. The failure is
            // counted under resultName only when a result name is set.
            string errDesc = @"..\{0}打开失败";
            string curPath = file.FullName.Substring(file.FullName.IndexOf(_modelRootPath) + 1);
            if (!ChekDataValidity(file.FullName, curDataObject))
            {
                AddError(string.Format(errDesc, curPath));
                if (!string.IsNullOrEmpty(resultName))
                {
                    if (_sumbitSticCount.DicValidityCount.ContainsKey(resultName))
                    {
                        _sumbitSticCount.DicValidityCount[resultName] += 1;
                    }
                    else
                    {
                        _sumbitSticCount.DicValidityCount.Add(resultName, 1);
                    }
                }
            }
        }

        /// <summary>
        /// 检测数据文件夹有效性
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        private void CheckDataFolderValidity(DirectoryInfo dir, GwDataObject curDataObject, string resultName)
        {
            // Walks dir under each folder child it matches, so a directory matching several folder
            // children is processed once per match.
            string strName = dir.Name;
            DirectoryInfo[] dirsChild = dir.GetDirectories();
            FileInfo[] filesChild = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            string errDesc = string.Empty;
            foreach (GwDataObject obj in curDataObject.ChildObjects)
            {
                if (obj.ObjectType == EnumObjectType.DataFolder)
                {
                    if (obj.IsMatchName(strName))
                    {
                        //添加到对象的子对象值域中
                        if (obj.Necessary && obj.ParentObject.ObjectType == EnumObjectType.DataPackage)
                        {
                            // The result name switches to this folder's name when the folder is a
                            // necessary child of a data package. That name is then passed down to
                            // all deeper calls.
                            resultName = strName;
                        }
                        // A check-object folder is opened as a whole through IsDataValidity,
                        // looked up among curDataObject's children by its own name. Its files are
                        // not opened one by one.
                        if (obj.IsCheckObject)
                        {
                            errDesc = @"..\{0}打开失败";
                            if (!IsDataValidity(dir.FullName, curDataObject))
                            {
                                AddError(string.Format(errDesc, strName));
                            }
                        }
                        else
                        {
                            foreach (FileInfo file in filesChild)
                            {
                                CheckDataFileValidity(file, obj, resultName);
                                //检查矢量数据文件名命名是否正确
                                CheckDataName_XZDM_DataYear(file, obj, resultName);
                            }
                        }
                        // Subfolders are followed whether or not this folder was a check object.
                        foreach (DirectoryInfo dirChild in dirsChild)
                        {
                            CheckDataFolderValidity(dirChild, obj, resultName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检测有效性
        /// </summary>
        /// <returns></returns>
        private bool ChekDataValidity(string filePath, GwDataObject curDataObject)
        {
            // The first data-file child matching the name and extension decides how the file is
            // opened. A file that matches none passes.
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string fileExt = Path.GetExtension(filePath);



            //判断文件是否和模型对象匹配
            bool isPass = true;
            bool isChecked = false;
            GwDataObject curChildObject = null;
            foreach (GwDataObject objChild in curDataObject.ChildObjects)
            {
                if (objChild is DataFile)
                {
                    if (objChild.IsMatchFile(fileName, fileExt))
                    {
                        curChildObject = objChild;
                        isChecked = true;
                        break;
                    }

                }
            }
            if (isChecked)
            {
                IWorkspace pWorkSapce = null;
                // Types other than vector and the two raster kinds are not opened, and such files
                // pass.
                switch (curChildObject.CheckObjectType)
                {
                    // Vector data (DLG) is delivered as a personal geodatabase.
                    case EnumCheckObjectType.VectorType:
                        if (!IsOpenMDBSuccess(filePath))
                        {
                            isPass = false;
                        }
                        break;
                    case EnumCheckObjectType.RasterDOMType:
                    case EnumCheckObjectType.RasterDEMType:
                        // For the raster kinds, PDF and EPS files pass even if they cannot be
                        // opened as rasters, though the raster open is still attempted first. The
                        // extension test ignores case, so ".PDF" and ".pdf" both pass.
                        if (!IsOpenRasterSuccess(filePath) && fileExt.ToUpper() != ".pdf".ToUpper() && fileExt.ToUpper() != ".eps".ToUpper())
                        {
                            isPass = false;
                        }
                        break;
                    default:
                        break;

                }
                CommonUtil.ReleaseComObject(pWorkSapce);
                return isPass;
            }
            else
            {
                return isPass;
            }
        }

        /// <summary>
        /// 检测有效性
        /// </summary>
        /// <returns></returns>
        private bool IsDataValidity(string filePath, GwDataObject curDataObject)
        {
            // Works like ChekDataValidity, but also matches folder children by name, so a
            // check-object directory can be looked up by its path. There is no PDF/EPS exemption,
            // and an exception yields false. For a directory, GetFileNameWithoutExtension drops
            // anything after the last dot of its name; for example, "a.b" becomes "a".
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string fileExt = Path.GetExtension(filePath);



            //判断文件是否和模型对象匹配
            bool isPass = true;
            bool isChecked = false;
            GwDataObject curChildObject = null;
            foreach (GwDataObject objChild in curDataObject.ChildObjects)
            {
                if (objChild is DataFile)
                {
                    if (objChild.IsMatchFile(fileName, fileExt))
                    {
                        curChildObject = objChild;
                        isChecked = true;
                        break;
                    }

                }
                else if (objChild is DataFolder)
                {
                    if (objChild.IsMatchName(fileName))
                    {
                        curChildObject = objChild;
                        isChecked = true;
                        break;
                    }
                }
            }
            if (isChecked)
            {
                IWorkspace pWorkSapce = null;
                try
                {

                    switch (curChildObject.CheckObjectType)
                    {
                        // Vector data (DLG) is delivered as a personal geodatabase.
                        case EnumCheckObjectType.VectorType:
                            if (!IsOpenMDBSuccess(filePath))
                            {
                                isPass = false;
                            }
                            break;
                        case EnumCheckObjectType.RasterDOMType:
                        case EnumCheckObjectType.RasterDEMType:
                            if (!IsOpenRasterSuccess(filePath))
                            {
                                isPass = false;
                            }
                            break;
                        default:
                            break;
                    }
                    CommonUtil.ReleaseComObject(pWorkSapce);
                    return isPass;
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                    return false;
                }
            }
            else
            {
                return isPass;
            }
        }

        /// <summary>
        /// 打开个人地理数据库
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsOpenMDBSuccess(string filePath)
        {
            bool isOpen = false;

            IWorkspaceFactory pWorkSapceFac = null;
            IWorkspace pWorkSapce = null;
            String strName = Path.GetFileNameWithoutExtension(filePath);
            try
            {

                // The Access workspace factory is created from its ProgID at run time. Opening the
                // file as a workspace is the whole test, and any exception counts as a failure.
                Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.AccessWorkspaceFactory");
                pWorkSapceFac = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
                // The second argument of OpenFromFile is a parent window handle, and 0 means none.
                pWorkSapce = pWorkSapceFac.OpenFromFile(filePath, 0);
                if (pWorkSapce != null)
                {
                    isOpen = true;
                }

            }
            catch
            {
                isOpen = false;
            }
            finally
            {
                // Both COM objects are released in finally, whether or not the open succeeded.
                ComReleaser.ReleaseCOMObject(pWorkSapce);
                ComReleaser.ReleaseCOMObject(pWorkSapceFac);
            }
            return isOpen;
        }

        /// <summary>
        /// 打开栅格数据集
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsOpenRasterSuccess(string filePath)
        {
            bool isOpen = false;

            IWorkspace pWorkSapce = null;
            IRasterDataset pRasterDataset = null;
            String strName = Path.GetFileNameWithoutExtension(filePath);
            try
            {
                // Success means a raster dataset could be obtained from the file path. Any
                // exception counts as a failure, and the dataset is released in finally.
                RasterDataSource rasterDataSource = new RasterDataSource();
                rasterDataSource.DataFileName = filePath;
                pRasterDataset = rasterDataSource.GetRasterDataset();
                if (pRasterDataset != null)
                {
                    isOpen = true;
                }
            }
            catch
            {
                isOpen = false;
            }
            finally
            {
                CommonUtil.ReleaseComObject(pRasterDataset);
                CommonUtil.ReleaseComObject(pWorkSapce);
            }
            return isOpen;
        }

        /// <summary>
        /// 检查数据
        /// </summary>
        /// <param name="dir"></param>
        private void CheckResult(DirectoryInfo dir, GwDataObject obj)
        {
            // The order is required. GetModelAllFile builds _lstResultName and _dicResult,
            // GetAllFile needs _lstResultName to seed each sheet's entries, and CheckNecessaryFile
            // compares the two dictionaries. It also uses _sumbitSticCount from CheckCatalog.
            GetModelAllFile(dir, obj);
            GetAllFile(dir, obj);
            CheckNecessaryFile();
        }

        /// <summary>
        /// 获取模型中应提交的成果及图幅信息
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool GetModelAllFile(DirectoryInfo dir, GwDataObject curDataObject)
        {
            // Rebuilds the expected-output index from scratch on each call. It maps each result
            // name to map scales, and each scale to the model objects expected on every sheet.
            _dicResult = new Dictionary<string, Dictionary<enumMapScale, List<GwDataObject>>>();
            try
            {
                DirectoryInfo[] dirs = dir.GetDirectories();
                string resultName = string.Empty;
                // _lstResultName is reset here as well, so GetAllFile must run after this call.
                _lstResultName = new List<string>();
                // Optional top-level children are left out entirely, including everything beneath
                // an optional folder.
                foreach (GwDataObject obj in curDataObject.ChildObjects)
                {
                    //元数据、文件夹必须提交且为文件对象
                    if (!obj.Necessary)
                    {
                        continue;
                    }
                    // The result name is the name of the first top-level folder matching the
                    // child, or empty when none does. Each distinct name is kept only once in
                    // _lstResultName.
                    resultName = GetResultName(dirs, obj);
                    if (!_lstResultName.Contains(resultName))
                    {
                        _lstResultName.Add(resultName);
                    }
                    if (obj.ObjectType == EnumObjectType.DataFile)
                    {
                        GetModelAllFile(resultName, obj);
                    }
                    else if (obj.ObjectType == EnumObjectType.DataFolder)
                    {
                        GetModelAllFolder(resultName, obj);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取对应的成果名称
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="obj"></param>
        private string GetResultName(DirectoryInfo[] dir, GwDataObject obj)
        {
            string resultName = string.Empty;
            try
            {

                bool isMatch = false;
                foreach (DirectoryInfo dirTemp in dir)
                {
                    resultName = dirTemp.Name;
                    //矢量数据为文件夹时已将文件夹名作为成果名，此时无需将源名称进行成果名称判断
                    if (obj.IsMatchName(resultName))
                    {
                        isMatch = true;
                        break;
                    }
                }
                // Without this reset, resultName would still hold the last folder's name after a
                // full loop with no match.
                if (!isMatch)
                {
                    resultName = string.Empty;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return resultName;

        }

        /// <summary>
        /// 获取模型中应提交的成果及图幅信息
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool GetModelAllFolder(string resultName, GwDataObject curDataObject)
        {
            try
            {

                // Necessary files and necessary check-object folders are recorded as expected
                // outputs. Any other folder is descended into whether or not it is necessary, and
                // optional files are skipped.
                foreach (GwDataObject obj in curDataObject.ChildObjects)
                {
                    if (obj.ObjectType == EnumObjectType.DataFile && obj.Necessary)
                    {
                        GetModelAllFile(resultName, obj);
                    }
                    else if (obj.ObjectType == EnumObjectType.DataFolder)
                    {
                        if (obj.IsCheckObject&&obj.Necessary)
                        {
                            GetModelAllFile(resultName, obj);
                        }
                        else
                        {
                            GetModelAllFolder(resultName, obj);
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取模型中应提交的成果及图幅信息
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool GetModelAllFile(string resultName, GwDataObject curDataObject)
        {
            try
            {
                // Appends the object under its result name and scale, creating the inner
                // dictionary and list on first use. For example, two objects with the same scale
                // under result R share one list.
                enumMapScale scale = GetScale(curDataObject);
                if (_dicResult.ContainsKey(resultName))
                {
                    if (_dicResult[resultName].ContainsKey(scale))
                    {
                        _dicResult[resultName][scale].Add(curDataObject);
                    }
                    else
                    {
                        List<GwDataObject> objs = new List<GwDataObject>();
                        objs.Add(curDataObject);
                        _dicResult[resultName].Add(scale, objs);
                    }
                }
                else
                {
                    Dictionary<enumMapScale, List<GwDataObject>> dicFileObject = new Dictionary<enumMapScale, List<GwDataObject>>();
                    List<GwDataObject> objs = new List<GwDataObject>();
                    objs.Add(curDataObject);
                    dicFileObject.Add(scale, objs);
                    _dicResult.Add(resultName, dicFileObject);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取对象对应的图幅比例尺信息
        /// </summary>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private enumMapScale GetScale(GwDataObject curDataObject)
        {
            // Defaults to EMS_2000 when the object has no naming rule, or when its rule is not a
            // map-sheet-number rule. Otherwise the rule's own scale is used.
            enumMapScale scale = enumMapScale.EMS_2000;
            if (curDataObject.DataNameRuler == null)
            {
                return scale;
            }
            if (curDataObject.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.StanderMapNo ||
                curDataObject.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.StanderMapNo ||
                curDataObject.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.K005StanderMapNo)
            {
                scale = curDataObject.DataNameRuler.Scale;
            }
            return scale;
        }

        /// <summary>
        /// 获取考核目录中所有文件
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        private void GetAllFile(DirectoryInfo dir, GwDataObject curDataObject)
        {
            try
            {
                // Rebuilds the delivered index from the root's necessary children. It maps each
                // sheet number to result names, and each result name to the delivered paths.
                _dicMapInfo = new Dictionary<string, Dictionary<string, List<string>>>();
                DirectoryInfo[] dirs = dir.GetDirectories();
                FileInfo[] files = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                string resultName = string.Empty;
                string curDirName = string.Empty;
                foreach (GwDataObject obj in curDataObject.ChildObjects)
                {
                    //元数据、文件夹必须提交且为文件对象
                    if (!obj.Necessary)
                    {
                        continue;
                    }
                    // Files directly under the root are filed under an empty result name, while a
                    // matching top-level folder files its contents under its own name.
                    resultName = string.Empty;
                    if (obj.ObjectType == EnumObjectType.DataFile)
                    {
                        foreach (FileInfo file in files)
                        {
                            if (obj.IsMatchFile(file.Name, file.Extension))
                            {
                                if (obj.Necessary)
                                {
                                    GetAllFile(file, obj, resultName);
                                }
                            }
                        }
                    }
                    else if (obj.ObjectType == EnumObjectType.DataFolder)
                    {
                        foreach (DirectoryInfo dirTemp in dirs)
                        {
                            curDirName = dirTemp.Name;
                            // Every top-level folder matching the child is gathered, each under
                            // its own name.
                            if (obj.IsMatchName(curDirName))
                            {
                                resultName = curDirName;
                                GetAllFolderFile(dirTemp, obj, resultName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }

        /// <summary>
        /// 获取考核目录中所有文件
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        private bool GetAllFolderFile(DirectoryInfo dir, GwDataObject curDataObject, string resultName)
        {
            // Recurses beneath a result folder, keeping resultName. Necessary matching files are
            // filed by sheet, and a necessary check-object folder is filed as a whole. Other
            // matching folders are descended into.
            DirectoryInfo[] dirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            foreach (GwDataObject obj in curDataObject.ChildObjects)
            {
                if (obj.ObjectType == EnumObjectType.DataFile)
                {
                    foreach (FileInfo file in files)
                    {
                        if (obj.IsMatchFile(Path.GetFileNameWithoutExtension(file.Name), file.Extension) && obj.Necessary)
                        {
                            GetAllFile(file, obj, resultName);
                        }
                    }
                }
                else if (obj.ObjectType == EnumObjectType.DataFolder)
                {
                    foreach (DirectoryInfo dirTemp in dirs)
                    {
                        if (obj.IsMatchName(dirTemp.Name))
                        {
                            if (obj.IsCheckObject && obj.Necessary)
                            {
                                GetAllFolder(dirTemp, obj, resultName);
                            }
                            else
                            {
                                GetAllFolderFile(dirTemp, obj, resultName);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 此时已经确定这个目录为考核对象，所有文件夹中所有内容都为提交物
        /// </summary>
        /// <param name="file"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool GetAllFolder(DirectoryInfo dir, GwDataObject obj, string resultName)
        {
            try
            {
                // The sheet number is taken from the folder's own name.
                string mapNo = GetMapNo(dir.Name);
                if (_dicMapInfo.ContainsKey(mapNo))
                {
                    // When the sheet is already known but lacks this result name, the folder is
                    // not recorded, unlike in the file overload.
                    if (_dicMapInfo[mapNo].ContainsKey(resultName))
                    {
                        _dicMapInfo[mapNo][resultName].Add(dir.FullName);
                    }
                }
                else
                {
                    Dictionary<string, List<string>> dicSource = new Dictionary<string, List<string>>();
                    // A new sheet gets an empty list for every expected result name, so
                    // CheckNecessaryFile can see which results were not delivered. If resultName
                    // is not among them, the indexer throws, the error is logged and false is
                    // returned.
                    for (int i = 0; i < _lstResultName.Count; i++)
                    {
                        List<string> lstFile = new List<string>();
                        dicSource.Add(_lstResultName[i], lstFile);
                    }
                    dicSource[resultName].Add(dir.FullName);
                    _dicMapInfo.Add(mapNo, dicSource);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 此时已经确定这个目录为考核对象，所有文件夹中所有内容都为提交物
        /// </summary>
        /// <param name="file"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool GetAllFile(FileInfo file, GwDataObject obj, string resultName)
        {
            try
            {
                // Files are filed the same way as folders, except that a result name missing from
                // a known sheet gets a new list.
                string mapNo = GetMapNo(file.Name);
                Dictionary<string, List<string>> dicSource = null;
                List<string> lstFile = null;
                if (_dicMapInfo.ContainsKey(mapNo))
                {
                    dicSource = _dicMapInfo[mapNo];
                    if (dicSource.ContainsKey(resultName))
                    {
                        _dicMapInfo[mapNo][resultName].Add(file.FullName);
                    }
                    else
                    {
                        lstFile = new List<string>();
                        lstFile.Add(file.FullName);
                        _dicMapInfo[mapNo].Add(resultName, lstFile);
                    }

                }
                else
                {
                    dicSource = new Dictionary<string, List<string>>();
                    for (int i = 0; i < _lstResultName.Count; i++)
                    {
                        lstFile = new List<string>();
                        dicSource.Add(_lstResultName[i], lstFile);
                    }
                    dicSource[resultName].Add(file.FullName);
                    _dicMapInfo.Add(mapNo, dicSource);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检测必备成果是否完备
        /// </summary>
        /// <returns></returns>
        private bool CheckNecessaryFile()
        {
            Dictionary<string, List<string>> dicResultInfo = null;
            string mapNo = string.Empty;
            string resultName = string.Empty;
            try
            {
                // Every delivered sheet is checked against every expected result. A sheet absent
                // from the delivery is never reported here, since only sheets present in
                // _dicMapInfo are iterated.
                foreach (KeyValuePair<string, Dictionary<string, List<string>>> pairMapInfo in _dicMapInfo)
                {
                    mapNo = pairMapInfo.Key;
                    dicResultInfo = pairMapInfo.Value;
                    //判断每张图，每个成果的个数
                    foreach (KeyValuePair<string, Dictionary<enumMapScale, List<GwDataObject>>> pair in _dicResult)
                    {
                        resultName = pair.Key;
                        CheckNecessaryFile(mapNo, resultName, pair.Value, dicResultInfo);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return true;
        }

        /// <summary>
        /// 检测必须成果
        /// </summary>
        /// <param name="mapNo"></param>
        /// <param name="resultName"></param>
        /// <param name="dicFileObject"></param>
        /// <param name="dicMapInfo"></param>
        /// <returns></returns>
        private bool CheckNecessaryFile(string mapNo, string resultName, Dictionary<enumMapScale, List<GwDataObject>> dicFileObject, Dictionary<string, List<string>> dicMapInfo)
        {
            try
            {
                // An empty list means the sheet was delivered for some result but not for this
                // one. For example, sheet S with files under result A but none under result B
                // gives a missing-B error for S. A result name absent from the sheet's entry
                // throws KeyNotFoundException, which is logged and gives false.
                if (dicMapInfo[resultName].Count == 0)
                {
                    string errDesc = @"{0}中缺少{1}的{2}成果";
                    // The message path joins _modelRootPath and the result name with a backslash.
                    string folderName = _modelRootPath + "\\" + resultName;
                    AddError(string.Format(errDesc, folderName, mapNo, resultName));
                }
                else
                {
                    CheckNecessaryFile(mapNo, resultName, dicMapInfo[resultName], dicFileObject);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检测对应图幅中文件完整性
        /// </summary>
        /// <param name="mapNo"></param>
        /// <param name="resultName"></param>
        /// <param name="lstFile"></param>
        /// <param name="dicFileObject"></param>
        /// <returns></returns>
        private bool CheckNecessaryFile(string mapNo, string resultName, List<string> lstFile, Dictionary<enumMapScale, List<GwDataObject>> dicFileObject)
        {
            // Reached only with a non-empty lstFile. The sheet number chooses the scale, and each
            // expected object of that scale must match at least one delivered path: folders by
            // name, files by name and extension. Each miss adds an error and a missing-file count.
            string errDesc = "{0}文件缺失";
            //判断文件是否正确
            bool isPass = false;
            string fileName = string.Empty;
            //根据不同的图幅获取不同比例尺的成果
            enumMapScale curScale = enumMapScale.EMS_2000;
            // curScale is taken from the out parameter. If no expected objects exist for that
            // scale, nothing is checked and false is returned.
            NameRulerUtility.IsScaleMatch(mapNo, out curScale);
            if (!dicFileObject.ContainsKey(curScale))
            {
                return false;
            }

            List<GwDataObject> dataObjs = dicFileObject[curScale];

            foreach (GwDataObject obj in dataObjs)
            {
                isPass = false;
                foreach (string strFile in lstFile)
                {
                    if (obj.ObjectType == EnumObjectType.DataFolder && obj.IsMatchName(Path.GetFileNameWithoutExtension(strFile)))
                    {
                        isPass = true;
                        break;
                    }
                    if (obj.ObjectType == EnumObjectType.DataFile && obj.IsMatchFile(Path.GetFileNameWithoutExtension(strFile), Path.GetExtension(strFile)))
                    {
                        isPass = true;
                        break;
                    }
                }
                if (!isPass)
                {
                    if (lstFile.Count > 0)
                    {
                        string exe = string.Empty;
                        if (obj.ObjectType == EnumObjectType.DataFile)
                        {
                            exe = ((DataFile)obj).FileExtension;
                        }
                        // The expected path is rebuilt from the first delivered path: its part
                        // from the root up to the first sheet-number segment, then sheetNo\sheetNo
                        // plus the file extension, which is empty for folders. For example, prefix
                        // P and sheet S with .tif give P + S\S.tif.
                        fileName = GetFileName(lstFile[0]) + mapNo + "\\" + mapNo + exe;
                    }

                    AddError(string.Format(errDesc, fileName));
                    // One missing file is counted per expected object per sheet, under resultName.
                    if (_sumbitSticCount.DicMissFileCount.ContainsKey(resultName))
                    {
                        _sumbitSticCount.DicMissFileCount[resultName] += 1;
                    }
                    else
                    {
                        _sumbitSticCount.DicMissFileCount.Add(resultName, 1);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取目录名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string GetFileName(string path)
        {
            string fileName = string.Empty;
            try
            {
                // Splits the path on either slash and finds the first segment that either
                // ValidMapNO or ValidMapNo2K accepts. The result runs from the root's position in
                // the path up to that segment's first occurrence. With no such segment, it runs
                // from the root to the end.
                string[] names = path.Split('\\', '/');
                enumMapScale mapScale = enumMapScale.EMS_2000;
                string curMapNo = string.Empty;
                bool isFind = false;
                for (int i = 0; i < names.Length; i++)
                {
                    curMapNo = names[i];
                    if (MapNoUtil.ValidMapNO(curMapNo, out mapScale) || MapNoUtil.ValidMapNo2K(curMapNo))
                    {
                        fileName = path.Substring(path.IndexOf(_modelRootPath), (path.IndexOf(curMapNo) - path.IndexOf(_modelRootPath)));
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    fileName = path.Substring(path.IndexOf(_modelRootPath));
                }
            }
            catch (Exception e)
            {
                // If the root is not in the path, Substring throws, and an empty string is
                // returned after logging.
                LogHelper.Error.Append(e);
            }
            return fileName;

        }

        /// <summary>
        /// 获取图幅号
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetMapNo(string fileName)
        {
            string mapNo = string.Empty;
            try
            {
                // Names containing a hyphen are read as 12-character sheet numbers checked against
                // the 1:1000 scale. Other names are read as 10-character numbers checked by
                // ValidMapNO. Whenever the prefix is invalid, or the name is too short and
                // Substring throws, the whole name is used.
                if (fileName.Contains("-"))
                {
                    if (fileName.Length == 12)
                    {
                        mapNo = fileName;
                    }
                    else
                    {
                        mapNo = fileName.Substring(0, 12);
                    }
                    if (!NameRulerUtility.IsScaleMatch(mapNo, enumMapScale.EMS_1000))
                    {
                        mapNo = fileName;
                    }
                }
                else
                {
                    if (fileName.Length == 10)
                    {
                        mapNo = fileName;
                    }
                    else
                    {
                        // For example, "ABCDEFGHIJ.tif" (14 characters) gives the prefix
                        // "ABCDEFGHIJ". That prefix is kept only if ValidMapNO accepts it;
                        // otherwise the full "ABCDEFGHIJ.tif" becomes the key.
                        mapNo = fileName.Substring(0, 10);
                    }
                    enumMapScale scale = enumMapScale.EMS_2000;
                    if (!MapNoUtil.ValidMapNO(mapNo, out scale))
                    {
                        mapNo = fileName;
                    }
                }
            }
            catch
            {
                mapNo = fileName;
            }

            return mapNo;
        }

        /// <summary>
        /// 排除以下后缀类型
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        private bool IsExtException(string ext)
        {
            bool isCheck = false;
            // Auxiliary, lock and pyramid extensions are excused. The comparison is case-sensitive
            // against lower-case text, so ".AUX" is not excused.
            if (ext == ".aux" || ext == ".ldb" || ext == ".rrd")
            {
                isCheck = true;
            }
            return isCheck;
        }

        /// <summary>
        /// 添加错误结果
        /// </summary>
        /// <param name="errDesc"></param>
        private void AddError(string errDesc)
        {
            // Each message becomes one CheckError owned by this rule. The survey-area placeholder
            // and the catalog-model name prefix are removed from the text before it is stored in
            // results.
            CheckError newError = new CheckError();
            newError.Rule = this;
            string errorDescribition = errDesc.Replace("[测区号]", "").Replace("基本农田目录模型中","");
            newError.ErrorDescription = errorDescribition;
            results.Add(newError);
        }
    }
}
