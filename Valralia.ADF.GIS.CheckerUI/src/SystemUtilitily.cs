/*
 * Shows the open-data dialog with a chosen set of filters and turns the user's selection into
 * DataSourceBase objects. Each selected item's category picks SdeDataSource, AccessDataSource,
 * FileGDBDataSource, ShapeFileDataSource or FolderDataSource, and the item's FullName becomes
 * DataFileName. Other helpers list the feature classes and tables of an ESRI workspace, test names
 * for rejected characters and map layer codes to display names. Every method is static and keeps
 * no state between calls, and each dialog method builds its own dialog. Failures are written to
 * LogHelper.Error and returned as null or as the list built so far, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;

using System.Data.OleDb;
using System.IO;

using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.OpenDataDialog;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 开放数据窗口位置默认按照系统程序启动界面位置打开
    /// </summary>
    public class SystemUtilitily
    {
        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns>
        /// 空间数据库连接
        /// 失败 则返回null
        /// </returns>
        public static DataSourceBase GetSpatialDatabaseConn(List<enumFilter> gwObjFilterLst)
        {
            // The result stays null unless the dialog returns OK with at least one selection whose
            // category is SDE or Access. A cancel, an empty selection or any other category all
            // yield null.
            DataSourceBase resultSpatialDatabaseConn = null;
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                // Adds exactly the caller's filters. An empty list adds none, and a null list
                // throws here; the catch logs that and returns null.
                foreach (enumFilter filterTmp in gwObjFilterLst)
                {
                    gwOpenDataDialog.AddFilter(filterTmp);
                }
                gwOpenDataDialog.Title = "打开数据库连接";
                gwOpenDataDialog.RestoreLocation = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    if (gwObjArrSelected.Count > 0)
                    {
                        IGWObject gwObjSelectedItem = null;
                        // Only the first selected item is used, even if the selection holds
                        // several.
                        gwObjSelectedItem = gwObjArrSelected[0];
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategorySdeDatabase)
                        {
                            SdeDataSource t = new SdeDataSource();
                            t.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn = t;
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryAccessDatabase)
                        {
                            AccessDataSource av = new AccessDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn = av;
                        }
                        else
                        {
                            // An item of any other category, such as a file geodatabase, gives
                            // null even though the dialog closed with OK.
                            resultSpatialDatabaseConn = null;
                        }

                    }
                }
                return resultSpatialDatabaseConn;
            }
            catch (Exception ex)
            {
                // Any exception, from the dialog or from building the data source, is logged and
                // reported as null. Callers therefore see the same value as for a cancel.
                LogHelper.Error.Append(ex);
                resultSpatialDatabaseConn = null;
                return resultSpatialDatabaseConn;
            }
        }


        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns>
        /// 空间数据库连接
        /// 失败 则返回null
        /// </returns>
        public static DataSourceBase GetSourceSpatialDatabaseConn()
        {
            // Uses the same selection-to-data-source mapping as GetSpatialDatabaseConn, but the
            // dialog offers only the SDE filter. The Access branch still maps an Access item if
            // the selection contains one.
            DataSourceBase resultSpatialDatabaseConn = null;
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterSdeDatasets);
                gwOpenDataDialog.Title = "打开数据库连接";
                gwOpenDataDialog.RestoreLocation = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    if (gwObjArrSelected.Count > 0)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[0];
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategorySdeDatabase)
                        {
                            SdeDataSource t = new SdeDataSource();
                            t.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn = t;
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryAccessDatabase)
                        {
                            AccessDataSource av = new AccessDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn = av;
                        }
                        else
                        {
                            resultSpatialDatabaseConn = null;
                        }

                    }
                }
                return resultSpatialDatabaseConn;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                resultSpatialDatabaseConn = null;
                return resultSpatialDatabaseConn;
            }
        }

        /// <summary>
        /// 获取待检数据
        /// </summary>
        /// <returns>
        /// 数据源集合
        /// 失败 则返回空集合
        /// </returns>
        public static IList<DataSourceBase> GetDLGDataSourceList()
        {
            // Starts as an empty list, so a cancel or a logged failure still returns a non-null
            // list. Multi-selection is enabled and every selected item is examined.
            IList<DataSourceBase> resultSpatialDatabaseConn = new List<DataSourceBase>();
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterDLGDatasets);
                gwOpenDataDialog.Title = "选择待检数据";
                gwOpenDataDialog.RestoreLocation = true;
                gwOpenDataDialog.AllowMultiSelect = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    for (int i = 0; i < gwObjArrSelected.Count; i++)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[i];
                        // Four categories are recognised: SDE, Access, file geodatabase and
                        // shapefiles. An item of any other category is skipped without a message,
                        // so the list can be shorter than the selection.
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategorySdeDatabase)
                        {
                            SdeDataSource t = new SdeDataSource();
                            t.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(t);
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryAccessDatabase)
                        {
                            AccessDataSource av = new AccessDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(av);
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryGdb)
                        {
                            FileGDBDataSource av = new FileGDBDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(av);
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryShapeFiles)
                        {
                            ShapeFileDataSource av = new ShapeFileDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(av);
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // The list is not cleared here. If an item fails midway, the items added before
                // the failure are still returned.
                LogHelper.Error.Append(ex);
            }
            return resultSpatialDatabaseConn;
        }

        /// <summary>
        /// 获取待检数据
        /// </summary>
        /// <returns>
        /// 数据源
        /// 失败 则返回null
        /// </returns>
        public static DataSourceBase GetDLGDataSource()
        {
            // Offers the SDE, Access, DLG and MDB filters with multi-selection off. It maps the
            // selection with the same four-category rule as GetDLGDataSourceList, then returns the
            // first element.
            IList<DataSourceBase> resultSpatialDatabaseConn = new List<DataSourceBase>();
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterSdeDatasets);
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterAccessDatasets);
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterDLGDatasets);
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterMDBDatasets);
                gwOpenDataDialog.Title = "选择待检数据";
                gwOpenDataDialog.RestoreLocation = true;
                gwOpenDataDialog.AllowMultiSelect = false;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    for (int i = 0; i < gwObjArrSelected.Count; i++)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[i];
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategorySdeDatabase)
                        {
                            SdeDataSource t = new SdeDataSource();
                            t.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(t);
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryAccessDatabase)
                        {
                            AccessDataSource av = new AccessDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(av);
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryGdb)
                        {
                            FileGDBDataSource av = new FileGDBDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(av);
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryShapeFiles)
                        {
                            ShapeFileDataSource av = new ShapeFileDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn.Add(av);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // On failure null is returned rather than a partial result, unlike
                // GetDLGDataSourceList.
                return null;
            }
            // The list is empty when the dialog was cancelled or the selected item's category was
            // none of the four handled ones; both cases return null.
            if (resultSpatialDatabaseConn.Count == 0)
            {
                return null;
            }
            return resultSpatialDatabaseConn[0];
        }

        /// <summary>
        /// 获取质检输出到的空间数据库连接
        /// </summary>
        /// <returns>
        /// 空间数据库连接
        /// 失败 则返回null
        /// </returns>
        public static DataSourceBase GetTargetSpatialDatabaseConn()
        {
            // Offers the MDB and SDE filters. A selected SDE item becomes SdeDataSource and an
            // Access item becomes AccessDataSource; anything else, or a cancel, gives null.
            DataSourceBase resultSpatialDatabaseConn = null;
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterMDBDatasets);
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterSdeDatasets);
                gwOpenDataDialog.Title = "打开数据库连接";
                gwOpenDataDialog.RestoreLocation = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    if (gwObjArrSelected.Count > 0)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[0];
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategorySdeDatabase)
                        {
                            SdeDataSource t = new SdeDataSource();
                            t.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn = t;
                        }
                        else if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryAccessDatabase)
                        {
                            AccessDataSource av = new AccessDataSource();
                            av.DataFileName = gwObjSelectedItem.FullName;
                            resultSpatialDatabaseConn = av;
                        }
                        else
                        {
                            resultSpatialDatabaseConn = null;
                        }

                    }
                }                
                return resultSpatialDatabaseConn;
            }
            catch (Exception ex)
            {
                // Logged failures return null, the same value as a cancel.
                LogHelper.Error.Append(ex);
                resultSpatialDatabaseConn = null;
                return resultSpatialDatabaseConn;
            }
        }

        /// <summary>
        /// 获取工作空间里的所有表和矢量图层
        /// </summary>
        /// <param name="workSpace">工作空间</param>
        /// <returns>表和矢量图层</returns>
        public static List<IDatasetName> GetAllFeatClassAndTables(IWorkspace workSpace)
        {
            // Collects dataset names in three passes: top-level feature classes, then standalone
            // tables, then the feature classes one level inside each feature dataset. The list
            // keeps that order and is not de-duplicated.
            List<IDatasetName> iDatasetNameLst = new List<IDatasetName>();
            try
            {
                //获取所有矢量图层
                IEnumDatasetName iEnumDatasetName = workSpace.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
                // Each enumerator is read with Next until it returns null, which marks its end.
                IDatasetName iDatasetName = iEnumDatasetName.Next();
                while (iDatasetName != null)
                {
                    iDatasetNameLst.Add(iDatasetName);
                    iDatasetName = iEnumDatasetName.Next();
                }

                //获取所有独立表格
                iEnumDatasetName = workSpace.get_DatasetNames(esriDatasetType.esriDTTable);
                iDatasetName = iEnumDatasetName.Next();
                while (iDatasetName != null)
                {
                    iDatasetNameLst.Add(iDatasetName);
                    iDatasetName = iEnumDatasetName.Next();
                }

                //获取要素数据集下的所有矢量图层
                iEnumDatasetName = workSpace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
                iDatasetName = iEnumDatasetName.Next();
                while (iDatasetName != null)
                {
                    // SubsetNames lists the datasets held in this feature dataset. Only those
                    // direct members are added; the feature dataset's own name is not.
                    IEnumDatasetName iEnumDatasetNameSub = iDatasetName.SubsetNames;
                    IDatasetName iDatasetNameSub = iEnumDatasetNameSub.Next();
                    while (iDatasetNameSub != null)
                    {
                        iDatasetNameLst.Add(iDatasetNameSub);
                        iDatasetNameSub = iEnumDatasetNameSub.Next();
                    }
                    iDatasetName = iEnumDatasetName.Next();
                }

                return iDatasetNameLst;
            }
            catch (Exception ex)
            {
                // Returns null, not an empty list, on failure, and names gathered before the
                // failure are dropped. A null workSpace also ends here, so callers must check for
                // null.
                LogHelper.Error.Append(ex);
                iDatasetNameLst = null;
                return iDatasetNameLst;
            }
        }


        /// <summary>
        /// Returns true if s contains any of nine characters: backslash, slash, colon, asterisk,
        /// question mark, double quote, less-than, greater-than or vertical bar. For example, "a?b"
        /// gives true and "ab_1" gives false.
        /// </summary>
        public static bool ContainUnLegalChar(string s)
        {
            try
            {
                if (s.Contains(@"\") || s.Contains(@"/") || s.Contains(@":") || s.Contains(@"*") || s.Contains(@"?") || s.Contains(@"""") || s.Contains(@"<") || s.Contains(@">") || s.Contains(@"|"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                // A null s makes Contains throw. The exception is logged and the string is
                // reported as containing a rejected character.
                LogHelper.Error.Append(ex);
                return true;
            }
           
        }

        public static bool ContainUnLegalCharEx(string s)
        {
            try
            {
                // TrimEnd with an empty char array removes trailing white space, so only spaces
                // before the last non-space character count. "ab " gives false, while " ab" and "a
                // b" give true.
                if (s.TrimEnd(new char[0]).Contains(" "))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // As in ContainUnLegalChar, a null s is logged and treated as rejected by
                // returning true.
                LogHelper.Error.Append(ex);
                return true;
            }
        }
        
        /// <summary>
        /// 获取待检数据级下的所有子文件夹
        /// </summary>
        /// <returns>
        /// 数据源集合
        /// 失败 则返回空集合
        /// </returns>
        public static IList<DataSourceBase> GetDataSourceList()
        {
            IList<DataSourceBase> resultSpatialDatabaseConn = new List<DataSourceBase>();
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterDLGDatasets);
                gwOpenDataDialog.Title = "选择待检数据";
                gwOpenDataDialog.RestoreLocation = true;
                gwOpenDataDialog.AllowMultiSelect = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    for (int i = 0; i < gwObjArrSelected.Count; i++)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[i];
                        // Only shapefile-category items are opened as directories. GetDirectories
                        // returns immediate subfolders only, and a missing path throws; the catch
                        // below logs it.
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryShapeFiles)
                        {
                            DirectoryInfo fileDir = new DirectoryInfo(gwObjSelectedItem.FullName);

                            DirectoryInfo[] dirSub = fileDir.GetDirectories();
                            foreach (DirectoryInfo dirSubItem in dirSub)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return resultSpatialDatabaseConn;
        }
        /// <summary>
        /// 获取待检数据级下的所有子文件夹路径
        /// </summary>
        /// <returns>
        /// 数据源路径集合
        /// 失败 则返回空集合
        /// </returns>
        public static IList<string> GetDataSourcePathList()
        {
            // Collects full paths rather than data source objects. For each selected item of the
            // shapefile category, every immediate subfolder of that item's path is added. Choosing
            // a folder with subfolders A and B therefore yields two paths, ending in A and B.
            IList<string> resultSpatialDatabaseConn = new List<string>();
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterDLGDatasets);
                gwOpenDataDialog.Title = "选择待检数据";
                gwOpenDataDialog.RestoreLocation = true;
                gwOpenDataDialog.AllowMultiSelect = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    for (int i = 0; i < gwObjArrSelected.Count; i++)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[i];
                        // Selected items of any other category add nothing.
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryShapeFiles)
                        {
                            DirectoryInfo fileDir = new DirectoryInfo(gwObjSelectedItem.FullName);

                            // GetDirectories lists only the first level of subfolders, not deeper
                            // ones. A missing or unreadable folder throws, and the catch logs it.
                            DirectoryInfo[] dirSub = fileDir.GetDirectories();
                            foreach (DirectoryInfo dirSubItem in dirSub)
                            {
                                resultSpatialDatabaseConn.Add(dirSubItem.FullName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Paths added before an exception remain in the returned list.
                LogHelper.Error.Append(ex);
            }
            return resultSpatialDatabaseConn;
        }

        /// <summary>
        /// Maps a layer code to its display name, comparing case-insensitively by upper-casing both
        /// sides. An unknown code comes back unchanged: "dltb" returns the DLTB entry's value and
        /// "ABC" returns "ABC". A null key throws NullReferenceException, because nothing here
        /// catches exceptions.
        /// </summary>
        public static string TranslateLayerName(string key)
        {
            string result = key;
            // The table is rebuilt on every call. Several codes share one display name, such as
            // XZQ and XZQGJ, so the mapping cannot be reversed reliably.
            Dictionary<string, string> valuedic = new Dictionary<string, string>()
            {
                {"XZQ","行政区"},
                {"XZQJX","行政区界线"},
                {"XZZJ","行政注记"},
                {"JBNTBHQ","基本农田保护区"},
                {"JBNTBHPK","基本农田保护片块"},
                {"JBNTBHTB","基本农田保护图斑"},
                {"JBNTZJ","基本农田注记"},
                {"JZ","界桩"},
                {"BHJX","保护界线"},
                {"BHJXZJ","保护界线注记"},
                {"JBNTBZP","基本农田标志牌"},
                {"JBNTBZPZJ","基本农田标志牌注记"},
                {"JBNTBHPKZR","基本农田保护片块责任扩展表"},
                {"JBNTBHTBZL","基本农田保护图斑质量扩展表"},
                {"JBNTBHTBZR","基本农田保护图斑责任扩展表"},
                {"JBNTXZDJB","基本农田现状登记表"},
                {"JBNTHRHC","基本农田划入划出"},
                {"JBNTHRHCZJ","基本农田划入划出注记"},
                {"DLTB","地类图斑"},
                {"GHJBNTTZ","规划基本农田调整"},
                {"XZQGJ","行政区"},
                {"DLTBGJ","地类图斑"},
                {"DGX","等高线"},
                {"GCZJD","高程注记点"},
                {"XZDW","线状地物"},
                {"LXDW","零星地物"},
                {"TDLYYSZJ","土地利用要素注记"},
            };
            // A linear scan is used instead of a dictionary lookup because the dictionary's
            // default comparer is case-sensitive. The first matching key wins.
            foreach (KeyValuePair<string, string> item in valuedic)
            {
                if (item.Key.ToUpper().Equals(key.ToUpper()))
                {
                    result = item.Value;
                    break;
                }
            }
            return result;
        }
        

        /// <summary>
        /// 获取待检数据级下的所有子文件夹
        /// </summary>
        /// <returns>
        /// 数据源集合
        /// 失败 则返回空集合
        /// </returns>
        public static IList<DataSourceBase> GetFirstFolderDataSourceList()
        {
            // Works like GetDataSourcePathList, but each immediate subfolder of a selected
            // shapefile-category item is wrapped in a FolderDataSource whose DataFileName is the
            // subfolder's full path. The selected folder itself is not added.
            IList<DataSourceBase> resultSpatialDatabaseConn = new List<DataSourceBase>();
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterDLGDatasets);
                gwOpenDataDialog.Title = "选择待检数据";
                gwOpenDataDialog.RestoreLocation = true;
                gwOpenDataDialog.AllowMultiSelect = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    for (int i = 0; i < gwObjArrSelected.Count; i++)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[i];
                        if (gwObjSelectedItem.Category == enumObjectCategory.GWObjectCategoryShapeFiles)
                        {
                            DirectoryInfo fileDir = new DirectoryInfo(gwObjSelectedItem.FullName);

                            DirectoryInfo[] dirSub = fileDir.GetDirectories();
                            foreach (DirectoryInfo dirSubItem in dirSub)
                            {
                                FolderDataSource t = new FolderDataSource();
                                t.DataFileName = dirSubItem.FullName;
                                resultSpatialDatabaseConn.Add(t);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Data sources added before an exception stay in the returned list.
                LogHelper.Error.Append(ex);
            }
            return resultSpatialDatabaseConn;
        }


        /// <summary>
        /// 获取所选的待检数据文件夹
        /// </summary>
        /// <returns>
        /// 数据源集合
        /// 失败 则返回空集合
        /// </returns>
        public static IList<DataSourceBase> GetFolderDataSourceList()
        {
            // Unlike GetFirstFolderDataSourceList, each selected item becomes a FolderDataSource
            // directly, whatever its category and without looking at subfolders. Selecting three
            // items yields three entries in selection order.
            IList<DataSourceBase> resultSpatialDatabaseConn = new List<DataSourceBase>();
            try
            {
                GwOpenDataDialog gwOpenDataDialog = new GwOpenDataDialog();
                gwOpenDataDialog.AddFilter(enumFilter.GWFilterDLGDatasets);
                gwOpenDataDialog.Title = "选择待检数据";
                gwOpenDataDialog.RestoreLocation = true;
                gwOpenDataDialog.AllowMultiSelect = true;
                DialogResult dialogResult = gwOpenDataDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    IGWObjectArray gwObjArrSelected = gwOpenDataDialog.Selection;
                    for (int i = 0; i < gwObjArrSelected.Count; i++)
                    {
                        IGWObject gwObjSelectedItem = null;
                        gwObjSelectedItem = gwObjArrSelected[i];
                        FolderDataSource t = new FolderDataSource();
                        t.DataFileName = gwObjSelectedItem.FullName;
                        resultSpatialDatabaseConn.Add(t);
                    }
                }
            }
            catch (Exception ex)
            {
                // A cancel leaves the list empty; after an exception, the items added so far are
                // returned.
                LogHelper.Error.Append(ex);
            }
            return resultSpatialDatabaseConn;
        }
    }
}
