/*
 * Fills a Word quality-evaluation report from the results of a check scheme and an optional manual
 * check scheme. FillEvaluateReort copies the template to the output path and opens the copy
 * through WordOperation. It then writes each check item's exception count at an "Item"+code
 * bookmark via FillWord, followed by the running total, the title, and a score with its pass level
 * from ComputeScoreEx and ComputeLevel, before closing the document. The task overload also
 * matches items against the task's items, reads two special counts from the task's error database,
 * and writes date and scale. The paths and schemes must be set, by constructor or properties,
 * before filling, and progress is reported through the two events while FillWord runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valralia.ADF.GIS.CheckerCore.Checker;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 报告填写
    /// </summary>
    public class EvaluateReportOperation
    {
        /// <summary>
        /// 书签的名称 -- 图表的书签，用来查找替换
        /// </summary>
        private const string CONST_STRING_BOOKMARKNAME = "statisticsGraph";
        /// <summary>
        /// 字符替换，列出错统计和百分比图中使用到
        /// </summary>
        private const string CONST_STRING_REPLACESTR = "ChkItem";
        /// <summary>
        /// 进度条的进度委托
        /// </summary>
        public event SetProcessValueEventHandle SetProcessValueEvent;
        /// <summary>
        /// 进度条的信息委托
        /// </summary>
        public event SetProcessInfoEventHandle SetProcessInfoEvent;

        /// <summary>
        /// 文档正文中的标题
        /// </summary>
        private string _docTitle = string.Empty;
        /// <summary>
        /// 报告的模板路径，输出路径
        /// </summary>
        private string _strTemplatePath   = string.Empty;
        
        /// <summary>
        /// 报告的输出路径
        /// </summary>
        private string _strOutPutPath     = string.Empty;
        /// <summary>
        /// 图表的临时文件路径
        /// </summary>
        private string _strGraphPath      = string.Empty;
        /// <summary>
        /// 检查方案
        /// </summary>
        private CheckScheme _checkSchemeItems;
        /// <summary>
        /// 人工检查方案
        /// </summary>
        private CheckScheme _manCheckSchemeItems;
                
        /// <summary>
        /// Text written at the "title" bookmark; it stays empty unless set.
        /// </summary>
        public string DocTitle
        {
            get { return _docTitle; }
            set { _docTitle = value; }
        }

        public string StrOutPutPath
        {
            get { return _strOutPutPath; }
            set { _strOutPutPath = value; }
        }

        public CheckScheme CheckSchemeItems
        {
            get { return _checkSchemeItems; }
            set { _checkSchemeItems = value; }
        }
        public CheckScheme ManCheckSchemeItems
        {
            get { return _manCheckSchemeItems; }
            set { _manCheckSchemeItems = value; }
        }
        /// <summary>
        /// Set-only; the value is read back only by CopyTemplateToOutPutPath, so an empty or
        /// missing template path makes both fill methods return without writing anything.
        /// </summary>
        public string StrTemplatePath
        {
            set { _strTemplatePath = value; }
        }
        public string StrGraphPath
        {
            get { return _strGraphPath; }
            set { _strGraphPath = value; }
        }
      
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="checkScheme">检查方案</param>
        /// <param name="strTemplatePath">报告模板路径</param>
        /// <param name="strOutPutPath">报告输出路径</param>
        public EvaluateReportOperation(CheckScheme checkScheme, string strTemplatePath, string strOutPutPath)
        {
            // Stores the scheme and both paths used by CopyTemplateToOutPutPath. The manual scheme
            // and the title must still be set through properties if they are wanted.
            _checkSchemeItems = checkScheme;
            _strOutPutPath = strOutPutPath;
            _strTemplatePath = strTemplatePath;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public EvaluateReportOperation()
        {
            
        }
        /// <summary>
        /// 检查是否已经安装了Word软件
        /// </summary>
        /// <returns></returns>
        public bool CheckHasInstallOffice()
        {
            // Uses a WordOperation created without a document path, only to probe whether Word is
            // installed.
            WordOperation wordOperation = new WordOperation();
            return wordOperation.CheckHasInstallOffice();
        }
        /// <summary>
        /// 检查方案
        /// </summary>
        /// <param name="chkScheme"></param>
        /// <param name="wordOperation"></param>
        /// <param name="totalErrorCount"></param>
        private void FillWord(CheckScheme chkScheme, WordOperation wordOperation, ref int totalErrorCount)
        {
            
            chkScheme.RefreshCheckItems();
            foreach (CheckItem chkItem in chkScheme.CheckItems)
            {
                // The info event fires only when a value handler is also attached, so with no
                // value handler neither event fires.
                if (SetProcessValueEvent != null)
                {
                    if (SetProcessInfoEvent != null)
                        this.SetProcessInfoEvent("正在填写" + chkItem.Name + "的错误个数");
                    this.SetProcessValueEvent();
                }
                // For example, code 3805 gives the bookmark name "Item3805".
                string bookMark = "Item" + chkItem.CheckItemCode;
                ICheckErrorSummarize chkINFO = chkItem as ICheckErrorSummarize;
                // Items that do not implement ICheckErrorSummarize get no bookmark text and add
                // nothing to the total.
                if (chkINFO == null)
                {
                    continue;
                }
                
                string errorCount = chkINFO.Exceptions.ToString();

                // The total adds Exceptions even for items whose text is blanked below, so
                // ItemTotal can be larger than the sum of the printed numbers.
                totalErrorCount = totalErrorCount + chkINFO.Exceptions;
                // The text is blank when the item was not executed, or when it was executed with
                // an execution error and zero TotalErros. For example, Executed false with 5
                // exceptions prints nothing but still adds 5 to the total.
                if (!chkItem.Executed || (chkItem.Executed && chkItem.IsExecuteError && (chkINFO.TotalErros == 0)))
                {
                    //检查项启用 但未执行的项的个数填写为空
                    errorCount = "";
                }

                // Red text is used only when the item has an execution error, TotalErros is above
                // zero and the count was not blanked; every other case goes through the plain
                // insert.
                if (chkItem.IsExecuteError && (chkINFO.TotalErros > 0) && !string.IsNullOrEmpty(errorCount))//红色显示（检查出来的错误大于0，并且有错误文字描出-1表示错误）
                {
                    wordOperation.InsertWhenBookMarkRed(bookMark, errorCount, false);
                }
                else//默认黑色显示
                {
                    wordOperation.InsertWhenBookMark(bookMark, errorCount, false);
                }
            }
        }
        /// <summary>
        /// 启动Word文档，将错误数目填写到模板中
        /// </summary>
        /// <param name="chkScheme">使用的检查方案</param>
        /// <param name="wordOperation">Word操作辅助类</param>
        /// <param name="totalErrorCount">返回的错误总数</param>
        private void FillWord(CheckScheme chkScheme, WordOperation wordOperation, ref int totalErrorCount,CheckTask task)
        {
            
            chkScheme.RefreshCheckItems();
            foreach (CheckItem chkItem in chkScheme.CheckItems)
            {
                if (SetProcessValueEvent != null)
                {
                    if (SetProcessInfoEvent != null)
                        this.SetProcessInfoEvent("正在填写" + chkItem.Name + "的错误个数");
                    this.SetProcessValueEvent();
                }

                // Scheme items with no same-coded item in task.TaskItems are skipped entirely and
                // add nothing to the total. The matched task item serves only as this filter, and
                // the counts below still come from the scheme's own item.
                CheckItem chkItemActive = GetErrorItem(task, chkItem);
                if(chkItemActive==null)
                    continue;
                string bookMark = "Item" + chkItem.CheckItemCode;
                 ICheckErrorSummarize chkINFO = chkItem as ICheckErrorSummarize;
                if (chkINFO == null)
                {
                    continue;
                }
                
                string errorCount = chkINFO.Exceptions.ToString();

                totalErrorCount = totalErrorCount + chkINFO.Exceptions;
                // Unlike the other overload, this one tests Exceptions rather than TotalErros,
                // both for blanking and for choosing red.
                if (!chkItem.Executed || (chkItem.Executed && chkItem.IsExecuteError && (chkINFO.Exceptions == 0)))
                {
                    //检查项启用 但未执行的项的个数填写为空
                    errorCount = "";
                }

                if (chkItem.IsExecuteError && (chkINFO.Exceptions > 0) && !string.IsNullOrEmpty(errorCount))//红色显示（检查出来的错误大于0，并且有错误文字描出-1表示错误）
                {
                    // Code 3805 fills two bookmarks, Item3805 and Item380502, with counts read
                    // from the task's error database for two rule IDs, instead of using the item's
                    // own count.
                    if (chkItem.CheckItemCode.ToString() == "3805")
                    {
                        if (string.IsNullOrEmpty(errorCount))
                        {
                            wordOperation.InsertWhenBookMarkRed("Item3805", errorCount, false);
                            wordOperation.InsertWhenBookMarkRed("Item380502", errorCount, false);
                        }
                        else
                        { 
                            //基本农田占用林地错误个数统计
                              int errorInNLcount=GetErrorCountByRuleID(task,"JbnthrhcBldkAttrChecker");
                            //占用一级类地的错误个数统计
                              int errorInOneLevelCount = GetErrorCountByRuleID(task, "AreaCoveredByAreaClass4");

                             wordOperation.InsertWhenBookMarkRed("Item3805",errorInNLcount.ToString(), false);
                             wordOperation.InsertWhenBookMarkRed("Item380502", errorInOneLevelCount.ToString(), false);
                        }

                    }
                    else
                        wordOperation.InsertWhenBookMarkRed(bookMark, errorCount, false);
                }
               
                else//默认黑色显示
                {
                    if (chkItem.CheckItemCode.ToString() == "3805")
                    {
                        // Reached with an empty count when the item was blanked above; both
                        // bookmarks then get empty text.
                        if (string.IsNullOrEmpty(errorCount))
                        {
                            wordOperation.InsertWhenBookMark("Item3805", errorCount, false);
                            wordOperation.InsertWhenBookMark("Item380502", errorCount, false);
                        }
                        else
                        {
                            //基本农田占用林地错误个数统计
                            int errorInNLcount = GetErrorCountByRuleID(task, "JbnthrhcBldkAttrChecker");
                            //占用一级类地的错误个数统计
                            int errorInOneLevelCount = GetErrorCountByRuleID(task, "AreaCoveredByAreaClass4");

                            wordOperation.InsertWhenBookMark("Item3805", errorInNLcount.ToString(), false);
                            wordOperation.InsertWhenBookMark("Item380502", errorInOneLevelCount.ToString(), false);
                        }

                    }
                    else
                        wordOperation.InsertWhenBookMark(bookMark, errorCount, false);
                }
            }
        }
        /// <summary>
        /// 按入规则ID去获取相关的错误个数的计数
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private int GetErrorCountByRuleID(CheckTask task,string ruleID)
        {
            // Counts ERRORINFO rows with the given RULEID in the task's personal geodatabase,
            // opened through the Access helper. Single quotes in the rule ID are doubled so the
            // value stays inside the SQL string literal, and a null ID becomes an empty string. A
            // result that does not parse as an integer gives 0, and any exception is logged and
            // also gives 0, so the caller sees 0 both for no matching rows and for a failed
            // lookup.
            try
            {
                IDBHelper dbHelper = new AccessDBHelper();
                dbHelper.DBPath = task.GetErrorPersonalGDB();

                dbHelper.connect();
                string sql = string.Format("Select count(0) from ERRORINFO where RULEID='{0}'", (ruleID ?? string.Empty).Replace("'", "''"));
                
                    {
                       int nCount=0;
                       int.TryParse(dbHelper.QueryScalar(sql).ToString(),out nCount);
                       return nCount;
                      
                    }
                
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }
        }
        /// <summary>
        /// 获取对应的检查项
        /// </summary>
        /// <param name="task"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private CheckItem GetErrorItem(CheckTask task, CheckItem item)
        {
            try
            {
                 // Linear search that returns the first task item with the same CheckItemCode. It
                 // returns null when none matches, or when enumeration throws, after logging the
                 // exception.
                 foreach (CheckItem tempItem in task.TaskItems)
                {
                    if (item.CheckItemCode == tempItem.CheckItemCode)
                    {
                        return tempItem;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            return null;
        }
        /// <summary>
        /// 填写质量评价报告
        /// </summary>
        public void FillEvaluateReort()
        {
            // The template is copied before the scheme checks, so the output file is overwritten
            // with an unfilled template even when both schemes are null and nothing gets written.
            if (!CopyTemplateToOutPutPath()) //如果拷贝模板文件不成功，直接退出方法
            {
                return;
            }
            if (_checkSchemeItems == null && _manCheckSchemeItems == null)
            {
                return;
            }
            if (!File.Exists(_strOutPutPath))
            {
                return;
            }

            //打开Word文件
            WordOperation wordOperation = new WordOperation(_strOutPutPath);
            try
            {
                wordOperation.IsKillWordProcess(false);
                wordOperation.OpenWord(false);//打开报告进行模板填充时不需要main view。
                if (_checkSchemeItems != null)
                {
                    _checkSchemeItems.RefreshCheckItems();
                }
                //填写错误数目项

                int totalErrorCount = 0;
                // Both schemes add into the same totalErrorCount through ref, main scheme first,
                // so ItemTotal is their combined exception count.
                if (_checkSchemeItems != null)
                {
                    FillWord(_checkSchemeItems, wordOperation, ref totalErrorCount);
                }
                if (_manCheckSchemeItems != null)
                {
                    FillWord(_manCheckSchemeItems, wordOperation, ref totalErrorCount);
                }
                wordOperation.InsertWhenBookMark("ItemTotal", totalErrorCount.ToString(), false);
                //报告质量级别
                //计算计分
                double nScore = ComputeScoreEx();
                //文档名
                wordOperation.InsertWhenBookMark("title", _docTitle, false);
                //添加得分和得分文档。
                nScore = (nScore < 0) ? 0 : nScore;
                if (nScore != -1)
                {
                    // A score of 80 or more is written as the number followed by 分, so 92.5 gives
                    // "92.5分" and level 合格. Below 80 the score text is 低于80分 and the level is 不合格.
                    // Any negative result from ComputeScoreEx, -1 included, has already been
                    // turned into 0 above.
                    wordOperation.InsertWhenBookMark("score", string.Format("{0}", nScore >= 80 ? nScore + "分" : "低于80分"), false);
                    wordOperation.InsertWhenBookMark("level", ComputeLevel(nScore, 80), false);
                }
                wordOperation.CloseWord(true);
            }
            catch (Exception ex)
            {
                // On failure the document is closed with the same argument as on success, and the
                // exception is not passed on to the caller.
                wordOperation.CloseWord(true);
            }
        }
        /// <summary>
        /// 填充报告
        /// </summary>
        public void FillEvaluateReort(CheckTask task)
        {
            if (!CopyTemplateToOutPutPath()) //如果拷贝模板文件不成功，直接退出方法
            {
                return;
            }
            if (_checkSchemeItems == null && _manCheckSchemeItems == null)
            {
                return;
            }
            if (!File.Exists(_strOutPutPath))
            {
                return;
            }

            //打开Word文件
            WordOperation wordOperation = new WordOperation(_strOutPutPath);
            try
            {
                wordOperation.IsKillWordProcess(false);
                wordOperation.OpenWord(false);//打开报告进行模板填充时不需要main view。
                if (_checkSchemeItems != null)
                {
                    _checkSchemeItems.RefreshCheckItems();
                }
                //填写错误数目项

                int totalErrorCount = 0;
                if (_checkSchemeItems != null)
                {
                    // Only the main scheme goes through the task-aware FillWord. The manual scheme
                    // uses the plain overload, so its items are not filtered against the task.
                    FillWord(_checkSchemeItems, wordOperation, ref totalErrorCount, task);
                }
                if (_manCheckSchemeItems != null)
                {
                    FillWord(_manCheckSchemeItems, wordOperation, ref totalErrorCount);
                }
                wordOperation.InsertWhenBookMark("ItemTotal", totalErrorCount.ToString(), false);
                //报告质量级别
                //计算计分
                double nScore = ComputeScoreEx();
                //文档名
                wordOperation.InsertWhenBookMark("title", _docTitle, false);
                //添加时间，比例尺
                wordOperation.InsertWhenBookMark("date", string.Format("{0:D}", task.CreationTime), false);
                // The date above uses the current culture's long date pattern "D" on the task's
                // CreationTime, and scale is the task's ScaleStr written as is.
                wordOperation.InsertWhenBookMark("scale", task.ScaleStr, false);
                //添加得分和得分文档。
                nScore = (nScore < 0) ? 0 : nScore;
                if (nScore != -1)
                {
                    wordOperation.InsertWhenBookMark("score", string.Format("{0}", nScore >= 80 ? nScore + "分" : "低于80分"), false);
                    wordOperation.InsertWhenBookMark("level", ComputeLevel(nScore, 80), false);
                }

                
                wordOperation.CloseWord(true);
            }
            catch (Exception ex)
            {
                //任然保持报告文档打开，与用户查验
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 判断检查方案中的检查项是否经过了检查
        /// </summary>
        /// <returns></returns>
        public bool IsHaveCheckError()
        {
            // Returns true when neither scheme is set and false when only the manual scheme is
            // set. Otherwise it returns true as soon as any main-scheme item has IsExecuteError;
            // manual-scheme items are not examined.
            if (_checkSchemeItems == null && _manCheckSchemeItems == null)
            {
                return true;
            }
            if (_checkSchemeItems == null)
            {
                return false;
            }
            foreach (CheckItem chkItem in _checkSchemeItems.CheckItems)
            {
                if (chkItem.IsExecuteError)//已执行错误消息为真
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 计算分数
        /// </summary>
        /// <returns>计算后的分数</returns>
        public double ComputeScoreEx()
        {
            // Starts from 100 and, for each main-scheme item with a nonzero exception count,
            // subtracts Exceptions times the SubScore of the error level whose Name equals the
            // item's QualityName. For example, 3 exceptions at SubScore 2 and 1 exception at
            // SubScore 5 give 100 - 6 - 5 = 89. There is no lower bound in this method.
            double score = 100;
           
            try
            {
                // -1 marks a result that cannot be scored: no scheme at all, an item whose quality
                // name matches no level, or errors on a level that allows none.
                if (_checkSchemeItems == null && _manCheckSchemeItems == null)
                {
                    return -1;
                }
                //有的检查项没有计分的标准
                if (_checkSchemeItems != null && _checkSchemeItems.ErrorLevelsInfo != null)
                {
                    foreach (CheckItem chkItem in _checkSchemeItems.CheckItems)
                    {
                        ICheckErrorSummarize info = chkItem as ICheckErrorSummarize;
                        if (info == null)
                        {
                            continue;
                        }
                        if (info.Exceptions == 0)
                        {
                            continue;
                        }

                        //按质量属性来增减分
                        Valralia.ADF.GIS.CheckerCore.QualityNew.ErrorLevelInfo errorLevelInfo = null;
                        foreach (Valralia.ADF.GIS.CheckerCore.QualityNew.ErrorLevelInfo tempInfo in _checkSchemeItems.ErrorLevelsInfo.ErrorLevelsList)
                        {
                            // An empty QualityName is written back to the item as 三级错误 before
                            // matching, so this changes the scheme's items. It happens only when
                            // the level list has at least one entry.
                            if(string.IsNullOrEmpty(chkItem.QualityName))
                            {
                                chkItem.QualityName = "三级错误";
                            }
                            if (tempInfo.Name.Equals(chkItem.QualityName))
                            {
                                errorLevelInfo = tempInfo;
                                break;
                            }
                        }
                        if (errorLevelInfo == null)
                        {
                            return -1;
                        }
                        //默认质量属性不允许存在错误
                        if (errorLevelInfo.IsDefaultQualified && info.Exceptions > 0)
                        {
                            return -1;
                        }
                        //默认按错误个数的减分标准来减
                        score -= info.Exceptions * errorLevelInfo.SubScore;
                    }
                }

            }
            catch (Exception ex)
            {

                // Rethrows as a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
            return score;
        }
        /// <summary>
        /// 计算分数
        /// </summary>
        /// <returns></returns>
        public int ComputeScore()
        {
            // Deducts per exception by ErrorType: ErrorType0 costs 1, ErrorType1 costs 10,
            // ErrorType2 costs 30 and ErrorType3 costs 50, and other types cost nothing. For
            // example, 2 ErrorType1 and 1 ErrorType2 give 100 - 20 - 30 = 50.
            int score = 100;

            if (_checkSchemeItems == null && _manCheckSchemeItems == null)
            {
                return -1;
            }
            if (_checkSchemeItems != null)
            {
                foreach (CheckItem chkItem in _checkSchemeItems.CheckItems)
                {
                    ICheckErrorSummarize info = chkItem as ICheckErrorSummarize;
                    if (info == null)
                    {
                        continue;
                    }
                    switch (chkItem.ErrorType)
                    {
                        case enumErrorType.ErrorType0:
                            score -= info.Exceptions;
                            break;
                        case enumErrorType.ErrorType1:
                            score -= info.Exceptions * 10;
                            break;
                        case enumErrorType.ErrorType2:
                            score -= info.Exceptions * 30;
                            break;
                        case enumErrorType.ErrorType3:
                            score -= info.Exceptions * 50;
                            break;
                    }
                }
            }
            //扣分结果最低为50分
            if (score < 50)
            {
                // When the main scheme alone pulls the score below 50, 50 is returned at once and
                // manual-scheme deductions are not applied.
                return 50;
            }
            //计算的分数和人工检查中的重新计算
            return ComputeScore(score);
        }
        /// <summary>
        /// 直接输入分数读取其他类型的错误，重新计分.
        /// </summary>
        /// <param name="score"></param>
        /// <returns></returns>
        public int ComputeScore(int score)
        {
            //检查方案中的检查项{检查项和人工检查项}
            if (_manCheckSchemeItems != null)
            {
                // Uses the same weights as the parameterless overload. The 50 floor and 100 cap
                // apply only when a manual scheme is set, so without one the passed score comes
                // back unchanged, even above 100 or below 50.
                foreach (CheckItem chkItem in _manCheckSchemeItems.CheckItems)
                {
                    ICheckErrorSummarize info = chkItem as ICheckErrorSummarize;
                    if (info == null)
                    {
                        continue;
                    }
                    switch (chkItem.ErrorType)
                    {
                        case enumErrorType.ErrorType0:
                            score -= info.Exceptions;
                            break;
                        case enumErrorType.ErrorType1:
                            score -= info.Exceptions * 10;
                            break;
                        case enumErrorType.ErrorType2:
                            score -= info.Exceptions * 30;
                            break;
                        case enumErrorType.ErrorType3:
                            score -= info.Exceptions * 50;
                            break;
                    }
                }
                //扣分结果最低为50分
                if (score < 50)
                {
                    return 50;
                }
                //不能高于100分，最高分为100
                if (score > 100)
                {
                    return 100;
                }
            }
            return score;
        }

        /// <summary>
        /// 计算等级
        /// </summary>
        /// <param name="score"></param>
        /// <returns></returns>
        public string ComputeLevel(int score)
        {
            // Integer variant with a fixed pass mark of 80; -1, the unscorable marker, counts as a
            // fail like any score under 80.
            if (score == -1)
            {
                return "不合格";
            }
            if (score >= 80)
            {
                return "合格";
            }
            return "不合格";
        }

        /// <summary>
        /// Same rule with a caller-supplied pass mark: ComputeLevel(79.5, 80) gives 不合格 and
        /// ComputeLevel(80, 80) gives 合格.
        /// </summary>
        public string ComputeLevel(double score, double consult)
        {
            if (score == -1)
            {
                return "不合格";
            }
            if (score >= consult)
            {
                return "合格";
            }
            return "不合格";
        }

        /// <summary>
        /// 拷贝模板文件到输出路径
        /// </summary>
        /// <returns></returns>
        private bool CopyTemplateToOutPutPath()
        {
            try
            {
                // Fails without copying when the template path is empty or missing, or when the
                // output path is empty or its directory does not exist. A bare file name has an
                // empty directory part, which Directory.Exists reports as false.
                if (string.IsNullOrEmpty(_strTemplatePath) || !File.Exists(_strTemplatePath))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(_strOutPutPath) || !Directory.Exists(Path.GetDirectoryName(_strOutPutPath)))
                {
                    return false;
                }
                // Overwrites any existing output file. An I/O or access failure is caught and
                // reported as false.
                File.Copy(_strTemplatePath, _strOutPutPath, true);
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建插入到WORD中的图表所需要的字典
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> CreateGraphDic()
        {
            // Maps each item type's Name to its exception count as text, so a type with 12
            // exceptions gives the value "12". The map is empty when there is no main scheme.
            Dictionary<string, string> graphDictionary = new Dictionary<string, string>();

            if (_checkSchemeItems == null)
            {
                return graphDictionary;
            }
            //加载各种类型的错误数目
            
            //各种类型的错误数目的加载
            foreach (object ckItemType in _checkSchemeItems.ItemTypes)
            {
                // The cast throws if ItemTypes holds anything other than CheckItemType, and
                // Dictionary.Add throws when two types share a Name; neither is caught here.
                CheckItemType itemType=(CheckItemType)ckItemType;
                string key = itemType.Name;
                ICheckErrorSummarize info = itemType;
                string value = info.Exceptions.ToString();
                graphDictionary.Add(key, value);
            }
            
            return graphDictionary;
        }
    }
}
