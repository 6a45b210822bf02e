/*
 * Builds a tree of ValidDirNode and ValidFileNode objects that mirrors a delivered basic-farmland
 * data folder and marks each expected or found entry as correct, missing, redundant or misnamed.
 * CreateFileTree stores its arguments in fields and calls CreateRootValidFileSystemTree, which
 * checks the root name, the provincial document folder, the six-digit city folders and their
 * county folders. In a checkData tree, each county folder is then mirrored recursively by
 * AddChildsToValidDirNode, with the "1.矢量数据" folder handled per input type (shapefile, mdb or
 * VCT). After that, CheckNodesValid compares the folder with the GwDataObject template through
 * CheckMiss and CheckRedundant. All passes share _dicValidFileSystem, a full-path-to-node index,
 * and read _currentXZQDM plus _dataYear as the expected name prefix, so the mirroring pass must
 * run before the template passes for the same county.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Core.Public.util;
using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.MIS.Utility.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 数据结构合法性
    /// </summary>
    class DataStructureValidity
    {
        /// <summary>
        /// Set by CreateFileTree; the folder name at this path must match the root-name pattern in
        /// CreateRootValidFileSystemTree, or nothing below it is examined.
        /// </summary>
        private string _modelRootPath = string.Empty;//模板活数据根目录－－这里是基本农田
        /// <summary>
        /// Consulted only in CheckMiss's skip rule, where it is compared against the whole
        /// upper-cased name of a missing template file.
        /// </summary>
        private List<string> NeglectExNames = new List<string>() { ".shp" };//忽略扩展名列表 
        //SHP文件的扩展名的后面都接着不能忽略的.shp
        private List<string> NotNeglectExNames = new List<string>() { ".dbf", ".prj", ".sbn", ".sbx", ".shp.xml", ".shx" };//必须检查存在性的扩展名
        /// <summary>
        /// The complete shapefile component set, .shp included;
        /// AddMoreFileChildsToValidDirNodeVector reports every file in a vector folder whose
        /// extension is not in this list as redundant.
        /// </summary>
        private List<string> NotNeglectExNames2 = new List<string>() { ".shp", ".dbf", ".prj", ".sbn", ".sbx", ".shp.xml", ".shx" };//必须检查存在性的扩展名
        /// <summary>
        /// Names that exempt a missing template file from CheckMiss's companion-extension skip;
        /// compared with the upper-cased file name, extension included.
        /// </summary>
        private List<string> NeglectNames = new List<string> { "JBNTBHPKZR", "JBNTBHTBZL", "JBNTBHTBZR" };//忽略名称列表 
        /// <summary>
        /// Index from full path to tree node, filled while the tree is built and read by CheckMiss
        /// and CheckRedundant to find and update the node for a disk entry. Vector layers and
        /// missing entries get synthetic paths (a container path plus "\" plus a name) as keys.
        /// Dictionary.Add throws on a repeated key, which is why most inserts check ContainsKey
        /// first.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, ValidFileSystem> _dicValidFileSystem;
        /// <summary>
        /// Template root handed to CheckNodesValid for each county folder.
        /// </summary>
        private Valralia.ADF.GIS.CheckerCore.GwDataObject gwDataObject;
        /// <summary>
        /// Only EnumTreeType.checkData produces the full tree with document, redundant and vector
        /// nodes; any other value adds only the extended-data placeholders under county folders.
        /// </summary>
        private EnumTreeType _treeType;
        /// <summary>
        /// Overwritten for each county folder as it is reached in CreateRootValidFileSystemTree, so
        /// the vector checks, CheckMiss and CheckRedundant that read it must run before the next
        /// county replaces it.
        /// </summary>
        private string _currentXZQDM = string.Empty;
        /// <summary>
        /// Appended to the county code to form the expected name prefix; for example, code "130102"
        /// and year "2020" give "1301022020", so the expected mdb is "1301022020sde.mdb".
        /// </summary>
        private string _dataYear = string.Empty;
        /// <summary>
        /// Passed to SysLayerNames.GetNecessaryLayerNamesByDataSturctor to get the required layer
        /// names, which are looked up by upper-cased name.
        /// </summary>
        private Valralia.ADF.GIS.CheckerCore.CheckDataStruct _dataStruct;
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> _shpFileDic;
        /// <summary>
        /// Decides how a "1.矢量数据" folder is expanded in AddChildsToValidDirNode and which branch
        /// AddChildsToValidDirNodeVector takes.
        /// </summary>
        private Valralia.ADF.GIS.CheckerCore.enumInputType _inputDataType;

        /// <summary>
        /// Entry point that resets the shared index and stores every argument in fields before
        /// building. CreateRootValidFileSystemTree depends on those fields and calls Clear on
        /// _dicValidFileSystem, so calling it before this method throws a NullReferenceException.
        /// </summary>
        public ValidDirNode CreateFileTree(string rootpath, GwDataObject dataObject, CheckDataStruct dataStruct, string year, EnumTreeType treetype, enumInputType inputDataType)
        {
            _shpFileDic = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
            _treeType = treetype;
            this._dataYear = year;
            _dicValidFileSystem = new System.Collections.Generic.Dictionary<string, ValidFileSystem>();
            _modelRootPath = rootpath;
            gwDataObject = dataObject;
            _inputDataType = inputDataType;
            _dataStruct = dataStruct;
            ValidDirNode root = CreateRootValidFileSystemTree();
            return root;
        }

        #region 数据目录树
        /*
         * 一、根目录一律用ValidDirNode

二、6位行政区划码
全部经过ToUpper转换为大写字母；

三、命名规则
1、根目录怎名称首先要以6位行政区划码开头，忽略大小写和忽略其后任何字符；

2、基本农田命名中的6位行政区划码首先要以根目录匹配，包括忽略大小写；

四、冗余
1、根目录下除“#省级数据库建设文档”、忽略大小写的6位行政区划码开头文件夹外全部规定为冗余；
2、基本农田下的县级除需要忽略大小写的6位行政区划码开头且完全匹配根目录6位行政区划码的，其他文件夹都规定为冗余；
3、忽略大小写的6位行政区划码开头文件夹内除用户自定义文件外，全部为冗余；

五、缺失
1、根目录下必须有“#省级数据库建设文档”、忽略大小写的6位行政区划码开头文件夹；
2、基本农田下必须存在县级文件夹；

        */
        /// <summary>
        /// 创建基本农田规范的目录树结构
        /// </summary>
        /// <returns></returns>
        public ValidDirNode CreateRootValidFileSystemTree()
        {
            // Emptying the index keeps a rebuild from hitting duplicate-key exceptions at the
            // unguarded Add calls for county folders and mirrored entries.
            _dicValidFileSystem.Clear();

            //---------------------------------------------------------
            //在此写创建数据检查树生成方法

            //请保持下面根结点生成不做改动，其他地方可以修改
            ValidDirNode root = new ValidDirNode();
            // The root node is the only node with a null ParentNode; every other node is attached
            // beneath it.
            root.FullPath = this._modelRootPath;
            // GetFileNameWithoutExtension drops anything after the last dot, so a root folder
            // whose name contains a dot is tested by its shortened name.
            root.Name = Path.GetFileNameWithoutExtension(this._modelRootPath);
            root.ParentNode = null;
            //临时参数
            string xzqdm = string.Empty;
            string xzqdm2 = string.Empty;
            string xzqmc = string.Empty;
            string pc = string.Empty;
            // The name must be six digits, optional CJK characters, "第", two digits and then the
            // fixed suffix. An example is "130100某市第01批基本农田数据库电子成果数据". If the name does not match,
            // the root is returned with no children and nothing beneath it is checked.
            if (!Regex.IsMatch(root.Name, @"^\d{6}[\u4e00-\u9fa5]*第\d{2}批基本农田数据库电子成果数据$"))
            {
                root.VailidFileType = EnumVailidFileType.FloderNameError;
                root.VailidFileDesc = "根目录名错误";
                return root;
            }
            else
            {
                // Root code and batch number are reused to judge and to name the document files.
                // For "130100…第01批…", xzqdm is "130100" and pc is "01", where pc is the two
                // characters after the first "第".
                xzqdm = root.Name.ToUpper().Substring(0, 6);
                pc = root.Name.Substring(root.Name.IndexOf("第") + 1, 2);
                root.VailidFileType = EnumVailidFileType.Exist;
                root.VailidFileDesc = "正确";
            }

            //------------------“#省级数据库建设文档”及其子文件-----------------------
            string[] dbjsdocs = Directory.GetDirectories(this._modelRootPath, "0.省级数据库建设文档");
            // The folder list above is read in every mode, but the document folder and its files
            // become nodes only in a checkData tree.
            if (_treeType == EnumTreeType.checkData)
            {
                // If the folder is absent, the node has a Name but no FullPath and is never
                // registered in _dicValidFileSystem.
                ValidDirNode dbjsDocNode = new ValidDirNode();
                dbjsDocNode.ParentNode = root;
                dbjsDocNode.Name = "0.省级数据库建设文档";
                if (dbjsdocs.Length == 0)
                {
                    dbjsDocNode.VailidFileDesc = "缺失";
                    dbjsDocNode.VailidFileType = EnumVailidFileType.Miss;
                    root.ChildNodes.Add(dbjsDocNode);
                }
                else
                {
                    // Only the first directory returned is used as the document folder.
                    dbjsDocNode.FullPath = dbjsdocs[0];
                    dbjsDocNode.Name = Path.GetFileName(dbjsdocs[0]);
                    dbjsDocNode.VailidFileDesc = "正确";
                    dbjsDocNode.VailidFileType = EnumVailidFileType.Exist;
                    root.ChildNodes.Add(dbjsDocNode);

                    //生成“#省级数据库建设文档”下的数据库建设报告等的文件节点
                    List<string> fileFilters = new List<string>() {
                        "??????第??批基本农田数据库汇交资料清单.pdf",
                        "??????第??批基本农田数据库建设成果报告.pdf",
                        "??????第??批基本农田数据库预检报告.pdf"
                    };
                    //添加存在的3个文件到结点下
                    foreach (string filter in fileFilters)
                    {
                        // Each wildcard pattern stands for one of the three required reports; the
                        // ? marks let files with any code or batch be found so they can be judged
                        // below.
                        string[] docfiles = Directory.GetFiles(dbjsdocs[0], filter);
                        if (docfiles.Length == 0)//缺失的三个文件
                        {
                            ValidFileNode dbjsFileNode = new ValidFileNode();
                            dbjsFileNode.ParentNode = dbjsDocNode;
                            // The six-mark run is replaced before the two-mark run; in the other
                            // order the six marks would become three batch copies. With xzqdm
                            // "130100" and pc "01", the first pattern gives
                            // "130100第01批基本农田数据库汇交资料清单.pdf".
                            dbjsFileNode.Name = filter.Replace("??????", xzqdm).Replace("??", pc);
                            dbjsFileNode.VailidFileDesc = "缺失";
                            dbjsFileNode.VailidFileType = EnumVailidFileType.Miss;
                            dbjsDocNode.ChildNodes.Add(dbjsFileNode);
                        }
                        else//存在的文件情况，同一类型可能存在多个文件，所以用循环逐一添加冗余文件结点
                        {
                            // More than one file can match a pattern, so each gets its own node
                            // and is judged on its own.
                            foreach (string docfile in docfiles)
                            {
                                ValidFileNode dbjsFileNode = new ValidFileNode();
                                dbjsFileNode.ParentNode = dbjsDocNode;
                                dbjsFileNode.FullPath = docfile;
                                dbjsFileNode.Name = Path.GetFileName(docfile);
                                // A file is correct only when its first six characters equal the
                                // root code and the two characters after its first "第" equal the
                                // root batch. For example, "130200第01批…" under root code "130100"
                                // is marked 名称错误.
                                if (dbjsFileNode.Name.Substring(0, 6) == xzqdm
                                    && dbjsFileNode.Name.Substring(dbjsFileNode.Name.IndexOf("第") + 1, 2) == pc)
                                {
                                    dbjsFileNode.VailidFileDesc = "正确";
                                    dbjsFileNode.VailidFileType = EnumVailidFileType.Exist;
                                }
                                else
                                {
                                    dbjsFileNode.VailidFileDesc = "名称错误";
                                    dbjsFileNode.VailidFileType = EnumVailidFileType.FileNameError;
                                }
                                dbjsDocNode.ChildNodes.Add(dbjsFileNode);
                            }
                        }
                    }

                    //生成“#省级数据库建设文档”下的数据库冗余文件节点

                    System.IO.DirectoryInfo dinfo = new System.IO.DirectoryInfo(dbjsdocs[0]);
                    // A second scan of the document folder adds whatever the three report patterns
                    // do not cover. Each subfolder is redundant. Each file is redundant unless its
                    // whole name fits one of the strict report regexes; those regexes check only
                    // the digit shape, not the root code, so misnamed reports already judged above
                    // are not repeated here.
                    System.IO.FileSystemInfo[] fsinfos = dinfo.GetFileSystemInfos();
                    foreach (FileSystemInfo fsinfo in fsinfos)
                    {
                        if (fsinfo is FileInfo)
                        {
                            if (!Regex.IsMatch(fsinfo.Name, @"^\d{6}第\d{2}批基本农田数据库汇交资料清单\.pdf$")
                                && !Regex.IsMatch(fsinfo.Name, @"^\d{6}第\d{2}批基本农田数据库建设成果报告\.pdf$")
                                && !Regex.IsMatch(fsinfo.Name, @"^\d{6}第\d{2}批基本农田数据库预检报告\.pdf$"))
                            {
                                ValidFileNode dbjsFileNode = new ValidFileNode();
                                dbjsFileNode.Name = fsinfo.Name;
                                dbjsFileNode.ParentNode = dbjsDocNode;
                                dbjsFileNode.VailidFileDesc = "冗余";
                                dbjsFileNode.VailidFileType = EnumVailidFileType.More;
                                dbjsDocNode.ChildNodes.Add(dbjsFileNode);
                            }
                        }
                        else
                        {
                            ValidDirNode dbjsDirNode = new ValidDirNode();
                            dbjsDirNode.Name = fsinfo.Name;
                            dbjsDirNode.ParentNode = dbjsDocNode;
                            dbjsDirNode.VailidFileDesc = "冗余";
                            dbjsDirNode.VailidFileType = EnumVailidFileType.More;
                            dbjsDocNode.ChildNodes.Add(dbjsDirNode);
                        }
                    }
                }
            }

            //-----------------------------------------------------------------------
            dbjsdocs = Directory.GetDirectories(this._modelRootPath);
            // Every root subfolder whose name starts with six digits is treated as a city folder,
            // in every tree type; the name is judged below rather than filtered here.
            List<string> cityPaths = new List<string>();
            foreach (string dirPath in dbjsdocs)
            {
                if (Regex.IsMatch(Path.GetFileNameWithoutExtension(dirPath), @"^\d{6}.*$"))
                {
                    cityPaths.Add(dirPath);
                }
            }
            // With no city folder at all, a "*市" placeholder is added as missing so the absence
            // shows in the tree.
            if (cityPaths.Count == 0)
            {
                ValidDirNode xzqdmNode2 = new ValidDirNode();
                xzqdmNode2.ParentNode = root;
                xzqdmNode2.VailidFileDesc = "缺失";
                xzqdmNode2.VailidFileType = EnumVailidFileType.Miss;
                xzqdmNode2.Name = "*市";
                root.ChildNodes.Add(xzqdmNode2);
            }
            else
            {
                foreach (string cityPath in cityPaths)
                {
                    ValidDirNode xzqdmNode = new ValidDirNode();
                    xzqdmNode.ParentNode = root;
                    xzqdmNode.FullPath = cityPath;
                    xzqdmNode.Name = Path.GetFileName(cityPath);
                    // The city's six-digit code is kept in xzqdm2 for the county check further
                    // down.
                    xzqdm2 = xzqdmNode.Name.Substring(0, 6);
                    // A city folder is correct when its first two digits equal the root's and
                    // digits five and six are "00". With root "130000…", "130100…" passes, while
                    // "130102…" or "140100…" is marked 名称错误. Either way, the folder is still added
                    // and its contents are processed.
                    if (xzqdmNode.Name.Substring(0, 2) == xzqdm.Substring(0, 2)
                        && xzqdmNode.Name.Substring(4, 2) == "00")
                    {
                        xzqdmNode.VailidFileType = EnumVailidFileType.Exist;
                        xzqdmNode.VailidFileDesc = "正确";
                    }
                    else
                    {
                        xzqdmNode.VailidFileType = EnumVailidFileType.FloderNameError;
                        xzqdmNode.VailidFileDesc = "名称错误";
                    }
                    root.ChildNodes.Add(xzqdmNode);

                    // Direct subfolders of the city are the county candidates; a city with none
                    // gets a "*县" missing placeholder.
                    string[] xjdatas = Directory.GetDirectories(cityPath);
                    if (xjdatas.Length == 0)
                    {
                        ValidDirNode xzqdmNode1 = new ValidDirNode();
                        xzqdmNode1.ParentNode = xzqdmNode;
                        xzqdmNode1.VailidFileDesc = "缺失";
                        xzqdmNode1.Name = "*县";
                        xzqdmNode1.VailidFileType = EnumVailidFileType.Miss;
                        xzqdmNode.ChildNodes.Add(xzqdmNode1);
                    }
                    else
                    {
                        //这里循环遍历“市级代码下的子目录”中符合检查模型要求的市级代码下的子目录
                        foreach (string xjdata in xjdatas)
                        {
                            // The name used for matching also comes from
                            // GetFileNameWithoutExtension, so anything after a dot in a county
                            // folder name is ignored.
                            string dataname = Path.GetFileNameWithoutExtension(xjdata);

                            // Only folders accepted by CommonUtil.Match_XJ_XZQDM_From_FloderName
                            // become county nodes. In a checkData tree, the others are listed as
                            // redundant and not descended into; in other trees they are dropped.
                            if (CommonUtil.Match_XJ_XZQDM_From_FloderName(dataname))
                            {
                                // This assignment makes the folder the current county for every
                                // later check until the next county folder replaces it.
                                this._currentXZQDM = CommonUtil.Get_XJ_XZQDM_From_FloderName(dataname);
                                ValidDirNode xzqdmNode1 = new ValidDirNode();
                                xzqdmNode1.ParentNode = xzqdmNode;
                                xzqdmNode1.Name = dataname;
                                // A county belongs to its city when its first four characters
                                // equal the city's first four; county "130102" under city "130100"
                                // matches on "1301". FullPath is set in both branches so the node
                                // can be registered.
                                if (this._currentXZQDM.Substring(0, 4) == xzqdm2.Substring(0, 4))
                                {
                                    xzqdmNode1.VailidFileDesc = "正确";
                                    xzqdmNode1.VailidFileType = EnumVailidFileType.Exist;
                                    xzqdmNode1.FullPath = xjdata;
                                }
                                else
                                {
                                    xzqdmNode1.VailidFileDesc = "名称错误";
                                    xzqdmNode1.VailidFileType = EnumVailidFileType.FloderNameError;
                                    xzqdmNode1.FullPath = xjdata;
                                }
                                xzqdmNode.ChildNodes.Add(xzqdmNode1);
                                // CheckMiss finds the parent for missing entries through this key,
                                // so the county must be registered before CheckNodesValid runs.
                                // This Add is unguarded and throws if the same path is added
                                // twice.
                                _dicValidFileSystem.Add(xzqdmNode1.FullPath, xzqdmNode1);

                                //--遍历县级下的矢量数据、非矢量数据--
                                System.IO.DirectoryInfo dinfo = new System.IO.DirectoryInfo(xjdata);
                                if (this._treeType == EnumTreeType.checkData)//只有在“数据接口合法性检查树”中才生成
                                {
                                    // Every file and folder in the county is mirrored recursively
                                    // first; the template checks below can only update or attach
                                    // to nodes that are already in the index.
                                    System.IO.FileSystemInfo[] fsinfos = dinfo.GetFileSystemInfos();
                                    foreach (FileSystemInfo fsinfo in fsinfos)
                                    {
                                        this.AddChildsToValidDirNode(xzqdmNode1, fsinfo);
                                    }
                                    // Runs after the mirroring loop so CheckMiss can attach
                                    // missing nodes to the registered county node and
                                    // CheckRedundant can update the mirrored nodes by path.
                                    this.CheckNodesValid(dinfo.FullName, gwDataObject);//递归判断各级目录及文件是否正确

                                }
                                else
                                {
                                    // A non-check tree gets only the fixed extended-data
                                    // placeholders under each county.
                                    this.AddExtendDataNode(xzqdmNode1);
                                }
                            }
                            else
                            {
                                if (this._treeType == EnumTreeType.checkData)//只有在“数据接口合法性检查树”中才生成
                                {
                                    // A subfolder without a county code becomes a single redundant
                                    // node; its contents are not examined.
                                    ValidDirNode fileNode = new ValidDirNode();
                                    fileNode.ParentNode = xzqdmNode;
                                    fileNode.VailidFileDesc = "冗余";
                                    fileNode.Name = dataname;
                                    fileNode.VailidFileType = EnumVailidFileType.More;
                                    fileNode.FullPath = xjdata;
                                    xzqdmNode.ChildNodes.Add(fileNode);
                                }
                            }
                        }
                    }

                    //市级根目录下的文件
                    string[] docfiles1 = Directory.GetFiles(cityPath);
                    // Files lying directly in a city folder are always redundant, and only a
                    // checkData tree lists them.
                    foreach (string file in docfiles1)
                    {
                        if (this._treeType == EnumTreeType.checkData)
                        {
                            ValidFileNode fileNode = new ValidFileNode();
                            fileNode.ParentNode = xzqdmNode;
                            fileNode.VailidFileDesc = "冗余";
                            fileNode.Name = Path.GetFileName(file);
                            fileNode.VailidFileType = EnumVailidFileType.More;
                            xzqdmNode.ChildNodes.Add(fileNode);
                        }
                    }
                }
            }

            //根目录意外的其他文件和文件夹
            DirectoryInfo dinfo2 = new System.IO.DirectoryInfo(this._modelRootPath);
            // Final sweep of the root: every file is redundant, and folders are judged by name.
            // Because of this sweep, extra folders show up even when they were skipped by the city
            // scan.
            System.IO.FileSystemInfo[] fsinfos2 = dinfo2.GetFileSystemInfos();
            foreach (FileSystemInfo fsinfo in fsinfos2)
            {
                if (fsinfo is FileInfo)
                {
                    if (this._treeType == EnumTreeType.checkData)
                    {
                        ValidFileNode fileNode = new ValidFileNode();
                        fileNode.Name = fsinfo.Name;
                        fileNode.ParentNode = root;
                        fileNode.VailidFileDesc = "冗余";
                        fileNode.VailidFileType = EnumVailidFileType.More;
                        root.ChildNodes.Add(fileNode);
                    }

                    // Files are finished here so they never reach the folder-name test below.
                    continue;
                }
                // A folder is kept only if it is the document folder or six digits followed by at
                // least one CJK character. For example, "130100某市" is kept, while "130100_a" or
                // "备份" is marked redundant.
                if (!CheckFileName("0.省级数据库建设文档", fsinfo.Name)
                    && !CheckFileName("******#", fsinfo.Name)
                    && this._treeType == EnumTreeType.checkData)
                {
                    ValidDirNode xzqdmNode = new ValidDirNode();
                    xzqdmNode.Name = fsinfo.Name;
                    xzqdmNode.ParentNode = root;
                    xzqdmNode.VailidFileDesc = "冗余";
                    xzqdmNode.VailidFileType = EnumVailidFileType.More;
                    //一个目录下，可以填加任意情数的文件夹和文件
                    root.ChildNodes.Add(xzqdmNode);
                }
            }

            //创建设计文档的规范目录树------------------结束#########################################################

            return root;
        }
        /// <summary>
        /// After each entry of an mdb or VCT vector folder has been classified, this adds a missing
        /// node when the single expected database file is absent. The expected name is "&lt;county
        /// code&gt;&lt;year&gt;sde.mdb" or "&lt;county code&gt;&lt;year&gt;.vct", compared against
        /// each entry's lower-cased, trimmed name. For example, county "130102" with year "2020"
        /// needs "1301022020sde.mdb". A found file is already in the tree from
        /// AddChildsToValidDirNodeVector, so nothing is added for it here.
        /// </summary>
        private void AddChildsToValidDirNodeVectorCheckMiss(FileSystemInfo[] files, enumInputType inputType, ValidDirNode parentdirNode)
        {
            bool hasthisfilename = false;
            string fileName = string.Empty;
            string tempfilename = string.Empty;
            //遍历找10位行政区划码开头的，mdb或vct的文件
            string tempXzqdmyear = (this._currentXZQDM + this._dataYear);
            // For shapefile input no name is searched for, because shapefile layers are judged
            // inside AddChildsToValidDirNodeVector.
            switch (inputType)
            {
                case enumInputType.enumMdbFile:
                    fileName = string.Format("{0}sde.mdb", tempXzqdmyear);
                    foreach (FileSystemInfo file in files)
                    {
                        tempfilename = Path.GetFileName(file.FullName);
                        if (tempfilename.ToLower().Trim() == string.Format("{0}sde.mdb", tempXzqdmyear))
                        {
                            string tempFileDir = Path.GetDirectoryName(file.FullName);
                            hasthisfilename = true;
                            break;
                        }
                    }
                    break;
                case enumInputType.enumVCTFile:
                    foreach (FileSystemInfo file in files)
                    {
                        tempfilename = Path.GetFileName(file.FullName);
                        if (tempfilename.ToLower().Trim() == string.Format("{0}.vct", tempXzqdmyear))
                        {
                            fileName = string.Format("{0}.vct", tempXzqdmyear);
                            string tempFileDir = Path.GetDirectoryName(file.FullName);
                            hasthisfilename = true;
                            break;
                        }
                    }
                    break;
                case enumInputType.enumShapeFile:
                    //跳过if，进入到调用readshapefilenames方法里面去检查
                    break;
                default:
                    break;
            }
            //如果没找到缺失的模板文件名是什么呢
            if (!hasthisfilename)
            {
                //缺失的文件结点
                ValidFileNode validFileNode = new ValidFileNode();
                validFileNode.Name = fileName;
                // The missing file gets a path built from the folder path, so it can be looked up
                // like a real entry.
                validFileNode.FullPath = parentdirNode.FullPath + "\\" + fileName;
                validFileNode.VailidFileType = EnumVailidFileType.Miss;
                // The guard keeps a second pass over the same folder from throwing on a key that
                // is already registered.
                if (!this._dicValidFileSystem.ContainsKey(validFileNode.FullPath))
                {
                    this._dicValidFileSystem.Add(validFileNode.FullPath, validFileNode);
                }
                parentdirNode.ChildNodes.Add(validFileNode);
            }
        }
        /// <summary>
        /// Classifies one entry of a "1.矢量数据" folder according to _inputDataType. For mdb and VCT
        /// it is called once per entry and judges the container's name, then opens or parses it to
        /// compare its layers with the required layer list. For shapefiles it is called once with
        /// the folder itself, opened as a workspace. Every node it creates is also registered in
        /// _dicValidFileSystem under a real or synthetic path, guarded against duplicates.
        /// </summary>
        private void AddChildsToValidDirNodeVector(ValidDirNode parentdirNode, System.IO.FileSystemInfo fileSysInfo)
        {
            // Expected prefix for this county, for example "1301022020"; container names and layer
            // names are compared against it.
            string currentTemplateXzqdmyear = this._currentXZQDM + this._dataYear;
            switch (this._inputDataType)
            {
                case enumInputType.enumMdbFile:
                    {
                        // In the name test below, && binds tighter than ||, so the "66" prefix
                        // applies only to the thirteen-digit form; ten digits followed by
                        // "sde.mdb" pass on their own, ignoring case. Entries that fail become
                        // redundant and processing stops.
                        ValidFileNode fileNode = null;
                        //gdb数据库,要求数据库文件名必须为10位行政区划码开头（匹配时忽略大小写）
                        if (Regex.IsMatch(Path.GetFileName(fileSysInfo.FullName), @"^\d{10}sde.mdb$", RegexOptions.IgnoreCase)
                            || Regex.IsMatch(Path.GetFileName(fileSysInfo.FullName), @"^\d{13}sde.mdb$", RegexOptions.IgnoreCase) && Path.GetFileName(fileSysInfo.FullName).StartsWith("66"))
                        {
                            //gdb的名称和年限处理
                            string gdbfilename = currentTemplateXzqdmyear + "sde";
                            ValidFileNode tempnode = null;
                            // A database whose name equals the expected prefix plus "sde"
                            // (ignoring case) is Exist; any other name of the accepted shape, such
                            // as "1301022019sde.mdb" in year 2020, is LayerNameError. Both are
                            // still opened below.
                            if (gdbfilename.ToUpper() == Path.GetFileNameWithoutExtension(fileSysInfo.FullName).ToUpper())
                            {
                                tempnode = new ValidFileNode();
                                tempnode.Name = fileSysInfo.Name;
                                tempnode.FullPath = fileSysInfo.FullName;
                                tempnode.VailidFileType = EnumVailidFileType.Exist;
                                if (!_dicValidFileSystem.ContainsKey(tempnode.FullPath))
                                {
                                    this._dicValidFileSystem.Add(tempnode.FullPath, tempnode);
                                }
                                parentdirNode.ChildNodes.Add(tempnode);
                            }
                            else
                            {
                                tempnode = new ValidFileNode();
                                tempnode.Name = fileSysInfo.Name;
                                tempnode.FullPath = fileSysInfo.FullName;
                                tempnode.VailidFileType = EnumVailidFileType.LayerNameError;
                                if (!_dicValidFileSystem.ContainsKey(tempnode.FullPath))
                                {
                                    this._dicValidFileSystem.Add(tempnode.FullPath, tempnode);
                                }
                                parentdirNode.ChildNodes.Add(tempnode);
                            }

                            //文件名合乎规则，检查里面子文件的合法性
                            if ((tempnode.VailidFileType == EnumVailidFileType.Exist || tempnode.VailidFileType == EnumVailidFileType.LayerNameError)
                                && File.Exists(fileSysInfo.FullName))
                            {
                                //打开gdb
                                IWorkspace gdbworkspace
                                    = CommonUtil.OpenPersonalGDBWorkspace(fileSysInfo.FullName);

                                // If CommonUtil cannot open the personal geodatabase, only the
                                // file node remains and no layer nodes are added.
                                if (gdbworkspace != null)
                                {
                                    // Dataset names are upper-cased into datasetnames, so the
                                    // missing-layer check below is case-insensitive.
                                    List<IDatasetName> datasets = SystemUtilitily.GetAllFeatClassAndTables(gdbworkspace);
                                    List<string> datasetnames = new List<string>();
                                    foreach (IDatasetName dataset in datasets)
                                    {
                                        datasetnames.Add(dataset.Name.ToUpper());
                                    }

                                    //获取所有的10张图层名字
                                    System.Collections.Generic.Dictionary<string, string>
                                        layernames = SysLayerNames.GetNecessaryLayerNamesByDataSturctor(this._dataStruct);

                                    //先检测必须存在的矢量图层名称,并添加到validvilsystems树
                                    foreach (IDatasetName dataset in datasets)
                                    {
                                        // A dataset whose upper-cased name is a required layer is
                                        // Exist; any other dataset is More, except names
                                        // containing JBNTBHTBZL or JBNTBHTBZR, which are left out
                                        // of the tree. Layer paths are synthetic: the workspace
                                        // path plus "\" plus the dataset name.
                                        if (layernames.ContainsKey(dataset.Name.ToUpper()))
                                        {
                                            fileNode = new ValidFileNode();
                                            fileNode.Name = dataset.Name;
                                            fileNode.FullPath = gdbworkspace.PathName + "\\" + dataset.Name;
                                            fileNode.VailidFileType = EnumVailidFileType.Exist;
                                            if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                            {
                                                this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                            }
                                            parentdirNode.ChildNodes.Add(fileNode);
                                        }
                                        else
                                        {
                                            //*JBNTBHTBZL**JBN**JBNTBHTBZR*的模型检查暂时屏蔽，因为模型不需要做。
                                            if (!dataset.Name.ToUpper().Contains("JBNTBHTBZL")
                                                && !dataset.Name.ToUpper().Contains("JBNTBHTBZR"))
                                            {
                                                fileNode = new ValidFileNode();
                                                fileNode.Name = dataset.Name;
                                                fileNode.FullPath = gdbworkspace.PathName + "\\" + dataset.Name;
                                                fileNode.VailidFileType = EnumVailidFileType.More;
                                                if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                                {
                                                    this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                                }
                                                parentdirNode.ChildNodes.Add(fileNode);
                                            }
                                        }
                                    }

                                    //判断图层存在性
                                    foreach (KeyValuePair<string, string> layername in layernames)
                                    {
                                        // Each required layer not found among the datasets is
                                        // added as Miss, except the keys JBNTBHTBZL and
                                        // JBNTBHTBZR. This relies on the layer dictionary's keys
                                        // being upper-case, like the names they are compared with.
                                        if (!datasetnames.Contains(layername.Key) &&
                                            //*JBNTBHTBZL**JBN**JBNTBHTBZR*的模型检查暂时屏蔽，因为模型不需要做。
                                            layername.Key != "JBNTBHTBZL" &&
                                            layername.Key != "JBNTBHTBZR")
                                        {
                                            fileNode = new ValidFileNode();
                                            fileNode.Name = layername.Key;
                                            fileNode.FullPath = gdbworkspace.PathName + "\\" + layername.Key;
                                            fileNode.VailidFileType = EnumVailidFileType.Miss;
                                            if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                            {
                                                this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                            }
                                            parentdirNode.ChildNodes.Add(fileNode);
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Any entry in an mdb vector folder that does not match the
                            // database-name pattern, subfolders included, is redundant, and
                            // nothing more is done for it.
                            fileNode = new ValidFileNode();
                            fileNode.Name = fileSysInfo.Name;
                            fileNode.FullPath = fileSysInfo.FullName;
                            fileNode.VailidFileType = EnumVailidFileType.More;
                            if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                            {
                                this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                            }
                            parentdirNode.ChildNodes.Add(fileNode);
                            return;
                        }

                    }
                    break;
                case enumInputType.enumShapeFile:
                    {
                        //判断当前结点是否已经有创建的子文件结点，矢量数据目录比较特殊，此处相当于一个绑定行为。
                        //如果矢量目录下已经创建过文件节点，那GIS矢量数据要单独判断下
                        if (parentdirNode.VailidFileType == EnumVailidFileType.Unknown)
                        {
                            //已经添加的shp文件名
                            List<string> existShpFileNames = new List<string>();
                            // Here fileSysInfo is the vector folder itself, opened as one
                            // shapefile workspace, so its datasets are the shapefiles inside it.
                            if (Directory.Exists(fileSysInfo.FullName))
                            {
                                IWorkspace shpworkspace
                                    = CommonUtil.OpenShapeFileWorkSpace(fileSysInfo.FullName);
                                if (shpworkspace != null)
                                {
                                    //包含的数据集列表
                                    List<IDatasetName> datasets = SystemUtilitily.GetAllFeatClassAndTables(shpworkspace);
                                    List<string> datasetnames = new List<string>();
                                    foreach (IDatasetName dataset in datasets)
                                    {
                                        datasetnames.Add(dataset.Name.ToUpper());
                                    }

                                    //获取所有的10张图层名字
                                    System.Collections.Generic.Dictionary<string, string>
                                        layernames = SysLayerNames.GetNecessaryLayerNamesByDataSturctor(this._dataStruct);

                                    //先检测必须存在的矢量图层名称
                                    foreach (IDatasetName dataset in datasets)
                                    {
                                        // Leading digits are stripped to get the layer's base
                                        // name; for example, "1301022020JBNTBHPKZR" becomes
                                        // "JBNTBHPKZR", which is then looked up among the required
                                        // layers.
                                        string noncxfilename = System.Text.RegularExpressions.Regex.Replace(dataset.Name, @"^\d*", "");
                                        if (layernames.ContainsKey(noncxfilename.ToUpper()))
                                        {
                                            // The code-and-year part comes from
                                            // CommonUtil.Get_XJ_XZQDM_Year_From_Shape and is
                                            // compared with the current county code plus year. A
                                            // mismatch is LayerNameError, and its base name is
                                            // remembered so the same layer is not reported as
                                            // missing as well.
                                            string xzqdmyear = CommonUtil.Get_XJ_XZQDM_Year_From_Shape(dataset.Name);
                                            ValidFileNode fileNode = new ValidFileNode();
                                            fileNode.Name = dataset.Name;
                                            fileNode.FullPath = shpworkspace.PathName + "\\" + dataset.Name;
                                            if (this._currentXZQDM + this._dataYear == xzqdmyear)
                                            {
                                                fileNode.VailidFileType = EnumVailidFileType.Exist;
                                            }
                                            else
                                            {
                                                existShpFileNames.Add(noncxfilename.ToUpper());
                                                fileNode.VailidFileType = EnumVailidFileType.LayerNameError;
                                            }
                                            if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                            {
                                                this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                            }
                                            parentdirNode.ChildNodes.Add(fileNode);
                                        }
                                        else
                                        {
                                            //*JBNTBHTBZL**JBN**JBNTBHTBZR*的模型检查暂时屏蔽，因为模型不需要做。
                                            if (!dataset.Name.ToUpper().Contains("JBNTBHTBZL")
                                                && !dataset.Name.ToUpper().Contains("JBNTBHTBZR"))
                                            {
                                                // Datasets that are not required layers are
                                                // redundant, except those whose names contain
                                                // JBNTBHTBZL or JBNTBHTBZR, which are left out.
                                                ValidFileNode fileNode = new ValidFileNode();
                                                fileNode.Name = dataset.Name;
                                                fileNode.FullPath = shpworkspace.PathName + "\\" + dataset.Name;
                                                fileNode.VailidFileType = EnumVailidFileType.More;
                                                if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                                {
                                                    this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                                }
                                                parentdirNode.ChildNodes.Add(fileNode);
                                            }

                                        }

                                    }

                                    foreach (KeyValuePair<string, string> layername in layernames)
                                    {
                                        // A required layer counts as present when a dataset is
                                        // named exactly prefix plus key (for example
                                        // "1301022020XZQ" for key "XZQ") or when a misnamed copy
                                        // was seen above. Otherwise it is added as Miss, with the
                                        // full expected name as Name but only the key in its
                                        // synthetic path.
                                        string reallayername = this._currentXZQDM + this._dataYear + layername.Key;
                                        //*JBNTBHTBZL**JBN**JBNTBHTBZR*的模型检查暂时屏蔽，因为模型不需要做。
                                        if (!datasetnames.Contains(reallayername)
                                            && !existShpFileNames.Contains(layername.Key.ToUpper())
                                            && layername.Key != "JBNTBHTBZL"
                                            && layername.Key != "JBNTBHTBZR")
                                        {
                                            ValidFileNode fileNode = new ValidFileNode();
                                            fileNode.Name = reallayername;
                                            fileNode.FullPath = shpworkspace.PathName + "\\" + layername.Key;
                                            fileNode.VailidFileType = EnumVailidFileType.Miss;
                                            if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                            {
                                                this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                            }
                                            parentdirNode.ChildNodes.Add(fileNode);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    break;
                case enumInputType.enumVCTFile:
                    {
                        //VCT数据，要求VCT文件名必须为10位行政区划码开头（匹配时忽略大小写）
                        string tempFileName = Path.GetFileName(fileSysInfo.FullName);
                        // The file name must be ten digits, any one character and "vct", ignoring
                        // case; other entries become redundant at the end of this case.
                        if (Regex.IsMatch(tempFileName, @"^\d{10}.vct$", RegexOptions.IgnoreCase))
                        {
                            //VCT的名称和年限处理
                            string vctfilename = currentTemplateXzqdmyear;
                            ValidFileNode tempnode = null;
                            // A VCT file named exactly the expected prefix is Exist; any other
                            // ten-digit name is LayerNameError, and its layers are still read
                            // below.
                            if (vctfilename.ToUpper() == Path.GetFileNameWithoutExtension(fileSysInfo.FullName).ToUpper())
                            {
                                tempnode = new ValidFileNode();
                                tempnode.Name = fileSysInfo.Name;
                                tempnode.FullPath = fileSysInfo.FullName;
                                tempnode.VailidFileType = EnumVailidFileType.Exist;
                                if (!_dicValidFileSystem.ContainsKey(tempnode.FullPath))
                                {
                                    this._dicValidFileSystem.Add(tempnode.FullPath, tempnode);
                                }
                                parentdirNode.ChildNodes.Add(tempnode);
                            }
                            else
                            {
                                tempnode = new ValidFileNode();
                                tempnode.Name = fileSysInfo.Name;
                                tempnode.FullPath = fileSysInfo.FullName;
                                tempnode.VailidFileType = EnumVailidFileType.LayerNameError;
                                if (!_dicValidFileSystem.ContainsKey(tempnode.FullPath))
                                {
                                    this._dicValidFileSystem.Add(tempnode.FullPath, tempnode);
                                }
                                parentdirNode.ChildNodes.Add(tempnode);
                            }

                            //文件名合法，检查文件内图层合法性，或者判断是否为文件夹形式的shp
                            if (tempnode.VailidFileType == EnumVailidFileType.Exist ||
                                tempnode.VailidFileType == EnumVailidFileType.LayerNameError)
                            {
                                List<string> datasetsNames = new List<string>();

                                // The sniffer scans the VCT file's own folder, and only the first
                                // path it returns is parsed, which need not be the entry currently
                                // being classified.
                                Valralia.ADF.GIS.CheckerCore.IFilepathSniffer sniffer =
                                    Valralia.ADF.GIS.CheckerCore.FilepathSnifferFactory.CreateSniffer(enumEsriDemFormat.enumVct);
                                string dir = Path.GetDirectoryName(fileSysInfo.FullName);
                                sniffer.SetSnifferDirectory(dir);
                                IList<string> files = sniffer.GetFilepathList();
                                // With no VCT path found, or a file that ReadVctLayersName cannot
                                // parse, only the file node is added and no layer nodes.
                                if (files.Count == 0)
                                {
                                    return;
                                }

                                List<string> names = ReadVctLayersName(files[0]);
                                if (names == null)
                                {
                                    return;
                                }

                                System.Collections.Generic.Dictionary<string, string>
                                    layernames = SysLayerNames.GetNecessaryLayerNamesByDataSturctor(this._dataStruct);

                                // Each layer name from the VCT file is Exist if its upper-cased
                                // form is a required layer and More otherwise. Its synthetic path
                                // is the VCT file path plus "\" plus the layer name.
                                foreach (string name in names)
                                {
                                    if (layernames.ContainsKey(name.ToUpper()))
                                    {
                                        ValidFileNode fileNode = new ValidFileNode();
                                        fileNode.Name = name;
                                        fileNode.FullPath = fileSysInfo.FullName + "\\" + name;
                                        fileNode.VailidFileType = EnumVailidFileType.Exist;
                                        if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                        {
                                            this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                        }
                                        parentdirNode.ChildNodes.Add(fileNode);
                                    }
                                    else
                                    {
                                        ValidFileNode fileNode = new ValidFileNode();
                                        fileNode.Name = name;
                                        fileNode.FullPath = fileSysInfo.FullName + "\\" + name;
                                        fileNode.VailidFileType = EnumVailidFileType.More;
                                        if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                        {
                                            this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                        }
                                        parentdirNode.ChildNodes.Add(fileNode);
                                    }
                                }

                                /*******************此处需要找到缺失的图层名********************/
                                foreach (KeyValuePair<string, string> o in layernames)
                                {
                                    // A required key not found in the VCT's layer list becomes a
                                    // Miss node; names.Contains compares exactly, so case must
                                    // match here.
                                    if (!names.Contains(o.Key))
                                    {
                                        ValidFileNode fileNode = new ValidFileNode();
                                        fileNode.Name = o.Key;
                                        fileNode.FullPath = fileSysInfo.FullName + "\\" + o.Key;
                                        fileNode.VailidFileType = EnumVailidFileType.Miss;
                                        if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                                        {
                                            this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                                        }
                                        parentdirNode.ChildNodes.Add(fileNode);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-VCT entries in a VCT vector folder, folders included, are
                            // redundant.
                            ValidFileNode fileNode = new ValidFileNode();
                            fileNode.Name = fileSysInfo.Name;
                            fileNode.FullPath = fileSysInfo.FullName;
                            fileNode.VailidFileType = EnumVailidFileType.More;
                            if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                            {
                                this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                            }
                            parentdirNode.ChildNodes.Add(fileNode);
                            return;
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// 在“矢量数据”目录下，添加冗余的文件
        /// </summary>
        /// <param name="parentdirNode"></param>
        /// <param name="fileSysInfo"></param>
        public void AddMoreFileChildsToValidDirNodeVector(ValidDirNode parentdirNode, System.IO.FileSystemInfo fileSysInfo)
        {
            // Lists what else lies in a shapefile vector folder, after the layers themselves have
            // been judged by AddChildsToValidDirNodeVector. Every subfolder becomes a redundant
            // file node. A file is redundant when its extension is not a shapefile component. For
            // example, "a.txt" is redundant and "a.shx" is not. "a.shp.xml" has the extension
            // ".xml", which is not in the list, so the separate EndsWith test keeps it from being
            // reported. The cast expects a directory; the only caller passes one.
            ValidFileNode fileNode = null;
            FileSystemInfo[] fsinfos = ((DirectoryInfo)fileSysInfo).GetFileSystemInfos();
            foreach (FileSystemInfo fsinfo in fsinfos)
            {
                if (fsinfo is DirectoryInfo)
                {
                    //将不符合模板的文件夹规则都归于冗余
                    fileNode = new ValidFileNode();
                    fileNode.Name = fsinfo.Name;
                    fileNode.FullPath = fsinfo.FullName;
                    fileNode.VailidFileType = EnumVailidFileType.More;
                    if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                    {
                        this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                    }
                    parentdirNode.ChildNodes.Add(fileNode);
                    continue;
                }
                if (!this.NotNeglectExNames2.Contains(Path.GetExtension(fsinfo.Name).ToLower()) && !fsinfo.Name.ToLower().EndsWith(".shp.xml"))
                {
                    fileNode = new ValidFileNode();
                    fileNode.Name = fsinfo.Name;
                    fileNode.FullPath = fsinfo.FullName;
                    fileNode.VailidFileType = EnumVailidFileType.More;
                    if (!_dicValidFileSystem.ContainsKey(fileNode.FullPath))
                    {
                        this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                    }
                    parentdirNode.ChildNodes.Add(fileNode);
                }
            }
        }

        /// <summary>
        /// Returns the layer names from a VCT file's feature-code section, or null on a format
        /// error or exception. Lines are skipped until one equals "FeatureCodeBegin", ignoring
        /// case. Each following line, up to "FeatureCodeEnd", must have at least seven
        /// comma-separated fields; the name is field 6, or field 1 when field 6 is "ZJ". For
        /// example, "1,XZQ,Polygon,0,0,0,ZJ" yields "XZQ". If the end marker never appears, the
        /// names gathered up to the end of the file are returned.
        /// </summary>
        private List<string> ReadVctLayersName(string vctfile)
        {
            List<string> layernames = new List<string>();

            StreamReader reader = null;
            try
            {
                string codestr = string.Empty;
                // The file is decoded with the system's default code page.
                reader = new StreamReader(vctfile, System.Text.Encoding.Default);
                string str = "";
                bool findfeaturebegin = false;
                while ((str = reader.ReadLine()) != null)
                {
                    if (str.ToUpper() == "FeatureCodeBegin".ToUpper())
                    {
                        findfeaturebegin = true;
                        break;
                    }
                }
                if (findfeaturebegin)
                {
                    findfeaturebegin = false;
                    while ((str = reader.ReadLine()) != null)
                    {
                        if (str.ToUpper() == "FeatureCodeEnd".ToUpper())
                        {
                            findfeaturebegin = true;
                            break;
                        }
                        else
                        {
                            string[] strArray = str.Split(new char[] { ',' });
                            // Fields up to index 6 are read below, so a line with fewer than seven
                            // fields ends the whole read: a message dialog is shown and null is
                            // returned.
                            if ((strArray == null) || (strArray.GetLength(0) < 7))
                            {
                                GUIUtil.ShowMessageDialog("VCT文件有误，不能导入！");
                                return null;
                            }
                            else
                            {
                                string property = strArray[6];
                                if (property.ToUpper() == "ZJ")
                                {
                                    property = strArray[1];
                                }
                                codestr = strArray[2].ToUpper();
                                if (codestr == "POINT")
                                {
                                    codestr = "点";
                                }
                                else if (codestr == "LINE")
                                {
                                    codestr = "线";
                                }
                                else if (codestr == "POLYGON")
                                {
                                    codestr = "面";
                                }
                                else if (codestr == "ANNOTATION")
                                {
                                    codestr = "注记";
                                }
                                layernames.Add(property);
                            }
                        }
                    }
                }
                else
                {
                    GUIUtil.ShowMessageDialog("VCT文件有误，不能导入！");
                    return null;
                }
                return layernames;
            }
            catch (Exception ex)
            {
                // Any I/O or parse exception is logged and turned into a null result, which the
                // VCT branch treats as "add no layer nodes".
                TraceHandler.AddErrorMsg(ex);
                return null;
            }
            finally
            {
                // The finally block closes the reader on every path, including the early null
                // returns.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Recursively mirrors one disk entry into the tree and registers it in _dicValidFileSystem
        /// with an unguarded Add, so a path reached twice throws. Nodes are created without a
        /// VailidFileType; CheckRedundant later assigns one to those it matches. A folder whose
        /// path ends with "1.矢量数据" is not mirrored generically but handed to the vector methods for
        /// the current input type. Any other folder is walked entry by entry.
        /// </summary>
        private void AddChildsToValidDirNode(ValidDirNode parentdirNode, System.IO.FileSystemInfo fileSysInfo)
        {
            if (fileSysInfo is FileInfo)
            {
                // Thumbnail and raster sidecar files get no node at all; CheckRedundant skips the
                // same names so they are never reported as redundant.
                if (fileSysInfo.Name.ToLower() == "thumbs.db" || fileSysInfo.Name.ToLower().EndsWith(".jgw") ||
                    fileSysInfo.Name.ToLower().EndsWith(".jgwx") || fileSysInfo.Name.ToLower().EndsWith(".aux") ||
                    fileSysInfo.Name.ToLower().EndsWith(".aux.xml"))
                    return;
                ValidFileNode fileNode = new ValidFileNode();
                fileNode.Name = fileSysInfo.Name;
                fileNode.FullPath = fileSysInfo.FullName;
                this._dicValidFileSystem.Add(fileNode.FullPath, fileNode);
                parentdirNode.ChildNodes.Add(fileNode);
            }
            else
            {
                //目录
                ValidDirNode tempDirNode = new ValidDirNode();
                tempDirNode.Name = fileSysInfo.Name;
                tempDirNode.FullPath = fileSysInfo.FullName;
                this._dicValidFileSystem.Add(tempDirNode.FullPath, tempDirNode);
                parentdirNode.ChildNodes.Add(tempDirNode);
                
                //矢量数据
                if (tempDirNode.FullPath.EndsWith("1.矢量数据") && this._inputDataType == enumInputType.enumShapeFile)
                {
                    //根据当前目录的文件是否完整来构造树？
                    AddChildsToValidDirNodeVector(tempDirNode, fileSysInfo);

                    /*******************增加目录下的冗余文件*************************/
                    AddMoreFileChildsToValidDirNodeVector(tempDirNode, fileSysInfo);
                }
                else if (tempDirNode.FullPath.EndsWith("1.矢量数据") && this._inputDataType == enumInputType.enumMdbFile)
                {
                    // For mdb input, each entry of the vector folder is classified separately,
                    // then the absence of the expected database file is checked. Entries are not
                    // mirrored generically, so they are only in the index under the keys the
                    // vector methods give them.
                    DirectoryInfo dinfo = (DirectoryInfo)fileSysInfo;
                    FileSystemInfo[] fsinfos1 = dinfo.GetFileSystemInfos();//逐层遍历
                    foreach (FileSystemInfo fsinfo1 in fsinfos1)
                    {
                        AddChildsToValidDirNodeVector(tempDirNode, fsinfo1);
                    }


                    this.AddChildsToValidDirNodeVectorCheckMiss(fsinfos1, enumInputType.enumMdbFile, tempDirNode);

                }
                else if (tempDirNode.FullPath.EndsWith("1.矢量数据") && this._inputDataType == enumInputType.enumVCTFile)
                {
                    // VCT input follows the same two steps as mdb, with the expected
                    // "<code><year>.vct" file.
                    DirectoryInfo dinfo = (DirectoryInfo)fileSysInfo;
                    FileSystemInfo[] fsinfos1 = dinfo.GetFileSystemInfos();//逐层遍历
                    foreach (FileSystemInfo fsinfo1 in fsinfos1)
                    {
                        AddChildsToValidDirNodeVector(tempDirNode, fsinfo1);
                    }

                    this.AddChildsToValidDirNodeVectorCheckMiss(fsinfos1, enumInputType.enumVCTFile, tempDirNode);
                }
                else
                {
                    // Ordinary folders recurse through this method, so the whole county folder,
                    // except its vector folder, is mirrored.
                    DirectoryInfo dinfo = (DirectoryInfo)fileSysInfo;
                    FileSystemInfo[] fsinfos1 = dinfo.GetFileSystemInfos();//逐层遍历
                    foreach (FileSystemInfo fsinfo1 in fsinfos1)
                    {
                        AddChildsToValidDirNode(tempDirNode, fsinfo1);
                    }
                }
            }
        }

        /// <summary>
        /// Adds four fixed placeholder nodes with type NotMatch and no path. They are not
        /// registered in _dicValidFileSystem, so the template checks never reach them.
        /// </summary>
        private void AddExtendDataNode(ValidDirNode parentdirNode)
        {
            ValidFileNode fileNode;
            //---------------------------------扩充数据的文件名暂时先硬编码----------------------
            System.Collections.Generic.List<string> names
                = new List<string> { "DLTB", "XZQ", "GHJBNTTZ", "TDLYZYTKZBB" };
            foreach (object name in names)
            {
                fileNode = new ValidFileNode();
                fileNode.VailidFileType = EnumVailidFileType.NotMatch;
                fileNode.Name = name.ToString();
                parentdirNode.ChildNodes.Add(fileNode);
            }
        }

        /// <summary>
        /// 函数功能：测试文件是否合法
        /// </summary>
        /// <param name="modelName"></param>
        /// <param name="RealName"></param>
        /// <returns></returns>
        private bool CheckFileName(string modelName, string RealName)
        {
            string pattern = "^" + modelName.Replace("*", @"\d").Replace("#", @"[\u4e00-\u9fa5]+.*") + "$";
            string fileName = Path.GetFileName(RealName);
            return Regex.IsMatch(fileName, pattern, RegexOptions.IgnoreCase);
        }
        #endregion

        #region 目录树匹配
        /// <summary>
        /// 遍历目录检查合法性---(拆分为四个方法)
        /// </summary>
        /// <param name="rootpath">正在操作的根目录</param>
        /// <param name="gwDataObject">根目录的模板</param>
        private void CheckNodesValid(string rootpath, GwDataObject gwDataObject)
        {
            // Missing entries are added first, then CheckRedundant assigns types to the mirrored
            // nodes; both start at the county folder with the template root.
            CheckMiss(new DirectoryInfo(rootpath), gwDataObject);
            CheckRedundant(new DirectoryInfo(rootpath), gwDataObject);
        }
        /// <summary>
        /// 缺失类型的遍历
        /// </summary>
        /// <param name="fileSysInfo">正在操作的磁盘目录</param>
        /// <param name="gwDataObjects">正在操作的模板</param>
        private void CheckMiss(FileSystemInfo fileSysInfo, GwDataObject gwDataObjects)
        {
            // Walks the template against one disk folder. For each template child, the matching
            // entries are found. If none match, a Miss node is built and attached to the folder's
            // node; if some do, each matching directory is searched recursively with that template
            // child. The try covers the whole loop, so an exception is logged and the remaining
            // template children at this level are skipped.
            try
            {
                List<FileSystemInfo> matchResults = null;
                foreach (GwDataObject gwDataObject in gwDataObjects.ChildObjects)
                {
                    if (gwDataObject.Name == "质检任务_XXX")
                        continue;

                    // Template children of the "1.矢量数据" object are skipped because the vector
                    // methods already reported its missing layers and files.
                    if (gwDataObject.ParentObject.Name == "1.矢量数据")
                    {
                        //不用再执行了，因为在添加文件树的步骤就执行完了
                        continue;
                    }

                    matchResults = GetMatchFileSysForMissCheck(gwDataObject, fileSysInfo as DirectoryInfo);
                    if (matchResults.Count == 0)
                    {
                        // An optional data file that is absent is not reported; a folder template
                        // is reported as missing whether or not it is marked necessary.
                        if (gwDataObject is DataFile && !gwDataObject.Necessary)
                        {
                            continue;
                        }
                        //不在生成树的根结点的原因在于它的第一级子结点的我们不能控制：
                        //根下有其他的也是合法的，而我们的模板只规定了根目录下的文件夹。
                        //生成模板根据是否为必须创建文件夹，并且父结点是文件夹才生成
                        ValidFileSystem node = null;
                        if (gwDataObject is DataFile)
                        {
                            node = new ValidFileNode();
                        }
                        else
                        {
                            node = new ValidDirNode();
                        }

                        ValidDirNode parentNode = null;
                        // The parent is found by the disk folder's path. If that folder was never
                        // registered, the node is left unattached below but still indexed.
                        if (_dicValidFileSystem.ContainsKey(fileSysInfo.FullName))
                        {
                            //找到行政区划对应的ValidDirNode
                            parentNode = _dicValidFileSystem[fileSysInfo.FullName] as ValidDirNode;
                            node.ParentNode = parentNode;
                        }
                        node.VailidFileDesc = "缺失";

                        #region 赋予Node的Name属性
                        string dataExtension = string.Empty;
                        if (gwDataObject is DataFile)
                        {
                            //不要用控制特殊符号命名规则，含有特殊符号的文件按照有名称歧义来处理
                            dataExtension = (gwDataObject as DataFile).FileExtension;
                            if (gwDataObject.DataNameRuler.CustomNameRuler != null)
                            {
                                // The file name comes from the custom naming rule with "[测区号]"
                                // replaced by code plus year, and the extension appended. For
                                // example, a rule "[测区号]JBNTBHPKZR" with extension ".shp" and
                                // prefix "1301022020" gives "1301022020JBNTBHPKZR.shp", which
                                // DoWhthShapFileMiss shortens to "1301022020JBNTBHPKZR".
                                node.Name = gwDataObject is DataFile
                                    ? (gwDataObject.DataNameRuler.CustomNameRuler.ToString().Replace("[测区号]", this._currentXZQDM + this._dataYear) + dataExtension)
                                    : gwDataObject.Name + dataExtension;
                            }
                            else
                            {
                                node.Name = gwDataObject.Name;
                            }
                            string filenameEx = Path.GetExtension(node.Name).ToLower();
                            // Absent shapefile companions (.dbf, .prj, .sbn, .sbx, .shx) are not
                            // reported separately. The exception is a file whose whole upper-cased
                            // name is in NeglectNames or NeglectExNames.
                            if (!NeglectNames.Contains(Path.GetFileName(node.Name).ToUpper()) && NotNeglectExNames.Contains(filenameEx) && !NeglectExNames.Contains(node.Name.ToUpper()))
                            {
                                continue;
                            }
                            DoWhthShapFileMiss(node);
                        }
                        else
                        {
                            node.Name = gwDataObject.Name;
                        }
                        #endregion

                        node.VailidFileType = EnumVailidFileType.Miss;
                        if (parentNode != null)
                        {
                            parentNode.ChildNodes.Add(node);
                        }

                        // The index key uses the template object's Name, not the node's display
                        // name, so a later lookup must build the key the same way.
                        if (!_dicValidFileSystem.ContainsKey(fileSysInfo.FullName + "\\" + gwDataObject.Name))
                        {
                            _dicValidFileSystem.Add(fileSysInfo.FullName + "\\" + gwDataObject.Name, node);
                        }
                    }
                    else
                    {
                        // Only matched directories are searched further; matched files need no
                        // deeper check for missing entries.
                        foreach (FileSystemInfo fsysInfo in matchResults)
                        {
                            if (fsysInfo is DirectoryInfo)
                            {
                                CheckMiss(fsysInfo, gwDataObject);
                            }
                        }
                    }
                }
            }
            catch (System.Exception err)
            {
                LogHelper.Error.Append(err);
            }
        }
        /// <summary>
        /// 缺失类型检查时，获得和当前条件匹配的FileSysInfo
        /// </summary>
        /// <param name="conditionDataObj"></param>
        /// <param name="searchDirInfo"></param>
        /// <returns></returns>
        private List<FileSystemInfo> GetMatchFileSysForMissCheck(GwDataObject conditionDataObj, DirectoryInfo searchDirInfo)
        {
            //目录树合法性
            List<FileSystemInfo> matchedInfos = new List<FileSystemInfo>();
            // Each direct entry of the folder, file or directory, is tested against the template
            // object with IsDataValidity.
            FileSystemInfo[] subFSInfos = searchDirInfo.GetFileSystemInfos();//获得检查目录中的目录和文件
            foreach (FileSystemInfo subFSInfo in subFSInfos)
            {
                if (this.IsDataValidity(subFSInfo.FullName, conditionDataObj))
                {
                    matchedInfos.Add(subFSInfo);
                }
            }
            return matchedInfos;
        }
        /// <summary>
        /// 缺失的shp、dbf文件结点名称去掉扩展名
        /// </summary>
        /// <param name="node"></param>
        private void DoWhthShapFileMiss(ValidFileSystem node)
        {
            // Missing .shp and .dbf nodes are shown without extension, ignoring case. The two
            // tests run in sequence, so "a.dbf.shp" becomes "a.dbf" and then "a".
            if (Path.GetExtension(node.Name).ToUpper() == ".SHP")
            {
                node.Name = Path.GetFileNameWithoutExtension(node.Name);
            }
            if (Path.GetExtension(node.Name).ToUpper() == ".DBF")
            {
                node.Name = Path.GetFileNameWithoutExtension(node.Name);
            }
        }
        /// <summary>
        /// 冗余类型的遍历
        /// </summary>
        /// <param name="fileSysInfo"></param>
        /// <param name="gwDataObjects"></param>
        private void CheckRedundant(FileSystemInfo fileSysInfo, GwDataObject gwDataObjects)
        {
            // Gives a type to every mirrored node under one folder by comparing its entries with
            // each template child. The quality-task folder and the vector folder are skipped; the
            // vector folder's entries were typed when they were created. Entries that match a
            // template child are judged by name and searched recursively. Entries that match none
            // of the children become redundant.
            if (fileSysInfo.Name == "质检任务_XXX")
                return;

            if (fileSysInfo.Name == "1.矢量数据")
            {
                return;
            }
            List<FileSystemInfo> matchResults = null;
            foreach (GwDataObject gwDataObject in gwDataObjects.ChildObjects)
            {
                //不在生成树的根结点的原因在于它的第一级子结点的我们不能控制：
                //根下有其他的也是合法的，而我们的模板只规定了根目录下的文件夹。
                List<FileSystemInfo> notMatchedInfos = new List<FileSystemInfo>();
                // The folder's entries are split into those that match this template child and
                // those that do not; the same entry can fall on different sides for different
                // children.
                matchResults = GetMatchFileSysForRedundantCheck(gwDataObject, fileSysInfo as DirectoryInfo, out notMatchedInfos);
                #region 处理文件树中匹配的条目数据
                foreach (FileSystemInfo fsysInfo in matchResults)
                {
                    #region 先忽略thumb.db等图片数据集索引
                    if (fsysInfo is FileInfo)//这个要放到最前面，不能被读文件树的过程中读取到，目录树创建初始化的时候被创建
                    {
                        // These sidecar files were never mirrored, so they are skipped before the
                        // index lookup.
                        if (fsysInfo.Name.ToLower() == "thumbs.db" || fsysInfo.Name.ToLower().EndsWith(".jgw") ||
                            fsysInfo.Name.ToLower().EndsWith(".jgwx") || fsysInfo.Name.ToLower().EndsWith(".aux") ||
                            fsysInfo.Name.ToLower().EndsWith(".aux.xml"))
                            continue;
                    }
                    #endregion

                    //经过匹配后，所有文件名都被修改，目前添加的冗余节点是未被匹配的文件情况
                    //但是，错误名称的文件经过匹配会被名称识别为正确，所以还需要对所有文件名字进行判断
                    if (_dicValidFileSystem.ContainsKey(fsysInfo.FullName))
                    {
                        //gwDataObject是DataFile最终文件数据对象，才有必要检查数据名称
                        if (gwDataObject is DataFile)
                        {
                            // Files whose names contain either quality-report phrase are accepted
                            // without the code check.
                            if (Path.GetFileNameWithoutExtension(fsysInfo.Name).Contains("质量检查报告")
                                || Path.GetFileNameWithoutExtension(fsysInfo.Name).Contains("质量检查结果记录"))
                            {
                                ValidFileSystem temp2 = _dicValidFileSystem[fsysInfo.FullName];
                                temp2.VailidFileDesc = "正确";
                                temp2.Name = fsysInfo.Name;
                                temp2.VailidFileType = EnumVailidFileType.Exist;
                            }
                            //只要文件名长度大于10，反正都会检查行政区划码
                            else if (fsysInfo.Name.Length >= 10)
                            {
                                if (Regex.Match(fsysInfo.Name, @"^\d+").ToString() != (this._currentXZQDM + this._dataYear))
                                {
                                    ValidFileSystem temp = _dicValidFileSystem[fsysInfo.FullName];
                                    temp.VailidFileDesc = "名称错误";
                                    if (Path.GetDirectoryName(temp.FullPath).EndsWith("1.矢量数据"))
                                    {
                                        temp.VailidFileType = EnumVailidFileType.LayerNameError;
                                    }
                                    else
                                    {
                                        temp.VailidFileType = EnumVailidFileType.FileNameError;
                                    }
                                }
                                else
                                {
                                    // When the digits match, the node ends as 正确 with type Exist.
                                    ValidFileSystem temp2 = _dicValidFileSystem[fsysInfo.FullName];
                                    temp2.VailidFileDesc = "正确";
                                    if (Path.GetDirectoryName(temp2.FullPath).EndsWith("1.矢量数据"))
                                    {
                                        temp2.VailidFileType = EnumVailidFileType.LayerNameError;
                                    }
                                    else
                                    {
                                        temp2.VailidFileType = EnumVailidFileType.FileNameError;
                                    }

                                    temp2.VailidFileType = EnumVailidFileType.Exist;
                                }
                            }
                        }
                        else//是DataFolder数据对象,文件夹型数据
                        {
                            // A matched folder template makes the node a correct, existing folder
                            // under its disk name.
                            ValidFileSystem node1 = _dicValidFileSystem[fsysInfo.FullName];
                            node1.VailidFileDesc = "正确";
                            node1.Name = fsysInfo.Name;
                            node1.VailidFileType = EnumVailidFileType.Exist;
                        }
                    }
                    //---对文件树检查----
                    if (fsysInfo is DirectoryInfo)
                    {
                        // Directories are searched recursively with the template child they
                        // matched, so deeper entries are judged against the matching part of the
                        // template.
                        CheckRedundant(fsysInfo, gwDataObject);
                    }
                }
                #endregion
                //对不匹配的子文件赋予类型描述
                foreach (var tempinfo2 in notMatchedInfos)
                {
                    if (_dicValidFileSystem.ContainsKey(tempinfo2.FullName))
                    {
                        var tempinfo1 = _dicValidFileSystem[tempinfo2.FullName];
                        if (tempinfo1.VailidFileType == EnumVailidFileType.Unknown)
                        {
                            tempinfo1.VailidFileDesc = "冗余";
                            if (Path.GetDirectoryName(tempinfo1.FullPath).EndsWith("1.矢量数据"))
                            {
                                // Inside the vector folder, redundant .shp and .dbf entries are
                                // shown without extension, matching how missing ones are named.
                                tempinfo1.Name
                                    = Path.GetExtension(tempinfo2.Name).ToUpper() == ".SHP"
                                      || Path.GetExtension(tempinfo2.Name).ToUpper() == ".DBF"
                                    ? Path.GetFileNameWithoutExtension(tempinfo2.Name)
                                    : tempinfo2.Name;
                            }
                            else
                            {
                                tempinfo1.Name = tempinfo2.Name;
                            }
                            tempinfo1.VailidFileType = EnumVailidFileType.More;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查是否为图层
        /// </summary>
        /// <param name="path"></param>
        public void CheckIsLayer(string path)
        {
            string extend = Path.GetExtension(path);
            switch (extend)
            {
                case ".shp":
                    break;
                case ".dbf":
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 冗余类型检查时，获得和当前条件匹配的FileSysInfo
        /// </summary>
        /// <param name="conditionDataObj"></param>
        /// <param name="searchDirInfo"></param>
        /// <returns></returns>
        private List<FileSystemInfo> GetMatchFileSysForRedundantCheck(GwDataObject conditionDataObj, DirectoryInfo searchDirInfo, out List<FileSystemInfo> outNotMatchedFileSystemInfos)
        {
            //从“基本农田件数据目录树下的目录”中获得当前“基本农田数据模板下的目录节点”所包含需要检查的内容
            List<FileSystemInfo> matchedInfos = new List<FileSystemInfo>();
            // The out list is always created, so callers can iterate it even when the folder is
            // empty.
            outNotMatchedFileSystemInfos = new List<FileSystemInfo>();
            FileSystemInfo[] subFSInfos = searchDirInfo.GetFileSystemInfos();//获得检查目录中的目录和文件
            foreach (FileSystemInfo subFSInfo in subFSInfos)
            {
                if (this.IsDataValidity(subFSInfo.FullName, conditionDataObj))
                {
                    matchedInfos.Add(subFSInfo);
                }
                else
                {
                    outNotMatchedFileSystemInfos.Add(subFSInfo);
                }
            }
            return matchedInfos;
        }
        #endregion
        #region 暂时无用方法
        /// <summary>
        /// 暂时弃用
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool CheckDataValidity(DirectoryInfo dir, GwDataObject curDataObject)
        {
            DirectoryInfo[] childdirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            string resultName = string.Empty;
            foreach (FileInfo file in files)
            {
                CheckDataFileValidity(file, curDataObject, resultName);
            }
            foreach (DirectoryInfo childdir in childdirs)
            {
                CheckDataFolderValidity(childdir, curDataObject, resultName);
            }
            return true;
        }
        /// <summary>
        /// 暂时弃用
        /// </summary>
        /// <param name="file"></param>
        /// <param name="curDataObject"></param>
        /// <param name="resultName"></param>
        private void CheckDataFileValidity(FileInfo file, GwDataObject curDataObject, string resultName)
        {
            string pathname = file.FullName.Substring(file.FullName.IndexOf(_modelRootPath) + 1);
            IsDataValidity(file.FullName, curDataObject);
        }
        /// <summary>
        /// 暂时弃用
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="curDataObject"></param>
        /// <param name="resultName"></param>
        private void CheckDataFolderValidity(DirectoryInfo dir, GwDataObject curDataObject, string resultName)
        {
            string dirname = dir.Name;
            DirectoryInfo[] childdirs = dir.GetDirectories();
            FileInfo[] files = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
            foreach (GwDataObject childdataobject in curDataObject.ChildObjects)
            {
                if (childdataobject.ObjectType == EnumObjectType.DataFolder && childdataobject.IsMatchName(dirname))
                {
                    if (childdataobject.Necessary && childdataobject.ParentObject.ObjectType == EnumObjectType.DataFolder)
                    {
                        resultName = dirname;
                    }

                    if (childdataobject.IsCheckObject)
                    {
                        IsDataValidity(dir.FullName, curDataObject);
                    }
                    else
                    {
                        foreach (FileInfo file in files)
                        {
                            CheckDataFileValidity(file, childdataobject, resultName);
                        }
                    }
                    foreach (DirectoryInfo childdir in childdirs)
                    {
                        CheckDataFolderValidity(childdir, childdataobject, resultName);
                    }
                }
            }
        }
        /// <summary>
        /// 判断文件系统是否合法
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="curDataObject"></param>
        /// <returns></returns>
        private bool IsDataValidity(string filePath, GwDataObject curDataObject)
        {
            // Decides whether a disk path fits a template object. A DataFile is matched on the
            // file name without extension plus the extension, dot included. A DataFolder is
            // matched on the last path segment, which for a file path is its file name. Any other
            // object type never matches.
            string filename = string.Empty;
            string filenamefilter = String.Empty;
            bool result = false;
            if (curDataObject is DataFile)
            {
                filename = Path.GetFileNameWithoutExtension(filePath);
                filenamefilter = Path.GetExtension(filePath);
                if (curDataObject.IsMatchFile(filename, filenamefilter))
                {
                    result = true;
                }
            }
            else if (curDataObject is DataFolder)
            {
                filename = new DirectoryInfo(filePath).Name;
                if (curDataObject.IsMatchName(filename))
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// 打开Mdb文件判断是否成功
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsOpenMDBSuccess(string filePath)
        {
            bool result = false;
            IWorkspaceFactory workspacefactory = null;
            IWorkspace workspace = null;
            string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            try
            {
                Type type = System.Type.GetTypeFromProgID("esriDataSourcesGDB.AccessWorkspaceFactory");
                workspacefactory = (IWorkspaceFactory)System.Activator.CreateInstance(type);
                workspace = workspacefactory.OpenFromFile(filePath, 0);

                if (workspace != null)
                {
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 判断影像数据是否能打开
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsOpenRasterSuccess(string filePath)
        {
            bool result = false;
            IWorkspace workspace = null;
            IRasterDataset rasterds = null;
            string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            try
            {
                RasterDataSource ds = new RasterDataSource();
                ds.DataFileName = filePath;
                rasterds = ds.GetRasterDataset();
                if (rasterds != null)
                {
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            finally
            {
                CommonUtil.ReleaseComObject(rasterds);
                CommonUtil.ReleaseComObject(workspace);
            }
            return result;
        }
        #endregion
    }
}
