/*
 * Serializable parameter values that check rules keep in their settings, a register of check item
 * codes kept in a tab-separated text file, and data sources that open ArcGIS workspaces. The data
 * sources open their workspace on first read of Workspace and cache it in the inherited workspace
 * field. When opening fails they log the error and return null without caching, so a later read
 * tries again. The register reads its file once into a static dictionary shared by the whole
 * process and appends each new code both to that dictionary and to the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 字典：编码到值的唯一对应表（IsUnique），或允许一码多值的字典表 DicTable（列 ID 为编码）。
    /// </summary>
    [Serializable]
    public class EnumValues
    {
        private bool isUnique = true;
        private Dictionary<string, string> values = new Dictionary<string, string>();
        private DataTable dicTable;

        public bool IsUnique { get { return isUnique; } set { isUnique = value; } }

        public Dictionary<string, string> Values { get { return values; } set { values = value; } }

        public DataTable DicTable { get { return dicTable; } set { dicTable = value; } }

        public override string ToString()
        {
            // The label is fixed and does not depend on the entries, so every dictionary displays
            // with the same text.
            return "字典";
        }
    }

    /// <summary>扩展字典，属性表中显示为“字典”</summary>
    [Serializable]
    public class EnumValuesEx : EnumValues
    {
    }

    /// <summary>一组字典明细（编码、名称）</summary>
    [Serializable]
    public class CheckDicDetails
    {
        private List<CheckDicDetail> dicDetails = new List<CheckDicDetail>();

        public List<CheckDicDetail> DicDetails { get { return dicDetails; } set { dicDetails = value ?? new List<CheckDicDetail>(); } }

        public override string ToString()
        {
            // Example: a list holding three details displays as 字典(3).
            return string.Format("字典({0})", dicDetails.Count);
        }
    }

    /// <summary>
    /// 值域范围表达式：每个条件形如 "&gt;=0"、"&lt;100"、"=5"。
    /// </summary>
    [Serializable]
    public class ValueRegionExp
    {
        private List<string> lstCondition = new List<string>();

        public List<string> LstCondition { get { return lstCondition; } set { lstCondition = value ?? new List<string>(); } }

        public override string ToString()
        {
            // Example: the conditions >=0 and <100 display as >=0 且 <100. An empty list displays
            // as an empty string.
            return string.Join(" 且 ", lstCondition);
        }
    }

    /// <summary>
    /// 检查项注册表：记录执行过的检查项编码和名称（模板目录下 profile\检查项注册.txt）。
    /// </summary>
    public class CheckItemRegister
    {
        /// <summary>
        /// Null means the file has not been read yet in this process. Nothing resets it, so lines
        /// another process appends after the first read are not seen.
        /// </summary>
        private static Dictionary<string, string> registered;

        public string Code { get; set; }
        public string Name { get; set; }

        public static string RegisterFile
        {
            get { return SystemPathUtility.TemplateFolder + "\\profile\\检查项注册.txt"; }
        }

        private static Dictionary<string, string> Registered
        {
            get
            {
                if (registered == null)
                {
                    registered = new Dictionary<string, string>();
                    // A read error is logged, and the cache keeps whatever lines were parsed
                    // before it, so callers never see the exception.
                    try
                    {
                        if (File.Exists(RegisterFile))
                        {
                            foreach (string line in File.ReadAllLines(RegisterFile))
                            {
                                // Each line is a code, a tab, then a name. A line without a tab
                                // registers the code with an empty name, a line with an empty code
                                // is skipped, and a repeated code keeps the later name.
                                string[] parts = line.Split('\t');
                                if (parts[0].Length > 0) registered[parts[0]] = parts.Length > 1 ? parts[1] : string.Empty;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error.Append(ex);
                    }
                }
                return registered;
            }
        }

        public static bool IsExist(string code)
        {
            // A null code counts as unregistered instead of reaching ContainsKey, which would
            // throw.
            return code != null && Registered.ContainsKey(code);
        }

        /// <summary>登记本检查项；已登记的编码不重复写入</summary>
        public bool Insert()
        {
            // Returns false for an empty code or one already known, so this process never writes a
            // second line for the same code.
            if (string.IsNullOrEmpty(Code) || IsExist(Code)) return false;
            // The cache is updated before the write. If the write fails, Insert returns false, but
            // the code still counts as registered for the rest of the process.
            Registered[Code] = Name ?? string.Empty;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(RegisterFile));
                // Tabs in the name become spaces, so the line still splits into exactly a code and
                // a name when it is read back.
                File.AppendAllText(RegisterFile, Code + "\t" + (Name ?? string.Empty).Replace('\t', ' ') + Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// 运行时的规则配置管理器，由 CheckerRuntime 创建并共享。
    /// </summary>
    public class RuleConfigManager
    {
    }

    /// <summary>
    /// 一组数据源（如下发数据源），规则按顺序取用。
    /// </summary>
    [Serializable]
    public class DataSourceContainer
    {
        private List<DataSourceBase> dataSources = new List<DataSourceBase>();

        public List<DataSourceBase> DataSources { get { return dataSources; } set { dataSources = value ?? new List<DataSourceBase>(); } }

        public override string ToString()
        {
            return string.Format("数据源({0})", dataSources.Count);
        }
    }

    /// <summary>
    /// 文件地理数据库（.gdb）数据源。
    /// </summary>
    [Serializable]
    public class FileGDBDataSource : DataSourceBase
    {
        public override IWorkspace Workspace
        {
            get
            {
                // DataFileName is opened as a file geodatabase. A failure is logged and null is
                // returned, with nothing cached.
                if (workspace == null)
                {
                    try
                    {
                        IWorkspaceFactory factory = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass();
                        workspace = factory.OpenFromFile(this.DataFileName, 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error.Append(ex);
                        return null;
                    }
                }
                return workspace;
            }
        }
    }

    /// <summary>
    /// 规则参照的外部数据源：数据文件（.mdb、.gdb、.shp 或 shapefile 所在目录）及其中的图层。
    /// </summary>
    [Serializable]
    public class CheckForeignDataSouce : DataSourceBase
    {
        public string FeatureClassName { get; set; }

        public override IWorkspace Workspace
        {
            get
            {
                // Without a DataFileName nothing is opened, and the getter returns null unless a
                // workspace is already cached.
                if (workspace == null && !string.IsNullOrEmpty(DataFileName))
                {
                    try
                    {
                        string path = DataFileName;
                        IWorkspaceFactory factory;
                        // The factory is chosen by extension, compared in upper case: .mdb is
                        // opened as a personal geodatabase, .gdb as a file geodatabase, and .shp
                        // or anything else, such as a folder, as a shapefile workspace.
                        switch (Path.GetExtension(path).ToUpperInvariant())
                        {
                            case ".MDB":
                                factory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass();
                                break;
                            case ".GDB":
                                factory = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass();
                                break;
                            case ".SHP":
                                // A .shp path is split. Its folder becomes the workspace, and if
                                // no layer name was set, the file name without extension becomes
                                // FeatureClassName. Example: data\roads.shp opens folder data with
                                // layer roads. This assignment persists on the object.
                                if (string.IsNullOrEmpty(FeatureClassName)) FeatureClassName = Path.GetFileNameWithoutExtension(path);
                                path = Path.GetDirectoryName(path);
                                factory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
                                break;
                            default:
                                factory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
                                break;
                        }
                        workspace = factory.OpenFromFile(path, 0);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error.Append(ex);
                        return null;
                    }
                }
                return workspace;
            }
        }

        /// <summary>打开参照图层；打不开时返回null</summary>
        public IFeatureClass GetSouceFeatureClass()
        {
            try
            {
                // Workspace is read before FeatureClassName is tested, so a .shp source has its
                // layer name filled in time for the check.
                IFeatureWorkspace featureWorkspace = Workspace as IFeatureWorkspace;
                if (featureWorkspace == null || string.IsNullOrEmpty(FeatureClassName)) return null;
                return featureWorkspace.OpenFeatureClass(FeatureClassName);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        public override string ToString()
        {
            // Example: roads.gdb with layer LCA shows as roads.gdb|LCA. Without a layer only the
            // path is shown, and without a path the result is an empty string.
            return string.IsNullOrEmpty(DataFileName) ? string.Empty : DataFileName + (string.IsNullOrEmpty(FeatureClassName) ? "" : "|" + FeatureClassName);
        }
    }
}
