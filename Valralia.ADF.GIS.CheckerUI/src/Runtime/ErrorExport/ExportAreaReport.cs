/*
 * Builds a landscape Word report that lists, for each county check task, the cultivated-land areas
 * taken out of basic farmland, read from each task's error personal geodatabase. CreatReoprt does
 * all the work. It deletes any old output and starts Word through COM. It writes the heading
 * paragraphs, each time moving a range to the document's last paragraph with GetEndRange. It then
 * adds a table with two header rows and one row per task, filled from GetResultByTask and a
 * GDAreaCount query, merges repeated cells, saves, and closes Word. CheckTaskList and FullName
 * must be set before the call.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerRules.Vct.Rule.Common;
using Valralia.ADF.GIS.CheckerCore.Rule;
using Valralia.ADF.MIS.DB.Access;
using System.Data;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.ErrorExport
{
    /// <summary>
    /// Holds its inputs in two properties and does nothing until CreatReoprt is called, so one
    /// instance can produce several reports by changing the properties between calls.
    /// </summary>
    public class ExportAreaReport
    {
        /// <summary>
        /// The tasks to report on, one table row each in list order; the first task's path also
        /// names the report subject, so an empty list makes CreatReoprt fail.
        /// </summary>
        private List<CheckTask> _checkTaskList = null;

        public List<CheckTask> CheckTaskList
        {
            get
            {
                return _checkTaskList;
            }
            set
            {
                _checkTaskList = value;
            }
        }
        /// <summary>
        /// Output path of the report: any existing file there is deleted first, then SaveAs2000
        /// writes to it.
        /// </summary>
        private string _fullName;
        public string FullName
        {
            set { _fullName = value; }
            get { return _fullName; }
        }

        public ExportAreaReport()
        {

        }

        /// <summary>
        /// Runs start to finish against a live Word instance; any failure inside is rethrown as a
        /// plain Exception after the finally block has closed the document and quit Word.
        /// </summary>
        public void CreatReoprt()
        {
            // A failed delete, for example when the file is open elsewhere, is only logged and
            // building the report still goes on.
            try
            {
                if (System.IO.File.Exists(_fullName))
                {
                    System.IO.File.Delete(_fullName);
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(string.Format("文件{0}被占用", _fullName));
            }
            ApplicationClass wordApp = null;
            Document wordDoc = null;
            // Missing.Value fills Word's optional COM arguments, and the range bounds are boxed
            // objects because Word's Range and Add calls take them by ref.
            object missing = System.Reflection.Missing.Value;
            object ojaStart = 0;
            object ojaEnd = 0;
            try
            {
                // 运行方法
                wordApp = new ApplicationClass();
                // With every argument missing, Word creates a new blank document from its default
                // template.
                wordDoc = wordApp.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                wordApp.Selection.PageSetup.Orientation = WdOrientation.wdOrientLandscape;
                Range wordRange;
                // 第一段
                wordRange = wordDoc.Range(ref ojaStart, ref ojaEnd);
                string strTitle;
                strTitle = "基本农田划出地块耕地情况汇总";
                // Each block of text ends with a newline so that the next GetEndRange lands on the
                // fresh empty paragraph after it, and the font settings that follow apply only to
                // the new text.
                wordRange.Text = strTitle + System.Environment.NewLine;
                wordRange.Paragraphs.First.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                wordRange.Font.Size = 18;
                wordRange.Font.Bold = 2;
                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                wordRange.Text = System.Environment.NewLine;
                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                wordRange.Text = "一、" + "基本情况" + System.Environment.NewLine;
                wordRange.Font.Size = 16;
                wordRange.Font.Bold = 2;
                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                // The report subject is the grandparent folder of the first task's CheckFilePath,
                // the same level GetResultByTask treats as the province; for a path ending in
                // P\C\X the subject is "P", untrimmed.
                DirectoryInfo directory = new DirectoryInfo(_checkTaskList[0].CheckFilePath).Parent.Parent;
                string tempStr;
                tempStr = "    统计对象：" + directory.Name;
                wordRange.Text = tempStr + System.Environment.NewLine;
                wordRange.Font.Size = 12;
                wordRange.Font.Bold = 0;
                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                // Counts tasks rather than distinct counties, so two tasks for the same county
                // count twice.
                tempStr = string.Format("    区县数量：{0}个区/县", _checkTaskList.Count);
                wordRange.Text = tempStr + System.Environment.NewLine;
                wordRange.Font.Size = 12;
                wordRange.Font.Bold = 0;
                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                tempStr = string.Format("    统计时间：{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                wordRange.Text = tempStr + System.Environment.NewLine;
                wordRange.Font.Size = 12;
                wordRange.Font.Bold = 0;

                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                wordRange.Text = "二、各区县基本农田划出的耕地情况" + System.Environment.NewLine;
                wordRange.Font.Size = 16;
                wordRange.Font.Bold = 2;

                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                wordRange.Text = "面积单位：公顷" + System.Environment.NewLine;
                wordRange.Font.Size = 12;
                wordRange.Font.Bold = 0;


                //===========第6段 添加表格================

                List<TaskResult> resultList = new List<TaskResult>();
                // GetResultByTask logs its own failures and still returns a result, so every task
                // gets a row even when its names could not be derived.
                foreach (var task in _checkTaskList)
                {
                    resultList.Add(GetResultByTask(task));

                }

                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                // Two header rows plus one per result, ten columns; with 3 tasks the table has 5
                // rows. It is inserted at the empty last paragraph.
                Table oTable = wordDoc.Tables.Add(wordRange, resultList.Count + 2, 10, ref missing, ref missing);
                //表格边框样式为实线
                oTable.Borders.InsideLineStyle = WdLineStyle.wdLineStyleSingle;
                oTable.Borders.OutsideLineStyle = WdLineStyle.wdLineStyleSingle;

                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);
                wordRange.Text = System.Environment.NewLine;

                GetEndRange(ref wordRange, ref wordDoc, ref ojaStart, ref ojaEnd);

                ///省市
                oTable.Rows[1].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;
                oTable.Rows[1].Cells[1].Range.Text = "市";
                oTable.Rows[1].Cells[1].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                //到代码后面合并单元格
                oTable.Rows[2].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;
                oTable.Rows[2].Cells[1].Range.Text = "市";
                oTable.Rows[2].Cells[1].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                
                //到代码后面合并单元格
                oTable.Rows[1].Cells[2].Range.Text = "县";
                oTable.Rows[1].Cells[2].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                oTable.Rows[2].Cells[2].Range.Text = "县";
                oTable.Rows[2].Cells[2].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);

                
                oTable.Rows[1].Cells[3].Range.Text = "规划基本农田面积";
                oTable.Rows[1].Cells[3].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);
                oTable.Rows[2].Cells[3].Range.Text = "规划基本农田面积";
                oTable.Rows[2].Cells[3].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);

                
                oTable.Rows[1].Cells[4].Range.Text = "划出基本农田面积";
                oTable.Rows[1].Cells[4].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);
				oTable.Rows[2].Cells[4].Range.Text = "划出基本农田面积";
                oTable.Rows[2].Cells[4].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);

               
                oTable.Rows[1].Cells[5].Range.Text = "划出建设用地面积";
                oTable.Rows[1].Cells[5].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);
				oTable.Rows[2].Cells[5].Range.Text = "划出建设用地面积";
                oTable.Rows[2].Cells[5].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);
  
                
                // Columns 6 and 7 share the row-1 label and columns 8 to 10 share theirs, so these
                // row-1 cells are merged sideways near the end.
                oTable.Rows[1].Cells[6].Range.Text = "划出耕地";
                oTable.Rows[1].Cells[6].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);
                oTable.Rows[2].Cells[6].Range.Text = "面积";
                oTable.Rows[2].Cells[6].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);

                
                oTable.Rows[1].Cells[7].Range.Text = "划出耕地";
                oTable.Rows[1].Cells[7].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);
                oTable.Rows[2].Cells[7].Range.Text = "占比";
                oTable.Rows[2].Cells[7].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);

                oTable.Rows[1].Cells[8].Range.Text = "划出耕地坡度情况（面积）";
                oTable.Rows[1].Cells[8].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);
                oTable.Rows[2].Cells[8].Range.Text = "15°以下";
                oTable.Rows[2].Cells[8].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);

                oTable.Rows[1].Cells[9].Range.Text = "划出耕地坡度情况（面积）";
                oTable.Rows[1].Cells[9].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);
                oTable.Rows[2].Cells[9].Range.Text = "15°-25°";
                oTable.Rows[2].Cells[9].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);

                oTable.Rows[1].Cells[10].Range.Text = "划出耕地坡度情况（面积）";
                oTable.Rows[1].Cells[10].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[1].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);
                oTable.Rows[2].Cells[10].Range.Text = "25°以上";
                oTable.Rows[2].Cells[10].Range.Font.Bold = 2;
                SetRowFont(oTable.Rows[2].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);
                
                //进行填充
                //添加表格
                for (int i = 0; i < resultList.Count; i++)
                {
                    oTable.Rows[i + 3].Cells[1].Range.Text = resultList[i].TaskCity;
                    SetRowFont(oTable.Rows[i + 3].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                    oTable.Rows[i + 3].Cells[2].Range.Text = resultList[i].TaskCounty;
                    SetRowFont(oTable.Rows[i + 3].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                    // Each row opens its own helper on that task's error personal geodatabase and
                    // reads area figures from there, not from the TaskResult.
                    AccessDBHelper dBHelper = new AccessDBHelper();
                    dBHelper.DBPath = resultList[i].Task.GetErrorPersonalGDB();
                    dBHelper.connect();

                    // Only the first GDAreaCount record is used; when the query returns null or no
                    // rows, columns 3 to 10 stay blank for that county.
                    string strsql = "Select top 1 * from GDAreaCount";
                    DataTable dtTest = dBHelper.DoQueryEx(strsql);
                    if(dtTest!=null&&dtTest.Rows.Count!=0)
                    {
                        // GHJBNTMJ, HCJSYDMJ, HCGDZB and PDJB3GDMJ are checked with IndexOf and
                        // left blank when absent. HCMJ, GDMJ, PDJB4GDMJ and PDJB5GDMJ are read
                        // directly, so a table lacking one of them throws and aborts the whole
                        // report.
                        if(dtTest.Columns.IndexOf("GHJBNTMJ")>=0)
                        {
                            oTable.Rows[i + 3].Cells[3].Range.Text = dtTest.Rows[0]["GHJBNTMJ"].ToString();
                            SetRowFont(oTable.Rows[i + 3].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);
                        }                       
                        oTable.Rows[i + 3].Cells[4].Range.Text = dtTest.Rows[0]["HCMJ"].ToString();
                        SetRowFont(oTable.Rows[i + 3].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);
                        if (dtTest.Columns.IndexOf("HCJSYDMJ") >= 0)
                        {
                            oTable.Rows[i + 3].Cells[5].Range.Text = dtTest.Rows[0]["HCJSYDMJ"].ToString();
                            SetRowFont(oTable.Rows[i + 3].Cells[5].Range.Font, 10, 0, WdColor.wdColorBlack);
                        }                        
                        oTable.Rows[i + 3].Cells[6].Range.Text = dtTest.Rows[0]["GDMJ"].ToString();
                        SetRowFont(oTable.Rows[i + 3].Cells[6].Range.Font, 10, 0, WdColor.wdColorBlack);
                        if (dtTest.Columns.IndexOf("HCGDZB") >= 0)
                        {
                            // An empty value stays empty; any other value gets a percent sign, so
                            // "12.5" shows as "12.5%".
                            oTable.Rows[i + 3].Cells[7].Range.Text = dtTest.Rows[0]["HCGDZB"].ToString() == "" ? "" : dtTest.Rows[0]["HCGDZB"].ToString() + "%";
                            SetRowFont(oTable.Rows[i + 3].Cells[7].Range.Font, 10, 0, WdColor.wdColorBlack);
                        }
                        
                        if (dtTest.Columns.IndexOf("PDJB3GDMJ") >= 0)
                        {
                            oTable.Rows[i + 3].Cells[8].Range.Text = dtTest.Rows[0]["PDJB3GDMJ"].ToString();
                            SetRowFont(oTable.Rows[i + 3].Cells[8].Range.Font, 10, 0, WdColor.wdColorBlack);
                        }
                       
                        oTable.Rows[i + 3].Cells[9].Range.Text = dtTest.Rows[0]["PDJB4GDMJ"].ToString();
                        SetRowFont(oTable.Rows[i + 3].Cells[9].Range.Font, 10, 0, WdColor.wdColorBlack);
                       
                        oTable.Rows[i + 3].Cells[10].Range.Text = dtTest.Rows[0]["PDJB5GDMJ"].ToString();
                        SetRowFont(oTable.Rows[i + 3].Cells[10].Range.Font, 10, 0, WdColor.wdColorBlack);
                    }                 
                }

                //========合并表格=========
                //合并第1列 tagsql 1对应第1列
                //比如oTable.Cell(i,cs)行，然后竖着判断，如果重复，则合并
                for (int cs=1;cs<2;cs++)
                {
                    List<ItemInfo> ListHB = new List<ItemInfo>();
                    for (int re = 1; re < oTable.Rows.Count+1; re++)
                    {
                        //根据纵坐标，判断该行的值是否改变。 如果值改变
                        //1、 list有对象
                        //2、最新值和上一个不同
                        if (ListHB.Count > 0 && ListHB[ListHB.Count - 1].Rendervalue.ToString().Equals(oTable.Cell(re, cs).Range.Text.Trim()) == false)
                        {
                            if (ListHB.Count > 1)
                            {
                                //正常步骤是单元格开始坐标合并到结束坐标，这里起始从两者之一坐标开始，这段代码保证合并表格时以内容开始的表格作为起始位置的表格没有被清空
                                string strText = oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()),cs).Range.Text;
                                oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Merge(oTable.Cell(int.Parse(ListHB[ListHB.Count - 1].Objectvalue.ToString()), cs));
                                oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Range.Text = strText.Replace("\r\a", "");
                                oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                            }

                            // Starts a new run; the current row, whose value differs, is added
                            // just below as its first member.
                            ListHB.Clear();
                        }

                        ItemInfo item = new ItemInfo();
                        // Objectvalue holds the row number, which the merge code turns back into
                        // an int with int.Parse.
                        item.Objectvalue = re;
                        item.Rendervalue = oTable.Cell(re,cs).Range.Text.Trim();
                        ListHB.Add(item);
                    }

                    // The last run has no following change to trigger it inside the loop, so it is
                    // merged here.
                    if (ListHB.Count > 1)
                    {
                        string strText = oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()),cs).Range.Text;
                        oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Merge(oTable.Cell(int.Parse(ListHB[ListHB.Count - 1].Objectvalue.ToString()), cs));
                        oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Range.Text = strText.Replace("\r\a", "");
                        oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                    }
                }
                // Columns 2 to 9 are compared only across header rows 1 and 2. This merges columns
                // 2 to 5, whose two header cells match, and leaves 6 to 9, whose labels differ.
                // Column 10 is outside the range and its two labels differ anyway.
                for (int cs = 2; cs < 10; cs++)
                {
                    List<ItemInfo> ListHB = new List<ItemInfo>();
                    for (int re = 1; re < 3; re++)
                    {
                        if (ListHB.Count > 0 && ListHB[ListHB.Count - 1].Rendervalue.ToString().Equals(oTable.Cell(re, cs).Range.Text.Trim()) == false)
                        {

                            if (ListHB.Count > 1)
                            {
                                string strText = oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()),cs).Range.Text;
                                oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Merge(oTable.Cell(int.Parse(ListHB[ListHB.Count - 1].Objectvalue.ToString()), cs));
                                oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Range.Text = strText.Replace("\r\a", "");
                                oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                            }

                            ListHB.Clear();
                        }

                        ItemInfo item = new ItemInfo();
                        item.Objectvalue =re;
                        item.Rendervalue = oTable.Cell(re,cs).Range.Text.Trim();
                        ListHB.Add(item);
                    }

                    if (ListHB.Count > 1)
                    {
                        string strText = oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()),cs).Range.Text;
                        oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Merge(oTable.Cell(int.Parse(ListHB[ListHB.Count - 1].Objectvalue.ToString()), cs));
                        oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).Range.Text = strText.Replace("\r\a", "");
                        oTable.Cell(int.Parse(ListHB[0].Objectvalue.ToString()), cs).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                    }
                }

                // The vertical merges above do not change cell numbering within row 1, so cells 6
                // and 7 are still the two "划出耕地" headers here.
                string strText1 = oTable.Cell(1, 6).Range.Text;
                oTable.Cell(1, 6).Merge(oTable.Cell(1,7));
                oTable.Cell(1, 6).Range.Text = strText1;
                oTable.Cell(1, 6).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                
                // After the previous merge row 1 has one cell fewer, so former columns 8, 9 and 10
                // are now cells 7, 8 and 9. Merging cell 7 with cell 8 twice joins all three slope
                // headers into one.
                string strText2 = oTable.Cell(1, 7).Range.Text;
                oTable.Cell(1, 7).Merge(oTable.Cell(1, 8));
                oTable.Cell(1, 7).Merge(oTable.Cell(1, 8));
                oTable.Cell(1, 7).Range.Text = strText2;
                oTable.Cell(1, 7).VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalCenter;

               
                //保存
                Object filepath = _fullName;
                // Writes the document to FullName with every other save option left at Word's
                // defaults.
                wordDoc.SaveAs2000(ref filepath, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

            }
            catch (Exception err)
            {
                // Only the message survives; the original exception type and stack trace are not
                // passed on to the caller.
                throw new Exception(err.Message);
            }
            finally
            {
                // Close and Quit get false so Word neither keeps nor asks about unsaved changes,
                // as when an error came before the save above.
                object saveChanges = false;
                wordDoc.Close(ref saveChanges, ref missing, ref missing);
                wordApp.Quit(ref saveChanges, ref missing, ref missing);
                // Releases the COM reference to the Word application after quitting it.
                if (System.Runtime.InteropServices.Marshal.IsComObject(wordApp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
            }
        }

        /// <summary>
        /// Points wordRange at the document's last paragraph and writes the new bounds back through
        /// the ref arguments, so the caller's start and end objects change too. Because every
        /// written block ends with a newline, the last paragraph is the empty one after it. Text
        /// set on the returned range therefore appends to the document.
        /// </summary>
        private void GetEndRange(ref Range wordRange,
                                    ref Document wordDoc,
                                    ref Object objStart,
                                    ref Object objEnd)
        {
            objStart = wordDoc.Paragraphs.Last.Range.Start;
            objEnd = wordDoc.Paragraphs.Last.Range.End;
            wordRange = wordDoc.Range(ref objStart, ref objEnd);
        }

        // 添加描述段落， @2011-11-23 add
        private void RecordBasicInfo(string strContent,
                                       ref Range wordRange,
                                       ref Document wordDoc,
                                       ref Object objStart,
                                       ref Object objEnd,
                                       ApplicationClass wordApp)
        {
            // Uses the same append pattern as the basic-information lines in CreatReoprt: move to
            // the end, write one 12-point non-bold paragraph ending in a newline.
            GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
            wordRange.Text = strContent + System.Environment.NewLine;
            wordRange.Font.Size = 12;
            wordRange.Font.Bold = 0;
        }

        // 设置表格数据的字体样式
        private void SetRowFont(Font font, float fontSize, int fontBold, WdColor bgColor)
        {
            // The color argument is applied to font.Color, which sets the text color and not a
            // cell background.
            font.Size = fontSize;
            font.Bold = fontBold;
            font.Color = bgColor;
        }

        // @2011-11-23 add 获取任务结果
        public TaskResult GetResultByTask(CheckTask task)
        {
            // Any failure below is logged and the returned object keeps its defaults, because
            // every field is assigned only after all names and the result are worked out.
            TaskResult taskResult = new TaskResult();
            try
            {
                string XJpath = task.CheckFilePath;
                DirectoryInfo XJpathDircInfo = new DirectoryInfo(XJpath);
                // County and city names drop the first six characters of their folder names; a
                // county folder named with six leading characters followed by "Abc" yields "Abc".
                // Names shorter than six characters throw and end up in the catch.
                string XJname = XJpathDircInfo.Name.Substring(6, XJpathDircInfo.Name.Length - 6);
                DirectoryInfo SJpathDircInfo = new DirectoryInfo(XJpath).Parent;
                string SJname = SJpathDircInfo.Name.Substring(6, SJpathDircInfo.Name.Length - 6);
                DirectoryInfo ShengpathDircInfo = new DirectoryInfo(XJpath).Parent.Parent;
                // The province name runs from character 6 up to the first "第". A folder name
                // without "第" gives -1 here, so Substring throws and the task gets an empty
                // result.
                int dijifIndex = ShengpathDircInfo.Name.IndexOf("第");
                string Shengname = ShengpathDircInfo.Name.Substring(6, dijifIndex - 6);
                EvaluateReportOperation operation = new EvaluateReportOperation();
                operation.CheckSchemeItems = task.Scheme;
                // The score and the error check both come from the task's scheme, evaluated by
                // EvaluateReportOperation.
                double score = operation.ComputeScoreEx();

                string result = "未检查";
                // 检查是否出现错误
                if (operation.IsHaveCheckError())
                {
                    result = "不合格";
                }
                else
                {
                    if (task.Executed)
                    {
                        result = score >= 80 ? "合格" : "不合格";
                    }
                }
                taskResult.TaskProvince = Shengname;
                taskResult.TaskCity = SJname;
                taskResult.TaskCounty = XJname;
                taskResult.CheckResult = result;
                taskResult.Task = task;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return taskResult;
        }
    }
}
