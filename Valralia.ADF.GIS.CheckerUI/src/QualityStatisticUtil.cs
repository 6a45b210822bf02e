/*
 * Builds three report tables for a check task from stored check results: a flat table of check
 * items with element totals (GetQualityView), an ID/PID tree of item types and items
 * (GetQualityStaticView), and an ID/PID tree of quality elements and their items
 * (GetQualityTable). Each row's score comes from an IQualityStrategy taken from a lazily created
 * QualityStrategyFactory and fed with normal, important and VIP error counts read from QulityInfo
 * records or CheckError. Scores are gathered in dictionaries keyed by element name or parent id,
 * and a summary pass (GetTotalRecord or GetTotalRecordNew) then derives min, max and a floored
 * average. The tree builders share dtResultView, so CreateNewTable must run before any
 * CreateNewRow that draws rows from it. Per-item processing catches and logs exceptions, so a
 * failing item produces no row rather than stopping the build.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Builds the statistics tables for a check task and keeps running totals across calls on the
    /// same instance. Error counters, the total count and the score dictionaries are never reset,
    /// except that GetQualityView refills its sheet-score record on each call and the tree path
    /// zeroes the three error counters when an item has no records.
    /// </summary>
    public class QualityStatisticUtil
    {
        #region 字段名称
        /// <summary>
        /// Column names of the table built by CreateNewTable, also used in the Select filters of
        /// GetTotalRecordNew; SetIsMatchOrNot and SetUnifiedMark spell "ID" and "PID" literally in
        /// their filters, so renaming CONST_ID or CONST_PID needs those two changed by hand.
        /// </summary>
        public const string CONST_ELEMENTNAME = "ElementName";
        public const string CONST_VIPERROR = "VipError";
        public const string CONST_IMPERROR = "ImpError";
        public const string CONST_NORMALERROR = "NorError";
        public const string CONST_ERRORINVALUE = "ErrorInValue";
        public const string CONST_ERRORIN0 = "ErrorIn0";
        public const string CONST_ITEMMARK = "ItemMark";
        public const string CONST_ELEMENTMARK = "ElementMark";
        public const string CONST_SUBELEMENTMARK = "SubElementMark";
        public const string CONST_TOTALCOUNT = "TotalCount";
        public const string CONST_ID = "ID";
        public const string CONST_PID = "PID";
        public const string CONST_QUALITYITEM = "QualityItem";
        /// <summary>
        /// Created by whichever processing method runs first and kept for the life of the instance.
        /// </summary>
        private QualityStrategyFactory _qualityFactory = null;
        /// <summary>
        /// Table being built by GetQualityStaticView or GetQualityTable; the CreateNewRow overloads
        /// call NewRow on it, so it must already be assigned by CreateNewTable. Each of those
        /// public calls replaces it, so a previously returned table is no longer written to.
        /// </summary>
        private DataTable dtResultView = null;
        #endregion
        #region 属性
        /// <summary>
        /// Largest TotalCount seen on the first QulityInfo record of any processed item; it only
        /// grows, and the tree path hands it to each strategy as TotalCount.
        /// </summary>
        private int _totalCount;

        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        private int _totalErrorCount;
        public int TotalErrorCount
        {
            get { return _totalErrorCount; }
            set { _totalErrorCount = value; }
        }
        private int _normalErrorCount;
        public int NormalErrorCount
        {
            get { return _normalErrorCount; }
            set { _normalErrorCount = value; }
        }
        private int _importantErrorCount;
        public int ImportantErrorCount
        {
            get { return _importantErrorCount; }
            set { _importantErrorCount = value; }
        }
        private int _VipErrorCount;
        public int VipErrorCount
        {
            get { return _VipErrorCount; }
            set { _VipErrorCount = value; }
        }
        /// <summary>
        /// _averageScore, _minScore and _maxScore are written only by GetTotalRecord and
        /// GetTotalRecordNew, so they reflect whichever of those ran last.
        /// </summary>
        private double _averageScore;
        public double AverageScore
        {
            get { return _averageScore; }
            set { _averageScore = value; }
        }
        private double _minScore;
        public double MinScore
        {
            get { return _minScore; }
            set { _minScore = value; }
        }
        private double _maxScore;
        public double MaxScore
        {
            get { return _maxScore; }
            set { _maxScore = value; }
        }
        /// <summary>
        /// Set to true by GetQualityStaticView when a top-level item type holds a nested item type;
        /// nothing here sets it back to false.
        /// </summary>
        private bool _isThree=false;
        public bool IsThree
        {
            get { return _isThree; }
            set { _isThree = value; }
        }
        #endregion
        /// <summary>
        /// GetQualityView clears it and refills it with one score per element name from
        /// dirScoreQualityItemName; GetTotalRecord reads it to compute min, max and average.
        /// </summary>
        private Dictionary<string, double> _dicQualityRecord = new Dictionary<string, double>();//检查项 得分 恒为100

        #region 质检结果统计树(增加质量元素统计数据)
        /// <summary>
        /// 额外参数为质检结果集合
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public DataTable GetQualityView(CheckTask task)
        {
            // CreateTable gives seven String columns keyed by Chinese names;
            // ProcessCheckItemQulity adds the rows and the loop below completes them.
            DataTable table = CreateTable();
            // Only this record is cleared; the per-name error and score dictionaries it is filled
            // from keep values from earlier calls.
            _dicQualityRecord.Clear();
            // The foreach casts each child to CheckItem, so this view walks a single level and
            // expects every child of a top-level type to be a check item.
            foreach (CheckItemType itemType in task.Scheme.ItemTypes)
            {
                foreach (CheckItem item in itemType.ChildItems)
                {
                    // An item with no QulityInfo record returns without adding a row.
                    ProcessCheckItemQulity(item, task, table, itemType);
                }
            }
            // Second pass: every element's totals are final only after all items ran, so each row
            // now gets its element's summed error count and score as display text, e.g. an element
            // A whose items had 3 and 4 errors shows "A合计:7" on both of its rows.
            foreach (DataRow row in table.Rows)
            {
                string name = row["质量元素"].ToString();
                row["错误合计"] = "" + name + "合计:" + dirErrorCountTotalByQualityItemName[name].ToString();
                row["质量元素得分"] = "" + name + "得分:" + dirScoreQualityItemName[name];
                // Keyed by name, so several rows of one element rewrite the same entry;
                // GetTotalRecord then sees one score per element, not one per item.
                _dicQualityRecord[name] = dirScoreQualityItemName[name];
            }
            // Must follow the loop above, which is what fills _dicQualityRecord.
            GetTotalRecord();
            foreach (DataRow row in table.Rows)
            {
                // Every row shows the same sheet score: the lowest element score from
                // GetTotalRecord.
                row["图幅得分"] = _minScore;
            }
            return table;
        }
        #endregion

        #region 质检结果统计表
        /// <summary>
        /// 额外参数为质检结果集合
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public DataTable GetQualityStaticView(CheckTask task)
        {
            // A fresh table for each call; each top-level type gets ID = PID = its 1-based
            // position, which is how root rows are recognised later.
            dtResultView = CreateNewTable();
            int id = 0;
            foreach (CheckItemType itemType in task.Scheme.ItemTypes)
            {
                id++;
                DataRow typeRow = CreateNewRow(itemType, id);
                dtResultView.Rows.Add(typeRow);
                int pid = 0;
                // The second argument is 0 here and only feeds ids built for types nested a
                // further level down; the children's own ids are derived from the third argument.
                GetQualityStaticView(itemType, pid, id);
            }
            // Runs after all rows exist, since it writes marks back into rows it finds by ID and
            // PID.
            GetTotalRecordNew();
            return dtResultView;
        }
        #endregion
        #region 质检(统一标)结果统计表
        /// <summary>
        /// 额外参数为质检结果集合
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public DataTable GetQualityTable(CheckTask task)
        {
            dtResultView = CreateNewTable();
            int id = 0; int itemId = 0;
            // Each element becomes a root row with ID = PID = its 1-based position and ElementMark
            // 0, followed by one row per quality item.
            foreach (QualityElement element in task.Scheme.QualityModel.QualityElements)
            {
                id++;
                DataRow typeRow = dtResultView.NewRow();
                typeRow[CONST_ELEMENTNAME] = element.Name;
                typeRow[CONST_ELEMENTMARK] = 0;
                typeRow[CONST_ID] = id;
                typeRow[CONST_PID] = id;
                dtResultView.Rows.Add(typeRow);
                int pid = 0;
                foreach (QualityItem item in element.ChildItems)
                {
                    pid++;
                    // Child ids join the element id and the child position as digits, e.g. element
                    // 2, third child gives 23; the twelfth child of element 2 gives 212.
                    itemId = Convert.ToInt32(id.ToString() + pid.ToString());
                    ProcessQualityElementQulity(item, itemId, id);
                }
            }
            // Reads dicCheckItem, which this method never fills; it holds only scores left by
            // earlier GetQualityStaticView calls on this instance, and on a fresh instance no
            // marks are written and the min, max and average all come out 0.
            GetTotalRecordNew();
            return dtResultView;
        }
        /// <summary>
        /// Sets pRow's ElementMark to 0 when any child of pid (rows with PID = pid other than the
        /// node itself) reads "不符合" in the VipError column, otherwise 100. That column is a String
        /// column, so rows holding numeric counts there never match the text and never force a 0.
        /// </summary>
        public void SetIsMatchOrNot(DataTable table, DataRow pRow, int pid)
        {
            // pid is formatted as a number, e.g. 3 gives "ID <> 3 and PID= 3".
            string strWhere = string.Format("ID <> {0} and PID= {0}", pid);
            bool isMatch = false;
            DataRow[] rows = table.Select(strWhere);
            foreach (DataRow row in rows)
            {
                string level = row[CONST_VIPERROR].ToString();
                if (level == "不符合")
                {
                    isMatch = true;
                    break;
                }
            }
            // A node with no children also leaves isMatch false, so it gets 100.
            if (isMatch == false)
            {
                pRow[CONST_ELEMENTMARK] = 100;
            }
            else
            {
                pRow[CONST_ELEMENTMARK] = 0;
            }
        }
        /// <summary>
        /// Same filter, test and marks as SetIsMatchOrNot: 0 when any child of pid reads "不符合",
        /// otherwise 100.
        /// </summary>
        public void SetUnifiedMark(DataTable table, DataRow pRow, int pid)
        {
            string strWhere = string.Format("ID <> {0} and PID= {0}", pid);
            bool isMatch = false;
            DataRow[] rows = table.Select(strWhere);
            foreach (DataRow row in rows)
            {
                string level = row[CONST_VIPERROR].ToString();
                if (level == "不符合")
                {
                    isMatch = true;
                    break;
                }
            }
            if (isMatch == false)
            {
                pRow[CONST_ELEMENTMARK] =100;
            }
            else
            {
                pRow[CONST_ELEMENTMARK] = 0;
            }
        }
        #endregion


        #region 递归计算得分
        /// <summary>
        /// Lowest item score per parent id (keys such as 1 for items directly under top-level type
        /// 1, or 11 for items under nested type 11), filled by the tree path of
        /// ProcessCheckItemQulity and read by GetTotalRecordNew.
        /// </summary>
        private Dictionary<int, double> dicCheckItem = new Dictionary<int, double>();

        /// <summary>
        /// 生成质检树
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="id"></param>
        private void GetQualityStaticView(CheckItemType itemType, int id, int pid)//总是构造错误树
        {
            // Child ids are the parent id with a 0 appended and then counted up: parent 1 gives
            // 11, 12, ...; parent 3 gives 31, 32. A tenth child of parent 1 gets 20.
            int newId = Convert.ToInt32(pid.ToString() + "0");
            for (int i = 0; i < itemType.ChildItems.Count; i++)
            {
                object child = itemType.ChildItems[i];
                if (child is CheckItemType)
                {
                    newId++;
                    _isThree = true;
                    DataRow typeRow = CreateNewRow(child as CheckItemType, newId, pid);
                    dtResultView.Rows.Add(typeRow);
                    // The nested type's items start counting from newId, the id argument and "00"
                    // joined as digits, e.g. newId 11 with id 0 gives 11000, so its items get
                    // 11001, 11002 with PID 11. Each nesting level lengthens this digit string,
                    // and Convert.ToInt32 throws OverflowException once it exceeds Int32 range.
                    GetQualityStaticView(child as CheckItemType, Convert.ToInt32(newId.ToString() + id.ToString() + "00"), newId, pid);
                }
                else if (child is CheckItem)
                {
                    newId++;
                    // A check item directly under a top-level type gets ID newId and PID equal to
                    // the top-level id, so its score lands in dicCheckItem under that top-level
                    // id.
                    GetQualityStaticView(child as CheckItem, newId, pid);
                }
            }
            
        }

        /// <summary>
        /// 递归生成质检树
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="id"></param>
        private void GetQualityStaticView(CheckItemType itemType, int id, int itemId, int pid)//第二次执行生成右边的的树
        {
            // newId only numbers nested types here; item ids instead count up from id.
            int newId = 0;
            for (int i = 0; i < itemType.ChildItems.Count; i++)
            {
                object child = itemType.ChildItems[i];
                if (child is CheckItemType)
                {
                    newId++;
                    // The deeper type is handed the top-level pid, so the three-argument overload
                    // numbers its children again from that pid followed by 0 (11, 12, ...); the
                    // joined id only reaches that overload's own nested-type branch.
                    GetQualityStaticView(child as CheckItemType, Convert.ToInt32(newId.ToString() + id.ToString()), pid);
                }
                else if (child is CheckItem)
                {
                    id++;
                    // Items get consecutive ids after id (11000 gives 11001, 11002) and PID
                    // itemId, the row id of their enclosing type, so their lowest score is kept
                    // under that type's id.
                    GetQualityStaticView(child as CheckItem, id, itemId);

                }
            }
        }
        /// <summary>
        /// 分析检查项质检结果集合
        /// </summary>
        /// <param name="item"></param>
        /// <param name="id"></param>
        private void GetQualityStaticView(CheckItem item, int id, int pid)
        {
            // Lets the recursion dispatch on CheckItem beside the CheckItemType overloads; the row
            // goes into the dtResultView field.
            ProcessCheckItemQulity(item, id, pid);
        }
        #endregion
        #region 递归处理统计信息
        /// <summary>
        /// 处理检查项质检信息
        /// </summary>
        /// <param name="item"></param>
        private void ProcessCheckItemQulity(CheckItem item, CheckTask task, DataTable dtResultView, CheckItemType itemtype)
        {
            // The dtResultView parameter hides the field of the same name, so rows go into the
            // table GetQualityView passes in, not into the tree table.
            try
            {
                // EscapeSqlValue doubles quotes so the code stays one string literal, e.g. A'1 is
                // written as 'A''1'.
                string strWhere = string.Format("{0} = '{1}'", QulityInfoDAL.Fld_F_CheckItemCode, EscapeSqlValue(item.CheckItemCode));
                List<QulityInfo> lstQulInfo = QulityInfo.Select(strWhere);
                int errorCount = 0;
                if (lstQulInfo.Count == 0)
                {
                    return;
                }
                // Only the first record's TotalCount is compared; _totalCount keeps the largest
                // seen, e.g. 500 followed by a first record of 800 gives 800, and a later 300
                // leaves 800.
                if (lstQulInfo[0].TotalCount >= _totalCount)
                {
                    _totalCount = lstQulInfo[0].TotalCount;
                }
                // errorCount is this item's own sum; the three instance counters accumulate across
                // every item and every call.
                foreach (QulityInfo qulInfo in lstQulInfo)
                {
                    errorCount += qulInfo.ErrorCount;
                    _normalErrorCount += qulInfo.NormalErrorCount;
                    _importantErrorCount += qulInfo.ImportantErrorCount;
                    _VipErrorCount += qulInfo.VIPErrorCount;
                }
                ErrorLevelInfo levelInfo = new ErrorLevelInfo();
                // levelInfo is filled by a second lookup, SelectByCheckCode on the same code, and
                // these counts, not the instance counters, are what the strategy scores.
                GetErrorLevel(item.CheckItemCode, ref levelInfo);
                if (_qualityFactory == null)
                {
                    _qualityFactory = new QualityStrategyFactory();
                }
                // The strategy type is chosen from the item's QualityItem, configured through its
                // properties and then asked for a result.
                IQualityStrategy qualityStrategy = _qualityFactory.GetQualityStategyByType(item.QualityItem);
                qualityStrategy.ReferenceItem = item.QualityItem;
                qualityStrategy.NormalErrorCount = levelInfo.NormalErrorCount;
                qualityStrategy.ImportantErrorCount = levelInfo.ImportantErrorCount;
                qualityStrategy.VipErrorCount = levelInfo.VipErrorCount;
                QualityResult qualityResult = qualityStrategy.GetQualityResult();
                #region 用检查项
                DataRow newRow = dtResultView.NewRow();
                newRow["质量元素"] = item.QualityItem.Name;
                newRow["检查项"] = item.Name;
                newRow["错误统计"] = errorCount;
                newRow["错误合计"] = 0;
                // Scores are floored for display, so 89.7 shows as 89.
                newRow["检查项得分"] = Math.Floor(qualityResult.Score);
                newRow["质量元素得分"] = 0.0;
                newRow["图幅得分"] = 0.0;

                #endregion
                // Errors of all items of one element are summed by element name, e.g. two items
                // with 3 and 4 errors give 7.
                int _errorCountTotalByQualityItemName = 0;
                if (dirErrorCountTotalByQualityItemName.TryGetValue(item.QualityItem.Name, out _errorCountTotalByQualityItemName))
                {
                    dirErrorCountTotalByQualityItemName[item.QualityItem.Name] = _errorCountTotalByQualityItemName + errorCount;
                }
                else
                {
                    dirErrorCountTotalByQualityItemName.Add(item.QualityItem.Name, errorCount);
                }
                double _scoreQualityItemName = 0.0;
                double _dscore;double _dscore1;
                // When the element already has a score, it is replaced only if the new score
                // rounded to two decimals prints the same as the stored one; otherwise the first
                // stored value stays. Stored 95 with a new 95.0 gives matching "95" and is
                // rewritten as 95; a new 90 or 95.4 leaves 95.
                if (dirScoreQualityItemName.TryGetValue(item.QualityItem.Name, out _scoreQualityItemName))
                {
                     _dscore= Math.Round(qualityResult.Score, 2);
                     _dscore1= Math.Round(dirScoreQualityItemName[item.QualityItem.Name], 2);
                     if (_dscore.ToString() == _dscore1.ToString())
                     {
                         dirScoreQualityItemName[item.QualityItem.Name] = Math.Floor(qualityResult.Score);
                     }
                }
                else
                {
                    dirScoreQualityItemName.Add(item.QualityItem.Name, Math.Floor(qualityResult.Score));
                }
                // Added last, so an exception anywhere above leaves the item without a row.
                dtResultView.Rows.Add(newRow);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

        }
        /// <summary>
        /// 处理检查项质检信息
        /// </summary>
        /// <param name="item"></param>
        private void ProcessCheckItemQulity(CheckItem item, int id, int pid)
        {
            // Unlike the GetQualityView variant, an item with no records still gets a row, scored
            // from a new ErrorLevelInfo with errorIn0 at 0.
            try
            {
                string strWhere = string.Format("{0} = '{1}'", QulityInfoDAL.Fld_F_CheckItemCode, EscapeSqlValue(item.CheckItemCode));
                List<QulityInfo> lstQulInfo = QulityInfo.Select(strWhere);
                int errorCount = 0;
                double errorIn0 = 0.0;
                ErrorLevelInfo levelInfo = new ErrorLevelInfo();
                // An item without records zeroes the three instance counters, dropping what
                // earlier items added to them.
                if (lstQulInfo.Count == 0)
                {
                    _normalErrorCount = 0;
                    _importantErrorCount = 0;
                    _VipErrorCount = 0;
                    errorIn0 = 0.0;
                }
                else
                {
                    if (lstQulInfo[0].TotalCount >= _totalCount)
                    {
                        _totalCount = lstQulInfo[0].TotalCount;
                    }
                    foreach (QulityInfo qulInfo in lstQulInfo)
                    {
                        errorCount += qulInfo.ErrorCount;
                        // The instance counters grow only for scoreable items of the four listed
                        // types, while errorCount grows for every record.
                        if (item.QualityItem.Scoreable)
                        {
                            if (item.QualityItem.QualityType == enumQualityType.QualitySingle
                                || item.QualityItem.QualityType == enumQualityType.QualityUnified
                                || item.QualityItem.QualityType == enumQualityType.QualityUnionImpAndNormal
                                || item.QualityItem.QualityType == enumQualityType.QualityUnionVipAndImp)
                            {
                                _normalErrorCount += qulInfo.NormalErrorCount;
                                _importantErrorCount += qulInfo.ImportantErrorCount;
                                _VipErrorCount += qulInfo.VIPErrorCount;
                            }
                        }
                        // Overwritten on each pass, so errorIn0 ends as the last record's
                        // ErrorInValue, not a sum.
                        errorIn0 = qulInfo.ErrorInValue;
                    }
                    
                    GetErrorLevel(item.CheckItemCode, ref levelInfo);
                }
                if (_qualityFactory == null)
                {
                    _qualityFactory = new QualityStrategyFactory();
                }
                IQualityStrategy qualityStrategy = _qualityFactory.GetQualityStategyByType(item.QualityItem);
                qualityStrategy.ReferenceItem = item.QualityItem;
                qualityStrategy.NormalErrorCount = levelInfo.NormalErrorCount;
                qualityStrategy.ImportantErrorCount = levelInfo.ImportantErrorCount;
                qualityStrategy.VipErrorCount = levelInfo.VipErrorCount;
                // _totalCount is the running maximum over items processed so far, so the value an
                // item is scored with depends on which items came before it.
                qualityStrategy.TotalCount = _totalCount;
                qualityStrategy.ErrorIn0 = errorIn0;
                QualityResult qualityResult = qualityStrategy.GetQualityResult();
                // The result's counts, ErrorInValue and TotalCount are set from levelInfo,
                // errorIn0 and _totalCount, which are the figures CreateNewRow then writes.
                qualityResult.VipErrorCount = levelInfo.VipErrorCount;
                qualityResult.ImpErrorCount = levelInfo.ImportantErrorCount;
                qualityResult.NormalErrorCount = levelInfo.NormalErrorCount;
                qualityResult.ErrorInValue = errorIn0;
                qualityResult.TotalCount = _totalCount;
                #region 用检查项进行错综累计
                DataRow newRow = CreateNewRow(item, qualityResult, id, pid);
                double _dscore;
                // Keeps the lowest score per parent id, e.g. items under 11 scoring 90, 75 and 80
                // leave 75.
                if (dicCheckItem.TryGetValue(pid, out _dscore))
                {
                    if (_dscore > qualityResult.Score)
                    {
                        dicCheckItem[pid] = qualityResult.Score;
                    }
                }
                else
                {
                    dicCheckItem.Add(pid, qualityResult.Score);
                }
                #endregion
                dtResultView.Rows.Add(newRow);

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

        }

        /// <summary>
        /// 汇总质量元素得分：请外部保证所有检查项已经得出检查结果
        /// </summary>
        /// <param name="item"></param>
        private void ProcessQualityElementQulity(QualityItem item, int id, int pid)
        {
            // Counts come from CheckError by the item's QualityCode rather than from QulityInfo,
            // so no check item or task is involved.
            try
            {
                if (_qualityFactory == null)
                {
                    _qualityFactory = new QualityStrategyFactory();
                }
                IQualityStrategy qualityStrategy = _qualityFactory.GetQualityStategyByType(item);
                qualityStrategy.ReferenceItem = item;
                qualityStrategy.NormalErrorCount = CheckError.GetFeatureNorErrorCount(item.QualityCode);
                qualityStrategy.ImportantErrorCount = CheckError.GetFeatureImpErrorCount(item.QualityCode);
                qualityStrategy.VipErrorCount = CheckError.GetFeatureVipErrorCount(item.QualityCode);
                QualityResult qualityResult = qualityStrategy.GetQualityResult();
                int errorCount = qualityResult.ErrorCount;

                #region 用质量元素进行错综累计
                // The QualityItem overload of CreateNewRow writes the counts to columns chosen by
                // quality type.
                DataRow newRow = CreateNewRow(item, qualityResult, id, pid);
                #endregion
                double _scoreQualityItemName = 0.0;
                // Same rounded-score match rule as the GetQualityView path; both share
                // dirScoreQualityItemName, so an element name scored by one path affects the other
                // on the same instance.
                if (dirScoreQualityItemName.TryGetValue(item.Name, out _scoreQualityItemName))
                {
                    double _dscore = Math.Round(qualityResult.Score, 2);
                    double _dscore1 = Math.Round(dirScoreQualityItemName[item.Name], 2);
                    if (_dscore.ToString() == _dscore1.ToString())
                    {
                        dirScoreQualityItemName[item.Name] = Math.Floor(qualityResult.Score);
                    }
                }
                else
                {
                    dirScoreQualityItemName.Add(item.Name, Math.Floor(qualityResult.Score));
                }
                dtResultView.Rows.Add(newRow);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        #endregion


        #region 图幅总体得分
        /// <summary>
        /// 处理图幅总体得分
        /// </summary>
        private void GetTotalRecord()
        {
            // tmpCount 0 marks the first entry, which seeds min and max; without that step
            // minScore would stay at its start value 0.
            double totalScore = 0.0;
            double minScore = 0.0;
            double maxScore = 0.0;
            double tmpScore = 0.0;
            int tmpCount = 0;

            foreach (string key in _dicQualityRecord.Keys)
            {
                tmpScore = _dicQualityRecord[key];
                if (tmpCount == 0)
                {
                    minScore = tmpScore;
                    maxScore = tmpScore;
                }
                if (minScore > tmpScore)
                {
                    minScore = tmpScore;
                }
                if (maxScore < tmpScore)
                {
                    maxScore = tmpScore;
                }
                totalScore += tmpScore;
                tmpCount++;
            }
            _minScore = minScore;
            _maxScore = maxScore;
            // Double division because totalScore is double; an empty record gives 0/0, which is
            // NaN and is turned into 0. For scores 90 and 85: min 85, max 90, average 87.5 floored
            // to 87.
            _averageScore = totalScore / tmpCount;
            if (double.IsNaN(_averageScore))
            {
                _averageScore = 0.0;
            }
            _averageScore = Math.Floor(_averageScore);
        }

        private void GetTotalRecordNew()
        {

            double totalScore = 0.0;
            double minScore = 0.0;
            double maxScore = 0.0;
            double tmpScore = 0.0;
            int tmpCount = 0;
            string strWhere = string.Empty;
            //循环检查项树得分
            foreach (int id in dicCheckItem.Keys)
            {
                tmpScore = dicCheckItem[id];
                // The key's first digit is taken as the expected PID, e.g. key 11 matches the
                // nested type row ID 11, PID 1, and key 1 matches the root row ID 1, PID 1, which
                // then receives the lowest score of its direct items.
                strWhere = string.Format("{0}={1} and {2} = {3}", CONST_ID, id, CONST_PID, id.ToString().Substring(0, 1));
                DataRow[] rows = dtResultView.Select(strWhere);
                if (rows != null && rows.Length > 0)
                {
                    // Formatted to one decimal, e.g. 87.26 becomes "87.3", before going into the
                    // Double column.
                    rows[0][CONST_SUBELEMENTMARK] = tmpScore.ToString("0.0");
                }
            }
            //循环质量元素树得分
            Dictionary<int, double> dicType = GetTypeTotalRecord(dicCheckItem);
            // Each group's value is written as the element mark of its root row and also feeds the
            // min, max and average, so those totals are over element marks, not items; groups {1:
            // 80, 2: 100} give min 80, max 100, average 90.
            foreach (int id in dicType.Keys)
            {
                tmpScore = dicType[id];
                // ID = PID = id picks the root row of the top-level type or element.
                strWhere = string.Format("{0}={1} and {2} = {1}", CONST_ID, id, CONST_PID);
                DataRow[] rows = dtResultView.Select(strWhere);
                if (rows != null && rows.Length > 0)
                {
                    rows[0][CONST_ELEMENTMARK] = tmpScore.ToString("0.0");
                }
                if (tmpCount == 0)
                {
                    minScore = tmpScore;
                    maxScore = tmpScore;
                }
                if (minScore > tmpScore)
                {
                    minScore = tmpScore;
                }
                if (maxScore < tmpScore)
                {
                    maxScore = tmpScore;
                }
                totalScore += tmpScore;
                tmpCount++;
            }
            _minScore = minScore;
            _maxScore = maxScore;
            _averageScore = totalScore / tmpCount;
            if (double.IsNaN(_averageScore))
            {
                _averageScore = 0.0;
            }
            _averageScore = Math.Floor(_averageScore);
        }

        /// <summary>
        /// Groups by the key's leading digit only, so keys 1, 11 and 12 all fall into group 1, and
        /// keeps the lowest value in each group, e.g. {1: 90, 11: 80, 12: 95} gives {1: 80}: an
        /// element's mark is its worst item score anywhere under it.
        /// </summary>
        private Dictionary<int, double> GetTypeTotalRecord(Dictionary<int, double> dicItemRecord)
        {
            Dictionary<int, double> dicType = new Dictionary<int, double>();
            int tmpKey = 0;
            double tmpScore = 0.0;
            double typeScore = 0.0;
            foreach (KeyValuePair<int, double> pair in dicItemRecord)
            {
                tmpKey = Convert.ToInt32(pair.Key.ToString().Substring(0, 1));
                tmpScore = pair.Value;
                if (dicType.TryGetValue(tmpKey, out typeScore))
                {
                    if (typeScore > tmpScore)
                    {
                        dicType[tmpKey] = tmpScore;
                    }
                }
                else
                {
                    dicType.Add(tmpKey, tmpScore);
                }
            }
            return dicType;
        }
        #endregion

        #region 创建表
        /// <summary>
        /// 初始化统计树视图
        /// </summary>
        /// <returns></returns>
        private DataTable CreateTable()
        {
            // Columns get no DataType and so default to String; GetQualityView later stores label
            // text such as "A合计:7" in them.
            DataTable table = new DataTable();
            DataColumn column = null;
            column = new DataColumn();
            column.ColumnName = "质量元素";
            column.Caption = "质量元素";
            table.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "检查项";
            column.Caption = "检查项";
            table.Columns.Add(column);
            column = new DataColumn();
            column.ColumnName = "错误统计";
            column.Caption = "错误统计";
            table.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "错误合计";
            column.Caption = "错误合计";
            table.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "检查项得分";
            column.Caption = "检查项得分";
            table.Columns.Add(column);

            column = new DataColumn();
            column.ColumnName = "质量元素得分";
            column.Caption = "质量元素得分";
            table.Columns.Add(column);
            column = new DataColumn();
            column.ColumnName = "图幅得分";
            column.Caption = "图幅得分";
            table.Columns.Add(column);
            return table;
        }
        /// <summary>
        /// 初始化质量评价视图
        /// </summary>
        /// <returns></returns>
        private DataTable CreateNewTable()
        {
            // VipError, ImpError and NorError are String columns so one column can hold either a
            // count or the text "符合"/"不符合"; marks are Double and ID/PID Int32 for the numeric
            // Select filters.
            DataTable table = new DataTable();
            DataColumn column = null;
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = CONST_ELEMENTNAME;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = CONST_VIPERROR;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = CONST_IMPERROR;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = CONST_NORMALERROR;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Double");
            column.ColumnName = CONST_ERRORINVALUE;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Double");
            column.ColumnName = CONST_ERRORIN0;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Double");
            column.ColumnName = CONST_ITEMMARK;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Double");
            column.ColumnName = CONST_ELEMENTMARK;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Double");
            column.ColumnName = CONST_SUBELEMENTMARK;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = CONST_ID;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = CONST_PID;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = CONST_QUALITYITEM;
            table.Columns.Add(column);
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = CONST_TOTALCOUNT;
            table.Columns.Add(column);
            return table;
        }
        /// <summary>
        /// 构建子级节点
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private DataRow CreateNewRow(QualityItem item, QualityResult result, int id, int pid)
        {
            // Draws from dtResultView, so the row belongs to whichever table is current when this
            // is called.
            DataRow newRow = dtResultView.NewRow();
            newRow[CONST_ELEMENTNAME] = item.Name;
            // Which columns get counts depends on the quality type; QualityUnionVipAndImp puts the
            // VIP plus important sum in VipError here, while the CheckItem overload puts it in
            // ImpError.
            switch (item.QualityType)
            {
                case enumQualityType.QualityNoParticipate:
                    // Pass/fail instead of counts: zero errors reads "符合", any error "不符合", which
                    // SetIsMatchOrNot looks for.
                    if (result.ErrorCount == 0)
                    {
                        newRow[CONST_VIPERROR] = "符合";
                    }
                    else
                    {
                        newRow[CONST_VIPERROR] = "不符合";
                    }
                    break;
                case enumQualityType.QualityUnified:
                    newRow[CONST_NORMALERROR] = result.ErrorCount;
                    break;
                case enumQualityType.QualitySingle:
                    newRow[CONST_VIPERROR] = result.VipErrorCount;
                    newRow[CONST_IMPERROR] = result.ImpErrorCount;
                    newRow[CONST_NORMALERROR] = result.NormalErrorCount;
                    break;
                case enumQualityType.QualityUnionVipAndImp:
                    newRow[CONST_VIPERROR] = result.VipErrorCount + result.ImpErrorCount;
                    newRow[CONST_NORMALERROR] = result.NormalErrorCount;
                    break;
                case enumQualityType.QualityUnionImpAndNormal:
                    newRow[CONST_VIPERROR] = result.VipErrorCount;
                    newRow[CONST_IMPERROR] = result.ImpErrorCount + result.NormalErrorCount;
                    break;
                case enumQualityType.QualityUnKnown:
                    break;
                case enumQualityType.QualityErrorIn:
                    newRow[CONST_ERRORINVALUE] = 0;
                    newRow[CONST_ERRORIN0] = 0;
                    break;
                default:
                    break;
            }
            newRow[CONST_ITEMMARK] = result.Score;
            newRow[CONST_ID] = Convert.ToInt32(id.ToString());
            newRow[CONST_PID] = pid;
            // The QualityItem object itself goes into a String column, whereas the CheckItem
            // overload stores a serialized form.
            newRow[CONST_QUALITYITEM] = item;
            return newRow;
        }
        private DataRow CreateNewRow(CheckItemType itemType, int pid)
        {
            DataRow newRow = dtResultView.NewRow();
            newRow[CONST_ELEMENTNAME] = itemType.Name;
            // ID equal to PID marks this as a root row.
            newRow[CONST_ID] = pid;
            newRow[CONST_PID] = pid;
            return newRow;
        }
        private DataRow CreateNewRow(CheckItemType itemType, int id, int pid)
        {
            DataRow newRow = dtResultView.NewRow();
            newRow[CONST_ELEMENTNAME] = itemType.Name;
            // A nested type row: its own id, with its parent type's id as PID.
            newRow[CONST_ID] = id;
            newRow[CONST_PID] = pid;
            return newRow;
        }
        private DataRow CreateNewRow(CheckItem item, QualityResult result, int id, int pid)
        {
            DataRow newRow = dtResultView.NewRow();
            newRow[CONST_ELEMENTNAME] = item.Name;
            // Three branches: scoreable items get per-type counts plus a mark, IsWithScore items
            // get all three counts without a mark, and the rest get pass/fail text plus a mark.
            if (item.QualityItem.Scoreable)
            {
                switch (item.QualityItem.QualityType)
                {
                    case enumQualityType.QualityUnified:
                        newRow[CONST_NORMALERROR] = result.NormalErrorCount;
                        break;
                    case enumQualityType.QualitySingle:
                        newRow[CONST_VIPERROR] = result.VipErrorCount;
                        newRow[CONST_IMPERROR] = result.ImpErrorCount;
                        newRow[CONST_NORMALERROR] = result.NormalErrorCount;
                        break;
                    case enumQualityType.QualityUnionVipAndImp:
                        newRow[CONST_IMPERROR] = result.VipErrorCount + result.ImpErrorCount;
                        newRow[CONST_NORMALERROR] = result.NormalErrorCount;
                        break;
                    case enumQualityType.QualityUnionImpAndNormal:
                        newRow[CONST_VIPERROR] = result.VipErrorCount;
                        newRow[CONST_NORMALERROR] = result.ImpErrorCount + result.NormalErrorCount;
                        break;
                    case enumQualityType.QualityErrorIn:
                        newRow[CONST_ERRORINVALUE] = result.ErrorInValue;
                        newRow[CONST_ERRORIN0] = item.QualityItem.ErrorIn0;
                        break;
                    default:
                        break;
                }
                // Mark formatted to one decimal before going into the Double ItemMark column.
                newRow[CONST_ITEMMARK] = result.Score.ToString("0.0");

            }
            else if (item.QualityItem.IsWithScore)
            {
                // Rows in this branch get all three counts but no ItemMark.
                newRow[CONST_VIPERROR] = result.VipErrorCount;
                newRow[CONST_IMPERROR] = result.ImpErrorCount;
                newRow[CONST_NORMALERROR] = result.NormalErrorCount;
            }
            else
            {
                // Zero errors reads "符合", any error "不符合", the text SetIsMatchOrNot and
                // SetUnifiedMark test for.
                if (result.ErrorCount == 0)
                {
                    newRow[CONST_VIPERROR] = "符合";
                }
                else
                {
                    newRow[CONST_VIPERROR] = "不符合";
                }
                newRow[CONST_ITEMMARK] = result.Score.ToString("0.0");
                
            }

            newRow[CONST_ID] = Convert.ToInt32(id.ToString());
            newRow[CONST_PID] = pid;
            // Stored serialized so the row carries the quality item's settings as text.
            newRow[CONST_QUALITYITEM] = SerializationUtility.Serialization(item.QualityItem);
            newRow[CONST_TOTALCOUNT] = result.TotalCount;
            return newRow;
        }
        #endregion
        //统计质量元素
        private Dictionary<string, int> dirErrorCountTotalByQualityItemName = new Dictionary<string, int>();
        /// <summary>
        /// Per element name: summed errors (above) and current score. Both are filled by the
        /// GetQualityView path and the score one also by GetQualityTable; since neither is cleared,
        /// a second GetQualityView on the same instance adds its errors to the first call's totals.
        /// </summary>
        private Dictionary<string, double> dirScoreQualityItemName = new Dictionary<string, double>();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal in a filter or SQL
        /// string; null becomes an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        #region 获取错误等级
        /// <summary>
        /// Reads the layer name and original object id of each error row for the item through
        /// DBHelper and classifies each one with the overload below; no rows leaves levelInfo as it
        /// was.
        /// </summary>
        private void GetErrorLevel(CheckItem item, CheckTask task, ref ErrorLevelInfo levelInfo)
        {
            try
            {
                string strSql = string.Format("select {0},{1} from {2} where {3}='{4}'", CheckErrorDAL.F_LAYERNAME, CheckErrorDAL.F_ERROROLDOID, CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_CHECKITEMCODE, EscapeSqlValue(item.CheckItemCode));
                DataTable table = DBHelper.GlobalDBHelper.DoQueryEx("temp", strSql, true);
                if (table == null || table.Rows.Count == 0)
                {
                    return;
                }
                int oid = 0;
                string layerName = string.Empty;
                foreach (DataRow row in table.Rows)
                {
                    oid = Convert.ToInt32(row[CheckErrorDAL.F_ERROROLDOID]);
                    layerName = row[CheckErrorDAL.F_LAYERNAME].ToString();
                    GetErrorLevel(oid, layerName, task, ref levelInfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// Each call that runs to the end adds exactly one to one counter of levelInfo.
        /// </summary>
        private void GetErrorLevel(int oid, string layerName, CheckTask task, ref ErrorLevelInfo levelInfo)
        {
            try
            {
                // Distinct CheckDataStruct objects of the task are gathered, but only the first is
                // used; with none, lst[0] throws and the catch below logs it, leaving levelInfo
                // unchanged.
                List<CheckDataStruct> lst = new List<CheckDataStruct> ();
                foreach (GwDataObject objdata in task.DataObjectLst)
                {
                    if (objdata.CheckObject is CheckDataStruct && !lst.Contains(objdata.CheckObject as CheckDataStruct))
                    {
                        lst.Add(objdata.CheckObject as CheckDataStruct);
                    }
                }
                CheckDataStruct dataStruct = lst[0];
                if (levelInfo == null)
                {
                    levelInfo = new ErrorLevelInfo();
                }
                CheckClass cls = dataStruct[layerName];
                // A negative oid or a layer name not found in the structure counts as a normal
                // error.
                if (oid < 0 || cls == null)
                {
                    levelInfo.NormalErrorCount += 1;
                    return;
                }
                IFeatureClass source = cls.GetSourceFeatureClass();
                IFeature feature = source.GetFeature(oid);
                enumFeatureLevel level = cls.GetFeatureLevel(feature);
                switch (level)
                {
                    case enumFeatureLevel.Normal:
                        levelInfo.NormalErrorCount += 1;
                        break;
                    case enumFeatureLevel.Important:
                        levelInfo.ImportantErrorCount += 1;
                        break;
                    case enumFeatureLevel.VIP:
                        levelInfo.VipErrorCount += 1;
                        break;
                    // Any other feature level also counts as normal.
                    default:
                        levelInfo.NormalErrorCount += 1;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Adds the per-level counts of every QulityInfo record for the code on top of what
        /// levelInfo already holds, so the callers here pass a new instance.
        /// </summary>
        private void GetErrorLevel(string checkItemCode, ref ErrorLevelInfo levelInfo)
        {
            try
            {
                List<QulityInfo> lstQulInfo = QulityInfo.SelectByCheckCode(checkItemCode);
                if (levelInfo == null)
                {
                    levelInfo = new ErrorLevelInfo();
                }
                foreach (QulityInfo qulInfo in lstQulInfo)
                {
                    levelInfo.NormalErrorCount += qulInfo.NormalErrorCount;
                    levelInfo.ImportantErrorCount += qulInfo.ImportantErrorCount;
                    levelInfo.VipErrorCount += qulInfo.VIPErrorCount;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        #endregion
    }
}
