/*
 * Drives Microsoft Word through COM interop to create or open a document and fill it with bookmark
 * text, OLE control text, table cells, replacements, images, tables, merges and splits. One
 * application object and one current document are kept in fields. CreateWordApp or OpenWord must
 * run first, and most editing methods check both fields through ValidValue and return silently
 * when either is missing. OpenWord reads the input path and SaveAs writes to the output path; both
 * paths come from the constructors or properties. CloseWord closes the document, quits Word and
 * releases both COM objects, after which CreateWordApp or OpenWord is needed again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Interop.Word;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class WordOperation
    {
        public string StrFromFilePath
        {
            set { _strFromFilePath = value; }
            get { return _strFromFilePath; }
        }

        public string StrOutFilePath
        {
            set { _strOutFilePath = value; }
            get { return _strOutFilePath; }
        }

        /// <summary>
        /// An empty input path makes OpenWord return false, and an empty output path makes SaveAs
        /// do nothing.
        /// </summary>
        private string _strFromFilePath = string.Empty;
        private string _strOutFilePath = string.Empty;

        /// <summary>
        /// Set by CreateWordApp or OpenWord and cleared by CloseWord; ValidValue needs both to be
        /// non-null.
        /// </summary>
        private _Application _wordApp;
        private _Document _curDoc;
        #region 常规函数变量
        /// <summary>
        /// Passed by ref for each optional COM parameter so that Word uses its default value.
        /// </summary>
        private object oMissing = System.Reflection.Missing.Value;
        #endregion

        #region 构造函数
        public WordOperation()
        {
        }
        public WordOperation(string strFromFilePath)
        {
            _strFromFilePath = strFromFilePath;
        }
        public WordOperation(string strFromFilePath, string strOutFilePath)
        {
            _strFromFilePath = strFromFilePath;
            _strOutFilePath = strOutFilePath;
        }
        #endregion

        #region 基本操作
        /// <summary>
        /// 检查是否安装Offfice
        /// </summary>
        /// <returns></returns>
        public bool CheckHasInstallOffice()
        {
            // True means a Word application object could be created. This starts a Word instance
            // and quits it straight away, ignoring any error from Quit.
            try
            {
                _Application wApp = new ApplicationClass();
                try
                {
                    wApp.Quit(ref oMissing, ref oMissing, ref oMissing);
                }
                catch
                {
                }
                // Releases the COM reference held by the wrapper now, rather than waiting for
                // garbage collection.
                if (System.Runtime.InteropServices.Marshal.IsComObject(wApp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(wApp);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 创建Word文档
        /// </summary>
        /// <returns></returns>
        public bool CreateWordApp()
        {
            try
            {
                // Creates a new Word instance and a blank document; any COM exception makes the
                // method return false.
                _wordApp = new ApplicationClass();
                object Nothing = System.Reflection.Missing.Value;

                _curDoc = _wordApp.Documents.Add(ref Nothing, ref Nothing, ref Nothing, ref Nothing);
                if( _curDoc == null )
                    _wordApp.Documents.AddOld(ref oMissing, ref oMissing);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 结束文档进程
        /// </summary>
        /// <returns></returns>
        public bool IsKillWordProcess(bool isKill)
        {
            // Matches any process whose lowercase name is "winword" and acts on the first match
            // only. With isKill it kills that process and returns true; without, it returns false.
            // Also true when no such process exists.
            System.Diagnostics.Process[] processList = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process processObject in processList)
            {
                string porcessName = processObject.ProcessName.ToLower();
                if (porcessName == "winword")
                {
                    if (isKill)
                    {
                        processObject.Kill();
                        return true;
                    }
                    else
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 打开Word文档
        /// </summary>
        /// <param name="isVisible"></param>
        /// <returns></returns>
        public bool OpenWord(bool isVisible)
        {
            bool isSuccess = false;
            // An application left by an earlier call is reused, so repeated OpenWord calls share
            // one Word instance and only _curDoc is replaced.
            if (_wordApp == null)
            {
                _wordApp = new ApplicationClass();
            }
            // When this returns false for an empty path, the application has already been created.
            if (string.IsNullOrEmpty(_strFromFilePath))
            {
                return isSuccess;
            }
            object fileName = _strFromFilePath;
            // Errors from Open, such as a missing file, are not caught and reach the caller.
            _curDoc = _wordApp.Documents.Open(ref fileName, ref oMissing, ref oMissing,
                ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                ref oMissing, ref oMissing, ref oMissing);
            // The window is shown or hidden as asked, and it is maximized either way.
            _wordApp.Visible = isVisible;

            //设置窗口显示大小
            _wordApp.WindowState = WdWindowState.wdWindowStateMaximize;

            if( _curDoc != null )
                isSuccess = true;

            return isSuccess;
        }
        /// <summary>
        /// 关闭Word文档
        /// </summary>
        public void CloseWord(bool isSave)
        {
            object isSaveChanges = isSave;

            // Without both an application and a document, nothing is closed or released.
            if (!ValidValue())
                return;
            try
            {
                // isSave is passed as SaveChanges to both Close and Quit. The document is closed
                // and released before Word quits, and COM errors in the sequence are swallowed.
                _curDoc.Close(ref isSaveChanges, ref oMissing, ref oMissing);
                if (System.Runtime.InteropServices.Marshal.IsComObject(_curDoc)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_curDoc);
                _curDoc = null;

                _wordApp.Quit(ref isSaveChanges, ref oMissing, ref oMissing);
                if (System.Runtime.InteropServices.Marshal.IsComObject(_wordApp)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_wordApp);
                _wordApp = null;
            }
            catch
            {
            }
        }
        /// <summary>
        /// 保存在另外一个路径下
        /// </summary>
        public void SaveAs()
        {
            // Needs an open document and a non-empty output path, otherwise it returns without
            // saving. Errors from SaveAs are not caught.
            if (!ValidValue())
                return;
            if (string.IsNullOrEmpty(_strOutFilePath))
                return;
            object fileName = _strOutFilePath;
            _curDoc.SaveAs(ref fileName, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
        }
        #endregion

        #region 插入图片
        /// <summary>
        /// 写入图片
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="fileName"></param>
        public void InsertImage(Table table, int row, int col, string fileName)
        {
            try
            {
                // With LinkToFile false and SaveWithDocument true, the picture is embedded in the
                // document rather than linked to fileName.
                object lonkToFile = false;
                object saveWithDocument = true;

                // The cell range is selected and also passed as the anchor, so the picture goes
                // into that cell; row and col are Word's 1-based positions. Errors, including a
                // null _wordApp, are logged rather than thrown.
                object anchor = table.Cell(row, col).Range;
                table.Cell(row, col).Range.Select();

                _wordApp.Selection.InlineShapes.AddPicture(fileName,
                    ref lonkToFile, ref saveWithDocument, ref anchor);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// 删除指定索引的Word图片
        /// </summary>
        /// <param name="index"></param>
        public void DeleteGraph(int index)
        {
            // Word collections count from 1, so index 1 is the first inline shape. This method
            // makes no ValidValue check.
            InlineShape inlineShape = _curDoc.InlineShapes[index];
            if (inlineShape != null)
            {
                inlineShape.Delete();
            }
        }
        #endregion

        #region 填充Word
        /// <summary>
        /// 填充控件中内容
        /// </summary>
        /// <param name="controlName">控件的名称</param>
        /// <param name="insertContent">需要插入的字符</param>
        public void InsertWhenControl(string controlName, string insertContent)
        {
            if (!ValidValue())
                return;
            // Every inline shape is examined, and each OLE control whose Name equals controlName
            // is filled, not only the first match.
            IEnumerator enumerator = _curDoc.InlineShapes.GetEnumerator();
            if (enumerator != null)
            {
                while (enumerator.MoveNext())
                {
                    InlineShape oInlineShape = enumerator.Current as InlineShape;
                    if (oInlineShape.Type == WdInlineShapeType.wdInlineShapeOLEControlObject)
                    {
                        object obj = oInlineShape.OLEFormat.Object;
                        Type type = obj.GetType();
                        // Name, Text and Caption are read or set by late binding, because the
                        // control's type is known only at run time.
                        string strName = (string)type.InvokeMember("Name", BindingFlags.GetProperty, null, obj, null);//获取控件名称
                        if (strName == controlName)
                        {
                            try
                            {
                                // Text is tried first; if setting it throws, Caption is tried
                                // next, and a failure of both is ignored.
                                type.InvokeMember("Text", BindingFlags.SetProperty, null, obj, new object[] { insertContent });
                            }
                            catch
                            {
                                try
                                {
                                    type.InvokeMember("Caption", BindingFlags.SetProperty, null, obj, new object[] { insertContent });
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 在书签处写入文字；书签不存在时不做任何事。isDeleteBookMark为true时写入后删除书签。
        /// </summary>
        public void InsertWhenBookMark(string bookMarkName, string insertContent, bool isDeleteBookMark)
        {
            InsertAtBookMark(bookMarkName, insertContent, isDeleteBookMark, null);
        }

        /// <summary>
        /// 在书签处写入红色文字。
        /// </summary>
        public void InsertWhenBookMarkRed(string bookMarkName, string insertContent, bool isDeleteBookMark)
        {
            InsertAtBookMark(bookMarkName, insertContent, isDeleteBookMark, WdColor.wdColorRed);
        }

        /// <summary>
        /// Shared by the two public bookmark methods. A null color leaves the range's existing font
        /// color unchanged.
        /// </summary>
        private void InsertAtBookMark(string bookMarkName, string insertContent, bool isDeleteBookMark, WdColor? color)
        {
            // A missing document or a missing bookmark makes the method return silently.
            if (!ValidValue() || !_curDoc.Bookmarks.Exists(bookMarkName))
                return;
            object index = bookMarkName;
            Bookmark bookMark = _curDoc.Bookmarks.get_Item(ref index);
            Range range = bookMark.Range;
            // Setting Text replaces the bookmark's whole range, and null content is written as an
            // empty string.
            range.Text = insertContent ?? string.Empty;
            if (color.HasValue)
            {
                range.Font.Color = color.Value;
            }
            // Once the bookmark is deleted, a later call with the same name finds nothing and does
            // nothing.
            if (isDeleteBookMark)
            {
                bookMark.Delete();
            }
        }
        /// <summary>
        /// 替换文字
        /// </summary>
        /// <param name="orginWord"></param>
        /// <param name="insertContent"></param>
        /// <param name="isAll"></param>
        public bool ReplaceWord(string orginWord, string insertContent, bool isAll)
        {
            if (!ValidValue())
                return false;
            // Both replace modes are boxed up front because Execute takes its Replace argument by
            // ref.
            object replaceType = WdReplace.wdReplaceAll;
            object oneReplace = WdReplace.wdReplaceOne;

            Microsoft.Office.Interop.Word.Find objFind = null;
            // Searches the whole main text of the document, with formatting cleared on both the
            // search and the replacement sides.
            Microsoft.Office.Interop.Word.Range objRange = _curDoc.Content;
            objFind = objRange.Find;

            objFind.ClearFormatting();
            objFind.Text = orginWord;
            objFind.Replacement.ClearFormatting(); 
            objFind.Replacement.Text = insertContent;
            // The Replace value is the eleventh Execute argument. Execute returns true when the
            // text was found, so replacing "{name}" in a document without that text returns false.
            if (isAll)
            {
                return objFind.Execute(ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref replaceType, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
            }
            else
            {
                return objFind.Execute(ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oneReplace, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
            }
        }
        /// <summary>
        /// 填充指定单元格,指定的字体
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="insertContent"></param>
        public void FillCell(Table table, int rowNumber, int colNumber, string insertContent, string fontName, int fontSize)
        {
            if (!ValidValue())
                return;

            // Row and column are 1-based, and positions outside the table make the method return
            // silently.
            if (rowNumber > table.Rows.Count || rowNumber < 1)
                return;

            if (colNumber > table.Columns.Count || colNumber < 1)
                return;

            // Text, font size, font name, horizontal centering and vertical centering are applied
            // in turn to the same cell.
            table.Cell(rowNumber, colNumber).Range.Text = insertContent;
            table.Cell(rowNumber, colNumber).Range.Font.Size = fontSize;
            table.Cell(rowNumber, colNumber).Range.Font.Name = fontName;
            table.Cell(rowNumber, colNumber).Range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
            table.Cell(rowNumber, colNumber).Range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
            //垂直居中
            table.Cell(rowNumber,colNumber).VerticalAlignment=Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
        }
        /// <summary>
        /// 填充指定单元格，默认的字体
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowNumber"></param>
        /// <param name="colNumber"></param>
        /// <param name="insertContent"></param>
        public void FillCell(Table table, int rowNumber, int colNumber, string insertContent)
        {
            if (!ValidValue())
                return;

            if (rowNumber > table.Rows.Count || rowNumber < 1)
                return;

            if (colNumber > table.Columns.Count || colNumber < 1)
                return;

            table.Cell(rowNumber, colNumber).Range.Text = insertContent;
            // This overload fixes the size at 12 and the font at 宋体; otherwise it behaves like the
            // overload above.
            table.Cell(rowNumber, colNumber).Range.Font.Size = 12;
            table.Cell(rowNumber, colNumber).Range.Font.Name = "宋体";
            table.Cell(rowNumber, colNumber).Range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
            //垂直居中
            table.Cell(rowNumber, colNumber).VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
        }
        /// <summary>
        /// 填充指定单元格左对齐
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowNumber"></param>
        /// <param name="colNumber"></param>
        /// <param name="insertContent"></param>
        public void FillCellBefore(Table table, int rowNumber, int colNumber, string insertContent)
        {
            if (!ValidValue())
                return;

            if (rowNumber > table.Rows.Count || rowNumber < 1)
                return;

            if (colNumber > table.Columns.Count || colNumber < 1)
                return;

            // Selecting the cell and calling InsertBefore on the selection puts the text ahead of
            // what the cell already holds instead of replacing it. The font and left alignment
            // then apply to the whole cell.
            table.Cell(rowNumber, colNumber).Range.Select();
            _wordApp.ActiveWindow.Selection.InsertBefore(insertContent);
            table.Cell(rowNumber, colNumber).Range.Font.Size = 12;
            table.Cell(rowNumber, colNumber).Range.Font.Name = "宋体";
            table.Cell(rowNumber, colNumber).Range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
            //垂直居中
            table.Cell(rowNumber, colNumber).VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
        }
        /// <summary>
        /// Same as the default-font FillCell but left-aligned; existing cell text is replaced.
        /// </summary>
        public void FillCellLeft(Table table, int rowNumber, int colNumber, string insertContent)
        {
            if (!ValidValue())
                return;

            if (rowNumber > table.Rows.Count || rowNumber < 1)
                return;

            if (colNumber > table.Columns.Count || colNumber < 1)
                return;

            table.Cell(rowNumber, colNumber).Range.Text = insertContent;
            table.Cell(rowNumber, colNumber).Range.Font.Size = 12;
            table.Cell(rowNumber, colNumber).Range.Font.Name = "宋体";
            table.Cell(rowNumber, colNumber).Range.Paragraphs.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
            //垂直居中
            table.Cell(rowNumber, colNumber).VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
        }
        /// <summary>
        ///  插入指定数量的行
        /// </summary>
        /// <param name="table"></param>
        /// <param name="count"></param>
        public void AddRows(Table table, int count)
        {
            object missTable = System.Type.Missing;
            // Rows are appended at the end of the table because BeforeRow is Missing. A count of
            // zero or less adds no rows, and there is no ValidValue check.
            for (int i = 0; i < count; i++)
            {
                table.Rows.Add(ref missTable);
            }
        }
        /// <summary>
        /// 填充指定单元格
        /// </summary>
        /// <param name="tableIndex">表格索引</param>
        /// <param name="rowNumber">行数</param>
        /// <param name="colNumber">列数</param>
        /// <param name="insertContent"></param>
        public void FillCell(int tableIndex, int rowNumber, int colNumber, string insertContent)
        {
            if (!ValidValue())
                return;
            Tables tables = _curDoc.Tables;
            // tableIndex indexes Word's Tables collection, which counts from 1. An index above the
            // count, or a document without tables, makes the method return silently.
            if (tables == null || tables.Count <= 0 || tableIndex > tables.Count)
                return;
            Table table = tables[tableIndex];
            if (rowNumber > table.Rows.Count || rowNumber < 1)
                return;

            if (colNumber > table.Columns.Count || colNumber < 1)
                return;
            // Only the text is set; font and alignment stay as they are.
            table.Cell(rowNumber, colNumber).Range.Text = insertContent;
        }
        /// <summary>
        ///  替换Word中的内容
        /// </summary>
        /// <param name="tableIndex">表索引，若是第八个表格，则对应值为7</param>
        /// <param name="orginWord">表格单元格原始值</param>
        /// <param name="insertContent">被插入的内容</param>
        /// <param name="isAll">是否全部替换|True:全部替换|False:替换一个</param>
        public void FillCell(int tableIndex , string orginWord, string insertContent, bool isAll)
        {
            if (!ValidValue())
                return;
            object replaceType = WdReplace.wdReplaceAll;
            object oneReplace = WdReplace.wdReplaceOne;
            Tables tables = _curDoc.Tables;
            if (tables == null || tables.Count <= 0 || tableIndex > tables.Count)
                return;

            Table table = tables[tableIndex];
            // The search range is the chosen table, so text outside it is not touched. The Execute
            // result is discarded, so callers cannot tell whether anything was replaced.
            Microsoft.Office.Interop.Word.Range objRange = table.Range;
            Microsoft.Office.Interop.Word.Find objFind = null;
            objFind = objRange.Find;

            objFind.ClearFormatting();
            objFind.Text = orginWord;
            objFind.Replacement.ClearFormatting();
            objFind.Replacement.Text = insertContent;
            if (isAll)
            {
                objFind.Execute(
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref replaceType,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing);
            }
            else
            {
                objFind.Execute(
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oneReplace,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing,
                    ref oMissing);
            }
        }
        #endregion 

        #region Word表格操作
        /// <summary>
        /// 添加表格
        /// </summary>
        /// <param name="range"></param>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        public Table AddTable(Microsoft.Office.Interop.Word.Range range, int rowCount, int colCount)
        {
            if (!ValidValue())
                return null;
            Tables tables = _curDoc.Tables;
            // Row or column counts of zero or less return null before any table is added.
            if (rowCount <= 0 || colCount <= 0)
                return null;
            Table table = null;
            // A null range places the table at the current selection.
            if (range == null)
                table = tables.Add(_wordApp.Selection.Range, rowCount, colCount, ref oMissing, ref oMissing);
            else
                table = tables.Add(range, rowCount, colCount, ref oMissing, ref oMissing);
            // Single-line outer and inner borders are set on every table this method creates.
            table.Borders.OutsideLineStyle = WdLineStyle.wdLineStyleSingle; //设置表格的外侧边框样式
            table.Borders.InsideLineStyle = WdLineStyle.wdLineStyleSingle;  //设置表格的内侧边框样式
            return table;
        }
        /// <summary>
        /// 获得[第一个]表格
        /// </summary>
        /// <returns></returns>
        public Table GetTable()
        {
            if (!ValidValue())
                return null;
            Tables tables = _curDoc.Tables;

            // Returns the first table in the document, or null when the document has no tables or
            // no document is open.
            foreach (Table table in tables)
            {
                if (table != null)
                {
                    return table;
                }
            }
            return null;
        }
        /// <summary>
        /// 合并表格单元格
        /// </summary>
        /// <param name="orginCell"></param>
        /// <param name="afterCell"></param>
        public void MerageCell(Cell orginCell, Cell afterCell)
        {
            orginCell.Merge(afterCell);
        }
        /// <summary>
        /// 合并表格单元格
        /// </summary>
        /// <param name="orginRowNum"></param>
        /// <param name="orginColNum"></param>
        /// <param name="endRowCount"></param>
        /// <param name="endColCount"></param>
        public void MerageCell(Table table, int orginRowNum, int orginColNum, int endRowCount, int endColCount)
        {
            // The two cells give opposite corners of the merged block; for example, (1,1) and
            // (2,3) merge the first two rows across three columns.
            table.Cell(orginRowNum, orginColNum).Merge(table.Cell(endRowCount, endColCount));
        }
        /// <summary>
        /// 拆分表格单元格
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        public void SplitCell(Cell cell, object rowCount, object colCount)
        {
            // rowCount and colCount are objects because Split takes them by ref; the cell becomes
            // rowCount rows by colCount columns.
            cell.Split(ref rowCount, ref colCount);
        }
        /// <summary>
        /// 拆分表格单元格
        /// </summary>
        /// <param name="rowNum"></param>
        /// <param name="colNum"></param>
        /// <param name="rowCount"></param>
        /// <param name="colCount"></param>
        public void SplitCell(Table table, int rowNum, int colNum, object rowCount, object colCount)
        {
            table.Cell(rowNum, colNum).Split(ref rowCount, ref colCount);
        }
        #endregion

        #region 图表操作
        /// <summary>
        /// 插入统计图表
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="index"></param>
        public void AddChart(Dictionary<string, string> dic, int index)
        {

        }
        #endregion

        /// <summary>
        /// 是否有效值
        /// </summary>
        /// <returns></returns>
        private bool ValidValue()
        {
            // Guard used by most editing methods: true only when both the application and the
            // current document are set.
            if (_wordApp == null || _curDoc == null)
            {
                return false;
            }
            return true;
        }
    }
}
