/*
 * Runs a check scheme: it flattens a tree of check item types into a list of executable check
 * items, filters that list by the type of the data object being checked or by manual versus
 * automatic checking, and executes the filtered items while forwarding their progress, log and
 * before-save events to its own subscribers. Execution follows one of two paths chosen by the
 * IsItemMultiProcess app setting. In-process, each item runs in turn inside an opened topology
 * workspace. Otherwise, items are cut into batches that are serialized to a parameter file and run
 * by a child process one batch at a time, which reports back through SendMessage as text commands
 * that drive progress, logging and the final counts. Pause, Continue and Stop share flags that the
 * running loops poll, and the success, error and ignored counters are written at the end of each
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Configuration;
using System.IO;
using ESRI.ArcGIS.Geoprocessor;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.SQL;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.QualityNew;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 方案类，是检查项的子集
    /// </summary>
    [Serializable]
    public class CheckScheme:IExecuteControler
    {
        #region 成员变量

        private int _schemeID;
        private string name;
        private string creator;
        private string creationTime;
        private string description;
        /// <summary>
        /// RefreshCheckItems enumerates this list as CheckItemType, so every element it holds is
        /// treated as a root of the type tree.
        /// </summary>
        private ArrayList itemTypes;//存放CheckItem,CheckTypeItem
        /// <summary>
        /// Flat list that every lookup, filter and execution method in this class reads. It is
        /// rebuilt only by RefreshCheckItems (directly or through InitObject), so it stays out of
        /// date after ItemTypes changes until one of those runs.
        /// </summary>
        private List<CheckItem> checkItems;//存放可执行检查项；
        /// <summary>
        /// Cleared by InitObject and by Execute, so GetLogMessage returns only the text from the
        /// latest run, plus anything Stop adds afterwards.
        /// </summary>
        private StringBuilder logMessage;//运行日志
        /// <summary>
        /// Filled by InitDataStruct from the catalog data object; stays unchanged if no matching
        /// folder is found.
        /// </summary>
        private CheckDataStruct dataStruct;

        private QualityModel qualityModel;   //质量模型
        private ErrorLevels errorLevelsInfo; //错误等级

        /// <summary>
        /// Execute reads this task's CurrentCheckObject, the multi-process path clones it for each
        /// batch, and IsCheckCatalog and IsExistCheckItem overwrite it with the runtime's current
        /// task.
        /// </summary>
        private CheckTask chkTask;   //检查任务

        //用于程序暂停
        private bool IsPaused = false;
        /// <summary>
        /// 取消当前检查方案的执行
        /// </summary>
        private bool IsCancel = false;

        /// <summary>
        /// Execute does not read this field; the type it filters by comes from
        /// chkTask.CurrentCheckObject.
        /// </summary>
        private EnumCheckObjectType _checkObjectType;

        /// <summary>
        /// Start overwrites this field and the next two from app settings, so these initial values
        /// only apply when Execute is called without Start.
        /// </summary>
        private bool _isAskforMaxErrorCount = false; //是否询问超出错误最大数的检查记录，只在打开超出错误最大数判断时有效
        /// <summary>
        /// Evaluates to true. ExecuteAllItems reads it to decide whether item_BeforeSaveError2DB is
        /// attached to each item at all, so when it is false no cap is ever applied.
        /// </summary>
        private bool _isOpenMaxErrorCountDef = bool.Parse("true");//打开错误最大数判断
        /// <summary>
        /// Compared strictly in item_BeforeSaveError2DB: a rule must produce more errors than this
        /// before the cap applies.
        /// </summary>
        private int _maxErrorCount = 5000;//错误记录数最大数
        private int _execNum = 0;//执行次数

        #region 此处有用
        /// <summary>
        /// These four counters are written together at the end of
        /// ExecuteAllItems(EnumCheckObjectType). On the multi-process path, ProcessResult also sets
        /// the success and error counts while the batches are running.
        /// </summary>
        private int _successCount = 0;//执行后成功的记录条数
        private int _errorCount = 0;//执行后有质量问题的记录条数
        private int _igoreCount = 0;//执行后忽略的记录条数
        private int _itemCount = 0;//执行前方案内质检静的个数
        #endregion

        /// <summary>
        /// 多进程方式下执行的单个检查处理类对象
        /// </summary>
        [NonSerialized]
        private SingleProcessCheckItem _singleProcessCheckItem;
        /// <summary>
        /// 日志消息事件参数
        /// </summary>
        [NonSerialized]
        private LogEventEventArgs _logArgs;

        /// <summary>
        /// 单进程检查状态信息
        /// </summary>
        private string _processState = "";//单机服务器模式有效
        #endregion

        #region 事件
        /// <summary>
        /// 通知客户端运行日志的委托
        /// </summary>
        public event ExecuteLogEventHandler OnLogChanged = null;
        /// <summary>
        /// 通知客户端检查项进度的委托
        /// </summary>
        public event ExecuteProgressEventHandler OnItemProgress = null;
        /// <summary>
        /// 通知客户端检查规则进度的委托
        /// </summary>
        public event ExecuteProgressEventHandler OnRuleProgress = null;
        /// <summary>
        /// 检查结果保存前激发的事件，可用于在规模较大的保存时提出询问，使用户选择是要保存全部的检查结果还是仅保存最大错误记录数
        /// </summary>
        public event CheckItem.BeforeSaveError2DBEventHandler BeforeSaveError2DB = null;

        /// <summary>
        /// InitDataStruct searches this object's tree for the data model, so it must be set before
        /// InitObject. IsCheckCatalog reads the same property through the current task's scheme.
        /// </summary>
        private GwDataObject _catalogDataObject;
        
        #region 公共属性

        /// <summary>
        /// 方案ID
        /// </summary>
        public int SchemeID
        {
            get { return _schemeID; }
            set { _schemeID = value; }
        }

        /// <summary>
        /// 所属检查任务
        /// </summary>
        public CheckTask ChkTask
        {
            get { return chkTask; }
            set { chkTask = value; }
        }

        /// <summary>
        /// 方案名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 创建者
        /// </summary>
        public string Creator
        {
            get { return creator; }
            set { creator = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreationTime
        {
            get { return creationTime; }
            set { creationTime = value; }
        }

        /// <summary>
        /// 方案描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        
        /// <summary>
        /// 包含的检查项类型树节点
        /// </summary>
        public ArrayList ItemTypes
        {
            get { return itemTypes; }
            set { itemTypes = value; }
        }
        
        /// <summary>
        /// 包含的检查项，较ItemTypes下级
        /// </summary>
        public List<CheckItem> CheckItems
        {
            get { return checkItems; }
            set { checkItems = value; }
        }
        /// <summary>
        /// 数据模型
        /// </summary>
        public CheckDataStruct DataStruct
        {
            get { return dataStruct; }
            set { dataStruct = value; }
        }

        //质量模型
        public QualityModel QualityModel
        {
            get
            {
                return qualityModel;
            }

            set
            {
                qualityModel = value;
            }
        }
        //错误等级
        public ErrorLevels ErrorLevelsInfo
        {
            get
            {
                return errorLevelsInfo;
            }

            set
            {
                errorLevelsInfo = value;
            }
        }

        public GwDataObject CatalogDataObject
        {
            get { return _catalogDataObject; }
            set { _catalogDataObject = value; }
        }

        /// <summary>
        /// 检查对象类型
        /// </summary>
        public EnumCheckObjectType CheckObjectType
        {
            get { return _checkObjectType; }
            set { _checkObjectType = value; }
        }
        /// <summary>
        /// 成功数
        /// </summary>
        public int SuccessCount
        {
            get { return _successCount; }
            set { _successCount = value; }
        }
        /// <summary>
        /// 错误数
        /// </summary>
        public int ErrorCount
        {
            get { return _errorCount; }
            set { _errorCount = value; }
        }
        /// <summary>
        /// 忽略数
        /// </summary>
        public int IgoreCount
        {
            get { return _igoreCount; }
            set { _igoreCount = value; }
        }

        /// <summary>
        /// 质检项数
        /// </summary>
        public int ItemCount
        {
            get { return _itemCount; }
            set { _itemCount = value; }
        }

        #endregion
        #endregion

        #region 构造函数
        /// <summary>
        /// 创建方案类
        /// </summary>
        public CheckScheme()
        {
            // Only the collections and the log start non-null. The task, the catalog data object
            // and the data model remain null until they are assigned or InitDataStruct runs.
            itemTypes = new ArrayList();
            checkItems = new List<CheckItem>();
            logMessage = new StringBuilder();
        }
        #endregion
        #region 公共方法

        /// <summary>
        /// 对象初始化
        /// </summary>
        /// <returns></returns>
        public bool InitObject()
        {
            // The list is rebuilt first so that the back-reference loop below covers the items
            // just collected. InitDataStruct then throws if CatalogDataObject has not been set.
            RefreshCheckItems();
            InitDataStruct();
            foreach (CheckItem item in checkItems)
            {
                // Items reach the scheme's settings and handlers through this back-reference;
                // ExecuteAllItems sets it again before each run.
                item.Scheme = this;
            }

            logMessage = new StringBuilder();

            // Always returns true; failures in the steps above surface as exceptions to the
            // caller.
            return true;
        }

        /// <summary>
        /// 生成本方案的副本，在多线程质检时使用
        /// </summary>
        /// <returns></returns>
        public CheckScheme Clone()
        {
            // MemberwiseClone makes a shallow copy. The copy shares the same ItemTypes and
            // CheckItems lists, the same log builder and the same task with the original, and
            // starts with the same event subscribers.
            CheckScheme cs = MemberwiseClone() as CheckScheme;
            return cs;
        }
        
        /// <summary>
        /// 刷新方案中的检查项集合（checkItems属性）
        /// </summary>
        public void RefreshCheckItems()
        {
            //初始化检查项集合
            checkItems = new List<CheckItem>();
            //获取树形结构中的检查项，加入集合
            foreach (CheckItemType itemType in ItemTypes)
            {
                // Each root type is walked recursively. Items already in the list are skipped, so
                // an item that appears under two types is kept once, under the first type reached.
                AddItems(itemType, ref checkItems);
            }
        }
        
        /// <summary>
        /// 按名称获取方案中指定的检查项
        /// </summary>
        /// <param name="itemName">检查项名称</param>
        /// <returns></returns>
        public CheckItem GetCheckItem(string itemName)
        {
            // Name comparison is exact and case-sensitive. The first match in list order wins, and
            // null is returned when nothing matches.
            foreach (CheckItem item in checkItems)
            {
                if (item.Name == itemName) return item;
            }
            return null;
        }
        
        /// <summary>
        /// 获取指定规则名称的检查项
        /// </summary>
        /// <param name="ruleName">规则别名</param>
        /// <returns></returns>
        public CheckItem GetCheckItemByRuleName(string ruleName)
        {
            try
            {
                foreach (CheckItem item in checkItems)
                {
                    foreach (IRule rule in item.Rules)
                    {
                        // Both sides are upper-cased, so the match ignores case. The first item
                        // owning such a rule is returned. A null ruleName, or a rule with a null
                        // alias, throws here; the exception is logged and null is returned.
                        if (rule.AliasName.ToUpper() == ruleName.ToUpper())
                        {
                            return item;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return null;
        }

        /// <summary>
        /// 获得该方案的错误
        /// </summary>
        /// <returns></returns>
        public List<CheckError> GetErrorResults()
        {
            // Results are concatenated in CheckItems order. Items whose Results is null are
            // skipped, so the result is an empty list, not null, when nothing has run.
            List<CheckError> checkErrors = new List<CheckError>();
            foreach (CheckItem chkItem in CheckItems)
            {
                if (chkItem.Results!=null)
                {
                    checkErrors.AddRange(chkItem.Results);
                }
            }
            return checkErrors;
        }
        /// <summary>
        /// 执行方案
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Once Stop has set IsCancel, Execute returns false straight away until Start clears
            // the flag.
            if (IsCancel) return false;

            bool result = false;

            logMessage = new StringBuilder();
            // Requires chkTask and its CurrentCheckObject to be set. The returned value is always
            // true from this call, so false here only means the run was cancelled beforehand.
            result = ExecuteAllItems(chkTask.CurrentCheckObject.CheckObjectType);

            return result;
        }

        /// <summary>
        /// 从数据库中读取指定ID的检查方案
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">方案ID</param>
        /// <returns></returns>
        public static CheckScheme Select(IDBHelper db, int id)
        {
            try
            {
                // Any exception from the data layer is logged, and callers receive null instead.
                return CheckSchemeDAL.SingleInstance.Select(db, id);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 从数据库中读取所有检查方案的基本信息
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <returns></returns>
        public static DataTable SelectBasicInfo(IDBHelper db)
        {
            try
            {
                // Same pattern as Select: on failure the error is logged and null is returned
                // instead of a table.
                return CheckSchemeDAL.SingleInstance.SelectTable(db);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 判断本方案是否有针对元数据的检查项
        /// </summary>
        /// <returns></returns>
        public bool IsCheckCatalog()
        {
            try
            {
                // This has side effects beyond the query: it replaces this scheme's task with the
                // runtime's current task and points that task at the catalog data object, because
                // GetCheckItems reads the current check object from the runtime.
                chkTask = Utility.ApplicationUtility.CurrentRuntime.CurrentTask;
                chkTask.CurrentCheckObject = Utility.ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.CatalogDataObject;
                // Manual items are excluded by GetCheckItems, so only automatic catalog checks
                // make this return true. Any exception is logged and the result is false.
                List<CheckItem> lstCheckItems = GetCheckItemsByType(EnumCheckObjectType.CatalogType);
                //说明质检项中包含元数据检查
                if (lstCheckItems.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }
        /// <summary>
        /// 判断质检项是否包含该查内容的检查项
        /// </summary>
        /// <returns></returns>
        public bool IsExistCheckItem()
        {
            // Each data object of the current task is made the current check object in turn before
            // filtering, and the loop stops at the first object that has at least one automatic
            // item. The task is left pointing at that object, or at the last one when none match.
            chkTask = Utility.ApplicationUtility.CurrentRuntime.CurrentTask;
            List<CheckItem> lstCheckItems = new List<CheckItem>();
            foreach (GwDataObject dataObject in Utility.ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst)
            {
                //按检查类型查找检查项
                chkTask.CurrentCheckObject = dataObject;
                lstCheckItems = GetCheckItemsByType(dataObject.CheckObjectType);
                //质检项中包含该文件的检查项
                if (lstCheckItems.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 按检查对象类型或质检类型获取质检项
        /// </summary>
        /// <param name="checkObjectType"></param>
        /// <returns></returns>
        public List<CheckItem> GetCheckItemsByType(EnumCheckObjectType checkObjectType)
        {
            //增加按照检查对象类型获取检查项
            List<CheckItem> itemList = GetCheckItems(checkObjectType);
            // Same as the private GetCheckItems overload. Manual items are never included, and a
            // VectorType request also returns table and MateDataType items.
            return itemList;
        }
        /// <summary>
        /// 按检查方式获取质检项
        /// </summary>
        /// <param name="checkType"></param>
        /// <returns></returns>
        public List<CheckItem> GetCheckItemByCheckType(enumCheckErrorType checkType)
        {
            //按检查类型获取质检项
            List<CheckItem> itemList = GetCheckItems(checkType);
            return itemList;
        }
        
        /// <summary>
        /// 启动检查
        /// </summary>
        public void Start()
        {
            // Start requires the IsOpenMaxErrorCountDef and IsAskforMaxErrorCount keys to be
            // present, since a missing key gives null and ToUpper then throws. The comparison
            // ignores case, so any casing of true enables the setting.
            this._isOpenMaxErrorCountDef = ConfigurationManager.AppSettings["IsOpenMaxErrorCountDef"].ToUpper() == "TRUE";
            this._isAskforMaxErrorCount = ConfigurationManager.AppSettings["IsAskforMaxErrorCount"].ToUpper() == "TRUE";
            // MaxErrorCount must be present and parse as a whole number, or Start throws before
            // any check runs.
            this._maxErrorCount = Convert.ToInt32(ConfigurationManager.AppSettings["MaxErrorCount"].ToString());
            // Clearing the flag lets a scheme that was stopped earlier run again.
            this.IsCancel = false;
            this.Execute();
        }

        /// <summary>
        /// 暂停检查
        /// </summary>
        public void Pause()
        {
            // Pause blocks the calling thread until Continue or Stop clears IsPaused. It does not
            // return in the meantime.
            IsPaused = true;
            //一直在处理的地方等待
            while (IsPaused)
            {
                Thread.Sleep(100);
                // Pumping window messages here keeps the UI responsive and lets a Continue or Stop
                // click be handled on this same thread, which is what ends the loop.
                Application.DoEvents();
            }
        }

        /// <summary>
        /// 继续检查
        /// </summary>
        public void Continue()
        {
            if (IsPaused)
            {
                IsPaused = false;
            }
        }

        /// <summary>
        /// 停止执行检查
        /// </summary>
        public void Stop()
        {
            AddLogMessage("用户取消质检。");
            // Clearing IsPaused as well releases a thread waiting in Pause, so the cancellation
            // can reach the execution loops. Those loops check IsCancel only between items or
            // batches.
            this.IsCancel = true;
            this.IsPaused = false;
        }

        #endregion
        #region 内部方法
        /// <summary>
        /// 初始化数据模型
        /// </summary>
        private void InitDataStruct()
        {
            //使用递归方式获得所有数据条目
            List<GwDataObject> deepItems = _catalogDataObject.GetCheckObject();
            // Every folder whose check object is a CheckDataStruct overwrites the field, so the
            // last one in the list wins.
            foreach (GwDataObject obj in deepItems)
            {
                if (obj is DataFolder)
                {
                    if ((obj as DataFolder).CheckObject is CheckDataStruct)
                    {
                        this.dataStruct = (obj as DataFolder).CheckObject as CheckDataStruct;
                    }
                }
            }
        }

        /// <summary>
        /// 按树形结构把检查项加入到集合中
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="items"></param>
        private void AddItems(CheckItemType itemType, ref List<CheckItem> items)
        {
            // A type with no children adds nothing and ends the recursion.
            if (itemType.ChildItems.Count > 0)
            {
                //第三级是检查项
                CheckItem checkItem = null;
                CheckItemType checkItemType = null;
                // The level is decided by the first child only. If it is a CheckItem, all children
                // are treated as items; otherwise all children are treated as sub-types.
                if (itemType.ChildItems[0] is CheckItem)
                {
                    //处理所有子检查项
                    for (int i = 0; i < itemType.ChildItems.Count; i++)
                    {
                        checkItem = itemType.ChildItems[i] as CheckItem;
                        // The as-cast yields null for a child that is not a CheckItem, so such
                        // children are skipped. Contains stops the same item from being added
                        // twice.
                        if (checkItem != null && !checkItems.Contains(checkItem))
                        {
                            // The category comes from the type directly above the item, not from
                            // the root, so nested trees label items with their innermost type.
                            checkItem.Category = itemType.Name;   //分类信息取CheckItemType的名称
                            checkItems.Add(checkItem);
                        }
                    }
                }
                else //第二级是检查项类型
                {
                    for(int i=0;i<itemType.ChildItems.Count;i++)
                    {
                        // This is a hard cast, so a child that is not a CheckItemType throws
                        // InvalidCastException out of RefreshCheckItems. Additions go into the
                        // checkItems field, which is the same list RefreshCheckItems passes in.
                        checkItemType = (CheckItemType)itemType.ChildItems[i];
                        AddItems(checkItemType, ref checkItems);
                    }
                }
            }
        }

        /// <summary>
        /// 执行集合中所有检查项。执行之前要调用RefreshCheckItems。
        /// </summary>
        /// <returns></returns>
        private bool ExecuteAllItems()
        {
            //这个是进度条的总数
            int recordCount = 0;
            // Only items with AllowExecute set count toward the progress total. Items that are not
            // allowed are still visited below and have their own Execute called.
            foreach (CheckItem item in checkItems)
            {
                if (item.AllowExecute)
                {
                    recordCount++;
                }
            }
            
            //初始化进度参数。此对象在有异常或其它情况下，Message属性可能不能被置为空，所以需要在每次使用时进行初始化
            ProgressEventArgs args = new ProgressEventArgs();
            // A single args object is reused across the whole loop; ShowProgerss overwrites its
            // Message and CurrentValue before each report.
            args.Count = recordCount;
            
            int successCount = 0, errorCount = 0,currentCount=0;
            string message = "";

            //调用检查项的此方法
            foreach (CheckItem item in checkItems)
            {
                try
                {
                    if (this.IsCancel)
                    {
                        break;
                    }

                    //需要进度条进度刷新的检查项总数，要减去不执行的检查项数
                    if (item.AllowExecute)
                    {
                        // The position advances only for allowed items, so CurrentValue reaches
                        // Count exactly at the last allowed item.
                        currentCount++;
                    }

                    //添加检查项到配置文件
                    if (!CheckItemRegister.IsExist(item.CheckItemCode))
                    {
                        // An item code not yet registered is inserted once, so later runs find it
                        // through IsExist and skip this step.
                        CheckItemRegister regItem = new CheckItemRegister();
                        regItem.Code = item.CheckItemCode;
                        regItem.Name = item.Name;
                        regItem.Insert();
                    }
                    item.Scheme = this;
                    //绑定检查项事件
                    item.OnItemProgress += new ExecuteProgressEventHandler(item_OnProgress);//转发进度事件
                    item.OnRuleProgress += new ExecuteProgressEventHandler(InvokeRuleProgress);//转发进度事件
                    item.OnLogChanged += new ExecuteLogEventHandler(item_OnLogChanged);//转发日志事件
                    if (this._isOpenMaxErrorCountDef)
                    {
                        item.BeforeSaveError2DB += new CheckItem.BeforeSaveError2DBEventHandler(item_BeforeSaveError2DB);
                    }

                    message = "正在执行检查项:" + item.Name;
                    ShowProgerss(args, item, currentCount, message);

                    // A true result counts as a success whether or not the item was allowed. A
                    // false result counts as a failure only for allowed items, so unallowed items
                    // that decline end up as skipped.
                    if (item.Execute())
                    {
                        successCount++;
                        item.Executed = true;
                        try
                        {
                            // The matching task item is found by code; only the first match is
                            // marked. A failure here is logged and does not change the success
                            // count.
                            foreach (CheckItem i in ApplicationUtility.CurrentRuntime.CurrentTask.TaskItems)
                            {
                                if (i.CheckItemCode == item.CheckItemCode)
                                {
                                    i.Executed = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error.Append(ex);
                        }
                    }
                    else
                    {
                        if (item.AllowExecute)
                        {
                            errorCount++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from an item is reported through OnLogChanged as an exception
                    // and added to the log, but it is counted neither as success nor as failure.
                    message = "检查项 " + item.CheckItemCode + " [" + item.Name + "]出现异常:" + ex.Message;
                    InvokeLogMessage(item, message, true);
                    AddLogMessage(message);
                }
                finally
                {
                    // A new delegate for the same target and method compares equal to the one
                    // added, so these lines remove the earlier subscriptions.
                    item.OnItemProgress -= new ExecuteProgressEventHandler(item_OnProgress);
                    item.OnRuleProgress -= new ExecuteProgressEventHandler(InvokeRuleProgress);
                    item.OnLogChanged -= new ExecuteLogEventHandler(item_OnLogChanged);
                    if (this._isOpenMaxErrorCountDef)
                    {
                        item.BeforeSaveError2DB -= new CheckItem.BeforeSaveError2DBEventHandler(item_BeforeSaveError2DB);
                    }
                }
            }

            // Skipped is derived as total minus successes minus failures. For example, 8 allowed
            // items with 5 successes and 1 failure report 2 skipped.
            message = string.Format(" ========== 全部质检项检查完成: {0} 已成功, {1} 已失败, {2} 已跳过 ==========", successCount, errorCount,recordCount - successCount - errorCount);
            InvokeLogMessage(this, message, false);
            AddLogMessage(message);
            System.Threading.Thread.Sleep(300);

            return true;
        }
        
        /// <summary>
        /// 按检查项类型执行集合中所有检查项
        /// </summary>
        /// <param name="checkObjectType"></param>
        /// <returns></returns>
        private bool ExecuteAllItems(EnumCheckObjectType checkObjectType)
        {
            //从Scheme中获取指定的检查项,这个是进度条的总数
            List<CheckItem> items = GetCheckItems(checkObjectType);
            //计算要执行的质检项数
             int recordCount = 0;
            // Executed and IsExecuteError are reset on every selected item, allowed or not, so
            // flags left over from an earlier run cannot leak into this one.
            foreach (CheckItem item in items)
            {
                if (item.AllowExecute)
                {
                    recordCount++;
                }
                item.Executed = false;
                item.IsExecuteError = false;
            }
            
            //初始化进度参数。此对象在有异常或其它情况下，Message属性可能不能被置为空，所以需要在每次使用时进行初始化
            ProgressEventArgs args = new ProgressEventArgs();
            // The total is the count of allowed items among those selected for the current check
            // object type.
            args.Count = recordCount;

            int successCount = 0, errorCount = 0, currentCount = 0;
            string message = "";
            
            //调用检查项的此方法
            //Windows单机质检流程-进入--4
            //循环所选择质检项目，进行该数据集的质检项目质检
            bool isItemMultiProcess = ConfigurationManager.AppSettings["IsItemMultiProcess"].ToUpper() == "TRUE";

            #region 单进程Windows服务器模式下多进程质检方式

            // Batches are sent to a child process here. Progress and logs arrive only through
            // SendMessage; no item handlers are attached on this path.
            if (isItemMultiProcess)
            {
                // The results file is cleared before any batch starts and read only after all
                // batches finish, so the flags applied below describe this run.
                TxtFile.TxtDelete();

                // A cancellation that arrives before this point leaves the method with false,
                // skipping the counter updates at the end.
                if (this.IsCancel)
                {
                    return false;
                }
                // ProcessException and WriteLogInfo reuse this single args object, and they ignore
                // messages while it is null, so it must exist before the child process starts.
                this._logArgs = new LogEventEventArgs();
                // Both counters are zeroed because they are passed into each batch parameter, and
                // the final Over message replaces them.
                this._successCount = 0;
                this._errorCount = 0;
                // Blocks, pumping window messages, until every batch has reported Over or
                // Exception, or until a cancel stops further batches.
                this.SingleProcessCheck(this.chkTask, items);
                successCount = this._successCount;
                errorCount = this._errorCount;

                Dictionary<string, bool> dictFile = new Dictionary<string, bool>();
                try
                {
                    //读取计数文件数据
                    List<string> lstTemp = TxtFile.TxtReadValue();
                    // Each line holds an item code and a state separated by a space. For example,
                    // "A01 True" marks A01 as executed, and "A01 False" marks it executed with an
                    // execution error. Only the first line seen for a code counts. A line without
                    // a space throws here, which is logged and leaves every flag unapplied.
                    if (lstTemp.Count > 0)
                    {
                        string[] taskState;
                        string itemCode;
                        bool state;
                        foreach (string s in lstTemp)
                        {
                            taskState = s.Split(' ');
                            itemCode = taskState[0];
                            state = taskState[1] == "True";

                            if (!dictFile.ContainsKey(itemCode))
                            {
                                dictFile.Add(itemCode, state);
                            }
                        }
                        {
                            // Flags are applied both to the items run in this scheme and to the
                            // matching task items, so both views agree.
                            foreach (CheckItem item in items)
                            {

                                if (dictFile.ContainsKey(item.CheckItemCode))
                                {
                                    if (dictFile[item.CheckItemCode])
                                    {
                                        item.Executed = true;
                                    }
                                    if (!dictFile[item.CheckItemCode])
                                    {
                                        item.Executed = true;
                                        item.IsExecuteError = true;
                                    }
                                }
                            }
                            foreach (CheckItem item in ApplicationUtility.CurrentRuntime.CurrentTask.TaskItems)
                            {

                                if (dictFile.ContainsKey(item.CheckItemCode))
                                {
                                    if (dictFile[item.CheckItemCode])
                                    {
                                        item.Executed = true;
                                    }
                                    if (!dictFile[item.CheckItemCode])
                                    {
                                        item.Executed = true;
                                        item.IsExecuteError = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex.ToString());
                }
            }

            #endregion

            //单进程方式
            else
            {
                //检查数据拓扑
                if (this.chkTask.TopoWorkspace == null)
                {
                    // The topology workspace is opened lazily for the in-process path and closed
                    // after the loop, even when the loop ends through a cancel.
                    this.chkTask.InitTopoWorkspace();
                }

                // Same sequence as the parameterless ExecuteAllItems, with the item code added to
                // the progress message and the execution-error flag copied to the task.
                foreach (CheckItem item in items)
                {
                    try
                    {
                        if (this.IsCancel)
                        {
                            break;
                        }
                        
                        //需要进度条进度刷新的检查项总数，要减去不执行的检查项数
                        if (item.AllowExecute)
                        {
                            // Only allowed items advance the position, matching the total computed
                            // above.
                            currentCount++;
                        }
                        
                        //添加检查项到配置文件
                        if (!CheckItemRegister.IsExist(item.CheckItemCode))
                        {
                            CheckItemRegister regItem = new CheckItemRegister();
                            regItem.Code = item.CheckItemCode;
                            regItem.Name = item.Name;
                            regItem.Insert();
                        }
                        // The back-reference is set before Execute so the item sees this scheme's
                        // settings and handlers during the run.
                        item.Scheme = this;
                        //绑定检查项事件
                        item.OnItemProgress += new ExecuteProgressEventHandler(item_OnProgress);//转发进度事件
                        item.OnRuleProgress += new ExecuteProgressEventHandler(InvokeRuleProgress);//转发进度事件
                        item.OnLogChanged += new ExecuteLogEventHandler(item_OnLogChanged);//转发日志事件
                        if (this._isOpenMaxErrorCountDef)
                        {
                            item.BeforeSaveError2DB += new CheckItem.BeforeSaveError2DBEventHandler(item_BeforeSaveError2DB);
                        }

                        message = "正在执行检查项:" + item.CheckItemCode + " - " + item.Name;
                        ShowProgerss(args, item, currentCount, message);

                        // A false result counts as a failure only for allowed items; the rest
                        // become ignored in the count worked out below.
                        if (item.Execute())
                        {
                            successCount++;
                            item.Executed = true;
                            try
                            {
                                foreach (CheckItem task in ApplicationUtility.CurrentRuntime.CurrentTask.TaskItems)
                                {
                                    if (task.CheckItemCode == item.CheckItemCode)
                                    {
                                        task.Executed = true;
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error.Append(ex);
                            }
                        }
                        else
                        {
                            if (item.AllowExecute)
                            {
                                errorCount++;
                            }
                        }

                        try
                        {
                            // The item's own IsExecuteError, set inside its Execute, is copied to
                            // the first task item with the same code. A failure in this step is
                            // logged and does not stop the loop.
                            if (item.IsExecuteError)
                            {
                                foreach (CheckItem chkItem in ApplicationUtility.CurrentRuntime.CurrentTask.TaskItems)
                                {
                                    if (item.CheckItemCode == chkItem.CheckItemCode)
                                    {
                                        chkItem.IsExecuteError = true;
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error.Append(ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text is raised as an exception log and added to the run
                        // log. The item counts neither as success nor as failure.
                        message = "检查项 " + item.CheckItemCode + " [" + item.Name + "]出现异常:" + ex.Message;
                        InvokeLogMessage(item, message, true);
                        AddLogMessage(message);
                    }
                    finally
                    {
                        // Removal uses equal delegates, so these lines undo the subscriptions made
                        // above even when Execute threw.
                        item.OnItemProgress -= new ExecuteProgressEventHandler(item_OnProgress);
                        item.OnRuleProgress -= new ExecuteProgressEventHandler(InvokeRuleProgress);
                        item.OnLogChanged -= new ExecuteLogEventHandler(item_OnLogChanged);
                        if (this._isOpenMaxErrorCountDef)
                        {
                            item.BeforeSaveError2DB -= new CheckItem.BeforeSaveError2DBEventHandler(item_BeforeSaveError2DB);
                        }
                    }

                }
                //释放所有检查数据拓扑
                this.chkTask.CloseTopoWorkspace();
            }

            // Both paths end here. On the multi-process path, these values are the last counts a
            // child process reported.
            this._successCount = successCount;//执行后成功的记录条数
            this._errorCount = errorCount;//执行后有质量问题的记录条数
            this._itemCount = recordCount;//执行前方案内质检静的个数
            // For example, 10 allowed items with 6 successes and 2 failures give 2 ignored; 10 is
            // also stored as the item count.
            this._igoreCount = recordCount - this._successCount - this._errorCount;//执行后忽略的记录条数

            System.Threading.Thread.Sleep(300);
            return true;
        }
        /// <summary>
        /// 按检查项类型获取检查项集合
        /// </summary>
        /// <param name="checkObjectType"></param>
        /// <returns></returns>
        private List<CheckItem> GetCheckItems(EnumCheckObjectType checkObjectType)
        {
            try
            {
                switch (checkObjectType)
                {
                    case EnumCheckObjectType.VectorType:
                        if (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObject != null)
                        {
                            int vectorScale = (int)(ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObject as CheckDataStruct).Scale;
                        }
                        break;
                    case EnumCheckObjectType.RasterDOMType:
                    case EnumCheckObjectType.RasterDEMType:
                        if (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObject != null)
                        {
                            int rasterScale = (int)(ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObject as RasterDataModel).Scale;
                        }
                        break;
                    case EnumCheckObjectType.MetaDataTypeDLG:
                    case EnumCheckObjectType.MetaDataTypeDOM:
                    case EnumCheckObjectType.MetaDataTypeDEM:
                    case EnumCheckObjectType.MetaDataTypeDRG:
                    case EnumCheckObjectType.CatalogType:
                        if (ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObject != null)
                        {
                            int metaScale = (int)(ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObject as MetaDataModel).Scale;
                        }
                        break;
                    case EnumCheckObjectType.TableType:
                        break;
                    case EnumCheckObjectType.MateDataType:
                        break;
                    case EnumCheckObjectType.OtherDataType:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }


            List<CheckItem> items = new List<CheckItem>();
            try
            {
                // Manual items are never returned, and an item appears at most once in the result.
                foreach (CheckItem item in checkItems)
                {
                    //质检项类型是矢量则用矢量数据类型，质检项类型是栅格则用栅格数据类型
                    //当质检项类型是元数据时设置数据类型为矢量（数据层级）
                    if (checkObjectType == EnumCheckObjectType.VectorType)
                    {
                        //要质检数据类型可以检测矢量还有表格，质检项类型为元数据检查，则也可以进行元数据检查
                        if (item.CheckObjectType == EnumCheckObjectType.VectorType || item.CheckObjectType == EnumCheckObjectType.TableType || item.CheckObjectType == EnumCheckObjectType.MateDataType)
                        {
                            // A VectorType request also accepts TableType and MateDataType items.
                            // Every other request accepts only items of exactly the requested
                            // type.
                            if (!item.IsManual)
                            {
                                if (!items.Contains(item))
                                {
                                    items.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (item.CheckObjectType == checkObjectType)
                        {
                            if (!item.IsManual)
                            {
                                if (!items.Contains(item))
                                {
                                    items.Add(item);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return items;
        }

        /// <summary>
        /// 按检查方式获取检查项集合
        /// </summary>
        /// <param name="checkType"></param>
        /// <returns></returns>
        private List<CheckItem> GetCheckItems(enumCheckErrorType checkType)
        {
            List<CheckItem> items = new List<CheckItem>();
            try
            {
                foreach (CheckItem item in checkItems)
                {
                    // ArticialCheck selects manual items, AutoCheck selects automatic ones, and
                    // AutoAndArticialCheck selects all items. Any other value gives an empty list.
                    if (item.IsManual && checkType == enumCheckErrorType.ArticialCheck)
                    {
                        if (!items.Contains(item))
                        {
                            items.Add(item);
                        }

                    }
                    else if (item.IsManual == false && checkType == enumCheckErrorType.AutoCheck)
                    {
                        if (!items.Contains(item))
                        {
                            items.Add(item);
                        }
                    }
                    else if (checkType == enumCheckErrorType.AutoAndArticialCheck)
                    {
                        if (!items.Contains(item))
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return items;
        }

        /// <summary>
        /// Sets AllowExecute on every item chosen by the check-type filter. Items outside that
        /// selection keep their current value.
        /// </summary>
        public void SetAllItemAllowExecute(bool canCheck, enumCheckErrorType checkErrorType)
        {
            List<CheckItem> items = GetCheckItems(checkErrorType);
            foreach (CheckItem checkItem in items)
            {
                checkItem.AllowExecute = canCheck;
            }
        }
        
        /// <summary>
        /// 发送检查项进度消息
        /// </summary>
        /// <param name="args"></param>
        /// <param name="currentValue"></param>
        /// <param name="executeMessage"></param>
        private void ShowProgerss(ProgressEventArgs args, CheckItem item, int currentValue, string executeMessage)
        {
            // Mutates the shared args object passed in before raising OnItemProgress with the item
            // as sender.
            args.Message = executeMessage;
            args.CurrentValue = currentValue;
            InvokeItemProgress(item, args);
        }

        /// <summary>
        /// 单进程方式下启动符合本地服务器设置的的进程数
        /// </summary>
        /// <param name="task"></param>
        private void SingleProcessCheck(CheckTask task, List<CheckItem> runItems)
        {
            try
            {
                // A missing SplitRuleCount key gives null, and Convert.ToInt32 turns that into 0,
                // the same as an empty value. Zero means one batch holding every item, and at
                // least 1 so the division below never divides by zero.
                int splitRuleCount = ConfigurationManager.AppSettings["SplitRuleCount"] == string.Empty ? 0 : Convert.ToInt32(ConfigurationManager.AppSettings["SplitRuleCount"]);
                if (splitRuleCount == 0)
                {
                    splitRuleCount = Math.Max(runItems.Count, 1);
                }
                List<CheckItem> multiInputItems = null;
                // Despite its name, this is the number of full batches; iMod is the size of the
                // final partial batch.
                int iRemainder = runItems.Count / splitRuleCount;
                int iMod = runItems.Count % splitRuleCount;
                int alreadyCheck = 0;
                //方案参数路径
                string schemePath = SystemPathUtility.AppRootFolder + "\\MultiProcessInfo\\ProcessParameter.psp";

                int cycle = 0;
                // Batch count examples: 3 items split by 5 give 0 full batches, so 1 batch of 3. 7
                // items split by 3 give 2 full batches plus 1 leftover, so 3 batches. 6 items
                // split by 3 give exactly 2 batches.
                if (iRemainder == 0)
                {
                    cycle = 1;
                }
                else if (iRemainder > 0 && iMod > 0)
                {
                    cycle = iRemainder + 1;
                }
                else if (iRemainder > 0 && iMod == 0)
                {
                    cycle = iRemainder;
                }
                for (int i = 0; i < cycle; i++)
                {
                    if (this.IsCancel)
                    {
                        break;
                    }
                    this._processState = "Start";
                    multiInputItems = new List<CheckItem>();
                    // Only the last cycle takes the leftover size. For 7 items split by 3, the
                    // third batch starts at index 6 and holds 1 item.
                    if (alreadyCheck + 1 == cycle && iMod > 0)
                    {
                        multiInputItems = GetCheckItem(runItems, i * splitRuleCount, iMod);
                    }
                    else
                    {
                        multiInputItems = GetCheckItem(runItems, i * splitRuleCount, splitRuleCount);
                    }
                    alreadyCheck++;

                    //得到本进程进程号
                    Process p = Process.GetCurrentProcess();
                    // The current process ID goes into the parameter so the child process knows
                    // which process launched it.
                    int ProcessID = p.Id;
                    //建立参数
                    CheckItemMultiProcessParameter par = new CheckItemMultiProcessParameter(ProcessID);

                    // 设置要序列化的对象
                    CheckTask taskCopy = chkTask.Clone() as CheckTask;

                    // The child receives a clone of the task and clones of the items, so state it
                    // changes in them does not flow back here directly.
                    par.Task = taskCopy;
                    par.LstCheckItem = multiInputItems;
                    par.AllCount = runItems.Count;
                    // The offset of this batch within all items, so the child can report progress
                    // relative to the whole run, for example 3 for the second batch when the split
                    // is 3.
                    par.CurrentCount = i * splitRuleCount;
                    // Counts reported by the previous batch's Over message are passed forward, so
                    // each batch starts from the running totals.
                    par.SuccessCount = this._successCount;
                    par.ErrorCount = this._errorCount;
                    // The spatial reference is passed as WKT text only when one is set for the
                    // checking project.
                    if (ApplicationUtility.CheckPrjInfo != null)
                    {
                        par.SpatialRef = SpatialReferenceUtil.GetSpatialReferenceWkt(ApplicationUtility.CheckPrjInfo);
                    }

                    //将参数序列化成字符流
                    if (File.Exists(schemePath))
                    {
                        try
                        {
                            // A leftover parameter file is removed first. If the delete fails, the
                            // error is logged and the new serialization still writes to the same
                            // path.
                            File.Delete(schemePath);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error.Append(ex);
                        }
                    }

                    // The folder is created if needed, so the first run on a machine can write the
                    // parameter file.
                    Directory.CreateDirectory(Path.GetDirectoryName(schemePath));
                    SerializationUtility.SerializationBin(par, schemePath);

                    _singleProcessCheckItem = new SingleProcessCheckItem();
                    // The child process is started with an empty argument. It is expected to read
                    // the parameter file written just above.
                    _singleProcessCheckItem.CreateProcess("");
                    
                    // Pumps window messages without sleeping until ReceiveMessage sets the state
                    // to Over. The loop has no other exit, so if no Over or Exception message
                    // arrives, this call never returns.
                    do
                    {
                        Application.DoEvents();
                    } while (!(_processState == "Over"));
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Returns the text collected since the last InitObject or Execute, one line per message.
        /// </summary>
        public string GetLogMessage()
        {
            return logMessage.ToString();
        }
        /// <summary>
        /// Appends a line to the run log, which Execute and InitObject clear.
        /// </summary>
        protected void AddLogMessage(string message)
        {
            logMessage.AppendLine(message);
        }

        /// <summary>
        /// Forwards item progress with the item as sender, so subscribers can tell which item is
        /// reporting.
        /// </summary>
        private void item_OnProgress(object sender, ProgressEventArgs progressArgs)
        {
            InvokeItemProgress(sender, progressArgs);
        }

        /// <summary>
        /// 检查项报告日志信息时激发此方法，继而转向发布scheme的OnLogChanged事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void item_OnLogChanged(object sender, LogEventEventArgs args)
        {
            // The handler is checked for null, so forwarding is skipped when nobody has
            // subscribed.
            if (OnLogChanged != null)
            {
                OnLogChanged(sender, args);
            }
        }

        /// <summary>
        /// 在某一检查项保存检查结果前发生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_BeforeSaveError2DB(object sender, CheckItem.BeforeSaveError2DBEventArgs e)
        {
            // With the default cap of 5000, a total of 5001 triggers the cap and a total of 5000
            // does not. When asking is on, answering Yes caps the save at 5000; answering No
            // leaves the event untouched, so every error is saved.
            if (e.TotalErrorCount > this._maxErrorCount)
            {
                if (this._isAskforMaxErrorCount)
                {
                    string msg = "检查规则“" + e.Rule.AliasName + "”的检查项“" + e.CheckItem.Name + "”的错误数已超过最大值 " + this._maxErrorCount + "，系统将放弃错误的记录，是否继续？\r\n\r\n"
                        + "    点击“是”，系统将只记录前" + this._maxErrorCount + "个错误；\r\n"
                        + "    点击“否”，系统将记录所有错误，这将耗费较长时间。";
                    // This opens a modal dialog, so the check waits on the user before saving.
                    if (DevMessageUtil.ShowMsgYesNo(msg) == DialogResult.Yes)
                    {
                        e.CancelSaveAllError = true;
                        e.NeedSavedErrorCount = this._maxErrorCount;
                        return;
                    }
                }
                else//如果系统不询问，则保存最大容量记录数
                {
                    // Without asking, the cap applies silently once the total is exceeded.
                    e.CancelSaveAllError = true;
                    e.NeedSavedErrorCount = this._maxErrorCount;
                }
            }
        }

        /// <summary>
        /// Public so that other code can raise item progress on this scheme's subscribers;
        /// ChangeItemProgress uses it with the scheme as sender.
        /// </summary>
        public void InvokeItemProgress(object sender, ProgressEventArgs args)
        {
            if (OnItemProgress != null)
            {
                OnItemProgress(sender, args);
            }
        }

        public void InvokeRuleProgress(object sender, ProgressEventArgs args)
        {
            if (OnRuleProgress != null)
            {
                OnRuleProgress(sender, args);
            }
        }

        /// <summary>
        /// A new args object is built for each message, unlike the shared _logArgs used for child
        /// process messages.
        /// </summary>
        private void InvokeLogMessage(object sender, string log, bool isException)
        {
            LogEventEventArgs args = new LogEventEventArgs(log, isException);

            if (OnLogChanged != null)
            {
                OnLogChanged(sender, args);
            }
        }
       
        /// <summary>
        /// 返回名称
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the scheme name, so lists and combo boxes display that name.
            return name;
        }

        /// <summary>
        /// 单进程下获取单个进程的检查项
        /// </summary>
        /// <param name="lstRunItem"></param>
        /// <param name="startCount"></param>
        /// <param name="endCount"></param>
        /// <returns></returns>
        private List<CheckItem> GetCheckItem(List<CheckItem> lstRunItem, int startCount, int endCount)
        {
            // Returns clones of up to endCount items starting at startCount. Despite its name,
            // endCount is a count, not an end index.
            List<CheckItem> lstCheckItems = new List<CheckItem>();
            try
            {
                // The count is clamped to what remains. For example, start 6 and count 3 on a
                // 7-item list give 1 item. A start past the end gives a negative remainder;
                // GetRange then throws, which is logged, and an empty list is returned.
                int iAheadCount = lstRunItem.Count - startCount;
                if (iAheadCount < endCount)
                {
                    endCount = iAheadCount;
                }
                List<CheckItem> lstRunGetItem = new List<CheckItem>();
                CheckItem checkItem = null;
                lstRunGetItem = lstRunItem.GetRange(startCount, endCount);
                if(lstRunGetItem==null)
                {
                    return lstRunGetItem;
                }

                for (int i = 0; i < lstRunGetItem.Count; i++)
                {
                    // Each item is cloned before being serialized for the child process, so the
                    // scheme's own items are not the objects sent.
                    checkItem =lstRunGetItem[i].Clone() as CheckItem;
                    lstCheckItems.Add(checkItem);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return lstCheckItems;
        }

        /// <summary>
        /// 发送制定进程指令
        /// </summary>
        /// <param name="processId">进程ID</param>
        /// <param name="message">发送消息</param>
        public void SendMessage(int processId, string message)
        {
            // The process ID is not used; the message text alone decides what happens.
            ReceiveMessage(processId, message);
        }

        private void ReceiveMessage(int processId, string message)
        {
            try
            {
                // Messages are split on semicolons, and the command is the second field. For
                // example, "x;Item;10;3;text" is an item progress message with a total of 10 and a
                // current value of 3. Messages with fewer than two fields are ignored.
                string[] splits = message.Split(new char[] { ';' });
                if (splits.Length > 1)
                {
                    string command = splits[1];
                    switch (command)
                    {
                        case "Pause":
                            break;
                        case "Continue":
                            break;
                        case "Over":
                            // Setting Over releases the waiting loop in SingleProcessCheck. The
                            // child process is then killed and the success and error counts it
                            // reported are stored.
                            this._processState = "Over";
                            if (_singleProcessCheckItem != null)
                            {
                                _singleProcessCheckItem.KillProcess();
                            }
                            ProcessResult(splits);
                            break;
                        case "Exception":
                            // An exception also ends the wait, kills the child process and
                            // forwards the reported text as an exception log.
                            this._processState = "Over";
                            _singleProcessCheckItem.KillProcess();
                            ProcessException(splits);
                            break;
                        default:
                            // Rule, Log and Item commands are routed here; any other command is
                            // silently ignored.
                            ProcessNormalMessage(splits);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// 处理正常消息
        /// </summary>
        /// <param name="args"></param>
        private void ProcessNormalMessage(string[] args)
        {
            // Dispatches on the same second field that ReceiveMessage already checked.
            string command = args[1];
            switch (command)
            {
                case "Rule":
                    ChangeRuleProgress(args);
                    break;
                case "Log":
                    WriteLogInfo(args);
                    break;
                case "Item":
                    ChangeItemProgress(args);
                    break;
            }
        }

        private void ProcessResult(string[] args)
        {
            // The fields are command, success count and error count, so at least four are needed.
            // For example, "x;Over;5;2" stores 5 successes and 2 errors. Non-numeric counts throw,
            // which ReceiveMessage logs.
            if (args.Length < 4)
            {
                return;
            }
            this._successCount = Convert.ToInt32(args[2]);
            this._errorCount = Convert.ToInt32(args[3]);
        }
        private void ProcessException(string[] args)
        {
            // The message is dropped unless the multi-process run created _logArgs and the message
            // carries text in the third field.
            if (this._logArgs == null)
            {
                return;
            }
            if (args.Length < 3)
            {
                return;
            }
            this._logArgs.IsException = true;
            this._logArgs.Message = args[2];
            this.item_OnLogChanged(this, this._logArgs);
        }

        /// <summary>
        /// 改变检查项进度
        /// </summary>
        /// <param name="paras">要求参数个数为3，第一个是Total，第二个是当前值，第三个是信息</param>
        private void ChangeItemProgress(string[] paras)
        {
            try
            {
                // Needs at least five fields: command, total, current value and message. Shorter
                // messages are ignored without raising progress.
                if (paras.Length < 5)//要求参数个数为3，第一个是Total，第二个是当前值，第三个是信息
                {
                    return;
                }
                ProgressEventArgs args = new ProgressEventArgs();
                args.Count = int.Parse(paras[2]);
                args.CurrentValue = int.Parse(paras[3]);
                args.Message = paras[4];
                this.InvokeItemProgress(this, args);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// 改变检查规则进度
        /// </summary>
        /// <param name="paras">要求参数个数为3，第一个是Total，第二个是当前值，第三个是信息</param>
        private void ChangeRuleProgress(string[] paras)
        {
            try
            {
                ProgressEventArgs args = new ProgressEventArgs();
                // Reads the same fields as item progress. A short or non-numeric message throws
                // here; the exception is logged and no rule progress is raised.
                args.Count = int.Parse(paras[2]);
                args.CurrentValue = int.Parse(paras[3]);
                args.Message = paras[4];
                this.InvokeRuleProgress(this, args);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// 写日志信息
        /// </summary>
        /// <param name="logParas"></param>
        private void WriteLogInfo(string[] logParas)
        {
            try
            {
                // Needs at least four fields: command, exception flag and message. Messages are
                // also dropped when no multi-process run created _logArgs.
                if (this._logArgs == null || logParas.Length < 4)//要求参数个数为2，第一个是IsException，第二个是信息
                {
                    return;
                }
                // Only the value 1 marks the message as an exception; any other number gives a
                // normal log. A non-numeric flag throws, and the exception is logged.
                this._logArgs.IsException = int.Parse(logParas[2]) == 1;
                this._logArgs.Message = logParas[3];
                this.item_OnLogChanged(this, this._logArgs);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        #endregion
    }
}
