/*
 * Builds a Word report for one batch of check tasks through Office COM interop and saves it to
 * FullName. CreatReoprt drives the whole job. It takes the title and the shared document folder
 * from the directory two levels above the first task's CheckFilePath. It then fills a two-column
 * table with the required PDFs and any extra files and subfolders, using CheckFileExists,
 * GetGarbageFiles and GetGarbageDirs. A four-column table follows, with one TaskResult per task
 * from GetResultByTask. GetEndRange moves the insertion range to the last paragraph between
 * blocks. CheckTaskList and FullName must be set before CreatReoprt is called, and the list needs
 * at least one task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valralia.ADF.MIS.Utility.Core;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;
using Microsoft.Office.Interop.Word;
using System.IO;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.ErrorExport
{
    /// <summary>
    /// Word导出全省质检结果
    /// </summary>
    public class ExportProvinceReport 
    {
        /// <summary>
        /// Tasks to report on. The first task also fixes the batch directory, two levels above its
        /// CheckFilePath, which the title and every document-folder lookup use.
        /// </summary>
        private List<CheckTask> _checkTaskList;
        /// <summary>
        /// Output path of the report. An existing file here is deleted first, and SaveAs2000 later
        /// writes to the same path.
        /// </summary>
        private string _fullName;
        public List<CheckTask> CheckTaskList
        {
            get { return _checkTaskList; }
            set { _checkTaskList = value; }
        }
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        /// <summary>
        /// Writes the report in a fixed order: title, blank line, section 1 heading and document
        /// table, section 2 heading and results table, then save. Each block first calls
        /// GetEndRange so it lands after what came before. Without that call, the next Text
        /// assignment would replace earlier content.
        /// </summary>
        public void CreatReoprt()
        {
            try
            {
                // A failed delete, for example when the file is open elsewhere, is only logged.
                // Creation still goes on, and the later save decides whether the file can be
                // written.
                if (File.Exists(_fullName))
                {
                    File.Delete(_fullName);
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                LogHelper.Error.Append(string.Format("文件{0}被占用", _fullName));
            }

            //创建Word文档
            Microsoft.Office.Interop.Word.ApplicationClass oWordApplication = null;
            Microsoft.Office.Interop.Word.Document oWordDoc = null;
            // Missing.Value is passed for every optional COM parameter, so Word uses its defaults.
            object Nothing = System.Reflection.Missing.Value;
            try
            {
                //创建Word文档
                oWordApplication = new Microsoft.Office.Interop.Word.ApplicationClass();
                oWordDoc = oWordApplication.Documents.Add(ref Nothing, ref Nothing, ref Nothing, ref Nothing);

                //1.标题
                object objStart = 0, objEnd = 0;
                // An empty range at position 0 of the new blank document, where the title goes.
                Microsoft.Office.Interop.Word.Range wordRange = oWordDoc.Range(ref objStart, ref objEnd);
                // Indexing [0] throws on an empty or null list; that exception is caught below and
                // rethrown. Example: a path ending in batchDir\cityDir\countyDir gives batchDir.
                DirectoryInfo workDir = new DirectoryInfo(_checkTaskList[0].CheckFilePath).Parent.Parent; 
                // The title keeps everything before the first "批". For example, a name
                // "ABCDEFNameX第2批" gives "ABCDEFNameX第2" plus the report suffix. IndexOf returns
                // -1 when there is no "批", and Substring then throws.
                int index = workDir.Name.IndexOf("批");
                string provName = workDir.Name.Substring(0, index)+"数据质量检查报告";
                wordRange.Text = provName + System.Environment.NewLine;
                wordRange.Paragraphs.First.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                wordRange.Font.Size = 18;
                wordRange.Font.Bold = 2;
                //换行
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);
                wordRange.Text = System.Environment.NewLine;
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);

                //2.基础数据文档检查情况
                wordRange.Text = "1.数据库建设文档质检情况" + System.Environment.NewLine;
                wordRange.Font.Size = 12;

                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);

                // Both lists are gathered before the table is created, because its row count
                // depends on them.
                List<string> fileNamesGarbage = this.GetGarbageFiles();
                List<string> dirsGarbage = GetGarbageDirs();
                
                Microsoft.Office.Interop.Word.Table wordTable; 
                // Rows are one header, three required PDFs, then one row per extra file and one
                // per subfolder. Example: 2 extra files and 1 subfolder give 4 + 2 + 1 = 7 rows,
                // with the files in rows 5–6 and the subfolder in row 7.
                wordTable = oWordDoc.Tables.Add(wordRange, 4 + fileNamesGarbage.Count + dirsGarbage.Count, 2, ref Nothing, ref Nothing);

                wordTable.Borders.InsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;
                wordTable.Borders.OutsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;
                // After Tables.Add the last paragraph follows the table. Writing a newline there
                // separates it from section 2.
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);
                wordRange.Text = System.Environment.NewLine;
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);

                wordTable.Rows[1].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;
                wordTable.Rows[1].Cells[1].Range.Text = "文档名称";
                wordTable.Rows[1].Cells[1].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                wordTable.Rows[1].Cells[2].Range.Text = "检查情况";
                wordTable.Rows[1].Cells[2].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);

                //基本农田数据库汇交资料清单.pdf
                string file1 = "基本农田数据库汇交资料清单.pdf";
                SetRowFont(wordTable.Rows[2].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                // CheckFileExists runs before the name is written because it rewrites file1
                // through ref, adding the province code and batch prefix. The cell then shows the
                // full expected name, or the bare name when the check stopped before building the
                // prefix.
                wordTable.Rows[2].Cells[2].Range.Text =this.CheckFileExists(ref file1)?"正确":"缺失";
                wordTable.Rows[2].Cells[1].Range.Text = file1;
                SetRowFont(wordTable.Rows[2].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                //基本农田数据库建设成果报告.pdf
                string file2 = "基本农田数据库建设成果报告.pdf";
                SetRowFont(wordTable.Rows[3].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                wordTable.Rows[3].Cells[2].Range.Text =this.CheckFileExists(ref file2)?"正确":"缺失";
                wordTable.Rows[3].Cells[1].Range.Text =file2;
                SetRowFont(wordTable.Rows[3].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                //基本农田数据库预检报告.pdf
                string file3 = "基本农田数据库预检报告.pdf";
                 SetRowFont(wordTable.Rows[4].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                 wordTable.Rows[4].Cells[2].Range.Text = this.CheckFileExists(ref file3)?"正确":"缺失";
                 wordTable.Rows[4].Cells[1].Range.Text = file3;
                 SetRowFont(wordTable.Rows[4].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                // Extra files fill rows from 5 on, in the order GetGarbageFiles returned them,
                // each marked 冗余.
                if (fileNamesGarbage.Count > 0)
                {
                    for (int i = 0; i < fileNamesGarbage.Count; i++)
                    {
                        wordTable.Rows[5 + i].Cells[1].Range.Text = fileNamesGarbage[i];
                        SetRowFont(wordTable.Rows[5 + i].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack); 
                        wordTable.Rows[5 + i].Cells[2].Range.Text = "冗余";
                        SetRowFont(wordTable.Rows[5 + i].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                    }
                }
                // Subfolders follow directly after the extra files, so their row index is offset
                // by fileNamesGarbage.Count.
                if (dirsGarbage.Count > 0)
                {
                    for (int i = 0; i < dirsGarbage.Count; i++)
                    {
                        wordTable.Rows[5 + fileNamesGarbage.Count + i].Cells[1].Range.Text = dirsGarbage[i];
                        SetRowFont(wordTable.Rows[5 + fileNamesGarbage.Count + i].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                        
                        wordTable.Rows[5 + fileNamesGarbage.Count + i].Cells[2].Range.Text = "冗余";
                        SetRowFont(wordTable.Rows[5 + fileNamesGarbage.Count + i].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                    }
                }
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);

                //3.质检结果
                wordRange.Text = "2.各区县基本农田数据质检情况" + System.Environment.NewLine;
                wordRange.Font.Size = 12;

                // Holds one entry per task, in list order. If GetResultByTask hit an exception,
                // that task's entry comes back with no fields set.
                List<TaskResult> taskResultList = new List<TaskResult>();
                foreach (CheckTask ct in _checkTaskList)
                {
                    taskResultList.Add(GetResultByTask(ct));
                }
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);
                // One header row plus one row per task, in four columns: province, city, county
                // and result.
                wordTable = oWordDoc.Tables.Add(wordRange, taskResultList.Count+1, 4, ref Nothing, ref Nothing);
                wordTable.Borders.InsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;
                wordTable.Borders.OutsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);
                wordRange.Text = System.Environment.NewLine;
                this.GetEndRange(ref wordRange, ref oWordDoc, ref objStart, ref objEnd);

                

                wordTable.Rows[1].Cells.Shading.BackgroundPatternColor = WdColor.wdColorGray20;
                wordTable.Rows[1].Cells[1].Range.Text = "省";
                wordTable.Rows[1].Cells[1].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                wordTable.Rows[1].Cells[2].Range.Text = "市";
                wordTable.Rows[1].Cells[2].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                wordTable.Rows[1].Cells[3].Range.Text = "县";
                wordTable.Rows[1].Cells[3].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);
                wordTable.Rows[1].Cells[4].Range.Text = "质检结果";
                wordTable.Rows[1].Cells[4].Range.Font.Bold = 2;
                SetRowFont(wordTable.Rows[1].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);

                // Data starts at row 2, so task i goes to row i + 2.
                for (int i = 0; i < taskResultList.Count; i++)
                {
                    wordTable.Rows[i + 2].Cells[1].Range.Text = taskResultList[i].TaskProvince;
                    SetRowFont(wordTable.Rows[i + 2].Cells[1].Range.Font, 10, 0, WdColor.wdColorBlack);
                    wordTable.Rows[i + 2].Cells[2].Range.Text = taskResultList[i].TaskCity;
                    SetRowFont(wordTable.Rows[i + 2].Cells[2].Range.Font, 10, 0, WdColor.wdColorBlack);
                    wordTable.Rows[i + 2].Cells[3].Range.Text = taskResultList[i].TaskCounty;
                    SetRowFont(wordTable.Rows[i + 2].Cells[3].Range.Font, 10, 0, WdColor.wdColorBlack);
                    wordTable.Rows[i + 2].Cells[4].Range.Text = taskResultList[i].CheckResult;
                    SetRowFont(wordTable.Rows[i + 2].Cells[4].Range.Font, 10, 0, WdColor.wdColorBlack);
                }

                //前两列（省、市）合并相同行
                for (int j = 1; j <3; j++)
               {
                   // Columns 1 and 2 are handled separately. mergeList holds the current run of
                   // consecutive rows that have the same text in column j, storing the row number
                   // (Objectvalue) and the trimmed text (Rendervalue). Example: if column j holds
                   // A, A, B in rows 2–4, rows 2 and 3 build the run. Row 4 differs, so cells
                   // (2,j) and (3,j) are merged, and row 4 starts a new one-row run that is left
                   // alone.
                   List<ItemInfo> mergeList = new List<ItemInfo>();
                   // Starts at 2 to skip the header and runs through the last row.
                   for (int i = 2; i < wordTable.Rows.Count + 1; i++)
                   {
                       // A run ends only when the value changes. A run of a single row is cleared
                       // without merging.
                       if ((mergeList.Count > 0) && (!mergeList[mergeList.Count - 1].Rendervalue.ToString().Equals(wordTable.Cell(i, j).Range.Text.Trim())))
                       {
                           if (mergeList.Count > 1)
                           {
                               // Merging joins the texts of all merged cells. The first cell's
                               // text is therefore saved first and written back afterwards,
                               // without its end-of-cell marker "\r\a".
                               string tempStr = wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).Range.Text;
                               wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).Merge(wordTable.Cell(int.Parse(mergeList[mergeList.Count - 1].Objectvalue.ToString()), j));
                               wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).Range.Text = tempStr.Replace("\r\a", "");
                               wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                           }
                           mergeList.Clear(); ;
                       }
                       ItemInfo iItem = new ItemInfo();
                       iItem.Objectvalue = i;
                       iItem.Rendervalue = wordTable.Cell(i, j).Range.Text.Trim();
                       mergeList.Add(iItem);
                   }

                   // The last run never meets a differing row inside the loop, so it is merged
                   // here.
                   if (mergeList.Count > 1)
                   {
                       string tempStr = wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).Range.Text;
                       wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).Merge(wordTable.Cell(int.Parse(mergeList[mergeList.Count - 1].Objectvalue.ToString()), j));
                       wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).Range.Text = tempStr.Replace("\r\a", "");
                       wordTable.Cell(int.Parse(mergeList[0].Objectvalue.ToString()), j).VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                   }
               }

                //4.保存
                object oSaveAsFile = this._fullName;
                // Only the file name is given; every other save option is left to Word's defaults.
                oWordDoc.SaveAs2000(ref oSaveAsFile, ref Nothing, ref Nothing,
                    ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                    ref Nothing, ref Nothing, ref Nothing, ref Nothing);

            }
            catch (System.Exception ex)
            {

                // Callers get a plain Exception that carries only the original message. The
                // finally block still shuts Word down.
                throw new System.Exception(ex.Message);
            }
            finally
            {
                object falseObj = false;
                // Runs on success and on failure, and closes the document before Word quits.
                oWordDoc.Close(ref falseObj, ref Nothing, ref Nothing);
                // false tells Word not to save changes, nor ask, when closing the document (as
                // when an error came before the save) and when quitting. Releasing the COM object
                // lets the Word process end.
                oWordApplication.Quit(ref falseObj, ref Nothing, ref Nothing);
                if (System.Runtime.InteropServices.Marshal.IsComObject(oWordApplication)) System.Runtime.InteropServices.Marshal.ReleaseComObject(oWordApplication);
            }


        }


        /// <summary>
        /// 根据任务获取质检结果
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public TaskResult GetResultByTask(CheckTask task)
        {
            // Builds one results row from a task's folder names and check outcome. Names are read
            // by position. County and city drop the first 6 characters of their folder names. The
            // province is taken from the grandparent's name, from character 6 up to the first "第".
            // All fields are assigned only at the end. Any exception, such as a folder name
            // shorter than 6 characters, is logged, and the result comes back with none of them
            // set.
            TaskResult result = new TaskResult();

            try
            {
                string taskfilePath = task.CheckFilePath;
                //县
                DirectoryInfo countyDir = new DirectoryInfo(taskfilePath);
                string countyName = countyDir.Name.Substring(6, countyDir.Name.Length - 6);

                //市
                DirectoryInfo cityDir = new DirectoryInfo(taskfilePath).Parent;
                string cityName = cityDir.Name.Substring(6, cityDir.Name.Length - 6);
                //省
                DirectoryInfo provDir = new DirectoryInfo(taskfilePath).Parent.Parent;
                int index = provDir.Name.IndexOf("第");
                // Example: a grandparent named "ABCDEFNameX第2批" gives "NameX".
                string provName = provDir.Name.Substring(6, index - 6);

                EvaluateReportOperation erOperation = new EvaluateReportOperation();
                erOperation.CheckSchemeItems = task.Scheme;

                // The score is computed from the task's scheme items and is used only in the
                // comparison with 80 below.
                double revokedScroe = erOperation.ComputeScoreEx();

                // The default for a task that has no check error and was not executed.
                string resultValue = "未检查";

                // A recorded check error fails the task whatever its score.
                if (erOperation.IsHaveCheckError())
                {
                    resultValue = "不合格";
                }
                else
                {
                    // An executed task passes at 80 or more: 80 gives 合格, and 79.5 gives 不合格.
                    if (task.Executed)
                        resultValue = revokedScroe >= 80 ? "合格" : "不合格";
                }

                result.TaskProvince = provName;
                result.TaskCity = cityName;
                result.TaskCounty = countyName;
                result.CheckResult = resultValue;
                result.Task = task;
                
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return result;
        }


       

       

        //移动到最后一行以继续插入数据
        private void GetEndRange(ref Microsoft.Office.Interop.Word.Range wordRange,
            ref Microsoft.Office.Interop.Word.Document wordDoc, ref object objStart, ref object objEnd)
        {
            // Points wordRange and both positions at the document's last paragraph, so the next
            // Text assignment or Tables.Add goes after everything written so far. objStart and
            // objEnd are passed by ref, so the caller's copies stay in step.
            objStart = wordDoc.Paragraphs.Last.Range.Start;
            objEnd = wordDoc.Paragraphs.Last.Range.End;
            wordRange = wordDoc.Range(ref objStart, ref objEnd);
        }

       
        /// <summary>
        /// 在word中保存基本信息
        /// </summary>
        /// <param name="strContent"></param> //记录的内容
        /// <param name="wordRange"></param>  //操作文件的range
        /// <param name="wordDoc"></param>    //操作文件
        /// <param name="objStart"></param>   //起始点
        /// <param name="objEnd"></param>     //结束点
        /// <param name="wordApp"></param>    //word本程序
        private void RecordBasicInfo(string strContent, ref Microsoft.Office.Interop.Word.Range wordRange, 
            ref Microsoft.Office.Interop.Word.Document wordDoc, ref object objStart, 
            ref object objEnd, Microsoft.Office.Interop.Word.ApplicationClass wordApp)
        {
            // Appends strContent as a new paragraph at the end of the document, set to 12 point
            // and not bold.
            GetEndRange(ref wordRange, ref wordDoc, ref objStart, ref objEnd);
            wordRange.Text = strContent + System.Environment.NewLine;
            wordRange.Font.Size = 12;
            wordRange.Font.Bold = 0;
        }

        private void SetRowFont(Microsoft.Office.Interop.Word.Font font,
            float fontSize, int fontBold, WdColor bgColor)
        {
            // Sets the size, bold value and text colour of the given font. Callers in this class
            // pass 10, 0 and black.
            font.Size = fontSize;
            font.Bold = fontBold;
            font.Color = bgColor;
        }
        /// <summary>
        /// 判断指定文件是否存在，主要是check基础信息中，是否存在“基本农田数据库汇交资料清单.pdf”、“基本
        /// 农田数据库建设成果报告.pdf”、“基本农田数据库预检报告.pdf”，文件名前须带省代码和批次。
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool CheckFileExists(ref string fileName)
        {
            try
            {
                // Returns false at once when there are no tasks, and leaves fileName unchanged.
                if (_checkTaskList == null || _checkTaskList.Count == 0)
                {
                    return false;
                }

                //获取检查目录的上级目录
                DirectoryInfo workDir = new DirectoryInfo(_checkTaskList[0].CheckFilePath).Parent.Parent;
                // The document folder is a fixed-name subfolder of the batch directory.
                // GetGarbageFiles and GetGarbageDirs build the same path.
                string docFloderFullName = Path.Combine(workDir.FullName, "0.省级数据库建设文档");
                // The prefix is the first 6 characters plus the text from "第" through "批"
                // inclusive. Example: for a batch directory "ABCDEFNameX第2批", "X.pdf" is looked
                // for as "ABCDEF第2批X.pdf".
                string provinceCode = workDir.Name.Substring(0, 6);
                int startIndex = workDir.Name.IndexOf("第");
                int endIndex = workDir.Name.IndexOf("批");
                string batchCode = workDir.Name.Substring(startIndex, endIndex - startIndex+1);
                if (!Directory.Exists(docFloderFullName))
                {
                    return false;
                }
                DirectoryInfo docDir = new DirectoryInfo(docFloderFullName);
                // Rewrites the caller's string through ref, so the caller sees the prefixed name
                // even when no match is found.
                fileName = provinceCode + batchCode + fileName;
                foreach (FileInfo fi in docDir.GetFiles())
                {
                    // Both sides are upper-cased, so letter case does not matter. Only files
                    // directly inside the folder are searched.
                    if (fi.Name.ToUpper().Equals(fileName.ToUpper()))
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception ex)
            {

                LogHelper.Error.Append(ex);
                return false;
            }
            return false;
        }
        private List<string> GetGarbageDirs()
        {
            // Lists every subfolder of the document folder, each wrapped as 文件夹“name”, for the 冗余
            // rows. The list is empty when the folder is missing, and is returned as built so far
            // when an exception is logged.
            List<string> result = new List<string>();
            try
            {
                //获取检查目录的上级目录
                DirectoryInfo workDir = new DirectoryInfo(_checkTaskList[0].CheckFilePath).Parent.Parent;
                string docFloderFullName = Path.Combine(workDir.FullName, "0.省级数据库建设文档");
               
                if (!Directory.Exists(docFloderFullName))
                {
                    return result;
                }
                DirectoryInfo docDir = new DirectoryInfo(docFloderFullName);
                foreach (DirectoryInfo dir in docDir.GetDirectories())
                {
                    result.Add("文件夹“" + dir.Name+"”");
                }
            }
            catch (System.Exception ex)
            {

                LogHelper.Error.Append(ex);
                return result;
            }
            return result;
        }

        private List<string> GetGarbageFiles()
        {
            // Lists every file in the document folder whose name matches none of the three
            // expected prefixed PDF names. The list is empty when the folder is missing or an
            // exception comes first.
            List<string> result = new List<string>();
            try
            {
                //获取检查目录的上级目录
                DirectoryInfo workDir = new DirectoryInfo(_checkTaskList[0].CheckFilePath).Parent.Parent;
                string docFloderFullName = Path.Combine(workDir.FullName, "0.省级数据库建设文档");
                string provinceCode = workDir.Name.Substring(0, 6);
                int startIndex = workDir.Name.IndexOf("第");
                int endIndex = workDir.Name.IndexOf("批");
                string batchCode = workDir.Name.Substring(startIndex, endIndex - startIndex + 1);
                if (!Directory.Exists(docFloderFullName))
                {
                    return result;
                }
                DirectoryInfo docDir = new DirectoryInfo(docFloderFullName);
                foreach (FileInfo fi in docDir.GetFiles())
                {
                    // Only the file name is upper-cased, so the expected names are written with an
                    // upper-case .PDF extension to match.
                    if (!fi.Name.ToUpper().Equals(provinceCode + batchCode + "基本农田数据库汇交资料清单.PDF")
                        && !fi.Name.ToUpper().Equals(provinceCode + batchCode + "基本农田数据库建设成果报告.PDF")
                        && !fi.Name.ToUpper().Equals(provinceCode + batchCode + "基本农田数据库预检报告.PDF"))

                    {
                        result.Add(fi.Name);
                    }

                }
            }
            catch (System.Exception ex)
            {

                LogHelper.Error.Append(ex);
                return result;
            }
            return result;
        }

    }

    /// <summary>
    /// Holds one row of the results table: the three place names read from the task's folders, the
    /// result text, and the task itself.
    /// </summary>
    public class TaskResult
    {
        private string _taskProvince;
        private string _taskCity;
        private string _taskCounty;
        private string _checkResult;
        /// <summary>
        /// A reference to the task the row was built from; it is not written to the table.
        /// </summary>
        private CheckTask _task;
        public string TaskProvince
        {
            get { return _taskProvince; }
            set { _taskProvince = value; }
        }
        public string TaskCity
        {
            get { return _taskCity; }
            set { _taskCity = value; }
        }

        public string TaskCounty
        {
            get { return _taskCounty; }
            set { _taskCounty = value; }
        }

        public string CheckResult
        {
            get { return _checkResult; }
            set { _checkResult = value; }
        }

        public CheckTask Task
        {
            get { return _task; }
            set { _task = value; }
        }

    }
}
