/*
 * Represents one check item in a scheme. It holds an ordered list of rules and runs them one by
 * one, saves each rule's errors and quality information, and passes rule log and progress events
 * on to its own subscribers. During Execute it exposes itself and the current rule through
 * ApplicationUtility.CurCheckItem and CurCheckRule, and it clears the current task's topology
 * around each rule. A BeforeSaveError2DB handler can limit how many errors are saved. Error totals
 * and confirmed counts are recounted from stored errors on every read, not taken from Results.
 * Static helpers walk a task's scheme tree and collect items by automatic or manual kind into a
 * shared static list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Checker;
using Valralia.ADF.MIS.DB;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.IO;
using Valralia.ADF.MIS.Utility.DB;
using System.Data;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// CheckItem类。
    /// </summary>
    [Serializable]
    public class CheckItem : ICloneable, ICheckErrorSummarize
    {


        //导出数据集时的描述信息
        private string _exportDescription;

        private bool _isManual;
        private string name;
        private string category;
        /// <summary>
        /// Execute only ever sets this to true, and only after a rule's Execute returns true;
        /// otherwise it changes only through the Executed setter.
        /// </summary>
        private bool executed = false;
        /// <summary>
        /// Defaults to true; when false, Execute returns false at once, before any rule runs.
        /// </summary>
        private bool allowExecute = true;
        private CheckScheme scheme;
        private List<RuleBase> rules = null;             //检查规则列表
        private List<CheckError> results = null;         //检查出的错误列表
        private enumErrorType errorType;
        private int errorCounterFlag = 1;
        private string qualityName = string.Empty;
        /// <summary>
        /// Holds only the most recent message added by AddLogMessage, because each addition empties
        /// the buffer first.
        /// </summary>
        private StringBuilder logMessage = null;
        private WhereClauses whereClauses;
        private bool isBeforeRun = false;
        private string _CheckItemCode;
        private QualityItem _qualityItem;
        private enumMapScale _mapScale;
        /// <summary>
        /// Execute only ever sets this to true, when fewer rules ran successfully than the item
        /// holds; it is cleared only through the IsExecuteError setter.
        /// </summary>
        private bool isExecuteError = false;
        private EnumCheckObjectType _checkObjectType = EnumCheckObjectType.VectorType;

        /// <summary>
        /// 记录日志的事件
        /// </summary>
        public event ExecuteLogEventHandler OnLogChanged;
        public event ExecuteProgressEventHandler OnItemProgress;
        /// <summary>
        /// Raised with the rule as sender for every progress event of the rule that is currently
        /// executing.
        /// </summary>
        public event ExecuteProgressEventHandler OnRuleProgress;

        /// <summary>
        /// 保存到数据库前事件处理类
        /// </summary>
        public delegate void BeforeSaveError2DBEventHandler(object sender, BeforeSaveError2DBEventArgs e);

        /// <summary>
        /// 保存到数据库前事件参数
        /// </summary>
        public class BeforeSaveError2DBEventArgs
        {
            private CheckItem _checkItem = null;
            private IRule _rule = null;
            private int _totalErrorCount = 0;
            /// <summary>
            /// A BeforeSaveError2DB handler sets this so that Execute passes NeedSavedErrorCount to
            /// SaveErrors2DB instead of -1.
            /// </summary>
            private bool _cancelSaveAllError = false;//是否仅仅保存部分错误

            /// <summary>
            /// 检查项
            /// </summary>
            public CheckItem CheckItem
            {
                get { return _checkItem; }
            }

            /// <summary>
            /// 检查规则
            /// </summary>
            public IRule Rule
            {
                get { return _rule; }
            }

            /// <summary>
            /// 错误计数
            /// </summary>
            public int TotalErrorCount
            {
                get { return _totalErrorCount; }
            }

            /// <summary>
            /// 是否仅仅保存部分错误
            /// </summary>
            public bool CancelSaveAllError
            {
                get { return _cancelSaveAllError; }
                set { _cancelSaveAllError = value; }
            }

            /// <summary>
            /// 需要保存的错误数量
            /// </summary>
            public int NeedSavedErrorCount
            {
                get { return _needSavedErrorCount; }
                set { _needSavedErrorCount = value; }
            }

            /// <summary>
            /// Defaults to -1, the same value Execute passes when saving all errors. A handler that
            /// sets CancelSaveAllError without changing this value still causes -1 to be passed.
            /// </summary>
            int _needSavedErrorCount = -1;

            /// <summary>
            /// 保存到数据库前事件参数
            /// </summary>
            /// <param name="checkItem">检查项</param>
            /// <param name="rule">检查规则</param>
            /// <param name="totalErrorCount">错误计数</param>
            public BeforeSaveError2DBEventArgs(CheckItem checkItem, IRule rule, int totalErrorCount)
            {
                _checkItem = checkItem;
                _rule = rule;
                _totalErrorCount = totalErrorCount;
            }
        }

        /// <summary>
        /// 保存到数据库前事件
        /// </summary>
        public event BeforeSaveError2DBEventHandler BeforeSaveError2DB;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public CheckItem()
        {
            // All three collections are created here, so Rules, Results and the log buffer are
            // non-null until a setter replaces them.
            rules = new List<RuleBase>();
            results = new List<CheckError>();
            logMessage = new StringBuilder();
        }

        /// <summary>
        /// 数据集导出时的描述
        /// </summary>
        public string ExportDescription
        {
            get { return _exportDescription; }
            set { _exportDescription = value; }
        }

        /// <summary>
        /// 比例尺
        /// </summary>
        public enumMapScale MapScale
        {
            get { return _mapScale; }
            set { _mapScale = value; }
        }

        /// <summary>
        /// 名字。
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 是否前期检查
        /// </summary>
        public bool IsBeforeRun
        {
            get { return isBeforeRun; }
            set { isBeforeRun = value; }
        }

        /// <summary>
        /// 检查项编号
        /// </summary>
        public string CheckItemCode
        {
            get { return _CheckItemCode; }
            set { _CheckItemCode = value; }
        }

        /// <summary>
        /// 检查项过滤条件
        /// </summary>
        public WhereClauses WhereClauses
        {
            get { return whereClauses; }
            set { whereClauses = value; }
        }

        /// <summary>
        /// 类型。
        /// </summary>
        public string Category
        {
            get { return category; }
            set
            {
                category = value;
                if (rules != null && rules.Count > 0)
                {
                    foreach (RuleBase rule in rules)
                    {
                        if (rule != null)
                        {
                            rule.CheckItemCategory = name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 错误类型。
        /// </summary>
        public enumErrorType ErrorType
        {
            get { return errorType; }
            set { errorType = value; }
        }

        /// <summary>
        /// 错误计数器位（记录那个规则执行了，为了后面统计方便）。
        /// </summary>
        public int ErrorCounterFlag
        {
            get { return errorCounterFlag; }
            set { errorCounterFlag = value; }
        }

        /// <summary>
        /// 质量评价项
        /// </summary>
        public string QualityName
        {
            get { return qualityName; }
            set { qualityName = value; }
        }

        /// <summary>
        /// 质量评价项
        /// </summary>
        public QualityItem QualityItem
        {
            get { return _qualityItem; }
            set { _qualityItem = value; }
        }

        /// <summary>
        /// 是否已经执行过检查项。
        /// </summary>
        public bool Executed
        {
            get { return executed; }
            set { executed = value; }
        }

        /// <summary>
        /// 人工检查项
        /// </summary>
        public bool IsManual
        {
            get { return _isManual; }
            set { _isManual = value; }
        }

        /// <summary>
        /// 是否允许检查。
        /// </summary>
        public bool AllowExecute
        {
            get { return allowExecute; }
            set { allowExecute = value; }
        }

        [XmlIgnore]
        internal CheckScheme Scheme
        {
            get { return scheme; }
            set { scheme = value; }
        }

        /// <summary>
        /// 规则集合。
        /// </summary>
        [XmlArrayItem("Rules", typeof(RuleBase))]
        public List<RuleBase> Rules
        {
            get { return rules; }
            set { rules = value; }
        }

        /// <summary>
        /// 结果集合。
        /// </summary>
        public List<CheckError> Results
        {
            get { return results; }
            set { results = value; }
        }

        /// <summary>
        /// 质量评价的检查对象类型
        /// </summary>
        public EnumCheckObjectType CheckObjectType
        {
            get { return _checkObjectType; }
            set { _checkObjectType = value; }
        }

        /// <summary>
        /// 执行检查项时是否发生异常
        /// </summary>
        public bool IsExecuteError
        {
            get { return isExecuteError; }
            set { isExecuteError = value; }
        }

        /// <summary>
        /// 获取指定名称的检查规则
        /// </summary>
        /// <param name="RuleName">检查规则名称</param>
        /// <returns></returns>
        public RuleBase GetRule(string RuleName)
        {
            // Returns the first rule whose Name equals RuleName (ordinal, case-sensitive), or
            // null. Later duplicates are never returned, and a null Rules list or a null entry
            // throws.
            foreach (RuleBase rule in this.Rules)
            {
                if (rule.Name == RuleName)
                    return rule;
            }
            return null;
        }

        /// <summary>
        /// 执行当前检查项的检查规则。
        /// </summary>
        public bool Execute()
        {
            bool success = false;
            bool isPreviousRuleFailed = false;
            string message = string.Empty;

            // The current task is read before allowExecute is checked, so the runtime must have a
            // current task even for an item that will not run.
            CheckTask curTask = ApplicationUtility.CurrentRuntime.CurrentTask;
            int curVersion = curTask.Version - 1;
            if (!allowExecute)
            {
                return false;
            }

            if (allowExecute == true && isPreviousRuleFailed == false)
            {
                try
                {
                    IRule rule = null;
                    // Publishes this item as the global current item so rule code can reach it; it
                    // is not cleared when Execute ends.
                    ApplicationUtility.CurCheckItem = this;
                    //结果被清空之后需要再运行一次检查项，得到该检查项的错误
                    ProgressEventArgs progArgs = new ProgressEventArgs();
                    // Each run starts from a fresh Results list and drops anything left from an
                    // earlier run.
                    results = new List<CheckError>();
                    int ruleExecutecount = 0;//正常执行的检查规则个数

                    // Rules run strictly in list order, and an exception in one of them ends the
                    // loop, so the rules after it are skipped.
                    for (int ruleIndex = 0; ruleIndex < rules.Count; ruleIndex++)
                    {
                        //1.清除已经读取到的拓扑图层
                        try
                        {
                            // Topology loaded by an earlier rule is discarded before each rule and
                            // again after it; failures of ClearTopology are ignored in both
                            // places.
                            ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
                        }
                        catch
                        {
                        }

                        rule = rules[ruleIndex];
                        try
                        {
                            // Handlers are attached for each rule and removed after it. Removing
                            // with a new delegate instance works because delegates compare equal
                            // by target and method.
                            rule.OnProgress += new ExecuteProgressEventHandler(Rule_OnProgress);
                            rule.OnLogChanged += new ExecuteLogEventHandler(pRule_OnLogChanged);
                            // Item and WhereClauses are pushed into the rule before validation;
                            // the log messages below read rule.Item.CheckItemCode, which is this
                            // item's code.
                            rule.Item = this;
                            rule.WhereClauses = whereClauses;
                            ApplicationUtility.CurCheckRule = (RuleBase)rule;
                            // The rule's TotalCount is reset before each run.
                            rule.TotalCount = 0;

                            if (rule.CheckParaValid())
                            {
                                //2.清除检查规则的结果
                                if (rule.Results == null)
                                {
                                    rule.Results = new List<CheckError>();
                                }
                                // Clearing the rule's own Results means the error count logged
                                // below covers only this run.
                                rule.Results.Clear();

                                if (rule.Execute())
                                {
                                    //3.保存为检查错误

                                    if (rule.Results.Count > 0)
                                    {
                                        // With no BeforeSaveError2DB subscriber, every error is
                                        // saved (count -1). With a subscriber, the handler sees
                                        // the error total and may ask for a partial save. Example:
                                        // a rule finds 500 errors, the handler sets
                                        // CancelSaveAllError and NeedSavedErrorCount = 100, so
                                        // SaveErrors2DB receives 100.
                                        if (BeforeSaveError2DB == null)
                                        {
                                            rule.SaveErrors2DB(this, -1);
                                        }
                                        else
                                        {
                                            BeforeSaveError2DBEventArgs args = new BeforeSaveError2DBEventArgs(this, rule, rule.Results.Count);
                                            BeforeSaveError2DB(this, args);
                                            if (args.CancelSaveAllError)
                                            {
                                                rule.SaveErrors2DB(this, args.NeedSavedErrorCount);//保存部分错误
                                            }
                                            else
                                            {
                                                rule.SaveErrors2DB(this, -1);//保存全部错误
                                            }
                                        }

                                        // success is overwritten rule by rule. It becomes false
                                        // after a rule that ran and found errors, true after a
                                        // rule that did not run, and is untouched after a clean
                                        // run, so the returned !success follows the last rule that
                                        // reached either branch. Example: rule A finds errors and
                                        // rule B then fails validation; success ends true and
                                        // Execute returns false.
                                        success = false;
                                    }

                                    //4.保存质量评价信息入库
                                    if (!rule.SaveQulityInfo2DB(CheckItemCode))
                                    {
                                        // A failed quality-info save goes into the item log but
                                        // does not stop the rule from counting as executed.
                                        message = "检查项 " + rule.Item.CheckItemCode + " [" + name + "]的检查规则[" + rule.AliasName + "]保存质量评价信息失败！";
                                        AddLogMessage(message);
                                    }

                                    message = "检查项 " + rule.Item.CheckItemCode + " [" + name + "]的检查规则[" + rule.AliasName + "]执行成功，查出错误：" + rule.Results.Count + "条。";

                                    InvokeLogMessage(rule, message, false);
                                    // executed and ruleExecutecount move only when rule.Execute
                                    // returns true, whatever number of errors it found.
                                    executed = true;
                                    ruleExecutecount++;
                                }
                                else
                                {
                                    success = true;//不一定真正出错，可能是因为任务中没有相关的数据引起的
                                    message = "检查项 " + rule.Item.CheckItemCode + " [" + name + "]的检查规则[" + rule.AliasName + "]未执行，原因：" + rule.GetLogMessage();

                                    InvokeLogMessage(rule, message, true);
                                }
                            }
                            else
                            {
                                success = true;
                                string reason = rule.GetLogMessage();
                                // An empty rule log is replaced by a generic "parameters not set
                                // correctly" reason.
                                reason = reason.Equals(string.Empty) ? "参数设置不正确" : reason;
                                message = "检查项 " + rule.Item.CheckItemCode + " [" + name + "]的检查规则[" + rule.AliasName + "]未执行，原因：" + reason;

                                InvokeLogMessage(rule, message, true);

                            }
                            rule.OnProgress -= new ExecuteProgressEventHandler(Rule_OnProgress);
                            rule.OnLogChanged -= pRule_OnLogChanged;
                        }
                        catch (Exception ex)
                        {
                            // An exception while validating, running or saving one rule ends
                            // Execute with false. For that rule the handler removal and the
                            // topology clear after it are skipped.
                            message = "检查项 " + rule.Item.CheckItemCode + " [" + name + "]执行出错，原因：" + ex.Message;
                            AddLogMessage(message);
                            InvokeLogMessage(this, message, true);
                            return false;
                        }
                        try
                        {
                            ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
                        }
                        catch
                        {

                        }
                    }


                    // Example: with four rules where one fails CheckParaValid, ruleExecutecount is
                    // 3, so IsExecuteError becomes true.
                    if (rules.Count != ruleExecutecount)
                    {
                        isExecuteError = true;
                    }
                }
                catch (Exception)
                {

                }
            }
            else
            {
                message = "检查项[" + name + "]被设定为不执行或已经执行过，此次检查未执行！";
                InvokeLogMessage(this, message, false);
                return false;
            }
            return !success;
        }

        /// <summary>
        /// 输出问题
        /// </summary>
        /// <param name="pRule"></param>
        private void WritePromblem(IRule pRule)
        {
            // Logs a rule's own message, prefixed with "检查项:", as an exception-level entry; null
            // rules, empty messages and messages containing "其他错误" are skipped.
            if (pRule == null)
            {
                return;
            }
            string message = pRule.GetLogMessage();

            // The "其他错误" test runs before the empty test, so the message must be non-null at this
            // point.
            if (message.Contains("其他错误"))
            {
                return;
            }


            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            InvokeLogMessage(pRule, "检查项:" + message, true);
        }

        private void WriteLog(IRule pRule)
        {
            if (pRule == null)
            {
                return;
            }
            // Builds the same not-executed message as the invalid-parameter branch of Execute,
            // with the same fallback reason.
            string reason = pRule.GetLogMessage();
            reason = reason.Equals(string.Empty) ? "参数设置不正确" : reason;
            string message = "检查项 " + pRule.Item.CheckItemCode + " [" + name + "]的检查规则[" + pRule.AliasName + "]未执行，原因：" + reason;

            InvokeLogMessage(pRule, message, true);
        }

        /// <summary>
        /// Forwards a rule's log event unchanged, keeping the rule as sender.
        /// </summary>
        void pRule_OnLogChanged(object sender, LogEventEventArgs args)
        {
            if (OnLogChanged != null)
            {
                OnLogChanged(sender, args);
            }
        }

        /// <summary>
        /// 获取检查项检查后的日志
        /// </summary>
        /// <returns>日志信息</returns>
        public string GetLogMessage()
        {
            return logMessage.ToString();
        }

        /// <summary>
        /// 获取用以显示于控件等的文本。
        /// </summary>
        /// <returns>显示文本。</returns>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// 返回检查项名称和相应统计错误类个数
        /// </summary>
        /// <returns>string类型的“检查项名称(x)”</returns>
        public string FormatNameCount()
        {
            // TotalErros is recounted on every call. For example, an item named 道路 with 12 errors
            // gives "道路(12)".
            return string.Format("{0}({1})", name, TotalErros);
        }


        /// <summary>
        /// Raises OnLogChanged only; unlike AddLogMessage, it leaves the stored log untouched.
        /// </summary>
        private void InvokeLogMessage(object sender, string log, bool isException)
        {
            LogEventEventArgs args = new LogEventEventArgs(log, isException);
            if (OnLogChanged != null)
            {
                OnLogChanged(sender, args);
            }
        }

        ///<summary>
        ///添加日志信息。
        ///</summary>
        ///<param name="message">要添加的日志信息文本。</param>
        protected void AddLogMessage(string message)
        {
            // The buffer is emptied before appending, so GetLogMessage returns only the latest
            // message followed by a line break.
            if (logMessage.Length > 0)
            {
                this.logMessage.Remove(0, logMessage.Length);
            }
            logMessage.AppendLine(message);
        }

        /// <summary>
        /// Rule progress is raised again through OnRuleProgress, with the rule as sender.
        /// </summary>
        private void Rule_OnProgress(object sender, ProgressEventArgs progressArgs)
        {
            InvokeProgress(sender, progressArgs);
        }

        private void InvokeProgress(object sender, ProgressEventArgs args)
        {
            if (OnRuleProgress != null)
            {
                OnRuleProgress(sender, args);
            }
        }


        int _totalErros = 0;
        /// <summary>
        /// 错误总数统计
        /// </summary>
        public int TotalErros
        {
            get
            {
                // Manual items count errors recorded as ArticialCheck. Automatic items take the
                // AutoCheck count from GetCheckItemErrorCount, which fills _totalErros by
                // reference; the graphic-error count it also returns is discarded.
                if (_isManual)
                {
                    _totalErros = CheckError.GetTotalErrors(_CheckItemCode, enumCheckErrorType.ArticialCheck);
                }
                else
                {
                    int graphicError = 0;
                    CheckRuleErrorBaseInfo.GetCheckItemErrorCount(ApplicationUtility.GlobalDBHelper, _CheckItemCode, enumCheckErrorType.AutoCheck, ref _totalErros, ref graphicError);
                }
                return _totalErros;
            }
        }

        int _exceptions = 0;
        /// <summary>
        /// 处理总数
        /// </summary>
        public int Exceptions
        {
            get
            {
                // Recounted on each read from the confirmed errors for this item code.
                _exceptions = CheckError.GetErrorCountConfirmed(_CheckItemCode);
                return _exceptions;
            }
        }

        /// <summary>
        /// 摘要显示
        /// </summary>
        public string SummarizeInfo
        {
            get
            {
                // Formats as Name(confirmed/total); for example, "Roads(3/10)" means 3 confirmed
                // out of 10 errors. Each read recounts both numbers.
                return this.Name + string.Format("({0}/{1})", Exceptions, TotalErros);
            }
        }

        #region ICloneable 成员

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The clone is shallow: Results, Rules, WhereClauses and QualityItem are the same
            // objects as in the source. Scheme, the log buffer, IsExecuteError and event
            // subscribers are not carried over.
            CheckItem item = new CheckItem();
            item.Name = this.name;
            // Category is assigned while the new item's rule list is still empty, so its setter
            // updates no rules; Rules is swapped in afterwards.
            item.Category = this.category;
            item.Executed = this.executed;
            item.AllowExecute = this.allowExecute;
            item.ErrorType = this.errorType;
            item.ErrorCounterFlag = errorCounterFlag;
            item.WhereClauses = whereClauses;
            item.IsBeforeRun = isBeforeRun;
            item.CheckItemCode = _CheckItemCode;
            item.CheckObjectType = _checkObjectType;
            item.ExportDescription = _exportDescription;
            item.IsManual = _isManual;
            item.MapScale = _mapScale;
            item.QualityItem = _qualityItem;
            item.QualityName = qualityName;
            item.Results = results;
            item.Rules = rules;


            item.ErrorCounterFlag = errorCounterFlag;
            return item;
        }

        #endregion

        #region 人工检查部分
        /// <summary>
        /// Accumulator shared by the static helpers below. Each GetItemsByCheckErrorType call
        /// replaces it, and the list returned is this same object.
        /// </summary>
        private static List<CheckItem> CheckItemsTemp;

        /// <summary>
        /// 按人工/计算机类型返回任务中的检查项
        /// </summary>
        /// <param name="task"></param>
        /// <param name="chktype">检查类型</param>
        /// <returns></returns>
        public static List<CheckItem> GetItemsByCheckErrorType(CheckTask task, enumCheckErrorType chktype)
        {
            CheckItemsTemp = new List<CheckItem>();

            CheckScheme scheme = task.Scheme;
            if (scheme != null)
            {
                CheckItemType tempItemType = null;
                for (int i = 0; i < scheme.ItemTypes.Count; i++)
                {
                    // Every entry of ItemTypes must be a CheckItemType, or this cast throws.
                    tempItemType = (CheckItemType)scheme.ItemTypes[i];
                    // For AutoAndArticialCheck every type is walked. Otherwise a type is walked
                    // only if HasImportTypeItem finds at least one matching item somewhere below
                    // it.
                    if (chktype == enumCheckErrorType.AutoAndArticialCheck)
                    {
                        AddCheckType(tempItemType, chktype);
                    }
                    else if (HasImportTypeItem(tempItemType, chktype) == true)
                    {
                        AddCheckType(tempItemType, chktype);
                    }
                }
            }

            return CheckItemsTemp;
        }

        private static void AddCheckType(CheckItemType curType, enumCheckErrorType chktype)
        {
            // Depth-first walk: nested types recurse with the same filter, and items are appended
            // in the order they are met.
            for (int i = 0; i < curType.ChildItems.Count; i++)
            {
                object curItem = curType.ChildItems[i];

                if (curItem is CheckItemType)
                {
                    if (chktype == enumCheckErrorType.AutoAndArticialCheck)
                    {
                        AddCheckType((CheckItemType)curItem, chktype);
                    }
                    else if (HasImportTypeItem((CheckItemType)curItem, chktype) == true)
                    {
                        AddCheckType((CheckItemType)curItem, chktype);
                    }
                }
                else
                {
                    // Any child that is not a CheckItemType is cast to CheckItem, so a child of
                    // any other type throws InvalidCastException here.
                    AddCheckItem((CheckItem)curItem, chktype);
                }
            }
        }

        private static void AddCheckItem(CheckItem curItem, enumCheckErrorType chktype)
        {
            // AutoAndArticialCheck adds every item. For AutoCheck and ArticialCheck, the item's
            // IsManual flag must match the kind asked for.
            if (chktype == enumCheckErrorType.AutoCheck)
            {
                if (curItem.IsManual == false)
                {
                    CheckItemsTemp.Add(curItem);
                }
            }
            else if (chktype == enumCheckErrorType.ArticialCheck)
            {
                if (curItem.IsManual == true)
                {
                    CheckItemsTemp.Add(curItem);
                }
            }
            else if (chktype == enumCheckErrorType.AutoAndArticialCheck)
            {
                CheckItemsTemp.Add(curItem);
            }
        }

        /// <summary>
        /// 判断检查项类型是否含有指定的检查项
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="chktype"></param>
        /// <returns></returns>
        private static bool HasImportTypeItem(CheckItemType itemType, enumCheckErrorType chktype)
        {
            try
            {
                // Searches the subtree for any CheckItem with IsManual false (AutoCheck) or true
                // (ArticialCheck) and returns at the first hit. For any other kind, including
                // AutoAndArticialCheck, it returns false.
                if (chktype == enumCheckErrorType.AutoCheck)
                {
                    foreach (object item in itemType.ChildItems)
                    {
                        if (item is CheckItemType)
                        {
                            if (HasImportTypeItem(item as CheckItemType, enumCheckErrorType.AutoCheck))
                            {
                                return true;
                            }
                            continue;
                        }
                        if (item is CheckItem)
                        {
                            CheckItem checkItem = item as CheckItem;
                            if (!checkItem.IsManual)//计算机检查
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                else if (chktype == enumCheckErrorType.ArticialCheck)
                {
                    foreach (object item in itemType.ChildItems)
                    {
                        if (item is CheckItemType)
                        {
                            if (HasImportTypeItem(item as CheckItemType, enumCheckErrorType.ArticialCheck))
                            {
                                return true;
                            }
                            continue;
                        }
                        if (item is CheckItem)
                        {
                            CheckItem checkItem = item as CheckItem;
                            if (checkItem.IsManual)//人工检查
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // An exception during the search is logged and treated as "no matching item".
                LogHelper.Error.Append(ex);
                return false;
            }
        }
        #endregion
    }
}
