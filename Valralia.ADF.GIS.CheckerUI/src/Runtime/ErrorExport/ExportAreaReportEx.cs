/*
 * Builds a landscape Word document that sums up area figures for a list of county check tasks and
 * saves it to FullName. CreatReoprt drives the whole job: it deletes any old file at that path,
 * starts Word, writes a title and a basic-information section, then inserts one table with four
 * header rows and one row per task. GetResultByTask turns each task's folder path into city and
 * county names, which fill the first two columns, and the figures come from each task's own Access
 * database. GetEndRange keeps one shared range pointed at the document's last paragraph so every
 * append lands at the end. CheckTaskList and FullName must both be set before CreatReoprt is
 * called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Reflection;

using Valralia.ADF.GIS.CheckerCore;
using Microsoft.Office.Interop.Word;
using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.GIS.CheckerCore.Utility;

using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Access;
using System.Runtime.InteropServices;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.ErrorExport
{
    /// <summary>
    /// Keeps only its two settable inputs between calls; the Word application, document and table
    /// exist only inside a single CreatReoprt call.
    /// </summary>
    public class ExportAreaReportEx
    {
        /// <summary>
        /// Tasks to report on, one table row each, in list order. CreatReoprt reads element 0 for
        /// the province heading, so the list must hold at least one task. Each CheckFilePath is
        /// treated as a county folder whose parent is a city folder and whose grandparent is a
        /// province folder.
        /// </summary>
        private List<CheckTask> _checkTaskList;//核查任务列表
        public List<CheckTask> CheckTaskList
        {
            get { return _checkTaskList; }
            set { _checkTaskList = value; }
        }

        /// <summary>
        /// Full path of the output document: a file already there is deleted before building, and
        /// the finished document is saved to it.
        /// </summary>
        private String _fullName;

        public String FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }


        /// <summary>
        /// 导出基本农田划定统计表
        /// </summary>
        public void CreatReoprt()
        {

            // Deleting first means a run that fails later leaves no older report at this path. If
            // the delete throws, for example because the file is open elsewhere, the error and the
            // path are logged and the build still goes on toward the same path.
            try
            {
                if (File.Exists(_fullName))
                {
                    File.Delete(_fullName);
                }

            }
            catch (System.Exception mye)
            {
                LogHelper.Error.Append(mye);
                LogHelper.Error.Append(string.Format("文件{0}被占用", _fullName));
            }

            // The Word objects are declared outside the try so that the finally block can reach
            // them to close the document and quit the application.
            ApplicationClass wordApp = null;
            Microsoft.Office.Interop.Word.Document wordDoc = null;
            // Missing.Value fills the optional COM parameters of the interop calls, which must be
            // passed by reference.
            object missing = System.Reflection.Missing.Value;
            // Start and end are held as object because Document.Range takes them as ref object;
            // GetEndRange overwrites both with the bounds of the current last paragraph.
            object objStart = 0, objEnd = 0;
            Microsoft.Office.Interop.Word.Table wordTable = null;

            try
            {
                // Starts a separate Word instance; the finally block quits it whether or not the
                // build succeeds.
                wordApp = new ApplicationClass();

                wordDoc = wordApp.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                // Landscape orientation gives the sixteen-column table more width.
                wordApp.Selection.PageSetup.Orientation = WdOrientation.wdOrientLandscape; //横向打印

                // An empty range at position 0 of the new document, where the title is written.
                Microsoft.Office.Interop.Word.Range wordRange = wordDoc.Range(ref objStart, ref objEnd);

                string strTitle = "基本农田划定情况一览表";
                // Every appended text ends with a newline so Word opens a fresh empty paragraph,
                // which the next GetEndRange call then targets; without the newline the next write
                // would replace this text.
                wordRange.Text = strTitle + System.Environment.NewLine;
                wordRange.Paragraphs.First.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                wordRange.Font.Size = 18;
                wordRange.Font.Bold = 2;

                #region 基本概况
                // Writing only a newline leaves a blank line between the title and the first
                // section heading.
                GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
                wordRange.Text = System.Environment.NewLine;

                GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
                // Section headings are 16-point; the body lines written through RecordBasicInfo go
                // back to 12 points without bold.
                wordRange.Text = "一、基本情况" + System.Environment.NewLine;
                wordRange.Font.Size = 16;
                wordRange.Font.Bold = 2;

                // Only the first task is used for the province line, taken two folder levels above
                // its CheckFilePath; here the full folder name is shown, while GetResultByTask
                // cuts off its first six characters. An empty task list makes this index throw,
                // and the catch below rethrows it.
                DirectoryInfo dirTask = new DirectoryInfo(_checkTaskList[0].CheckFilePath);//任务目录
                DirectoryInfo dirProvince = dirTask.Parent.Parent;//省目录

                RecordBasicInfo("    统计对象：" + dirProvince.Name, ref wordRange, ref wordDoc, ref objStart, ref objEnd, wordApp);
                // The county count is the number of tasks, not a count of distinct county names.
                RecordBasicInfo(string.Format("    区县数量：{0}个区/县", _checkTaskList.Count), ref wordRange, ref wordDoc, ref objStart, ref objEnd, wordApp);
                // The timestamp is the moment of export, as year-month-day and 24-hour time.
                RecordBasicInfo(string.Format("    统计时间：{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), ref wordRange, ref wordDoc, ref objStart, ref objEnd, wordApp);
                #endregion

                #region 表格
                GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
                wordRange.Text = "二、各区县基本农田划定情况" + System.Environment.NewLine;
                wordRange.Font.Size = 16;
                wordRange.Font.Bold = 2;

                GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
                // A unit note above the table, in plain 12-point text.
                wordRange.Text = "面积单位：公顷" + System.Environment.NewLine;
                wordRange.Font.Size = 12;
                wordRange.Font.Bold = 0;

                // Results are gathered before the table is created because their count sets the
                // number of rows.
                List<TaskResult> trList = new List<TaskResult>();
                foreach (CheckTask task in _checkTaskList)
                {
                    // GetResultByTask catches and logs its own parsing errors, so each task adds
                    // one entry and the list length matches the task count.
                    trList.Add(GetResultByTask(task));//各区县分表
                }
                GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
                // Four header rows plus one row per task, sixteen columns. With three tasks the
                // table has 7 rows: rows 1–4 are header, rows 5–7 data.
                wordTable = wordDoc.Tables.Add(wordRange, trList.Count + 4, 16, ref missing, ref missing);//区县的个数+行数，列数

                wordTable.Borders.InsideLineStyle = WdLineStyle.wdLineStyleSingle;
                wordTable.Borders.OutsideLineStyle = WdLineStyle.wdLineStyleSingle;

                // Adds a newline after the table so that a paragraph follows it at the end of the
                // document.
                GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
                wordRange.Text = System.Environment.NewLine;

                // Points the shared range at the end once more; the header and data code below
                // writes through table cells and does not use it.
                GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);

                #region 表头

                // Header rows 1–4 get grey shading on the whole row. The first two columns repeat
                // the same label in all four header rows so that the merge pass later joins each
                // into one tall cell.
                wordTable.Rows[1].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;//颜色设置一个就可以
                wordTable.Rows[1].Cells[1].Range.Text = "市";
                wordTable.Rows[1].Cells[1].Range.Font.Bold = 2;
                // Bold is set to 2 just above, but SetRowFont then sets Bold to 0, so the later
                // write decides the weight; the same pair repeats for every header cell.
                SetRowFont(wordTable.Rows[1].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;//颜色设置一个就可以
                wordTable.Rows[2].Cells[1].Range.Text = "市";
                wordTable.Rows[2].Cells[1].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;//颜色设置一个就可以
                wordTable.Rows[3].Cells[1].Range.Text = "市";
                wordTable.Rows[3].Cells[1].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;//颜色设置一个就可以
                wordTable.Rows[4].Cells[1].Range.Text = "市";
                wordTable.Rows[4].Cells[1].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[1].Cells[2].Range.Text = "县";
                wordTable.Rows[1].Cells[2].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[2].Range.Text = "县";
                wordTable.Rows[2].Cells[2].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[2].Range.Text = "县";
                wordTable.Rows[3].Cells[2].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[2].Range.Text = "县";
                wordTable.Rows[4].Cells[2].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);

                // Columns 3–16 carry a layered header: row 1 the group label, rows 2–3 sub-labels,
                // row 4 the column number 1–14. Equal text in adjacent header rows of a column is
                // what the vertical merge joins, and equal text across row 1 or row 2 is what the
                // horizontal merges expect, so editing one copy of a label changes the merged
                // layout.
                wordTable.Rows[1].Cells[3].Range.Text = "土地利用总体规划确定的基本农田";
                wordTable.Rows[1].Cells[3].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[3].Range.Text = "土地利用总体规划确定的基本农田";
                wordTable.Rows[2].Cells[3].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[3].Range.Text = "规划文本";
                wordTable.Rows[3].Cells[3].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[3].Range.Text = "1";
                wordTable.Rows[4].Cells[3].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[4].Range.Text = "土地利用总体规划确定的基本农田";
                wordTable.Rows[1].Cells[4].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[4].Range.Text = "土地利用总体规划确定的基本农田";
                wordTable.Rows[2].Cells[4].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[4].Range.Text = "规划图斑";
                wordTable.Rows[3].Cells[4].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[4].Range.Text = "2";
                wordTable.Rows[4].Cells[4].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);


                // Columns 5 and 6 repeat one label in rows 1–3, so each becomes a single header
                // cell three rows tall above its number.
                wordTable.Rows[1].Cells[5].Range.Text = "实际划定的基本农田";
                wordTable.Rows[1].Cells[5].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[5].Range.Text = "实际划定的基本农田";
                wordTable.Rows[2].Cells[5].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[5].Range.Text = "实际划定的基本农田";
                wordTable.Rows[3].Cells[5].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[5].Range.Text = "3";
                wordTable.Rows[4].Cells[5].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[6].Range.Text = "保留的基本农田";
                wordTable.Rows[1].Cells[6].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[6].Range.Text = "保留的基本农田";
                wordTable.Rows[2].Cells[6].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[6].Range.Text = "保留的基本农田";
                wordTable.Rows[3].Cells[6].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[6].Range.Text = "4";
                wordTable.Rows[4].Cells[6].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);


                // Columns 7–9 share the row 1 label, later joined horizontally into one group
                // cell; in column 7, rows 2–3 match and merge vertically.
                wordTable.Rows[1].Cells[7].Range.Text = "划入的基本农田";
                wordTable.Rows[1].Cells[7].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[7].Range.Text = "小计";
                wordTable.Rows[2].Cells[7].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[7].Range.Text = "小计";
                wordTable.Rows[3].Cells[7].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[7].Range.Text = "5";
                wordTable.Rows[4].Cells[7].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[8].Range.Text = "划入的基本农田";
                wordTable.Rows[1].Cells[8].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[8].Range.Text = "其中：坡度25°以下的耕地";
                wordTable.Rows[2].Cells[8].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[8].Range.Text = "其中：坡度25°以下的耕地";
                wordTable.Rows[3].Cells[8].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[8].Range.Text = "6";
                wordTable.Rows[4].Cells[8].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[9].Range.Text = "划入的基本农田";
                wordTable.Rows[1].Cells[9].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[9].Range.Text = "其中：坡度25°以上的耕地";
                wordTable.Rows[2].Cells[9].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[9].Range.Text = "其中：坡度25°以上的耕地";
                wordTable.Rows[3].Cells[9].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[9].Range.Text = "7";
                wordTable.Rows[4].Cells[9].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);


                // Columns 10–16 share the row 1 label, joined horizontally later. Columns 11–14
                // share one row 2 label, also joined horizontally, and their row 3 labels differ
                // from row 2, so those cells stay split vertically.
                wordTable.Rows[1].Cells[10].Range.Text = "划出的基本农田";
                wordTable.Rows[1].Cells[10].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[10].Range.Text = "小计";
                wordTable.Rows[2].Cells[10].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[10].Range.Text = "小计";
                wordTable.Rows[3].Cells[10].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[10].Range.Text = "8";
                wordTable.Rows[4].Cells[10].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[11].Range.Text = "划出的基本农田";
                wordTable.Rows[1].Cells[11].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[11].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[11].Range.Text = "其中：耕地";
                wordTable.Rows[2].Cells[11].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[11].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[11].Range.Text = "小计";
                wordTable.Rows[3].Cells[11].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[11].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[11].Range.Text = "9";
                wordTable.Rows[4].Cells[11].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[11].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[12].Range.Text = "划出的基本农田";
                wordTable.Rows[1].Cells[12].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[12].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[12].Range.Text = "其中：耕地";
                wordTable.Rows[2].Cells[12].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[12].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[12].Range.Text = "坡度15°以下";
                wordTable.Rows[3].Cells[12].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[12].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[12].Range.Text = "10";
                wordTable.Rows[4].Cells[12].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[12].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[13].Range.Text = "划出的基本农田";
                wordTable.Rows[1].Cells[13].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[13].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[13].Range.Text = "其中：耕地";
                wordTable.Rows[2].Cells[13].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[13].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[13].Range.Text = "坡度15°-25°";
                wordTable.Rows[3].Cells[13].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[13].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[13].Range.Text = "11";
                wordTable.Rows[4].Cells[13].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[13].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[14].Range.Text = "划出的基本农田";
                wordTable.Rows[1].Cells[14].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[14].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[14].Range.Text = "其中：耕地";
                wordTable.Rows[2].Cells[14].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[14].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[14].Range.Text = "坡度25°以上";
                wordTable.Rows[3].Cells[14].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[14].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[14].Range.Text = "12";
                wordTable.Rows[4].Cells[14].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[14].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[15].Range.Text = "划出的基本农田";
                wordTable.Rows[1].Cells[15].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[15].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[15].Range.Text = "其中：建设用地";
                wordTable.Rows[2].Cells[15].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[15].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[15].Range.Text = "其中：建设用地";
                wordTable.Rows[3].Cells[15].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[15].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[15].Range.Text = "13";
                wordTable.Rows[4].Cells[15].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[15].Range.Font, 10, 0, WdColor.wdColorBlack);


                wordTable.Rows[1].Cells[16].Range.Text = "划出的基本农田";
                wordTable.Rows[1].Cells[16].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[16].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[2].Cells[16].Range.Text = "其中：其他用地";
                wordTable.Rows[2].Cells[16].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[2].Cells[16].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[3].Cells[16].Range.Text = "其中：其他用地";
                wordTable.Rows[3].Cells[16].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[3].Cells[16].Range.Font, 10, 0, WdColor.wdColorBlack);

                wordTable.Rows[4].Cells[16].Range.Text = "14";
                wordTable.Rows[4].Cells[16].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[4].Cells[16].Range.Font, 10, 0, WdColor.wdColorBlack);

                // Centres every header cell, rows 1–4 by columns 1–16; data rows are not given an
                // alignment here.
                for (int i = 1; i < 5; i++)
                {
                    for (int j = 1; j < 17; j++)
                    {
                        wordTable.Rows[i].Cells[j].Range.Paragraphs.First.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                    }
                }
                #endregion  //表头

                #region 表格内容
                // Task i fills table row i + 5, just below the four header rows, in CheckTaskList
                // order.
                for (int i = 0; i < trList.Count; i++)
                {
                    // City and county come from GetResultByTask; if parsing failed there, these
                    // cells get TaskResult's unset values.
                    wordTable.Rows[i + 5].Cells[1].Range.Text = trList[i].TaskCity;
                    SetRowFont(wordTable.Rows[i + 5].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                    wordTable.Rows[i + 5].Cells[2].Range.Text = trList[i].TaskCounty;
                    SetRowFont(wordTable.Rows[i + 5].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);

                    // Each task's figures come from its own Access database, whose path is
                    // returned by GetErrorPersonalGDB.
                    IDBHelper dbHelper = new AccessDBHelper();
                    dbHelper.DBPath = trList[i].Task.GetErrorPersonalGDB();
                    dbHelper.connect();
                    // Sums the area fields of GDAreaCountEx per RegionCode; the aliases are the
                    // names read back below for columns 4–16, in table order.
                    string strSql = "Select RegionCode,sum(0) as GHWB,sum(GHTB) as GHTB,sum(SJHDJBNT) as SJHDJBNT,sum(BLJBNT) as BLJBNT,sum(HRJBNTXJ) as HRJBNTXJ,sum(HRJBNT25L) as HRJBNT25L,sum(HRJBNT25M) as HRJBNT25M,sum(HCJBNTXJ) as HCJBNTXJ,sum(HCJBNTGDXJ) as HCJBNTGDXJ,sum(HCJBNTGD15L) as HCJBNTGD15L,sum(HCJBNTGD1525) as HCJBNTGD1525,sum(HCJBNTGD25M) as HCJBNTGD25M,sum(HCJBNTJSYD) as HCJBNTJSYD,sum(HCJBNTQTYD)as HCJBNTQTYD from GDAreaCountEx group by RegionCode";
                    // A null table or a result with no rows means there are no figures for this
                    // task.
                    DataTable dataTable = dbHelper.DoQueryEx(strSql);
                    if (dataTable == null || dataTable.Rows.Count == 0)
                    {
                        // Column 3 is left empty in both branches; columns 4–16 show 0, and
                        // continue moves on to the next task.
                        wordTable.Rows[i + 5].Cells[3].Range.Text = string.Empty;
                        SetRowFont(wordTable.Rows[i + 5].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);
                        wordTable.Rows[i + 5].Cells[4].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[5].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[6].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[7].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[8].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[9].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[10].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[11].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[11].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[12].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[12].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[13].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[13].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[14].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[14].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[15].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[15].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[16].Range.Text = "0";
                        SetRowFont(wordTable.Rows[i + 5].Cells[16].Range.Font, 10, 0, WdColor.wdColorBlack);
                        continue;
                    }
                    else
                    {
                        // Only the first grouped row is read, so when the table holds several
                        // RegionCode values the figures shown are those of whichever group comes
                        // first. Each sum is turned into text and passed to Util.GetRangeDecimal
                        // with 6 as its second argument.
                        wordTable.Rows[i + 5].Cells[3].Range.Text = string.Empty;
                        SetRowFont(wordTable.Rows[i + 5].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);
                        wordTable.Rows[i + 5].Cells[4].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["GHTB"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[5].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["SJHDJBNT"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[6].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["BLJBNT"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[7].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HRJBNTXJ"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[8].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HRJBNT25L"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[9].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HRJBNT25M"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[10].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HCJBNTXJ"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[11].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HCJBNTGDXJ"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[11].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[12].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HCJBNTGD15L"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[12].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[13].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HCJBNTGD1525"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[13].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[14].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HCJBNTGD25M"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[14].Range.Font, 10, 0, WdColor.wdColorBlack);

                        wordTable.Rows[i + 5].Cells[15].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HCJBNTJSYD"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[15].Range.Font, 10, 0, WdColor.wdColorBlack);
                        wordTable.Rows[i + 5].Cells[16].Range.Text = Util.GetRangeDecimal(dataTable.Rows[0]["HCJBNTQTYD"].ToString(), 6);
                        SetRowFont(wordTable.Rows[i + 5].Cells[16].Range.Font, 10, 0, WdColor.wdColorBlack);
                    }

                }
                #endregion  //表格内容

                #region 表格合并
                // Vertical merge of column 1 over every row, header and data: runs of equal
                // adjacent text become one cell. With tasks from cities A, A, B the column reads
                // the header label four times, then A, A, B; rows 1–4 merge when row 5 differs,
                // rows 5–6 merge when row 7 differs, and row 7 stays single. Only adjacent tasks
                // share a cell, so the task order decides the grouping.
                for (int j = 1; j < 2; j++)//纵向相同值合并列
                {
                    // vertList holds the current run of equal cells, each with its row number and
                    // trimmed text; comparing with the last entry is enough because every entry in
                    // a run has the same text.
                    List<ItemInfo> vertList = new List<ItemInfo>();
                    for (int i = 1; i < wordTable.Rows.Count + 1; i++)
                    {
                        if (vertList.Count > 0)
                        {
                            // Both sides are read through Range.Text with Trim, so cells with
                            // equal contents compare equal even though the raw text carries Word's
                            // end-of-cell characters.
                            if (!vertList[vertList.Count - 1].Rendervalue.ToString().Equals(wordTable.Cell(i, j).Range.Text.Trim()))
                            {
                                // A run of one cell needs no merge; the list is cleared either
                                // way, and the current cell then starts a new run.
                                if (vertList.Count > 1)
                                {
                                    // Merging joins the contents of the merged cells, so the first
                                    // cell's text is saved beforehand and written back without the
                                    // end-of-cell mark, leaving a single copy of the label.
                                    string strValue = wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text;
                                    wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Merge(wordTable.Cell(int.Parse(vertList[vertList.Count - 1].Objectvalue.ToString()), j));
                                    wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text = strValue.Replace("\r\a", "");
                                    // VerticalAlignment centres the text in the taller cell; the
                                    // paragraph alignment line after it acts on Word's current
                                    // selection, not on this cell.
                                    wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                                    wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                                }
                                vertList.Clear();
                            }
                        }
                        ItemInfo iteminfo = new ItemInfo();
                        iteminfo.Objectvalue = i;
                        iteminfo.Rendervalue = wordTable.Cell(i, j).Range.Text.Trim();
                        vertList.Add(iteminfo);
                    }
                    // A run still open after the last row, for example when the final tasks come
                    // from one city, is merged here.
                    if (vertList.Count > 1)
                    {
                        string strValue = wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text;
                        wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Merge(wordTable.Cell(int.Parse(vertList[vertList.Count - 1].Objectvalue.ToString()), j));
                        wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text = strValue.Replace("\r\a", "");
                        wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                        wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                    }
                }

                // Columns 2–16 merge only within header rows 1–4, so data rows with repeated
                // county names or equal figures stay separate. In column 3, rows 1–2 hold the same
                // label and merge when row 3 differs; rows 3 and 4 differ from each other and stay
                // single.
                for (int j = 2; j < 17; j++)//纵向相同值合并列
                {
                    List<ItemInfo> vertList = new List<ItemInfo>();
                    for (int i = 1; i < 5; i++)
                    {
                        if (vertList.Count > 0)
                        {
                            if (!vertList[vertList.Count - 1].Rendervalue.ToString().Equals(wordTable.Cell(i, j).Range.Text.Trim()))
                            {
                                if (vertList.Count > 1)
                                {
                                    string strValue = wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text;
                                    wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Merge(wordTable.Cell(int.Parse(vertList[vertList.Count - 1].Objectvalue.ToString()), j));
                                    wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text = strValue.Replace("\r\a", "");
                                    wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                                    wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                                }
                                vertList.Clear();
                            }
                        }
                        ItemInfo iteminfo = new ItemInfo();
                        iteminfo.Objectvalue = i;
                        iteminfo.Rendervalue = wordTable.Cell(i, j).Range.Text.Trim();
                        vertList.Add(iteminfo);
                    }
                    // Closes a run that reaches row 4; in this header that happens for column 2,
                    // whose four rows all match.
                    if (vertList.Count > 1)
                    {
                        string strValue = wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text;
                        wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Merge(wordTable.Cell(int.Parse(vertList[vertList.Count - 1].Objectvalue.ToString()), j));
                        wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).Range.Text = strValue.Replace("\r\a", "");
                        wordTable.Cell(int.Parse(vertList[0].Objectvalue.ToString()), j).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                        wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                    }
                }

                // The horizontal merges of row 1 group labels come after the vertical pass. Each
                // merge removes cells from row 1, so later indices count the remaining cells: once
                // columns 3–4 are one cell, Cell(1,6) to Cell(1,8) are the cells above columns
                // 7–9.
                string strMerge = wordTable.Cell(1, 3).Range.Text;
                wordTable.Cell(1, 3).Merge(wordTable.Cell(1, 4));
                // The saved label is written back so the merged cell shows one copy instead of
                // both.
                wordTable.Cell(1, 3).Range.Text = strMerge;
                wordTable.Cell(1, 3).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;

                string strMerge1 = wordTable.Cell(1, 6).Range.Text;
                wordTable.Cell(1, 6).Merge(wordTable.Cell(1, 8));
                wordTable.Cell(1, 6).Range.Text = strMerge1;
                wordTable.Cell(1, 6).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                // Select moves Word's selection into this cell, so the alignment line below
                // applies to it.
                wordTable.Cell(1, 6).Select();
                wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;

                // After the two earlier merges row 1 is three cells shorter, so Cell(1,7) to
                // Cell(1,13) are the cells above columns 10–16.
                string strMerge2 = wordTable.Cell(1, 7).Range.Text;
                wordTable.Cell(1, 7).Merge(wordTable.Cell(1, 13));
                wordTable.Cell(1, 7).Range.Text = strMerge2;
                wordTable.Cell(1, 7).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;

                // Row 2 has had no horizontal merge, so Cell(2,11) to Cell(2,14) are the four
                // cells that share one sub-label.
                string strMerge3 = wordTable.Cell(2, 11).Range.Text;
                wordTable.Cell(2, 11).Merge(wordTable.Cell(2, 14));
                wordTable.Cell(2, 11).Range.Text = strMerge3;
                wordTable.Cell(2, 11).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                wordApp.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;

                #endregion  //表格合并
                #endregion

                // SaveAs2000 writes the document to FullName; the format and option arguments are
                // all Missing, which leaves them to Word's defaults.
                object filename = _fullName;
                wordDoc.SaveAs2000(ref filename, ref missing, ref missing, ref missing, ref missing, ref missing,
                 ref missing, ref missing, ref missing, ref missing, ref missing);
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception carrying only the original message; the finally
                // block runs first and closes Word.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Close and Quit get false so Word neither keeps nor asks about unsaved changes,
                // as when an error came before SaveAs2000.
                object isCloseWord = false;
                wordDoc.Close(ref isCloseWord, ref missing, ref missing);
                wordApp.Quit(ref isCloseWord, ref missing, ref missing);
                // Releases the runtime wrapper's reference to the Word application once Word has
                // been told to quit.
                if (Marshal.IsComObject(wordApp)) Marshal.ReleaseComObject(wordApp);
            }
        }

        /// <summary>
        /// 获取文档最后一段的范围
        /// </summary>
        private void GetEndRange(ref Microsoft.Office.Interop.Word.Range wordRange, ref Microsoft.Office.Interop.Word.Document wordDoc, ref object objStart, ref object objEnd)
        {
            // Moves the shared range onto the document's last paragraph, from its start to its end
            // including the paragraph mark, and writes the bounds back through objStart and
            // objEnd; assigning Text to the range afterwards replaces that paragraph's contents,
            // which is how every append in CreatReoprt lands at the end.
            objStart = wordDoc.Paragraphs.Last.Range.Start;
            objEnd = wordDoc.Paragraphs.Last.Range.End;
            wordRange = wordDoc.Range(ref objStart, ref objEnd);
        }

        /// <summary>
        /// 记录基本的字段内容
        /// </summary>
        /// <param name="strContent">内容</param>
        private void RecordBasicInfo(string strContent, ref Microsoft.Office.Interop.Word.Range wordRange, ref Microsoft.Office.Interop.Word.Document wordDoc,
            ref object objStart, ref object objEnd, ApplicationClass wordApp)
        {
            // Appends one line of 12-point text without bold at the end of the document; the ref
            // parameters carry the moved range and bounds back to the caller.
            GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
            wordRange.Text = strContent + System.Environment.NewLine;
            wordRange.Font.Size = 12;
            wordRange.Font.Bold = 0;

        }
        /// <summary>
        /// Applies size, bold flag and colour to a font; the bgColor argument is assigned to
        /// Font.Color, the text colour, and every call in this class passes 10, 0 and black.
        /// </summary>
        private void SetRowFont(Microsoft.Office.Interop.Word.Font font, float fontSize, int fontBold, Microsoft.Office.Interop.Word.WdColor bgColor)
        {
            font.Size = fontSize;//统一的字体大小
            font.Bold = fontBold;//是不是加粗
            font.Color = bgColor;//统一的字体颜色
        }


        /// <summary>
        /// Builds a TaskResult for one task from its folder names and check scheme. Any exception
        /// is logged and the result is still returned; since the fields are all assigned at the
        /// end, a failure leaves every field this method sets unset.
        /// </summary>
        public TaskResult GetResultByTask(CheckTask task)
        {
            TaskResult resultItem = new TaskResult();
            try
            {
                String taskPath = task.CheckFilePath;//任务目录
                DirectoryInfo dirTask = new DirectoryInfo(taskPath);//任务目录
                // Drops the first six characters of the county folder name, so a 10-character name
                // yields its last 4; a name shorter than six characters makes Substring throw, and
                // the catch logs it. The city name below is cut the same way.
                string strTaskCounty = dirTask.Name.Substring(6, dirTask.Name.Length - 6);
                DirectoryInfo dirCity = new DirectoryInfo(taskPath).Parent;//任务的父目录
                string strTaskCity = dirCity.Name.Substring(6, dirCity.Name.Length - 6);
                DirectoryInfo dirProvince = new DirectoryInfo(taskPath).Parent.Parent;//省目录
                // The province name runs from character 6 up to the first occurrence of the marker
                // character; with the marker at index 9 that is characters 6–8. If the marker is
                // absent, IndexOf returns -1, the length turns negative and Substring throws.
                int iIndexOfBrackets = dirProvince.Name.IndexOf("第");
                string strProvinceName = dirProvince.Name.Substring(6, iIndexOfBrackets - 6);


                //评价所得总分
                EvaluateReportOperation operation = new EvaluateReportOperation();
                // The scheme must be assigned before ComputeScoreEx and IsHaveCheckError read it.
                operation.CheckSchemeItems = task.Scheme;
                double dScore = operation.ComputeScoreEx();
                // The verdict starts as the not-checked label. Any check error gives the fail
                // label regardless of score; otherwise an executed task passes at a score of 80 or
                // more, so 79.5 fails and 80 passes, and a task that was never executed keeps the
                // not-checked label.
                string strResult = "未检查";
                if (operation.IsHaveCheckError())
                {
                    strResult = "不合格";
                }
                else
                {
                    if (task.Executed)
                    {
                        strResult = dScore >= 80 ? "合格" : "不合格";
                    }

                }
                // The fields are filled together only after every parsing step has succeeded.
                resultItem.TaskProvince = strProvinceName;
                resultItem.TaskCity = strTaskCity;
                resultItem.TaskCounty = strTaskCounty;
                resultItem.CheckResult = strResult;
                resultItem.Task = task;

            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return resultItem;
        }
    }
}
