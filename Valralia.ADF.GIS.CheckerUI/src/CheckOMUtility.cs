/*
 * Stores, loads, lists, deletes and marks as default the serialized check objects of each
 * enumCheckOMType, using either the TBCHECK_SCHEME table or per-type files on local disk.
 * SysEnvironment.IsUseDB picks the branch in almost every public method. In the database branch
 * each object is a row keyed by F_ID, F_Name and F_Type, and its BinaryFormatter bytes sit in the
 * F_Content blob. In the file branch each type maps to one folder and one extension, for example
 * DataModel to DataStructFolder and ".ckdst". The static dialogs and the CheckOMcn display name
 * are shared state, so the Init methods reconfigure them before each dialog or message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.GIS.CheckerCore;
using System.IO;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Runtime.Serialization.Formatters.Binary;
using Valralia.ADF.MIS.DB.Public;
using System.Data;
using Valralia.ADF.MIS.Core;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 对检查对象的基本操作
    /// </summary>
    public class CheckOMUtility
    {
        /// <summary>
        /// Every SQL statement and blob call in this class targets this one table, and the F_Type
        /// column tells the object types apart.
        /// </summary>
        public const string Table_DLGCheck = "TBCHECK_SCHEME";
        /// <summary>
        /// These display names feed CheckOMcn, which is joined into dialog titles, file filters and
        /// success or failure messages. The database identifies a type by its enum name, not by
        /// these strings.
        /// </summary>
        public const string DataModel = "数据模型";
        public const string CheckItems = "质检项";
        public const string CheckScheme = "质检方案";
        public const string QualityModel = "质量模型";
        public const string CatalogModel = "目录模型";
        public const string MetaDataModel = "元数据模型";

        //数据库操作辅助对象
        private static DBHelper DBHelper;
        /// <summary>
        /// The static constructor sets this and DBHelper only when the database is in use;
        /// otherwise they keep null and 0. The value is written into F_UserID on every insert.
        /// </summary>
        private static int UserID;

        //打开和另存的文件选择对话框
        private static OpenFileDialog OpenDlg = new OpenFileDialog();
        /// <summary>
        /// Both dialogs are single static instances reused by every call. InitDialog or
        /// InitDialogEx must run first, because a type without a case keeps the filter and folder
        /// left by the previous call.
        /// </summary>
        private static SaveFileDialog SaveDlg = new SaveFileDialog();

        //记录当前关联对象的名称
        private static string CheckOMcn;
        /// <summary>
        /// Create replaces this form with a new instance on each call.
        /// </summary>
        private static FormNew frmNew;
        private static FormOpen frmOpen;

        /// <summary>
        /// Display name for the task type. InitCheckOMName has no case for that type and leaves
        /// CheckOMcn unchanged for it.
        /// </summary>
        public static string CheckTask
        {
            get { return "质检任务"; }
        }

       
        /// <summary>
        /// Runs once, on first use of the class. If IsUseDB is false at that moment, the database
        /// branches later work with a null DBHelper.
        /// </summary>
        static CheckOMUtility()
        {
            //使用数据库时，初始化数据库操作辅助对象和当前用户
            if (SysEnvironment.IsUseDB)
            {
                DBHelper = SysEnvironment.DBHelper;
                UserID = SysEnvironment.UserID;
            }
        }

        #region 初始化

        /// <summary>
        /// 根据类型初始化CheckOMcn
        /// </summary>
        /// <param name="sCheckOM"></param>
        private static void InitCheckOMName(enumCheckOMType sCheckOM)
        {
            // CheckTask, CheckTaskContainer and unknown values fall through without assignment, so
            // CheckOMcn keeps the name from the previous call.
            switch (sCheckOM)
            { 
                case enumCheckOMType.DataModel:CheckOMcn = DataModel;
                    break;
                case enumCheckOMType.CheckItems:CheckOMcn = CheckItems;
                    break;
                case enumCheckOMType.CheckScheme:CheckOMcn = CheckScheme;
                    break;
                case enumCheckOMType.QualityModel:CheckOMcn = QualityModel;
                    break;
                case enumCheckOMType.CatalogModel:CheckOMcn = CatalogModel;
                    break;
                case enumCheckOMType.MetaDataModel:CheckOMcn = MetaDataModel;
                    break;
                case enumCheckOMType.CheckTask:
                case enumCheckOMType.CheckTaskContainer:
                default:
                    break;
            }
        }

        /// <summary>
        /// 根据当前质检对象类型初始化打开和另存的文件选择对话框。
        /// 质检设置时不考虑目录模型。
        /// </summary>
        /// <param name="sCheckOM"></param>
        private static void InitDialog(enumCheckOMType sCheckOM)
        {
            // Sets CheckOMcn first, because the filters and titles below are built from it.
            InitCheckOMName(sCheckOM);
            // Clearing FileName stops a name chosen in an earlier dialog from being offered again.
            // RestoreDirectory makes the dialog put the working directory back after it closes.
            OpenDlg.FileName = string.Empty;
            OpenDlg.RestoreDirectory = true;
            OpenDlg.Multiselect = false;
            SaveDlg.FileName = string.Empty;
            SaveDlg.RestoreDirectory = true;
            string sOpen = "打开";
            string sSaveAs = "另存";
            // Each case pairs a folder with an extension. The pairs must match GetFileName and
            // ReadCheckOM, or a saved file cannot be found again. DataModel and MetaDataModel
            // share DataStructFolder and differ only by extension.
            switch (sCheckOM)
            {
                case enumCheckOMType.DataModel:
                    OpenDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckdst)|*.ckdst";                    
                    SaveDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckdst)|*.ckdst";
                    break;
                case enumCheckOMType.CheckItems:
                    OpenDlg.InitialDirectory = SystemPathUtility.TemplateCheckItems;                    
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckitms)|*.ckitms";                     
                    SaveDlg.InitialDirectory = SystemPathUtility.TemplateCheckItems;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckitms)|*.ckitms";
                    break;
                case enumCheckOMType.CheckScheme:
                    OpenDlg.InitialDirectory = SystemPathUtility.SchemeFolder;                    
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckschm)|*.ckschm"; 
                    SaveDlg.InitialDirectory = SystemPathUtility.SchemeFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckschm)|*.ckschm";
                    break;
                case enumCheckOMType.QualityModel:
                    OpenDlg.InitialDirectory = SystemPathUtility.QualityModelFolder;                   
                    OpenDlg.Filter = CheckOMcn + "文件(*.qmdl)|*.qmdl";                     
                    SaveDlg.InitialDirectory = SystemPathUtility.QualityModelFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.qmdl)|*.qmdl";
                    break;
                case enumCheckOMType.MetaDataModel:
                    OpenDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckmdm)|*.ckmdm";
                    SaveDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckmdm)|*.ckmdm";
                    break;
                // CatalogModel falls here, so its dialogs keep the folder and filter left by the
                // previous call.
                default:
                    break;
            }
            // With DataModel the titles become "打开数据模型" and "另存数据模型".
            OpenDlg.Title = sOpen + CheckOMcn;
            SaveDlg.Title = sSaveAs + CheckOMcn;
        }

        /// <summary>
        /// 根据当前质检对象类型初始化打开和另存的文件选择对话框。
        /// 质量检查时考虑目录模型。
        /// </summary>
        /// <param name="sCheckOM"></param>
        private static void InitDialogEx(enumCheckOMType sCheckOM)
        {
            // Same setup as InitDialog, plus two differences: CheckItems allows several files to
            // be picked, and CatalogModel gets its own folder and ".ckcpg" filter.
            InitCheckOMName(sCheckOM);
            OpenDlg.FileName = string.Empty;
            OpenDlg.RestoreDirectory = true;
            // Multiselect is reset here so that only the CheckItems case below turns it back on.
            OpenDlg.Multiselect = false;
            SaveDlg.FileName = string.Empty;
            SaveDlg.RestoreDirectory = true;
            string sOpen = "打开";
            string sSaveAs = "另存";
            switch (sCheckOM)
            {
                case enumCheckOMType.DataModel:
                    OpenDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckdst)|*.ckdst";
                    SaveDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckdst)|*.ckdst";
                    break;
                case enumCheckOMType.CheckItems:
                    OpenDlg.InitialDirectory = SystemPathUtility.TemplateCheckItems;
                    // Callers read only OpenDlg.FileName, which holds the first selected file, so
                    // the other selections are not loaded here.
                    OpenDlg.Multiselect = true;
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckitms)|*.ckitms";
                    SaveDlg.InitialDirectory = SystemPathUtility.TemplateCheckItems;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckitms)|*.ckitms";
                    break;
                case enumCheckOMType.CheckScheme:
                    OpenDlg.InitialDirectory = SystemPathUtility.SchemeFolder;
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckschm)|*.ckschm";
                    SaveDlg.InitialDirectory = SystemPathUtility.SchemeFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckschm)|*.ckschm";
                    break;
                case enumCheckOMType.QualityModel:
                    OpenDlg.InitialDirectory = SystemPathUtility.QualityModelFolder;
                    OpenDlg.Filter = CheckOMcn + "文件(*.qmdl)|*.qmdl";
                    SaveDlg.InitialDirectory = SystemPathUtility.QualityModelFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.qmdl)|*.qmdl";
                    break;
                case enumCheckOMType.CatalogModel:
                    OpenDlg.InitialDirectory = SystemPathUtility.CatalogModelFolder;
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckcpg)|*.ckcpg";
                    SaveDlg.InitialDirectory = SystemPathUtility.CatalogModelFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckcpg)|*.ckcpg";
                    break;
                case enumCheckOMType.MetaDataModel:
                    OpenDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    OpenDlg.Filter = CheckOMcn + "文件(*.ckmdm)|*.ckmdm";
                    SaveDlg.InitialDirectory = SystemPathUtility.DataStructFolder;
                    SaveDlg.Filter = CheckOMcn + "文件(*.ckmdm)|*.ckmdm";
                    break;
            }
            OpenDlg.Title = sOpen + CheckOMcn;
            SaveDlg.Title = sSaveAs + CheckOMcn;
        }
        #endregion


        #region 私有方法

        /// <summary>
        /// 得到文件名
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
        private static string GetFileName(enumCheckOMType sCheckOM, string sName)
        {
            // Sets CheckOMcn as a side effect, which DelCheckOM and SaveAsDefault later use in
            // their messages.
            InitCheckOMName(sCheckOM);
            string sFileName = string.Empty;
            // Builds folder + "\" + name + extension. For example, CheckScheme with "s1" gives
            // SchemeFolder\s1.ckschm. Types without a case return an empty string.
            switch (sCheckOM)
            {
                case enumCheckOMType.DataModel:
                    sFileName = SystemPathUtility.DataStructFolder + "\\" + sName + ".ckdst";
                    break;
                case enumCheckOMType.CheckItems:
                    sFileName = SystemPathUtility.TemplateCheckItems + "\\" + sName + ".ckitms";
                    break;
                case enumCheckOMType.CheckScheme:
                    sFileName = SystemPathUtility.SchemeFolder + "\\" + sName + ".ckschm";
                    break;
                case enumCheckOMType.QualityModel:
                    sFileName = SystemPathUtility.QualityModelFolder + "\\" + sName + ".qmdl";
                    break;
                case enumCheckOMType.CatalogModel:
                    sFileName = SystemPathUtility.CatalogModelFolder + "\\" + sName + ".ckcpg";
                    break;
                case enumCheckOMType.MetaDataModel:
                    sFileName = SystemPathUtility.DataStructFolder + "\\" + sName + ".ckmdm";
                    break;
            }

            return sFileName;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the name can sit inside a quoted SQL literal. For
            // example, a'b becomes a''b. A null input stays null, and string.Format renders it as
            // an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 得到表 指定列的下一个有效ID
        /// </summary>
        /// <param name="sTableName"></param>
        /// <param name="sColumnName"></param>
        /// <returns></returns>
        private static int GetNextValidID(string sTableName, string sColumnName)
        {
            // Returns the current maximum plus one, or 0 when the table has no rows, because MAX
            // over no rows yields NULL. For example, a maximum F_ID of 7 gives 8.
            string sSQl = string.Format("Select Max({0}) iMax From {1}", sColumnName, sTableName);
            DataTable dt = DBHelper.DoQueryEx("Temp", sSQl, true);
            // Only the first cell of the single-row aggregate result is read.
            if (dt.Rows[0][0] == DBNull.Value)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(dt.Rows[0][0]) + 1;
            }           
        }

        /// <summary>
        /// 把对象保存到数据库
        /// </summary>
        /// <param name="data"></param>
        /// <param name="iID"></param>
        private static void Save2DB(object data, int iID)
        {
            // Serializes the whole object graph with BinaryFormatter and writes the bytes into
            // F_Content of the row whose F_ID equals iID. The row must already exist, so callers
            // insert it first.
            using (MemoryStream m = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(m, data);
                byte[] mybyte = m.GetBuffer();               
                                
                DBHelper.SaveBytes2Blob(iID, "F_ID", Table_DLGCheck, "F_Content", ref mybyte);
            }
        }
        #endregion
                
              
        #region 数据操作
        /// <summary>
        /// 更新质检对象
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <param name="pCheckOM"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
        public static bool UpdateCheckOM(enumCheckOMType sCheckOM, object pCheckOM, string sName)
        {
            // Overwrites only the blob of the row matched by name and type. Other columns such as
            // F_IsDefault and F_CreateTime stay as they are.
            try
            {
                DBHelper pHelper = SysEnvironment.DBHelper;
                // The transaction is begun on SysEnvironment.DBHelper, while the blob write,
                // commit and rollback below go through the static DBHelper field.
                pHelper.BeginTransaction();
                string sType = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                // The name is quote-escaped; the type is the enum name, for example "CheckScheme".
                string strFilter = "F_Name='{0}' And F_Type='{1}'";
                strFilter = string.Format(strFilter, EscapeSql(sName), sType);
                using (MemoryStream m = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(m, pCheckOM);
                    byte[] mybyte = m.GetBuffer();
                    DBHelper.SaveBytes2Blob(strFilter, Table_DLGCheck, "F_Content", ref mybyte);
                }

                DBHelper.Commit();
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                DBHelper.Rollback();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取Check对象
        /// </summary>
        /// <param name="sName">Check对象名称</param>
        /// <param name="sCheckOM">Check对象类型</param>
        /// <param name="pCheckOM"></param>
        /// <returns></returns>
        public static bool ReadCheckOM(string sName, enumCheckOMType sCheckOM, out object pCheckOM)
        {
            // The out value stays null on every failure path.
            pCheckOM = null;
            if (SysEnvironment.IsUseDB)
            {
                try
                {
                    string type = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                    // The filter matches by type and name. If several rows share them,
                    // ReadBlob2Bytes decides which blob comes back.
                    string filter = string.Format("F_Type='{0}' And F_Name='{1}'", type, EscapeSql(sName));
                    byte[] bytes = DBHelper.ReadBlob2Bytes(filter, Table_DLGCheck, "F_Content");
                    // The bytes are copied into a fresh stream and rewound to position 0 before
                    // deserializing. Without the rewind, Deserialize would start at the end and
                    // fail.
                    MemoryStream m = new MemoryStream();
                    m.Write(bytes, 0, bytes.Length);
                    m.Position = 0;
                    BinaryFormatter bf = new BinaryFormatter();
                    pCheckOM = bf.Deserialize(m);
                    m.Close();
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                    return false;
                }
            }
            else
            {
                string sFileName = string.Empty;
                // Uses the same folder and extension pairs as GetFileName, except for
                // CatalogModel. That type keeps an empty path, so File.Exists fails and the method
                // returns false.
                switch (sCheckOM)
                {
                    case enumCheckOMType.DataModel:
                        sFileName = SystemPathUtility.DataStructFolder + "\\" + sName + ".ckdst";
                        break;
                    case enumCheckOMType.CheckItems:
                        sFileName = SystemPathUtility.TemplateCheckItems + "\\" + sName + ".ckitms";
                        break;
                    case enumCheckOMType.CheckScheme:
                        sFileName = SystemPathUtility.SchemeFolder + "\\" + sName + ".ckschm";
                        break;
                    case enumCheckOMType.QualityModel:
                        sFileName = SystemPathUtility.QualityModelFolder + "\\" + sName + ".qmdl";
                        break;
                    case enumCheckOMType.MetaDataModel:
                        sFileName = SystemPathUtility.DataStructFolder + "\\" + sName + ".ckmdm";
                        break;
                }

                // A missing file returns false rather than throwing. Errors inside deserialization
                // are not caught here and propagate to the caller.
                if (File.Exists(sFileName))
                {
                    pCheckOM = SerializationUtility.DeSerializationBinFromFile(sFileName);
                    return true;
                }
                return false;
            }
            // Reached only after a successful database read.
            return true;
        }

        /// <summary>
        /// 读取Check对象
        /// </summary>
        /// <param name="id">Check对象ID</param>
        /// <param name="sCheckOM">Check对象类型</param>
        /// <param name="pCheckOM"></param>
        /// <returns></returns>
        public static bool ReadCheckOM(int id, enumCheckOMType sCheckOM, out object pCheckOM)
        {
            // Looks up by F_ID instead of name. Without the database the method returns false at
            // once, because local files are addressed only by name.
            pCheckOM = null;
            if (SysEnvironment.IsUseDB)
            {
                try
                {
                    string type = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                    // The id is an int, so it is formatted straight into the filter with no
                    // quoting.
                    string filter = string.Format("F_Type='{0}' And F_ID={1}", type, id);
                    byte[] bytes = DBHelper.ReadBlob2Bytes(filter, Table_DLGCheck, "F_Content");
                    MemoryStream m = new MemoryStream();
                    m.Write(bytes, 0, bytes.Length);
                    m.Position = 0;
                    BinaryFormatter bf = new BinaryFormatter();
                    pCheckOM = bf.Deserialize(m);
                    m.Close();
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                    return false;
                }
                return true;
            }            
            return false;
        }



        #region 默认方案
        /// <summary>
        /// 设置当前默认对象
        /// </summary>
        /// <param name="sCheckOM"></param>
        private static void SetDefault(enumCheckOMType sCheckOM, object pCheckOM)
        {
            // Only DataModel changes application state: the current designer's data structure is
            // replaced. If pCheckOM is not a CheckDataStruct, the "as" cast assigns null. Every
            // other type is a no-op.
            switch (sCheckOM)
            {
                case enumCheckOMType.DataModel:
                    ApplicationUtility.CurrentDesigner.CurrentDataStruct = pCheckOM as CheckDataStruct;
                    break;
                case enumCheckOMType.CheckItems:
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Marks one object of a type as the default. In the database the F_IsDefault flag is set
        /// on its row; on disk it is written under a fixed default file name. The dialogs are
        /// initialized only so that CheckOMcn holds the right display name for the messages.
        /// </summary>
        public static void SaveAsDefault(enumCheckOMType sCheckOM, object pCheckOM, string sName)
        {
            InitDialog(sCheckOM);
            // The order in the database branch matters. Every row of the type is cleared to
            // F_IsDefault=0 first, so that at most one row ends up flagged. The target row is then
            // updated, or inserted when it is missing.
            if (SysEnvironment.IsUseDB)
            {
                try
                {
                    DBHelper pHelper = SysEnvironment.DBHelper;
                    pHelper.BeginTransaction();
                    string sType = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                    string strSql = "Update {0} Set F_IsDefault=0 Where F_Type='{1}'";
                    string sSql = string.Format(strSql, Table_DLGCheck, sType);
                    pHelper.DoSQL(sSql);                   
                    // GetCheckOMs runs its own query and swallows its errors. If it fails, the
                    // list is empty and the code takes the insert branch.
                    List<string> checkOMNames = GetCheckOMs(sCheckOM);
                    if (checkOMNames.Contains(sName))
                    {
                        // The existing row is flagged as default and its blob is replaced with the
                        // current object, so the default always holds the latest content.
                        strSql = "Update {0} Set F_IsDefault=1 Where F_Name='{1}' And F_Type='{2}'";
                        sSql = string.Format(strSql, Table_DLGCheck, EscapeSql(sName), sType);
                        pHelper.DoSQL(sSql);
                        strSql = "F_Name='{0}' And F_Type='{1}'";
                        sSql = string.Format(strSql, EscapeSql(sName), sType);
                        using (MemoryStream m = new MemoryStream())
                        {
                            BinaryFormatter bf = new BinaryFormatter();
                            bf.Serialize(m, pCheckOM);
                            byte[] mybyte = m.GetBuffer();
                            DBHelper.SaveBytes2Blob(sSql, Table_DLGCheck, "F_Content", ref mybyte);
                        }

                        DBHelper.Commit();
                    }
                    else
                    {
                        // A new row is inserted with F_IsDefault=1 already set. The row is written
                        // before Save2DB, because the blob write needs an existing F_ID.
                        int id = GetNextValidID(Table_DLGCheck, "F_ID");
                        // DateTime.Now is formatted with the current culture's default string, and
                        // to_date parses it with the given pattern. The two formats must agree for
                        // the insert to succeed.
                        strSql = "Insert Into {0}(F_ID,F_Name,F_Type,F_UserID,F_CreateTime,F_IsDefault) Values({1},'{2}','{3}',{4},to_date('{5}','yyyy-MM-dd HH24:Mi:SS'),1)";
                        sSql = string.Format(strSql, Table_DLGCheck, id, EscapeSql(sName), sType, UserID, DateTime.Now);
                        pHelper.DoSQL(sSql);
                        Save2DB(pCheckOM, id);
                        pHelper.Commit();                        
                    }
                    // The in-memory default is applied only after the database work has been
                    // committed.
                    SetDefault(sCheckOM, pCheckOM);
                    DevMessageUtil.ShowMessageDialog("设置默认" + CheckOMcn + "成功！");
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                    DBHelper.Rollback();
                    DevMessageUtil.ShowMessageDialog("设置默认" + CheckOMcn + "失败！");
                }

            }
            else
            {
                try
                {
                    string sFileName = string.Empty;
                    // Fixed file names: "default" gives, for example,
                    // QualityModelFolder\default.qmdl. MetaDataModel is passed "ckmdm", which
                    // gives DataStructFolder\ckmdm.ckmdm. CatalogModel and other types leave the
                    // name empty, so SerializationBin receives an empty path.
                    switch (sCheckOM)
                    {
                        case enumCheckOMType.DataModel:
                            sFileName = GetFileName(sCheckOM, "default");
                            // GetFileNameWithoutExtension turns DataStructFolder\default.ckdst
                            // into "default". The data structure is renamed to that before it is
                            // serialized, so the saved object names itself "default".
                            sName = Path.GetFileNameWithoutExtension(sFileName);
                            (pCheckOM as CheckDataStruct).Name = sName;
                            break;
                        case enumCheckOMType.CheckItems:
                            sFileName = GetFileName(sCheckOM, "default");
                            break;
                        case enumCheckOMType.QualityModel:
                            sFileName = GetFileName(sCheckOM, "default");
                            break;
                        case enumCheckOMType.MetaDataModel:
                            sFileName = GetFileName(sCheckOM, "ckmdm");
                            break;
                        case enumCheckOMType.CatalogModel:
                            break;
                        default:
                            break;
                    }
                    SerializationUtility.SerializationBin(pCheckOM, sFileName);
                    DevMessageUtil.ShowMessageDialog("设置默认" + CheckOMcn + "成功！");
                }
                catch (Exception e)
                {
                    DevMessageUtil.ShowMessageDialog("设置默认" + CheckOMcn + "失败！原因：" + e.Message);
                }
            }
        }

        /// <summary>
        /// Convenience overload that discards the out name.
        /// </summary>
        public static object GetDefaultCheckOM(enumCheckOMType sCheckOM)
        {           
            object ret = null;
            string sName = string.Empty;
            ret = GetDefaultCheckOM(sCheckOM, out sName);
            return ret;
        }

        /// <summary>
        /// With the database, the name comes from the first flagged row of the type. The blob is
        /// then read with a type-and-flag filter. On a read failure the error is logged, null is
        /// returned and sName remains set.
        /// </summary>
        public static object GetDefaultCheckOM(enumCheckOMType sCheckOM, out string sName)
        {
            object ret = null;
            sName = string.Empty;
            if (SysEnvironment.IsUseDB)
            {
                //从数据库配置表中得到默认方案对象
                string type = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                string strFilter = string.Format("Select F_Name From {0} Where F_IsDefault=1 And F_Type='{1}'", Table_DLGCheck, type);
                DataTable dt = DBHelper.DoQueryEx("temp", strFilter, true);
                // No flagged row returns null with sName left as an empty string.
                if (dt.Rows.Count == 0)
                {
                    return null;
                }
                sName = dt.Rows[0][0].ToString();
                // The blob is found by the flag, not by the name just read, so the single-default
                // rule kept by SaveAsDefault is what ties the two together.
                strFilter = string.Format("F_Type='{0}' And F_IsDefault=1", type);
                try
                {
                    byte[] bytes = DBHelper.ReadBlob2Bytes(strFilter, Table_DLGCheck, "F_Content");
                    MemoryStream m = new MemoryStream();
                    m.Write(bytes, 0, bytes.Length);
                    m.Position = 0;
                    BinaryFormatter bf = new BinaryFormatter();
                    ret = bf.Deserialize(m);
                    m.Close();
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                }
            }
            else
            {
                //从配置文件中得到默认对象
                string sFile = string.Empty;
                // Here sName keeps the extension, for example "default.ckdst", unlike the database
                // branch, which returns the bare name. Types other than these three leave the path
                // empty, and null is returned.
                switch (sCheckOM)
                {
                    case enumCheckOMType.DataModel:
                        sName = "default.ckdst";
                        sFile = SystemPathUtility.DataStructFolder + "\\" + sName;
                        break;
                    case enumCheckOMType.CheckItems:
                        sName = "default.ckitms";
                        sFile = SystemPathUtility.TemplateCheckItems + "\\" + sName;
                        break;
                    case enumCheckOMType.QualityModel:
                        sName = "default.qmdl";
                        sFile = SystemPathUtility.QualityModelFolder + "\\" + sName;
                        break;
                    default:
                        break;
                }

                // A missing default file returns null instead of throwing.
                if (File.Exists(sFile))
                {
                    ret = SerializationUtility.DeSerializationBinFromFile(sFile);
                }

            }
            return ret;
        }
        #endregion

        /// <summary>
        /// 删除Check对象
        /// </summary>
        /// <param name="sName">Check对象名称</param>
        /// <param name="sCheckOM">Check对象类型</param>
        /// <returns></returns>
        public static bool DelCheckOM(string sName, enumCheckOMType sCheckOM)
        {
            // The prompt uses CheckOMcn as it stands. In the database branch nothing below
            // reinitializes it, so the label comes from the last Init call. Cancel returns false
            // with no change.
            if (DevMessageUtil.ShowMsgOkCancel("您确定要删除" + CheckOMcn + "'" + sName + "'吗？") == DialogResult.Cancel)
            {
                return false;
            }           

            if (SysEnvironment.IsUseDB)
            {
                try
                {
                    string type = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                    // Deletes every row matching the type and name, including the default row if
                    // this object is the default.
                    string filter = string.Format("Delete From {0} Where F_Type='{1}' And F_Name='{2}'", Table_DLGCheck, type, EscapeSql(sName));
                    DBHelper.DoSQL(filter);
                    DevMessageUtil.ShowMessageDialog("删除" + CheckOMcn + "成功！");
                    return true;
                }
                catch (Exception e)
                {
                    DevMessageUtil.ShowMessageDialog("删除" + CheckOMcn + "失败！原因：" + e.Message);
                }
            }
            else
            {
                // GetFileName on the next lines calls InitCheckOMName as well, so this call only
                // sets the name earlier.
                InitCheckOMName(sCheckOM);
                string filePath;
                try
                {
                    filePath = GetFileName(sCheckOM, sName);
                    // A file that does not exist still counts as a successful delete and returns
                    // true.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    DevMessageUtil.ShowMessageDialog("删除" + CheckOMcn + "成功！");
                    return true;
                }
                catch (Exception e)
                {
                    DevMessageUtil.ShowMessageDialog("删除" + CheckOMcn + "失败！原因：" + e.Message);
                }    
            }
            return false;
        }

        /// <summary>
        /// 得到Check对象集合
        /// </summary>
        /// <param name="sCheckOM">Check对象类型</param>
        /// <returns></returns>
        public static List<string> GetCheckOMs(enumCheckOMType sCheckOM)
        {
            // Errors in either branch are swallowed, so the caller always gets a list that may be
            // empty, never null.
            List<string> list = new List<string>();
            if (SysEnvironment.IsUseDB)
            {
                try
                {
                    // Returns the F_Name of every row of the type, in the order the database
                    // returns them. Duplicates pass through.
                    string strSql = "Select F_Name From {0} Where F_Type='{1}'";
                    string sType = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                    string filter = string.Format(strSql, Table_DLGCheck, sType);
                    DataTable dt = DBHelper.DoQueryEx("Temp", filter, true);
                    if (dt != null)
                    {
                        for (int i = 0; i < dt.Rows.Count;i++ )
                        {
                            string name = dt.Rows[i][0].ToString();
                            list.Add(name);
                        }
                    }
                }
                catch (Exception e)
                {
                }

            }
            else
            {
                //配置文件下以匹配默认名称的方式查找，如果能够匹配到文件后缀，则表示已经保存成功了
                try
                {
                    string folder = string.Empty;
                    string[] files = null;
                    // DataModel, CheckItems, QualityModel and CatalogModel match only names ending
                    // in ".default.<ext>". CheckScheme lists every ".ckschm" file. Types without a
                    // case yield an empty list.
                    switch (sCheckOM)
                    {
                        case enumCheckOMType.DataModel:                       
                            folder = SystemPathUtility.DataStructFolder;
                            files = Directory.GetFiles(folder, "*.default.ckdst");
                            break;
                        case enumCheckOMType.CheckItems:                        
                            folder = SystemPathUtility.TemplateCheckItems;
                            files = Directory.GetFiles(folder, "*.default.ckitms");
                            break;
                        case enumCheckOMType.CheckScheme:                        
                            folder = SystemPathUtility.SchemeFolder;                        
                            files = Directory.GetFiles(folder, "*.ckschm");
                            break;
                        case enumCheckOMType.QualityModel:
                            folder = SystemPathUtility.QualityModelFolder;
                            files = Directory.GetFiles(folder, "*.default.qmdl");
                            break;
                        case enumCheckOMType.CatalogModel:
                            folder = SystemPathUtility.CatalogModelFolder;
                            files = Directory.GetFiles(folder, "*.default.ckcpg");
                            break;
                        default:
                            break;
                    }
                    foreach (string s in files)
                    {
                        // Only the last extension is removed. For example, a.default.qmdl becomes
                        // "a.default".
                        list.Add(Path.GetFileNameWithoutExtension(s));
                    }
                }
                catch (Exception e)
                {
                }
            }
            return list;
        }

        /// <summary>
        /// 打开关联对象
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <returns></returns>
        public static object Open(enumCheckOMType sCheckOM)  
        {       
            // Convenience overload that discards the out name. It returns null when the user
            // cancels or loading fails.
            object ret = null;
            string sName = string.Empty;
            ret = Open(sCheckOM, out sName);
            return ret;
        }


        /// <summary>
        /// 打开关联对象
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <returns></returns>
        public static T Open<T>(enumCheckOMType sCheckOM)
        {
            // The untyped result is cast to T. A cancelled dialog leaves it null.
            object ret = null;
            string sName = string.Empty;
            ret = Open<T>(sCheckOM, out sName);
            return (T)ret;
        }

        /// <summary>
        /// 打开关联对象
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
        public static object Open(enumCheckOMType sCheckOM, out string sName)
        {
            object ret = null;
            sName = string.Empty;
            // Uses the extended dialog setup, so CatalogModel files can be opened and CheckItems
            // allows multiple selection.
            InitDialogEx(sCheckOM);
            try
            {
                if (SysEnvironment.IsUseDB)
                {
                    // With the database, FormOpen lets the user pick a stored object, and its
                    // CurrentCheckOM and CheckOMName become the result. This local variable hides
                    // the static frmOpen field.
                    FormOpen frmOpen = new FormOpen(sCheckOM);
                    if (frmOpen.ShowDialog() == DialogResult.OK)
                    {
                        ret = frmOpen.CurrentCheckOM;
                        sName = frmOpen.CheckOMName;
                    }
                }
                else
                {
                    if (OpenDlg.ShowDialog()==DialogResult.OK)
                    {
                        // For a file, the name handed back is the file name without its extension,
                        // for example "s1" from ...\s1.ckschm.
                        string strFileName = OpenDlg.FileName;
                        ret = SerializationUtility.DeSerializationBin(strFileName);
                        sName = Path.GetFileNameWithoutExtension(strFileName);                      
                    }
                }      
            }
            catch (Exception e)
            {
                DevMessageUtil.ShowMessageDialog("打开" + CheckOMcn + "失败！原因：" + e.Message);
            }
            return ret;
        }



        /// <summary>
        /// 打开关联对象
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
        public static T Open<T>(enumCheckOMType sCheckOM, out string sName)
        {
            object ret = null;
            sName = string.Empty;
            // Same flow as the untyped Open overload, except the file branch deserializes through
            // the generic SerializationUtility overload for T.
            InitDialogEx(sCheckOM);
            try
            {
                if (SysEnvironment.IsUseDB)
                {
                    FormOpen frmOpen = new FormOpen(sCheckOM);
                    if (frmOpen.ShowDialog() == DialogResult.OK)
                    {
                        ret = frmOpen.CurrentCheckOM;
                        sName = frmOpen.CheckOMName;
                    }
                }
                else
                {
                    if (OpenDlg.ShowDialog()==DialogResult.OK)
                    {
                        string strFileName = OpenDlg.FileName;
                        ret = SerializationUtility.DeSerializationBin<T>(strFileName);
                        sName = Path.GetFileNameWithoutExtension(strFileName);                        
                    }
                }       
            }
            catch (Exception e)
            {
                DevMessageUtil.ShowMessageDialog("打开" + CheckOMcn + "失败！原因：" + e.Message);
            }
            // A cancelled dialog or a caught failure leaves ret null before this cast.
            return (T)ret;
        }


        /// <summary>
        /// 新建方案
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
        public static bool Create(enumCheckOMType sCheckOM, out string sName)
        {      
            // Only collects a name through FormNew; nothing is stored. The label shows the display
            // name of the type.
            sName = string.Empty;
            frmNew = new FormNew();
            frmNew.CheckOMType = sCheckOM;
            InitCheckOMName(sCheckOM);
            frmNew.LabelName = CheckOMcn;
            // Cancel and an empty name both return false, leaving sName empty.
            if ((frmNew.ShowDialog() == DialogResult.OK) && (frmNew.CheckOMName != string.Empty))
            {
                sName = frmNew.CheckOMName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存Check方法
        /// </summary>
        /// <param name="sCheckOM">Check对象类型</param>
        /// <param name="pCheckOM">Check对象</param>
        /// <param name="sName">Check对象名称</param>
        /// <returns></returns>
        public static bool Save(enumCheckOMType sCheckOM, object pCheckOM, string sName)
        {
            // A null or empty name is saved as "default". In file mode that is the fixed default
            // file that GetDefaultCheckOM reads.
            if (string.IsNullOrEmpty(sName))
            {
                sName = "default";
            }
            bool ret = false;
            InitDialog(sCheckOM);
            if (SysEnvironment.IsUseDB)
            {
                try
                {
                    // An existing name is overwritten through UpdateCheckOM, which runs its own
                    // transaction. Only new names start a transaction here.
                    List<string> checkOMNames = GetCheckOMs(sCheckOM);
                    if (checkOMNames.Contains(sName))
                    {
                        ret = UpdateCheckOM(sCheckOM, pCheckOM, sName);
                    }
                    else
                    {
                        DBHelper.BeginTransaction();
                        // The id is taken inside the transaction, before the insert, so it can be
                        // stamped into the object.
                        int id = GetNextValidID(Table_DLGCheck, "F_ID");
                        CheckScheme scheme;
                        // Only a CheckScheme gets the new id written into SchemeID before
                        // serialization, so the stored blob carries its own row id. For example, a
                        // maximum F_ID of 4 makes the scheme's SchemeID 5.
                        if (sCheckOM == enumCheckOMType.CheckScheme)
                        {
                            scheme = (CheckScheme)pCheckOM;
                            scheme.SchemeID = id;
                            pCheckOM = scheme;
                        }

                        string sType = Enum.GetName(typeof(enumCheckOMType), sCheckOM);
                        // Unlike SaveAsDefault, this insert leaves F_IsDefault unset, so a new
                        // object is never made the default here.
                        string strSql = "Insert Into {0}(F_ID,F_Name,F_Type,F_UserID,F_CreateTime) Values({1},'{2}','{3}',{4},to_date('{5}','yyyy-MM-dd HH24:Mi:SS'))";
                        string sSql = string.Format(strSql, Table_DLGCheck, id, EscapeSql(sName), sType, UserID, DateTime.Now);
                        DBHelper.DoSQL(sSql);
                        // The row insert must come first, because Save2DB locates the row by F_ID
                        // to write the blob.
                        Save2DB(pCheckOM, id);
                        DBHelper.Commit();
                        ret = true;
                    }
                }
                catch (Exception e)
                {
                    DBHelper.Rollback();
                    LogHelper.Error.Append(e);                   
                }                
            }
            else
            {
                try
                {
                    // Writes to the fixed folder and extension for the type. An existing file with
                    // that name is overwritten by SerializationBin.
                    string sFileName = GetFileName(sCheckOM, sName);
                    SerializationUtility.SerializationBin(pCheckOM, sFileName);
                    ret = true;
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                }
            }
            return ret;            
        }
               
        /// <summary>
        /// 另存Check对象
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <param name="pObject"></param>
        public static void SaveAs(enumCheckOMType sCheckOM, object pObject, ref bool saved)
        {
            // Always writes a local file chosen by the user, even when the database is in use.
            // saved stays false on cancel or on any failure.
            try
            {
                saved = false;
                InitDialogEx(sCheckOM);
                if (SaveDlg.ShowDialog() == DialogResult.OK)
                {
                    string strFileName = SaveDlg.FileName;
                    string strName = Path.GetFileNameWithoutExtension(strFileName);
                    // For the three types that carry a Name, the object is renamed to the chosen
                    // file name before it is written, so the file and the object name agree. Any
                    // other object is written unchanged.
                    if (pObject is CheckDataStruct)
                    {
                        (pObject as CheckDataStruct).Name = strName;
                    }
                    else if (pObject is CheckScheme)
                    {
                        (pObject as CheckScheme).Name = strName;
                    }
                    else if (pObject is GwDataObject)
                    {
                        (pObject as GwDataObject).Name = strName;
                    }
                    SerializationUtility.SerializationBin(pObject, strFileName);
                    saved = true;
                }
            }
            catch (Exception e)
            {
                DevMessageUtil.ShowMessageDialog("保存" + CheckOMcn + "失败！原因：" + e.Message);
            }
        }

        /// <summary>
        /// GP方法中用到
        /// </summary>
        /// <param name="sCheckOM"></param>
        /// <returns></returns>
        public static string GetSavePath(enumCheckOMType sCheckOM)
        {
            // Shows the extended save dialog only to get a path; nothing is written. Cancel
            // returns an empty string.
            string path = "";
            InitDialogEx(sCheckOM);
            if (SaveDlg.ShowDialog() == DialogResult.OK)
            { 
                path = SaveDlg.FileName;          
            }
            return path;
        }

        #endregion
        /// <summary>
        /// 判断是否有重复的名称
        /// </summary>
        /// <param name="name"></param>
        /// <param name="iOMType"></param>
        /// <param name="isUsedDB"></param>
        /// <returns></returns>
        public static bool ObjectNameConflictCheck(string name, enumCheckOMType iOMType, bool isUsedDB)
        {
            // The isUsedDB argument chooses the source instead of SysEnvironment.IsUseDB.
            List<string> checkOMNames = new List<string>();
            //如果使用数据库，从数据库中读取名称集合
            if (isUsedDB)
            {
                checkOMNames = getAllObjectNameListFromDB(iOMType);
            }
            else
            {
                checkOMNames = getAllObjectNameListFromLocal(iOMType);
            }
            //排序
            checkOMNames.Sort(StringComparer.OrdinalIgnoreCase);
            //二分法查对 忽略大小写
            if (checkOMNames.BinarySearch(name, StringComparer.OrdinalIgnoreCase) > -1)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 获取所有数据模型，给GP用
        /// </summary>
        /// <returns></returns>
        public static List<MetaDataModel> GetAllDataModel()
        {
            // Returns a new, empty list on every call; no models are read.
            List<MetaDataModel> models = new List<MetaDataModel>();
            return models;
        }

        /// <summary>
        /// 获取所有质检方案,给GP用
        /// </summary>
        /// <returns></returns>
        public static List<CheckScheme> GetAllScheme()
        {
            // Returns a new, empty list on every call; no schemes are read.
            List<CheckScheme> models = new List<CheckScheme>();
            return models;
        }

        /// <summary>
        /// 从数据库中读取名称集合
        /// </summary>
        /// <param name="iOMType">读取对象类型</param>
        /// <returns>描述集合</returns>
        private static List<string> getAllObjectNameListFromDB(enumCheckOMType iOMType)
        {
            List<string> checkOMNames = new List<string>();            
            string typeName = "";
            // Each case turns the enum value into its own name, so typeName equals the enum name
            // for the listed types and stays empty for the rest.
            switch (iOMType)
            {
                case enumCheckOMType.DataModel:
                    typeName = enumCheckOMType.DataModel.ToString();
                    break;
                case enumCheckOMType.CheckItems:
                    typeName = enumCheckOMType.CheckItems.ToString();
                    break;               
                case enumCheckOMType.CheckScheme:
                    typeName = enumCheckOMType.CheckScheme.ToString();
                    break;
                case enumCheckOMType.MetaDataModel:
                    typeName = enumCheckOMType.MetaDataModel.ToString();
                    break;
                case enumCheckOMType.CatalogModel:
                    typeName = enumCheckOMType.CatalogModel.ToString();
                    break;
                case enumCheckOMType.QualityModel:
                    typeName = enumCheckOMType.QualityModel.ToString();
                    break;
                default:
                    break;
            }            
            if (typeName != "")
            {               
                // The type is matched against F_ObjectType here, while the rest of the class
                // filters on F_Type.
                string strSql = "Select F_Name From {0} Where F_ObjectType='{1}'";
                string filter = string.Format(strSql, Table_DLGCheck, typeName);
                // The using block disposes the reader even if reading throws.
                using (IDataReader pReader = DBHelper.DoQuery(filter))
                {                    
                    while (pReader.Read())
                    {
                        // Empty or null names are skipped; DBNull turns into an empty string
                        // through ToString.
                        if (pReader[0].ToString() != "")
                        {
                            checkOMNames.Add(pReader[0].ToString());
                        }
                    }
                }
            }
            return checkOMNames;
        }
        
        /// <summary>
        /// 从本地指定路径下取得名称集合
        /// </summary>
        /// <param name="iOMType">读取对象类型</param>
        /// <returns>描述集合</returns>
        private static List<string> getAllObjectNameListFromLocal(enumCheckOMType iOMType)
        {
            List<string> checkOMNames = new List<string>();            
            string suffixName = "";
            string checkFolder = "";
            // MetaDataModel is listed with ".ckmdm" here, and DataModel has no case, so DataModel
            // always gives an empty list.
            switch (iOMType)
            {               
                case enumCheckOMType.MetaDataModel:
                    suffixName = "ckmdm";
                    checkFolder = SystemPathUtility.DataStructFolder;
                    break;
                case enumCheckOMType.CheckItems:
                    suffixName = "ckitms";
                    checkFolder = SystemPathUtility.TemplateCheckItems;
                    break;
                case enumCheckOMType.CheckScheme:
                    suffixName = "ckschm";
                    checkFolder = SystemPathUtility.SchemeFolder;
                    break;
                case enumCheckOMType.QualityModel:
                    suffixName = "qmdl";
                    checkFolder = SystemPathUtility.QualityModelFolder;
                    break;
                case enumCheckOMType.CatalogModel:
                    suffixName = "ckcpg";
                    checkFolder = SystemPathUtility.CatalogModelFolder;
                    break;
                default:
                    break;
            }    
            // Both a suffix and a folder are needed; any type without a case returns an empty
            // list.
            if (suffixName != "" && checkFolder != "")
            {
                // Only the top level of the folder is searched, and names are returned without
                // their extension.
                string[] fileList = Directory.GetFiles(checkFolder, "*." +suffixName , SearchOption.TopDirectoryOnly);
                foreach (string fullFilePath in fileList)
                {                    
                    // The existence check skips any file removed between the listing and this
                    // loop.
                    if (File.Exists(fullFilePath))
                    {
                        checkOMNames.Add(Path.GetFileNameWithoutExtension(fullFilePath));                        
                    }
                }
            }
            return  checkOMNames;
        }

        /// <summary>
        /// 从数据库下载所有检查项到本地
        /// </summary>
        public static void DownloadAllCheckItemsFromDB()
        {
            // Does nothing without the database. All errors are swallowed, so the caller cannot
            // tell how many files were written.
            if (SysEnvironment.IsUseDB)
            {
                try
                {
                    //获取数据库中的名称
                    string strSql = "Select F_Name From {0} Where F_ObjectType='{1}'";
                    // Item names are selected through F_ObjectType, the same column
                    // getAllObjectNameListFromDB uses.
                    string typeName = enumCheckOMType.CheckItems.ToString();
                    string filter = string.Format(strSql, Table_DLGCheck, typeName);
                    // The names are read into a list first, so the reader is closed before the
                    // blob reads that follow.
                    IList<string> CheckItemsNameList = new List<string>();
                    using (IDataReader pReader = DBHelper.DoQuery(filter))
                    {
                        while (pReader.Read())
                        {
                            if (pReader[0].ToString() != "")
                            {
                                CheckItemsNameList.Add(pReader[0].ToString());
                            }
                        }
                    }
                    //分别查找每一条记录并下载到本地
                    string path = "";
                    foreach (string name in CheckItemsNameList)
                    {
                        // Each blob is found by type and escaped name, and written to
                        // TemplateCheckItems\<name>.ckitms.
                        strSql = "F_ObjectType='{0}' and  F_Name='{1}'";
                        filter = string.Format(strSql, typeName, EscapeSql(name));
                        path = SystemPathUtility.TemplateCheckItems + "\\" + name + ".ckitms";
                        // An existing file is deleted and then rewritten. If that fails, the item
                        // is skipped and the loop continues with the next one.
                        if (File.Exists(path))
                        {
                            try
                            {
                                //先删除已存在的文件
                                File.Delete(path);
                                DBHelper.ReadBlob2File(path, filter, Table_DLGCheck, "F_Content");
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // A new file is written with no per-item handling, so a failure here
                            // ends the outer try and stops the remaining downloads.
                            DBHelper.ReadBlob2File(path, filter, Table_DLGCheck, "F_Content");
                        }
                    }
                }
                catch (Exception ex)
                {
                }

            }
        }    

    }
}
