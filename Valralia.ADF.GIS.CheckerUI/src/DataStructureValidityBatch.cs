/*
 * Builds a tree of ValidDirNode and ValidFileNode objects for a basic-farmland database delivery
 * folder and marks each node as correct, missing, redundant or misnamed. CreateFileTree resets the
 * shared state and calls CreateRootValidFileSystemTree, which checks the root, the provincial
 * document folder, the city folders and the county folders by their digit codes. For each county
 * in check mode, AddChildsToValidDirNode mirrors the disk into the tree and registers each node by
 * full path in _dicValidFileSystem. When it meets a 1.矢量数据 folder, it loads the check scheme and
 * hands that folder to the format-specific layer checks. CheckNodesValid then walks the scheme's
 * data objects and, through CheckMiss and CheckRedundant, adds missing nodes and relabels the
 * registered ones, using _currentXZQDM and _dataYear, which are fields set per county and per
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Valralia.ADF.MIS.Core.Public.util;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using System.Text.RegularExpressions;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 数据结构有效性分析检查类
    /// </summary>
    class DataStructureValidityBatch
    {
        /// <summary>
        /// Maps a full path to its tree node. For missing entries the key is the folder path plus
        /// '\\' plus the data-object name. CheckMiss and CheckRedundant find nodes only through
        /// this map, so a node built without an entry here is never relabelled. CreateFileTree
        /// recreates it and CreateRootValidFileSystemTree clears it at the start.
        /// </summary>
        private Dictionary<string, ValidFileSystem> _dicValidFileSystem;
        /// <summary>
        /// Catalog data object of the check scheme for the county being scanned; set when
        /// AddChildsToValidDirNode reaches a 1.矢量数据 folder and reset to null before each county's
        /// scan.
        /// </summary>
        private GwDataObject gwDataObject;
        /// <summary>
        /// checkData builds the full tree with redundancy and miss checks; any other value leaves
        /// redundant entries out and puts fixed NotMatch layer nodes under each county instead.
        /// </summary>
        private EnumTreeType _treeType;
        /// <summary>
        /// Data structure of the loaded scheme; it selects the set of required layer names that
        /// SysLayerNames returns for the vector checks.
        /// </summary>
        private CheckDataStruct _dataStruct;
        private Dictionary<string, List<string>> _shpFileDic;
        /// <summary>
        /// Format of the vector folder as reported by Util.GetInputTypeFromPath; it picks the
        /// branch taken in AddChildsToValidDirNodeVector.
        /// </summary>
        private enumInputType _inputDataType;
        private string _modelRootPath = string.Empty;
        private List<string> NeglectExNames = new List<string>() { ".shp" };
        /// <summary>
        /// Companion-file extensions: CheckMiss does not report a missing scheme file whose
        /// extension is in this list.
        /// </summary>
        private List<string> NotNeglectExNames = new List<string>() { ".dbf", ".prj", ".sbn", ".sbx", ".shp.xml", ".shx" };
        /// <summary>
        /// Extensions of files treated as parts of a shapefile in a Shape vector folder;
        /// AddMoreFileChildsToValidDirNodeVector reports any other file there as redundant.
        /// </summary>
        private List<string> NotNeglectExNames2 = new List<string>() { ".shp", ".dbf", ".prj", ".sbn", ".sbx", ".shp.xml", ".shx" };
        private List<string> NeglectNames = new List<string>() { "JBNTBHPKZR", "JBNTBHTBZL", "JBNTBHTBZR" };
        /// <summary>
        /// County code taken from the county folder being scanned. Together with _dataYear it forms
        /// the prefix expected on vector file and layer names; if the code were '123456' and the
        /// year '2020', the prefix would be '1234562020'.
        /// </summary>
        private string _currentXZQDM = string.Empty;
        /// <summary>
        /// Year passed to CreateFileTree; used only as the second half of that prefix.
        /// </summary>
        private string _dataYear = string.Empty;

        /// <summary>
        /// Entry point: resets the per-run state (node dictionary, tree type, year, root path)
        /// before building, so the tree reflects only this call. The year argument feeds the vector
        /// name checks, while the batch number checked on document files is parsed from the root
        /// folder name.
        /// </summary>
        public ValidDirNode CreateFileTree(string rootpath, string year, EnumTreeType treetype)
        {
            _shpFileDic = new Dictionary<string, List<string>>();
            _treeType = treetype;
            _dataYear = year;
            _dicValidFileSystem = new Dictionary<string, ValidFileSystem>();
            //1、遍历目录
            _modelRootPath = rootpath;
            ValidDirNode rootFileSys = CreateRootValidFileSystemTree();

            return rootFileSys;
        }        

        /// <summary>
        /// Requires CreateFileTree to have run first, because it clears _dicValidFileSystem and
        /// reads _modelRootPath and _treeType. Nodes are added in this order: the provincial
        /// document folder (check mode only), the city and county folders, then redundant entries
        /// directly under the root. When the root name fails the pattern, the root node is returned
        /// with no children.
        /// </summary>
        public ValidDirNode CreateRootValidFileSystemTree()
        {
            _dicValidFileSystem.Clear();
            ValidDirNode rootFileSys = new ValidDirNode();
            rootFileSys.FullPath = _modelRootPath;
            rootFileSys.Name = System.IO.Path.GetFileNameWithoutExtension(_modelRootPath);
            rootFileSys.ParentNode = null;

            string rootUpDm = string.Empty;
            string xjdm = string.Empty;
            string filename = string.Empty;
            string year = string.Empty;
            // The root must be six digits, optional Chinese characters, then 第, two digits and
            // 批基本农田数据库电子成果数据; for example '123456某地第07批基本农田数据库电子成果数据' passes.
            // GetFileNameWithoutExtension is used, so a dot in the folder name cuts the name short
            // before matching.
            if (!Regex.IsMatch(rootFileSys.Name, @"^\d{6}[\u4e00-\u9fa5]*第\d{2}批基本农田数据库电子成果数据$"))
            {
                rootFileSys.VailidFileType = EnumVailidFileType.FloderNameError;
                rootFileSys.VailidFileDesc = "根目录名错误";
                return rootFileSys;
            }

            // For the example name, rootUpDm is '123456' and year is '07' (the two characters
            // after the first 第); these two values check the document file names below and the
            // city prefixes.
            rootUpDm = rootFileSys.Name.ToUpper().Substring(0, 6);
            year = rootFileSys.Name.Substring(rootFileSys.Name.IndexOf("第") + 1, 2);
            rootFileSys.VailidFileType = EnumVailidFileType.Exist;
            rootFileSys.VailidFileDesc = "正确";
            
            //添加第一级目录--省级数据库建设文档
            ValidDirNode file0 = null;
            // The exact folder name is the search pattern, so dirs0 holds at most that one folder.
            var dirs0 = System.IO.Directory.GetDirectories(_modelRootPath,"0.省级数据库建设文档");
            if (_treeType == EnumTreeType.checkData)
            {
                file0 = new ValidDirNode();
                file0.ParentNode = rootFileSys;
                file0.Name = "0.省级数据库建设文档";
                // A missing document folder still gets a node, but with no FullPath, so it is
                // never registered and later path lookups cannot find it.
                if (dirs0.Length==0)
                {
	                file0.VailidFileDesc = "缺失";
	                file0.VailidFileType = EnumVailidFileType.Miss;
                    rootFileSys.ChildNodes.Add(file0);
                }
                else
                {
	                file0.FullPath = dirs0[0];
	                file0.Name = Path.GetFileName(dirs0[0]);
	                file0.VailidFileDesc = "正确";
	                file0.VailidFileType = EnumVailidFileType.Exist;
                    rootFileSys.ChildNodes.Add(file0);
	                //开始检查省级数据库建设文档自己的文件是否完整:三个文件
                    List<string> shengjizhidingjufiles = new List<string>() { "??????第??批基本农田数据库汇交资料清单.pdf", "??????第??批基本农田数据库建设成果报告.pdf", "??????第??批基本农田数据库预检报告.pdf" };
            
	                foreach (string fsfilename in shengjizhidingjufiles)
	                {
                        // A pattern may match several files; each one found gets its own node and
                        // its own name check.
                        var tempfiles = Directory.GetFiles(dirs0[0], fsfilename);
		                if (tempfiles.Length == 0)
		                {
			                ValidFileNode fsfile = new ValidFileNode();
                            fsfile.ParentNode = file0;
                            // The six ? are replaced before the two ?, otherwise '??' would also
                            // eat the code placeholder; the first pattern becomes, for example,
                            // '123456第07批基本农田数据库汇交资料清单.pdf'.
                            fsfile.Name = fsfilename.Replace("??????",rootUpDm).Replace("??",year);
			                fsfile.VailidFileDesc = "缺失";
			                fsfile.VailidFileType = EnumVailidFileType.Miss;
                            file0.ChildNodes.Add(fsfile);
		                }
		                else
		                {
			                foreach (var fsfull in tempfiles)
			                {
				                var fs = new ValidFileNode();
                                fs.ParentNode = file0;
				                fs.FullPath = fsfull;
				                fs.Name = Path.GetFileName(fsfull);
				                // A found file is correct only when its first six characters equal
				                // the root code and the two characters after its first 第 equal the
				                // batch; '654321第07批基本农田数据库预检报告.pdf' under root '123456…' is
				                // marked 名称错误 (name error).
				                if(fs.Name.Substring(0,6)==rootUpDm && fs.Name.Substring(fs.Name.IndexOf("第") + 1, 2)==year)
				                {
					                fs.VailidFileDesc = "正确";
					                fs.VailidFileType = EnumVailidFileType.Exist;
				                }
				                else
				                {
					                fs.VailidFileDesc = "名称错误";
					                fs.VailidFileType = EnumVailidFileType.FileNameError;
				                }
				                file0.ChildNodes.Add(fs);
			                }
		                }
	                }

                    DirectoryInfo dir = new DirectoryInfo(dirs0[0]);
                    FileSystemInfo[] files = dir.GetFileSystemInfos();
                    // Second pass over the document folder: any file that fits none of the three
                    // name patterns, and every subfolder, is marked 冗余 (redundant). These
                    // redundant nodes get no FullPath.
                    foreach (var onefile in files)
                    {
                        //如果是文件                        
                        if (onefile is FileInfo)
                        {
                            // These patterns accept any six digits and any two digits, independent
                            // of the root code; code mismatches were already flagged in the loop
                            // above.
                            if (  !System.Text.RegularExpressions.Regex.IsMatch(onefile.Name , @"^\d{6}第\d{2}批基本农田数据库汇交资料清单\.pdf$")
                               && !System.Text.RegularExpressions.Regex.IsMatch(onefile.Name , @"^\d{6}第\d{2}批基本农田数据库建设成果报告\.pdf$")
                               && !System.Text.RegularExpressions.Regex.IsMatch(onefile.Name , @"^\d{6}第\d{2}批基本农田数据库预检报告\.pdf$"))
                            {
                                ValidFileNode childFile = new ValidFileNode();
                                childFile.Name = onefile.Name;
                                childFile.ParentNode = file0;
                                childFile.VailidFileDesc = "冗余";
                                childFile.VailidFileType = EnumVailidFileType.More;
                                file0.ChildNodes.Add(childFile);
                            }
                        }
                        else
                        {
                            //文件夹都是多余的
                            ValidDirNode childFolder = new ValidDirNode();
                            childFolder.Name = onefile.Name;
                            childFolder.ParentNode = file0;
                            childFolder.VailidFileDesc = "冗余";
                            childFolder.VailidFileType = EnumVailidFileType.More;
                            file0.ChildNodes.Add(childFolder);
                        }
                    }                    
                }


            }

            //添加第二级-市级市批次
            dirs0 = System.IO.Directory.GetDirectories(_modelRootPath);
            List<string> dirs1 = new List<string>(); 
            foreach (string dir0 in dirs0)
            {
	            // Only folders whose names start with six digits count as city folders;
	            // '0.省级数据库建设文档' starts with a single digit and is excluded here.
	            if (Regex.IsMatch(Path.GetFileNameWithoutExtension(dir0) , @"^\d{6}.*$"))
	            {
		            dirs1.Add(dir0);
	            }
            }
            // When there is no city folder at all, a single placeholder node named '*市' is added
            // and marked 缺失 (missing).
            if (dirs1.Count == 0)
            {
                file0 = new ValidDirNode();
                file0.ParentNode = rootFileSys;
                file0.VailidFileDesc = "缺失";                
                file0.VailidFileType = EnumVailidFileType.Miss;
                file0.Name = "*市";
                rootFileSys.ChildNodes.Add(file0);
            }
            else
            {
                foreach (string dir0 in dirs1)
                {
                    file0 = new ValidDirNode();
                    file0.ParentNode = rootFileSys;
                    file0.FullPath = dir0;
                    file0.Name = System.IO.Path.GetFileName(dir0);
                    // Keeps the city's six-digit prefix for the county-code comparison below.
                    filename = file0.Name.Substring(0, 6);
                    // A city folder is correct when its first two digits equal the root's and its
                    // fifth and sixth characters are '00'. With root '123456', '120100xx' passes,
                    // while '121234' and '340100' are name errors.
                    if (file0.Name.Substring(0,2) == rootUpDm.Substring(0,2) && file0.Name.Substring(4,2)=="00")
                    {
                        file0.VailidFileType = EnumVailidFileType.Exist;
                        file0.VailidFileDesc = "正确";
                    }
                    else
                    {
                        file0.VailidFileType = EnumVailidFileType.FloderNameError;
                        file0.VailidFileDesc = "名称错误";
                    }
                    rootFileSys.ChildNodes.Add(file0);

		            //添加第三级-县级目录
		            //老版本为3级文件目录结构,新修改系统为2级目录。
	                string[] dirs2 = System.IO.Directory.GetDirectories(dir0);
		            // A city folder with no subfolders gets one placeholder '*县' node marked
		            // missing.
		            if (dirs2.Length == 0)
		            {
                        ValidDirNode file1 = new ValidDirNode();
                        file1.ParentNode = file0;
                        file1.VailidFileDesc = "缺失";
                        file1.Name = "*县";
			            file1.VailidFileType = EnumVailidFileType.Miss;
                        file0.ChildNodes.Add(file1);
		            }
		            else
		            {
		                foreach (string dir1 in dirs2)
		                {
                            // The do/while(false) body runs once; the break after a valid county
                            // only leaves this block, and the foreach goes on to the next county
                            // folder.
                            do
                            {
			                    string dirname1 = System.IO.Path.GetFileNameWithoutExtension(dir1);
								if(Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.Match_XJ_XZQDM_From_FloderName(dirname1))
								{
									// _currentXZQDM is overwritten for each county and every name
									// check in the methods called below reads it, so this county's
									// subtree must be finished before the next folder is taken.
									_currentXZQDM = Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.Get_XJ_XZQDM_From_FloderName(dirname1);
					                ValidDirNode file2 = new ValidDirNode();
					                file2.ParentNode = file0;
					                file2.Name = dirname1;
					                // County and city agree when the first four characters of the
					                // county code equal the city prefix's; county '120102' under
					                // city '120100' passes. A mismatch is still scanned but marked
					                // 名称错误.
					                if (_currentXZQDM.Substring(0,4)==filename.Substring(0,4))
					                {
						                file2.VailidFileDesc = "正确";
						                file2.VailidFileType = EnumVailidFileType.Exist;
						                file2.FullPath = dir1;
					                }
					                else
					                {
						                file2.VailidFileDesc = "名称错误";
						                file2.VailidFileType = EnumVailidFileType.FloderNameError;
						                file2.FullPath = dir1;
					                }
					                file0.ChildNodes.Add(file2);
					                // Registered before its children so that CheckMiss can find
					                // this node as the parent when it looks up dir1;
					                // Dictionary.Add throws if the same path is added twice.
					                _dicValidFileSystem.Add(file2.FullPath, file2);

					                //添加文件结构
					                DirectoryInfo dir = new DirectoryInfo(dir1);

					                if (_treeType == EnumTreeType.checkData)
					                {
						                FileSystemInfo[] files = dir.GetFileSystemInfos();
						                // Cleared so that a scheme loaded for an earlier county is
						                // not reused; AddChildsToValidDirNode sets it again when
						                // this county has a 1.矢量数据 folder.
						                gwDataObject = null;
						                foreach (var onefile in files)
						                {
							                // Each top-level entry of the county folder is
							                // mirrored recursively; reaching 1.矢量数据 here is what
							                // loads the scheme used by the checks below.
							                AddChildsToValidDirNode(file2, onefile);
						                }

                                        //检查文件合法性
                                        if (gwDataObject == null)
                                        {
                                            // No "1.矢量数据" folder here: checked as Shape input, the type
                                            // GetInputTypeFromPath gives a missing vector folder.
                                            gwDataObject = Util.LoadScheme(enumInputType.enumShapeFile).CatalogDataObject;
                                        }
                                        // Must run after the loop above, because the miss and
                                        // redundancy checks relabel nodes only when
                                        // AddChildsToValidDirNode has already registered their
                                        // paths.
                                        CheckNodesValid(dir.FullName, gwDataObject);
					                }
					                else
					                {
						                // Outside check mode the county shows fixed layer
						                // placeholders instead of its real contents.
						                AddExtendDataNode(file2);
					                }
					                break;

								}
								else
								{
					                // Subfolders that fail the county-code test are listed as
					                // redundant only in check mode; in other modes they are left
					                // out of the tree.
					                if (_treeType == EnumTreeType.checkData)
					                {
						                ValidDirNode file2 = new ValidDirNode();
						                file2.ParentNode = file0;
						                file2.VailidFileDesc = "冗余";
						                file2.Name = dirname1;
						                file2.VailidFileType = EnumVailidFileType.More;
						                file2.FullPath = dir1;
						                file0.ChildNodes.Add(file2);
					                }
								}
							} while (false);
                        }
                    }

                    // Files lying directly in a city folder are never expected, so in check mode
                    // each one is marked redundant.
                    string[] fileschild = System.IO.Directory.GetFiles(dir0);
                    foreach(string curfile in fileschild)
                    {
                        if (_treeType == EnumTreeType.checkData)
                        {
                            ValidFileNode fr = new ValidFileNode();
                            fr.ParentNode = file0;
                            fr.VailidFileDesc = "冗余";
                            fr.Name = System.IO.Path.GetFileName(curfile);
                            fr.VailidFileType = EnumVailidFileType.More;
                            file0.ChildNodes.Add(fr);
                        }


                    }
                }

            }

            DirectoryInfo di = new DirectoryInfo(_modelRootPath);
            // Last pass over the root: every file is redundant. A folder is redundant unless it is
            // the provincial document folder or starts with six digits, since those were handled
            // above.
            foreach (var onefile in di.GetFileSystemInfos())
            {
	            if (onefile is FileInfo)
	            {
		            if (_treeType == EnumTreeType.checkData)
		            {
			            ValidFileNode file10 = new ValidFileNode();
			            file10.Name = onefile.Name;
			            file10.ParentNode = rootFileSys;
			            file10.VailidFileDesc = "冗余";
			            file10.VailidFileType = EnumVailidFileType.More;
			            rootFileSys.ChildNodes.Add(file10);
		            }
	            }else
	            {
		            // CheckFileName turns '*' into one digit and '#' into any text, so '******#'
		            // becomes ^\d\d\d\d\d\d.*$ and matches the same folders chosen as city
		            // folders, ignoring case.
		            if (!CheckFileName(@"0.省级数据库建设文档" , onefile.Name) && !CheckFileName(@"******#" , onefile.Name))
		            {
			            if (_treeType == EnumTreeType.checkData)
			            {
				            {
				            ValidDirNode file11 = new ValidDirNode();
				            file11.Name = onefile.Name;
				            file11.ParentNode = rootFileSys;
				            file11.VailidFileDesc = "冗余";
				            file11.VailidFileType = EnumVailidFileType.More;
				            rootFileSys.ChildNodes.Add(file11);
				            }
			            }
		            }
	            }
            }



            
            return rootFileSys;
        }
        
      


        /// <summary>
        /// 只针对单个文件夹(即子文件夹1.矢量数据...)
        /// </summary>
        /// <param name="files"></param>
        /// <param name="inputType"></param>
        /// <param name="parentdirNode"></param>
        private void AddChildsToValidDirNodeVectorCheckMiss(FileSystemInfo[] files, enumInputType inputType,ValidDirNode parentdirNode)
        {
            bool bExist = false;
            string filename = string.Empty;
            string dirName = string.Empty;
            string sxspmc = _currentXZQDM + _dataYear;
            switch (inputType)
            {
                case enumInputType.enumMdbFile:
                    filename = string.Format("{0}sde.mdb", sxspmc);
                    foreach (FileSystemInfo fs in files)
                    {
                        string temp = Path.GetFileName(fs.FullName);
                        if (temp.ToLower().Trim() == string.Format("{0}sde.mdb", sxspmc))
                        {
                            dirName = Path.GetDirectoryName(fs.FullName);
                            bExist = true;
                            break;
                        }
                    }
                    break;
                case enumInputType.enumVCTFile:
                    foreach (FileSystemInfo fs in files)
                    {
                        string temp = Path.GetFileName(fs.FullName);
                        if (temp.ToLower().Trim() == string.Format("{0}.vct", sxspmc))
                        {
                            filename = string.Format("{0}.vct", sxspmc);
                            dirName = Path.GetDirectoryName(fs.FullName);
                            bExist = true;
                            break;
                        }
                    }
                    break;
                case enumInputType.enumShapeFile:
                    //do nothing
                    break;

            }

            {
                if (!bExist)
                {
                    ValidFileNode file1 = new ValidFileNode();
                    file1.Name = filename;
                    file1.FullPath = parentdirNode.FullPath + "\\" + filename;
                    file1.VailidFileType = EnumVailidFileType.Miss;
                    if (!_dicValidFileSystem.ContainsKey(file1.FullPath))
                    {
                        _dicValidFileSystem.Add(file1.FullPath, file1);
                    }
                    parentdirNode.ChildNodes.Add(file1);
                }
            }
        }

        /// <summary>
        /// Builds the vector folder's layer nodes for the format in _inputDataType by comparing the
        /// layers found with the required set that SysLayerNames gives for _dataStruct. Required
        /// layers that are found are Exist (or LayerNameError when the prefix is wrong), unknown
        /// layers are More, and required layers not found are added as Miss. For Shape input,
        /// fileSysInfo is the vector folder itself; for MDB and VCT this method runs once per entry
        /// of that folder. Each node goes into _dicValidFileSystem unless its path is already
        /// there.
        /// </summary>
        private void AddChildsToValidDirNodeVector(ValidDirNode parentdirNode, FileSystemInfo fileSysInfo)
        {
            switch (_inputDataType)
            {
                case enumInputType.enumShapeFile:
                    #region GDB库
                    ValidFileNode file2 = null;
                    // Layers are listed only while the folder node's type is still Unknown; the
                    // node created in AddChildsToValidDirNode has no type assigned before this
                    // call.
                    if (parentdirNode.VailidFileType == EnumVailidFileType.Unknown)
                    {
                        List<string> hasbeenListLayers = new List<string>();
                        if (Directory.Exists(fileSysInfo.FullName))
                        {
                            IWorkspace space = Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.OpenShapeFileWorkSpace(fileSysInfo.FullName);
                            if (space != null)
                            {
                                List<ESRI.ArcGIS.Geodatabase.IDatasetName> layers = SystemUtilitily.GetAllFeatClassAndTables(space);
                                List<string> layerNames = new List<string>();
                                foreach (ESRI.ArcGIS.Geodatabase.IDatasetName dataset in layers)
                                {
                                    layerNames.Add(dataset.Name.ToUpper());
                                }
                                Dictionary<string, string> dic = SysLayerNames.GetNecessaryLayerNamesByDataSturctor(_dataStruct);
                                foreach (ESRI.ArcGIS.Geodatabase.IDatasetName dataset in layers)
                                {
                                    // A name of ten digits followed by letters is reduced to the
                                    // letters for the lookup, so '1234562020DLTB' is looked up as
                                    // 'DLTB', while a plain 'DLTB' is looked up unchanged.
                                    string name = System.Text.RegularExpressions.Regex.IsMatch(dataset.Name, @"^\d{10}([A-Z]|[a-z])*$") ? dataset.Name.Substring(10) : dataset.Name;
                                    if (dic.ContainsKey(name.ToUpper()))
                                    {
                                        string xzqdm_year = dataset.Name.Length >= 10 ? dataset.Name.Substring(0, 10) : dataset.Name;
                                        file2 = new ValidFileNode();
                                        file2.Name = dataset.Name;
                                        file2.FullPath = space.PathName + "\\" + dataset.Name;
                                        // The ten-character prefix must equal county code plus
                                        // year. '1234562019DLTB' checked for year 2020 becomes
                                        // LayerNameError, and its short name is remembered so it
                                        // is not also reported as missing.
                                        if (_currentXZQDM + _dataYear == xzqdm_year)
                                        {
                                            file2.VailidFileType = EnumVailidFileType.Exist;
                                        }
                                        else
                                        {
                                            //图层名称错误
                                            hasbeenListLayers.Add(name.ToUpper());
                                            file2.VailidFileType = EnumVailidFileType.LayerNameError;
                                        }
                                        if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                                        {
                                            _dicValidFileSystem.Add(file2.FullPath, file2);
                                        }
                                        parentdirNode.ChildNodes.Add(file2);
                                    }
                                    else
                                    {
                                        // Layers whose names contain JBNTBHTBZL or JBNTBHTBZR are
                                        // not reported as redundant.
                                        if ((dataset.Name.ToUpper().Contains(@"JBNTBHTBZL")) || (dataset.Name.ToUpper().Contains(@"JBNTBHTBZR")))
                                        {
                                            continue;
                                        }

                                        //图层冗余
                                        file2 = new ValidFileNode();
                                        file2.Name = dataset.Name;
                                        file2.FullPath = space.PathName + "\\" + dataset.Name;
                                        file2.VailidFileType = EnumVailidFileType.More;
                                        if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                                        {
                                            _dicValidFileSystem.Add(file2.FullPath, file2);
                                        }
                                        parentdirNode.ChildNodes.Add(file2);

                                    }
                                }

                                //图层缺失须添加缺失的图层
                                foreach (KeyValuePair<string, string> kp in dic)
                                {
                                    // Required layers are expected with the full prefix, so the
                                    // upper-cased name list is searched for code+year+key; the
                                    // node shows the prefixed name, but its path uses the bare
                                    // key.
                                    string name = _currentXZQDM + _dataYear + kp.Key;
                                    if (!layerNames.Contains(name))
                                    {
                                        //排除已经判断为错误的图层
                                        if (hasbeenListLayers.Contains(kp.Key.ToUpper()))
                                        {
                                            continue;
                                        }
                                        if (kp.Key == "JBNTBHTBZL")
                                        {
                                            continue;
                                        }
                                        if (kp.Key == "JBNTBHTBZR")
                                        {
                                            continue;
                                        }

                                        file2 = new ValidFileNode();
                                        file2.Name = name;
                                        file2.FullPath = space.PathName + "\\" + kp.Key;
                                        file2.VailidFileType = EnumVailidFileType.Miss;
                                        if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                                        {
                                            _dicValidFileSystem.Add(file2.FullPath, file2);
                                        }
                                        parentdirNode.ChildNodes.Add(file2);
                                    }
                                }
                            }
                        }
                    }
                    break;
                #endregion
                case enumInputType.enumMdbFile:
                    #region 个人库
                    string filename_ex = Path.GetFileName(fileSysInfo.FullName);
                    string sxspmc = _currentXZQDM + _dataYear;
                    // Only names of ten digits followed by 'sde.mdb' (case ignored) are taken as
                    // the personal geodatabase; any other entry in the folder becomes a redundant
                    // node and the method returns.
                    if (Regex.IsMatch(filename_ex, @"^\d{10}sde.mdb$", RegexOptions.IgnoreCase))
                    {
                        //个人库名称匹配规则，只匹配以测区加年份的规则，并忽略".mdb"后缀
                        string filenameDes = sxspmc + "sde";
                        file2 = null;
                        // The name without extension must equal code+year+'sde', compared
                        // upper-case; a different ten-digit prefix keeps the file but marks it
                        // LayerNameError.
                        if (filenameDes.ToUpper() == Path.GetFileNameWithoutExtension(fileSysInfo.FullName).ToUpper())
                        {
                            file2 = new ValidFileNode();
                            file2.Name = fileSysInfo.Name;
                            file2.FullPath = fileSysInfo.FullName;
                            file2.VailidFileType = EnumVailidFileType.Exist;
                            if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                            {
                                _dicValidFileSystem.Add(file2.FullPath, file2);
                            }
                            parentdirNode.ChildNodes.Add(file2);
                        }
                        else
                        {
                            file2 = new ValidFileNode();
                            file2.Name = fileSysInfo.Name;
                            file2.FullPath = fileSysInfo.FullName;
                            file2.VailidFileType = EnumVailidFileType.LayerNameError;
                            if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                            {
                                _dicValidFileSystem.Add(file2.FullPath, file2);
                            }
                            parentdirNode.ChildNodes.Add(file2);
                        }


                        // file2 was just set to Exist or LayerNameError, so the layers are opened
                        // whenever the file is still on disk, even if its prefix was wrong.
                        if ((file2.VailidFileType == EnumVailidFileType.Exist || file2.VailidFileType == EnumVailidFileType.LayerNameError)
                            && File.Exists(fileSysInfo.FullName))
                        {
                            IWorkspace space = Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.OpenPersonalGDBWorkspace(fileSysInfo.FullName);
                            if (space != null)
                            {
                                List<IDatasetName> layers = SystemUtilitily.GetAllFeatClassAndTables(space);
                                List<string> layerNames = new List<string>();
                                foreach (IDatasetName dataset in layers)
                                {
                                    layerNames.Add(dataset.Name.ToUpper());
                                }
                                Dictionary<string, string> dic = SysLayerNames.GetNecessaryLayerNamesByDataSturctor(_dataStruct);
                                foreach (IDatasetName dataset in layers)
                                {

                                    // Unlike the Shape branch, layer names inside the MDB are
                                    // compared bare, without the code+year prefix.
                                    if (dic.ContainsKey(dataset.Name.ToUpper()))
                                    {
                                        file2 = new ValidFileNode();
                                        file2.Name = dataset.Name;
                                        file2.FullPath = space.PathName + "\\" + dataset.Name;
                                        file2.VailidFileType = EnumVailidFileType.Exist;
                                        if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                                        {
                                            _dicValidFileSystem.Add(file2.FullPath, file2);
                                        }
                                        parentdirNode.ChildNodes.Add(file2);
                                    }
                                    else
                                    {
                                        if ((dataset.Name.ToUpper().Contains(@"JBNTBHTBZL")) || (dataset.Name.ToUpper().Contains(@"JBNTBHTBZR")))
                                        {
                                            continue;
                                        }

                                        //图层冗余
                                        file2 = new ValidFileNode();
                                        file2.Name = dataset.Name;
                                        file2.FullPath = space.PathName + "\\" + dataset.Name;
                                        file2.VailidFileType = EnumVailidFileType.More;
                                        if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                                        {
                                            _dicValidFileSystem.Add(file2.FullPath, file2);
                                        }
                                        parentdirNode.ChildNodes.Add(file2);
                                    }
                                }
                                //图层缺失须添加缺失的图层
                                foreach (KeyValuePair<string, string> kp in dic)
                                {
                                    // Keys are looked up in the upper-cased layer list; JBNTBHTBZL
                                    // and JBNTBHTBZR are never reported as missing.
                                    if (!layerNames.Contains(kp.Key))
                                    {
                                        if (kp.Key == "JBNTBHTBZL")
                                        {
                                            continue;
                                        }
                                        if (kp.Key == "JBNTBHTBZR")
                                        {
                                            continue;
                                        }
                                        file2 = new ValidFileNode();
                                        file2.Name = kp.Key;
                                        file2.FullPath = space.PathName + "\\" + kp.Key;
                                        file2.VailidFileType = EnumVailidFileType.Miss;
                                        if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                                        {
                                            _dicValidFileSystem.Add(file2.FullPath, file2);
                                        }
                                        parentdirNode.ChildNodes.Add(file2);
                                    }
                                }
                            }
                        }


                    }
                    else
                    {
                        //个人库不符合名称
                        file2 = new ValidFileNode();
                        file2.Name = fileSysInfo.Name;
                        file2.FullPath = fileSysInfo.FullName;
                        file2.VailidFileType = EnumVailidFileType.More;
                        if (!_dicValidFileSystem.ContainsKey(file2.FullPath))
                        {
                            _dicValidFileSystem.Add(file2.FullPath, file2);
                        }
                        parentdirNode.ChildNodes.Add(file2);
                        return;
                    }


                    break;
                    #endregion
                case enumInputType.enumVCTFile:
                    #region 矢量
                    string os = Path.GetFileName(fileSysInfo.FullName);
                    string sim = _currentXZQDM + _dataYear;
                    // A .vct file is accepted when its name is ten digits plus the extension (case
                    // ignored). It is Exist when the digits equal code+year and LayerNameError
                    // otherwise; files with other names add no node here.
                    if (Regex.IsMatch(os, @"^\d{10}.vct$", RegexOptions.IgnoreCase))
                    {
                        ValidFileNode file = null;
                        if (sim.ToUpper() == Path.GetFileNameWithoutExtension(fileSysInfo.FullName).ToUpper())
                        {
                            file = new ValidFileNode();
                            file.Name = fileSysInfo.Name;
                            file.FullPath = fileSysInfo.FullName;
                            file.VailidFileType = EnumVailidFileType.Exist;
                            if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                            {
                                _dicValidFileSystem.Add(file.FullPath, file);
                            }
                            parentdirNode.ChildNodes.Add(file);
                        }
                        else
                        {
                            file = new ValidFileNode();
                            file.Name = fileSysInfo.Name;
                            file.FullPath = fileSysInfo.FullName;
                            file.VailidFileType = EnumVailidFileType.LayerNameError;
                            if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                            {
                                _dicValidFileSystem.Add(file.FullPath, file);
                            }
                            parentdirNode.ChildNodes.Add(file);
                        }

                        //读取Vct文件中的图层名称
                        if (file.VailidFileType == EnumVailidFileType.Exist || file.VailidFileType == EnumVailidFileType.LayerNameError)
                        {
                            List<string> noNecessLayers = new List<string>();
                            //检查图层
                            IFilepathSniffer sniffer = FilepathSnifferFactory.CreateSniffer(enumEsriDemFormat.enumVct);
                            string dir = Path.GetDirectoryName(fileSysInfo.FullName);
                            sniffer.SetSnifferDirectory(dir);
                            IList<string> filepathList = sniffer.GetFilepathList();
                            //只有一个Vct文件，不需要for
                            Dictionary<string, string> dic = SysLayerNames.GetNecessaryLayerNamesByDataSturctor(_dataStruct);

                            if (filepathList.Count == 0)
                            {
                                return;
                            }
                            
                            // A null list means the file could not be parsed (a dialog was already
                            // shown or the error logged), so no layer nodes are added.
                            List<string> layerNamesInVctfile = ReadVctLayersName(filepathList[0]);
                            if (layerNamesInVctfile == null)
                            {
                                return;
                            }
                            foreach (string layerNameInVctfile in layerNamesInVctfile)
                            {
                                if (dic.ContainsKey(layerNameInVctfile.ToUpper()))
                                {
                                    file = new ValidFileNode();
                                    file.Name = layerNameInVctfile;
                                    // Each layer node's path is the .vct path plus '\\' plus the
                                    // layer name, which keeps it apart from the file's own map
                                    // entry.
                                    file.FullPath = fileSysInfo.FullName + "\\" + layerNameInVctfile;
                                    file.VailidFileType = EnumVailidFileType.Exist;
                                    if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                                    {
                                        _dicValidFileSystem.Add(file.FullPath, file);
                                    }
                                    parentdirNode.ChildNodes.Add(file);
                                }
                                else
                                {
                                    //图层冗余
                                    file = new ValidFileNode();
                                    file.Name = layerNameInVctfile;
                                    file.FullPath = fileSysInfo.FullName + "\\" + layerNameInVctfile;
                                    file.VailidFileType = EnumVailidFileType.More;
                                    if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                                    {
                                        _dicValidFileSystem.Add(file.FullPath, file);
                                    }
                                    parentdirNode.ChildNodes.Add(file);
                                }
                            }

                            //图层缺失须添加缺失的图层
                            foreach (KeyValuePair<string, string> kp in dic)
                            {
                                // This missing test is case-sensitive on the names read from the
                                // file, while the required test above upper-cases them.
                                if (!layerNamesInVctfile.Contains(kp.Key))
                                {
                                    file = new ValidFileNode();
                                    file.Name = kp.Key;
                                    file.FullPath = fileSysInfo.FullName + "\\" + kp.Key;
                                    file.VailidFileType = EnumVailidFileType.Miss;
                                    if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                                    {
                                        _dicValidFileSystem.Add(file.FullPath, file);
                                    }
                                    parentdirNode.ChildNodes.Add(file);
                                }
                            }
                        }
                        else
                        {
                            file = new ValidFileNode();
                            file.Name = fileSysInfo.Name;
                            file.FullPath = fileSysInfo.FullName;
                            file.VailidFileType = EnumVailidFileType.More;
                            if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                            {
                                _dicValidFileSystem.Add(file.FullPath, file);
                            }
                            parentdirNode.ChildNodes.Add(file);
                        }

                    }
                    break;
                #endregion
                default:
                    break;
            }
        }


        /// <summary>
        /// Used for a Shape vector folder after the layer check: each subfolder, and each file that
        /// is not a shapefile part, is added as a redundant node. Shapefile parts are passed over
        /// here because the workspace layer check has already reported the layers.
        /// </summary>
        public void AddMoreFileChildsToValidDirNodeVector(ValidDirNode parentdirNode, FileSystemInfo fileSysInfo)
        {
            ValidFileNode file = null;
            FileSystemInfo[] childfiles = (fileSysInfo as DirectoryInfo).GetFileSystemInfos();
            foreach (var childfile in childfiles)
            {
                if (childfile is DirectoryInfo)
                {
                    file = new ValidFileNode();
                    file.Name = childfile.Name;
                    file.FullPath = childfile.FullName;
                    file.VailidFileType = EnumVailidFileType.More;
                    if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                    {
                        _dicValidFileSystem.Add(file.FullPath, file);
                    }
                    parentdirNode.ChildNodes.Add(file);
                }
                else
                {
                    // GetExtension returns '.xml' for 'a.shp.xml', so that companion is caught by
                    // the EndsWith test. For example, 'a.dbf' and 'a.shp.xml' are passed over,
                    // while 'a.txt' becomes redundant.
                    if (!NotNeglectExNames2.Contains(Path.GetExtension(childfile.Name).ToLower())
                        && !childfile.Name.ToLower().EndsWith(".shp.xml"))
                    {
                        file = new ValidFileNode();
                        file.Name = childfile.Name;
                        file.FullPath = childfile.FullName;
                        file.VailidFileType = EnumVailidFileType.More;
                        if (!_dicValidFileSystem.ContainsKey(file.FullPath))
                        {
                            _dicValidFileSystem.Add(file.FullPath, file);
                        }
                        parentdirNode.ChildNodes.Add(file);
                    }
                }
            }
        }

        /// <summary>
        /// 读取vct文件中的图层列表
        /// </summary>
        /// <param name="vctfile"></param>
        /// <returns></returns>
        private List<string> ReadVctLayersName(string vctfile)
        {
            // Header lines are skipped until one equals FeatureCodeBegin (case ignored); each
            // later line up to FeatureCodeEnd is a comma-separated layer entry. Returns null after
            // a message dialog when the begin marker is absent or an entry has fewer than seven
            // fields, and null after logging on any exception.
            List<string> layerNames = new List<string>();
            StreamReader oReader = null;
            try
            {
                string strLineInfo = string.Empty;
                // Encoding.Default is the system's default code page, so the file's text is
                // decoded with that code page.
                oReader = new StreamReader(vctfile, Encoding.Default);
                string line = "";
                bool isRead = false;
                while ((line = oReader.ReadLine()) != null)
                {
                    if (line.ToUpper().Contains("MERIDIAN"))
                    {
                        continue;
                    }
                    else if (line.ToUpper().Contains("MERIDINAN"))
                    {
                        continue;
                    }
                    else if (line.ToUpper().Contains("SCALE"))
                    {
                        continue;
                    }
                    else
                    {
                        if (line.ToUpper() == "FeatureCodeBegin".ToUpper())
                        {
                            isRead = true;
                            break;
                        }
                    }
                }

                if (isRead)
                {
                    isRead = false;
                    // If FeatureCodeEnd never appears, reading stops at the end of the file and
                    // the names read so far are returned.
                    while ((line = oReader.ReadLine()) != null)
                    {
                        if (line.ToUpper() == "FeatureCodeEnd".ToUpper())
                        {
                            isRead = true;
                            break;
                        }
                        else
                        {
                            string[] arrayLayer = line.Split(',');
                            if (arrayLayer == null || arrayLayer.GetLength(0) < 7)
                            {
                                GUIUtil.ShowMessageDialog("VCT文件有误，不能导入！");
                                return null;
                            }
                            // The seventh field is the layer name, except that when it is 'ZJ' the
                            // second field is used; 'A,DLTB,Polygon,x,x,x,ZJ' yields 'DLTB'.
                            string layerName = arrayLayer[6];
                            if (layerName.ToUpper() == "ZJ")
                            {
                                layerName = arrayLayer[1];
                            }
                            strLineInfo = arrayLayer[2].ToUpper();
                            if (strLineInfo == "POINT")
                            {
                                strLineInfo = "点";
                            }
                            else if (strLineInfo == "LINE")
                            {
                                strLineInfo = "线";
                            }
                            else if (strLineInfo == "POLYGON")
                            {
                                strLineInfo = "面";
                            }
                            else if (strLineInfo == "ANNOTATION")
                            {
                                strLineInfo = "注记";
                            }

                            layerNames.Add(layerName);
                        }
                    }
                }
                else
                {
                    GUIUtil.ShowMessageDialog("VCT文件有误，不能导入！");
                    return null;
                }

                return layerNames;
            }
            catch (Exception e)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(e);
                return null;
            }
            finally
            {
                // The reader is closed on every path, including the early null returns.
                if (oReader != null)
                {
                    oReader.Close();
                }
            }
        }

        /// <summary>
        /// 添加子目录:采用DirectoryInfo和FileInfo.
        /// </summary>
        /// <param name="parentdirNode"></param>
        /// <param name="fileSysInfo"></param>
        private void AddChildsToValidDirNode(ValidDirNode parentdirNode, FileSystemInfo fileSysInfo)
        {

            // Mirrors one disk entry into the tree under parentdirNode and registers it by full
            // path; Dictionary.Add throws on a path that is already present. Folders recurse,
            // except a folder whose path ends with 1.矢量数据: there the check scheme is loaded and
            // the format-specific vector methods handle its contents instead of recursion.
            if (fileSysInfo is FileInfo)
            {
                // These generated files get no node and no map entry, so the later checks never
                // relabel them.
                if (fileSysInfo.Name.ToLower() == "thumbs.db" || fileSysInfo.Name.ToLower().EndsWith(".jgw") || fileSysInfo.Name.ToLower().EndsWith(".jgwx")
                    || fileSysInfo.Name.ToLower().EndsWith(".aux") || fileSysInfo.Name.ToLower().EndsWith(".aux.xml"))
                {
                    //外业数据中冗余的文件，系统自动生成的文件thumbs.db(数据库备份时产生)，需要删除
                    //外业数据中冗余的文件，系统自动生成的文件jgw,jgwx(影像切片后产生)，需要删除
                    //外业数据中冗余的文件，系统自动生成的文件aux,aux.xml(添加金字塔后产生)，需要删除
                    return;
                }

                ValidFileNode f = new ValidFileNode();
                f.Name = fileSysInfo.Name;
                f.FullPath = fileSysInfo.FullName;
                _dicValidFileSystem.Add(f.FullPath, f);
                parentdirNode.ChildNodes.Add(f);
            }
            else //如果是文件夹
            {
                ValidDirNode f = new ValidDirNode();
                f.Name = fileSysInfo.Name;
                f.FullPath = fileSysInfo.FullName;
                _dicValidFileSystem.Add(f.FullPath, f);
                parentdirNode.ChildNodes.Add(f);
                // Loading the scheme here also sets gwDataObject for CheckNodesValid and
                // _dataStruct for the required-layer lookup; both fields stay set for later calls.
                if (f.FullPath.EndsWith(@"1.矢量数据"))
                {
                    _inputDataType = Util.GetInputTypeFromPath(f.FullPath);
                    CheckScheme checkScheme = Util.LoadScheme(_inputDataType);
                    gwDataObject = checkScheme.CatalogDataObject;
                    _dataStruct = checkScheme.DataStruct;
                }
                // Shape input passes the folder itself to the layer check and then lists the
                // leftover entries; no recursion follows.
                if ((f.FullPath.EndsWith(@"1.矢量数据")) && _inputDataType == enumInputType.enumShapeFile)
                {
                    AddChildsToValidDirNodeVector(f, fileSysInfo as DirectoryInfo);
                    AddMoreFileChildsToValidDirNodeVector(f, fileSysInfo);
                    return;
                }
                else if ((f.FullPath.EndsWith(@"1.矢量数据")) && _inputDataType == enumInputType.enumMdbFile)
                {
                    DirectoryInfo dir = (DirectoryInfo)fileSysInfo;
                    FileSystemInfo[] files = dir.GetFileSystemInfos();

                    foreach (var childfile in files)
                    {
                        AddChildsToValidDirNodeVector(f, childfile);
                    }
                    // After every entry has been checked, the folder as a whole is checked for an
                    // absent MDB file.
                    AddChildsToValidDirNodeVectorCheckMiss(files, enumInputType.enumMdbFile, f);
                    return;
                    
                }
                else if ((f.FullPath.EndsWith(@"1.矢量数据")) && _inputDataType == enumInputType.enumVCTFile)
                {
                    DirectoryInfo dir = (DirectoryInfo)fileSysInfo;
                    FileSystemInfo[] files = dir.GetFileSystemInfos();

                    foreach (var childfile in files)
                    {
                        AddChildsToValidDirNodeVector(f, childfile);
                    }
                    AddChildsToValidDirNodeVectorCheckMiss(files, enumInputType.enumVCTFile, f);
                    return;
                }
                
                // An ordinary folder recurses into each of its entries.
                FileSystemInfo[] childfiles = (fileSysInfo as DirectoryInfo).GetFileSystemInfos();
                foreach (var childfile in childfiles)
                {
                    AddChildsToValidDirNode(f, childfile);
                }
            }
        }

        /// <summary>
        /// 添加扩展数据节点(固定的图层节点，类型为不匹配)
        /// </summary>
        /// <param name="parentdirNode"></param>
        private void AddExtendDataNode(ValidDirNode parentdirNode)
        {
            // Adds four fixed layer nodes marked NotMatch. They have no FullPath and are not
            // registered, so the checks never change them.
            ValidFileNode childFile = null;
            List<string> chldFolders = new List<string>() { "DLTB", "XZQ", "GHJBNTTZ", "TDLYZYTKZBB" };
            foreach (var chldFolder in chldFolders)
            {
                childFile = new ValidFileNode();
                childFile.VailidFileType = EnumVailidFileType.NotMatch;
                childFile.Name = chldFolder.ToString();
                parentdirNode.ChildNodes.Add(childFile);
            }
        }


        private bool CheckFileName(string modelName, string RealName)
        {
            // A modelName such as '0.省级数据库建设文档' has no * or #, so only that exact name matches;
            // its '.' is left as the regex wildcard for any single character.
            string expression = "^" + modelName.Replace("*", @"\d").Replace("#", ".*") + "$";

            string fileName = System.IO.Path.GetFileName(RealName);
            return Regex.IsMatch(fileName, expression, RegexOptions.IgnoreCase);
        }

        private void CheckNodesValid(string rootpath, GwDataObject gwDataObject)
        {
            //检测缺失
            DirectoryInfo dir = new DirectoryInfo(rootpath);
            // The miss check runs before the redundancy check; both walk the same data-object tree
            // from the county folder.
            CheckMiss(dir, gwDataObject);

            //检验冗余
            CheckRedundant(dir, gwDataObject);
        }

        /// <summary>
        /// 检查单层文件夹下的文件或文件夹是否有缺失
        /// </summary>
        /// <param name="fileSysInfo">文件夹</param>
        /// <param name="gwDataObjects">检测的数据对象层级</param>
        private void CheckMiss(FileSystemInfo fileSysInfo, GwDataObject gwDataObjects)
        {
            // Works level by level: for each child data object, the entries of this folder that
            // match it are collected. No match means a missing node; otherwise each matching
            // folder is checked against that object's own children. The try covers this whole
            // level, so an exception is logged and ends the rest of this level, while the callers
            // above carry on.
            try
            {
                List<FileSystemInfo> matchDirInfos = null;
                foreach (GwDataObject curDataObject in gwDataObjects.ChildObjects)
                {
                    // The 质检任务_XXX object and the children of the 1.矢量数据 object are skipped,
                    // because the format-specific methods have already judged the vector contents.
                    if (curDataObject.Name == "质检任务_XXX" || curDataObject.ParentObject.Name == "1.矢量数据")
                    {
                        continue;
                    }
                    //根据类型筛选符合条件的文件
                    matchDirInfos = GetMatchFileSysForMissCheck(curDataObject, fileSysInfo as DirectoryInfo);
                    if (matchDirInfos.Count == 0) //有缺失的文件
                    {
                        // Optional files are not reported, but folders are reported missing
                        // whether or not they are marked Necessary.
                        if ((curDataObject is DataFile) && !curDataObject.Necessary)
                        {
                            continue;
                        }
                        //缺失的文件或文件节点
                        ValidFileSystem file = null;
                        if (curDataObject is DataFile)
                        {
                            file = new ValidFileNode();
                        }
                        else
                        {
                            file = new ValidDirNode();
                        }

                        ValidDirNode curParentNode = null;
                        // The parent node is found by the folder's path; if the folder was never
                        // registered, the missing node is still stored in the map but not attached
                        // to the tree.
                        if (_dicValidFileSystem.ContainsKey(fileSysInfo.FullName))
                        {
                            curParentNode = _dicValidFileSystem[fileSysInfo.FullName] as ValidDirNode;
                            file.ParentNode = curParentNode;
                        }

                        file.VailidFileDesc = "缺失";
                        string fileExtention = string.Empty;
                        if (curDataObject is DataFile)
                        {
                            fileExtention = (curDataObject as DataFile).FileExtension;
                            if (curDataObject.DataNameRuler.CustomNameRuler != null)
                            {
                                // The name rule's text has '[测区号]' replaced by code+year and the
                                // extension appended, so '[测区号]DLTB' with '.shp' gives
                                // '1234562020DLTB.shp'; without a rule the data object's own name
                                // is used.
                                file.Name = curDataObject is DataFile ? (curDataObject.DataNameRuler.CustomNameRuler).ToString().Replace("[测区号]", _currentXZQDM + _dataYear) + fileExtention : curDataObject.Name + fileExtention;
                            }
                            else
                            {
                                file.Name = curDataObject.Name;
                            }

                            //shp的附属文件缺失时不计入缺失
                            string extTemp = Path.GetExtension(file.Name).ToLower();
                            // Missing files with a companion extension (.dbf, .prj, .sbn, .sbx,
                            // .shx) are not reported, so a shapefile set is reported through its
                            // entries with other extensions.
                            if (!NeglectNames.Contains(Path.GetFileName(file.Name).ToUpper()) && NotNeglectExNames.Contains(extTemp) && !NeglectExNames.Contains(file.Name.ToUpper()))
                            {
                                continue;
                            }

                            // Drops a .shp or .dbf extension so that the node reads as a layer
                            // name.
                            DoWhthShapFileMiss(file);

                        }
                        else
                        {
                            file.Name = curDataObject.Name;
                        }
                        file.VailidFileType = EnumVailidFileType.Miss;

                        if (curParentNode != null)
                        {
                            curParentNode.ChildNodes.Add(file);
                        }

                        // The map key uses the data object's name, not the display name built
                        // above, and an existing key is left untouched.
                        if (!_dicValidFileSystem.ContainsKey(fileSysInfo.FullName + "\\" + curDataObject.Name))
                        {
                            _dicValidFileSystem.Add(fileSysInfo.FullName + "\\" + curDataObject.Name, file);
                        }

                    }
                    else
                    {
                        // Only matched folders are descended into; a matched file needs nothing
                        // more for the miss check.
                        foreach (var fsObj in matchDirInfos)
                        {
                            if (fsObj is DirectoryInfo)
                            {
                                CheckMiss(fsObj, curDataObject);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

        }

        /// <summary>
        /// 根据数据对象，找到文件系统中满足此数据对象要求的文件
        /// </summary>
        /// <param name="conditionDataObj"></param>
        /// <param name="searchDirInfo"></param>
        private List<FileSystemInfo> GetMatchFileSysForMissCheck(GwDataObject conditionDataObj, DirectoryInfo searchDirInfo)
        {
            // Returns each entry directly in searchDirInfo (files and folders) that IsDataValidity
            // accepts for the data object; the list is empty when nothing matches.
            List<FileSystemInfo> matchFileSysInfo = new List<FileSystemInfo>();
            FileSystemInfo[] fileSysInfos = searchDirInfo.GetFileSystemInfos();
            foreach (var fsInfo in fileSysInfos)
            {
                if (IsDataValidity(fsInfo.FullName, conditionDataObj))
                {
                    matchFileSysInfo.Add(fsInfo);
                }
            }
            return matchFileSysInfo;
        }


        /// <summary>
        /// Labels the registered entries by walking the data-object tree. For each child object,
        /// entries that match it get a correct or name-error status and matching folders are
        /// searched recursively, while entries that don't match become 冗余 only if nothing has
        /// labelled them yet. Because every child object is tried, an entry labelled redundant in
        /// an early pass is relabelled when a later object matches it, and an entry already matched
        /// is not turned redundant later.
        /// </summary>
        private void CheckRedundant(FileSystemInfo fileSysInfo, GwDataObject gwDataObjects)
        {
            // The vector folder is skipped as well; its nodes already got their statuses in
            // AddChildsToValidDirNodeVector.
            if (fileSysInfo.Name == "质检任务_XXX" || fileSysInfo.Name == "1.矢量数据")
            {
                //暂时不检验质检任务下的文件，其下文件由多种质检工具产生，增加了检测复杂度.
                return;
            }

            List<FileSystemInfo> matchDirInfos = null;
            foreach (GwDataObject curDataObject in gwDataObjects.ChildObjects)
            {
                List<FileSystemInfo> noMatchDirInfos = new List<FileSystemInfo>();
                matchDirInfos = GetMatchFileSysForRedundantCheck(curDataObject, fileSysInfo as DirectoryInfo, out noMatchDirInfos);
                foreach (FileSystemInfo fileSys in matchDirInfos)
                {
                    if (fileSys is FileInfo && (fileSys.Name.ToLower() == "thumbs.db" || fileSys.Name.ToLower().EndsWith(".jgw") || fileSys.Name.ToLower().EndsWith(".jgwx")
                        || fileSys.Name.ToLower().EndsWith(".aux") || fileSys.Name.ToLower().EndsWith(".aux.xml")))
                    {
                        //外业数据中冗余的文件，系统自动生成的文件thumbs.db(数据库备份时产生)，需要删除
                        //外业数据中冗余的文件，系统自动生成的文件jgw,jgwx(影像切片后产生)，需要删除
                        //外业数据中冗余的文件，系统自动生成的文件aux,aux.xml(添加金字塔后产生)，需要删除
                        continue;
                    }
                    // Only registered entries are relabelled; an unregistered folder is still
                    // searched by the recursion below.
                    if (_dicValidFileSystem.ContainsKey(fileSys.FullName))
                    {
                        if (curDataObject is DataFile)
                        {
                            // Quality-report files (names containing 质量检查报告 or 质量检查结果记录) are
                            // marked correct without the prefix test.
                            if (!Path.GetFileNameWithoutExtension(fileSys.Name).Contains("质量检查报告") && !Path.GetFileNameWithoutExtension(fileSys.Name).Contains("质量检查结果记录"))
                            {
                                // Names shorter than ten characters keep whatever status they
                                // already had.
                                if (fileSys.Name.Length >= 10)
                                {
                                    // The first ten characters must equal code+year;
                                    // '1234562019xx.pdf' checked for year 2020 is marked 名称错误.
                                    if (fileSys.Name.Substring(0, 10) != _currentXZQDM + _dataYear)
                                    {
                                        ValidFileSystem file = _dicValidFileSystem[fileSys.FullName];
                                        file.VailidFileDesc = "名称错误";
                                        if (Path.GetDirectoryName(file.FullPath).EndsWith("1.矢量数据"))
                                        {
                                            file.VailidFileType = EnumVailidFileType.LayerNameError; ;
                                        }
                                        else
                                        {
                                            file.VailidFileType = EnumVailidFileType.FileNameError;
                                        }
                                    }
                                    else//正确的
                                    {
                                        // A correct prefix leaves the node typed Exist and
                                        // described 正确.
                                        ValidFileSystem file = _dicValidFileSystem[fileSys.FullName];
                                        file.VailidFileDesc = "正确";
                                        if (Path.GetDirectoryName(file.FullPath).EndsWith("1.矢量数据"))
                                        {
                                            file.VailidFileType = EnumVailidFileType.LayerNameError;
                                        }
                                        else
                                        {
                                            file.VailidFileType = EnumVailidFileType.FileNameError;
                                        }
                                        file.VailidFileType = EnumVailidFileType.Exist;
                                    }
                                }
                            }
                            else
                            {
                                {
                                    ValidFileSystem file = _dicValidFileSystem[fileSys.FullName];
                                    file.VailidFileDesc = "正确";
                                    file.Name = fileSys.Name;
                                    file.VailidFileType = EnumVailidFileType.Exist;
                                }
                            }
                        }
                        else
                        {
                            {
                                // Matched folders are always marked correct, and the display name
                                // is reset to the name on disk.
                                ValidFileSystem file = _dicValidFileSystem[fileSys.FullName];
                                file.VailidFileDesc = "正确";
                                file.Name = fileSys.Name;
                                file.VailidFileType = EnumVailidFileType.Exist;
                            }
                        }


                    }
                    //文件夹递归
                    if (fileSys is DirectoryInfo)
                    {
                        // Recursion follows any matching folder, registered or not, with the data
                        // object it matched.
                        CheckRedundant(fileSys, curDataObject);
                    }

                }

                //剩余的应该都是数据冗余的
                foreach (var fileSys in noMatchDirInfos)
                {
                    if (_dicValidFileSystem.ContainsKey(fileSys.FullName))
                    {
                        {
                            ValidFileSystem file = _dicValidFileSystem[fileSys.FullName];
                            // Only an entry that is still Unknown becomes redundant, so a status
                            // set earlier (by the vector checks or by a match with another data
                            // object) is kept.
                            if (file.VailidFileType == EnumVailidFileType.Unknown)
                            {
                                file.VailidFileDesc = "冗余";
                                if (Path.GetDirectoryName(file.FullPath).EndsWith("1.矢量数据"))
                                {
                                    file.Name = System.IO.Path.GetExtension(fileSys.Name).ToUpper() == ".SHP" || System.IO.Path.GetExtension(fileSys.Name).ToUpper() == ".DBF" ? System.IO.Path.GetFileNameWithoutExtension(fileSys.Name) : fileSys.Name;
                                }
                                else
                                {
                                    file.Name = fileSys.Name;
                                }

                                file.VailidFileType = EnumVailidFileType.More;
                            }
                        }
                    }
                }
            }
        }

        public void CheckIsLayer(string path)
        {
            string ssss = Path.GetExtension(path);
        }

        /// <summary>
        /// 根据数据对象，找到文件系统中满足此数据对象要求的文件
        /// </summary>
        /// <param name="conditionDataObj"></param>
        /// <param name="searchDirInfo"></param>
        /// <param name="outNotMatchedFileSystemInfos"></param>
        private List<FileSystemInfo> GetMatchFileSysForRedundantCheck(GwDataObject conditionDataObj, DirectoryInfo searchDirInfo, out List<FileSystemInfo> outNotMatchedFileSystemInfos)
        {
            // Splits the entries directly in searchDirInfo into those IsDataValidity accepts
            // (returned) and the rest (the out list); each entry lands in exactly one of the two
            // lists.
            List<FileSystemInfo> matchFileSysInfo = new List<FileSystemInfo>();
            outNotMatchedFileSystemInfos = new List<FileSystemInfo>();
            FileSystemInfo[] fileSysInfos = searchDirInfo.GetFileSystemInfos();
            foreach (var fsInfo in fileSysInfos)
            {
                if (IsDataValidity(fsInfo.FullName, conditionDataObj))
                {
                    matchFileSysInfo.Add(fsInfo);
                }
                else
                {
                    outNotMatchedFileSystemInfos.Add(fsInfo);
                }
            }
            return matchFileSysInfo;
        }

        /// <summary>
        /// Runs the file check for each top-level file and the folder check for each top-level
        /// subfolder of dir against curDataObject, then returns true.
        /// </summary>
        private bool CheckDataValidity(DirectoryInfo dir, GwDataObject curDataObject)
        {
            //取第一层级的文件和文件夹
            DirectoryInfo[] childDirs = dir.GetDirectories();                                   //文件夹
            FileInfo[] childFiles = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);         //文件
            string resultName = string.Empty;

            foreach (FileInfo f in childFiles)
            {
                CheckDataFileValidity(f, curDataObject, resultName);
            }

            //循环遍历每个文件夹，处理文件。
            foreach (DirectoryInfo d in childDirs)
            {
                CheckDataFolderValidity(d, curDataObject, resultName);
            }

            return true;
        }

        private void CheckDataFileValidity(FileInfo file, GwDataObject curDataObject, string resultName)
        {
            string relativeSubpath = file.FullName.Substring(file.FullName.IndexOf(_modelRootPath) + 1);
            IsDataValidity(file.FullName, curDataObject);
        }

        /// <summary>
        /// For each child object that is a DataFolder whose name matches this folder: if that
        /// object is a check object, the folder is tested against the parent object; otherwise each
        /// file is tested against the matched object. Subfolders are then walked with the matched
        /// object.
        /// </summary>
        private void CheckDataFolderValidity(DirectoryInfo dir, GwDataObject curDataObject, string resultName)
        {
            string dirName = dir.Name;
            DirectoryInfo[] childDirs = dir.GetDirectories();
            FileInfo[] childFiles = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);

            foreach (GwDataObject dataObj in curDataObject.ChildObjects)
            {
                //数据对象为文件夹类型且匹配名称
                if (dataObj.ObjectType == EnumObjectType.DataFolder && dataObj.IsMatchName(dirName))
                {
                    // resultName is passed by value, so this assignment reaches only the nested
                    // calls below, not the caller.
                    if (dataObj.Necessary && dataObj.ParentObject.ObjectType == EnumObjectType.DataPackage)
                    {
                        //处理省级建设文档文件夹里面的文件夹，文件夹里面只有"元数据"文件夹,
                        //元数据文件夹里面只要有一个满足条件的."元数据"文件夹可以通过检查
                        //这里只需要判断最外面的这个文件夹名称(省级成果报告文件夹需要出现)
                        resultName = dirName;
                    }

                    if (dataObj.IsCheckObject)
                    {
                        IsDataValidity(dir.FullName, curDataObject);
                    }
                    else
                    {
                        foreach (FileInfo f in childFiles)
                        {
                            CheckDataFileValidity(f, dataObj, resultName);
                        }
                    }
                    foreach (DirectoryInfo d in childDirs)
                    {
                        CheckDataFolderValidity(d, dataObj, resultName);
                    }
                }
            }
        }

        /// <summary>
        /// A DataFile compares the name without extension and the extension through IsMatchFile, a
        /// DataFolder compares the last path segment through IsMatchName, and any other object type
        /// gives false. The path is not checked for being a file or a folder, so a folder named
        /// like a file can match a DataFile.
        /// </summary>
        private bool IsDataValidity(string filePath, GwDataObject curDataObject)
        {
            string fileNamTemp = string.Empty;
            string fileExtTemp = string.Empty;
            bool isMatch = false;
            if (curDataObject is DataFile)//文件
            {
                fileNamTemp = System.IO.Path.GetFileNameWithoutExtension(filePath);
                fileExtTemp = System.IO.Path.GetExtension(filePath);
                if (curDataObject.IsMatchFile(fileNamTemp, fileExtTemp))
                {
                    isMatch = true;
                }
            }
            else if (curDataObject is DataFolder)//文件夹
            {
                fileNamTemp = new DirectoryInfo(filePath).Name;
                if (curDataObject.IsMatchName(fileNamTemp))
                {
                    isMatch = true;
                }
            }
            return isMatch;
        }

        /// <summary>
        /// 尝试是否可以成功打开mdb数据源
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsOpenMDBSuccess(string filePath)
        {
            // Creates an Access workspace factory from its COM ProgID and opens the file; any
            // exception, including an unregistered ProgID leading to a null type, gives false.
            bool isSuccess = false;
            IWorkspaceFactory pWSF = null;
            IWorkspace pWS = null;
            string filename = System.IO.Path.GetFileNameWithoutExtension(filePath);

            try
            {
                Type type = Type.GetTypeFromProgID("esriDataSourcesGDB.AccessWorkspaceFactory");
                pWSF = Activator.CreateInstance(type) as IWorkspaceFactory;
                pWS = pWSF.OpenFromFile(filePath, 0);

                if (pWS != null)
                {
                    isSuccess = true;
                }
            }
            catch
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 尝试是否可以成功打开grid数据源
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsOpenRasterSuccess(string filePath)
        {
            // Opens the file through RasterDataSource and returns true when a raster dataset comes
            // back. Exceptions give false, and the finally block releases the COM references
            // whether or not the open worked.
            bool isSuccess = false;
            IWorkspace pWS = null;
            IRasterDataset pRD = null;
            string filename = System.IO.Path.GetFileNameWithoutExtension(filePath);

            try
            {
                RasterDataSource raster = new RasterDataSource();
                raster.DataFileName = filePath;
                pRD = raster.GetRasterDataset();

                if (pRD != null)
                {
                    isSuccess = true;
                }
            }
            catch
            {
                isSuccess = false;
            }
            finally
            {
                //释放资源                
                CommonUtil.ReleaseComObject(pRD);
                CommonUtil.ReleaseComObject(pWS);
            }
            return isSuccess;
        }

        private void DoWhthShapFileMiss(ValidFileSystem node)
        {
            // The two tests run in sequence, so 'A.dbf.shp' loses both extensions and becomes 'A';
            // names with other extensions are left as they are.
            if (System.IO.Path.GetExtension(node.Name).ToUpper() == ".SHP")
            {
                node.Name = System.IO.Path.GetFileNameWithoutExtension(node.Name);
            }
            if (System.IO.Path.GetExtension(node.Name).ToUpper() == ".DBF")
            {
                node.Name = System.IO.Path.GetFileNameWithoutExtension(node.Name);
            }
        }


    }
}
