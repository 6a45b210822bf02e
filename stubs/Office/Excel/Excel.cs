// Stand-in for Microsoft Office Excel interop (Microsoft.Office.Interop.Excel): workbooks, sheets and cells kept in NPOI (.xls via HSSF, .xlsx via XSSF); formatting calls are accepted and ignored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlInsertShiftDirection { xlShiftToRight = -4161, xlShiftDown = -4121 }
    public enum XlDirection { xlUp = -4162, xlToRight = -4161, xlToLeft = -4159, xlDown = -4121 }

    public class _Application
    {
        private readonly Workbooks _workbooks;
        public _Application() { _workbooks = new Workbooks(this); }
        public Workbooks Workbooks => _workbooks;
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        /// <summary>
        /// Always 0 in this stub; Excel gives the handle of its main window.
        /// </summary>
        public int Hwnd => 0;
        /// <summary>
        /// Drops every open workbook without writing it to disk, whatever DisplayAlerts holds;
        /// Excel asks about unsaved changes when alerts are on.
        /// </summary>
        public void Quit() { _workbooks.Close(); }
        internal Worksheet ActiveWorksheet
        {
            get
            {
                if (_workbooks.Count == 0) throw new InvalidOperationException("No workbook is open.");
                return _workbooks.Last.ActiveWorksheet;
            }
        }
        public Range Cells => ActiveWorksheet.Cells;
        public Range Rows => ActiveWorksheet.Rows;
        public Range get_Range(object Cell1, object Cell2) => ActiveWorksheet.get_Range(Cell1, Cell2);
    }

    public class Application : _Application { }
    public class ApplicationClass : Application { }

    public class Workbooks
    {
        private readonly _Application _app;
        private readonly List<Workbook> _list = new List<Workbook>();
        internal Workbooks(_Application app) { _app = app; }
        public int Count => _list.Count;
        internal Workbook Last => _list[_list.Count - 1];

        /// <summary>
        /// Only Filename is used; Password, ReadOnly and every other argument are ignored here,
        /// unlike Excel.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var wb = new Workbook(_app, Filename);
            _list.Add(wb);
            return wb;
        }

        public Workbook _Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null)
            => Open(Filename);

        public void Close() { _list.Clear(); }
        internal void Remove(Workbook wb) { _list.Remove(wb); }
    }

    public class _Workbook
    {
        private readonly _Application _app;
        internal IWorkbook Book;
        private readonly Dictionary<ISheet, Worksheet> _sheets = new Dictionary<ISheet, Worksheet>();

        internal _Workbook(_Application app, string path)
        {
            _app = app;
            FullName = System.IO.Path.GetFullPath(path);
            using (var ms = new MemoryStream(File.ReadAllBytes(FullName)))
                Book = WorkbookFactory.Create(ms);
        }

        public string FullName { get; }
        public Sheets Worksheets => new Sheets(this);
        public Sheets Sheets => new Sheets(this);
        internal Worksheet ActiveWorksheet => Wrap(Book.GetSheetAt(Math.Max(0, Book.ActiveSheetIndex)));

        internal Worksheet Wrap(ISheet s)
        {
            if (!_sheets.TryGetValue(s, out var w)) _sheets[s] = w = new Worksheet(this, s);
            return w;
        }

        public void Save() { Write(FullName); }
        public void SaveCopyAs(object Filename) { Write(Convert.ToString(Filename)); }

        /// <summary>
        /// A SaveChanges that is omitted or Missing closes without saving in this stub, where Excel
        /// would ask the user about unsaved changes when alerts are on.
        /// </summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (IsGiven(SaveChanges) && Convert.ToBoolean(SaveChanges))
                Write(IsGiven(Filename) ? Convert.ToString(Filename) : FullName);
            _app.Workbooks.Remove(this as Workbook);
        }

        private void Write(string path)
        {
            var ms = new MemoryStream();
            Book.Write(ms, true);
            File.WriteAllBytes(path, ms.ToArray());
        }

        internal static bool IsGiven(object o) => o != null && !(o is Missing);
    }

    public class Workbook : _Workbook
    {
        internal Workbook(_Application app, string path) : base(app, path) { }
    }

    public class Sheets
    {
        private readonly _Workbook _wb;
        internal Sheets(_Workbook wb) { _wb = wb; }
        public int Count => _wb.Book.NumberOfSheets;

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public object this[object Index] => get_Item(Index);

        public object get_Item(object Index)
        {
            if (Index is string name)
            {
                var s = _wb.Book.GetSheet(name);
                if (s == null) throw new ArgumentException("No sheet named " + name);
                return _wb.Wrap(s);
            }
            return _wb.Wrap(_wb.Book.GetSheetAt(Convert.ToInt32(Index) - 1));
        }

        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            int howMany = _Workbook.IsGiven(Count) ? Math.Max(1, Convert.ToInt32(Count)) : 1;
            ISheet s = null;
            for (int k = 0; k < howMany; k++)
            {
                int n = this.Count + 1;
                string name = "Sheet" + n;
                while (_wb.Book.GetSheet(name) != null) name = "Sheet" + (++n);
                int pos = _Workbook.IsGiven(After) ? PosOf(After) + 1 : _Workbook.IsGiven(Before) ? PosOf(Before) : Math.Max(0, _wb.Book.ActiveSheetIndex);
                s = _wb.Book.CreateSheet(name);
                _wb.Book.SetSheetOrder(name, Math.Min(pos, this.Count - 1));
                _wb.Book.SetActiveSheet(_wb.Book.GetSheetIndex(s));
            }
            return _wb.Wrap(s);
        }

        private int PosOf(object sheet)
        {
            if (sheet is _Worksheet w) return _wb.Book.GetSheetIndex(w.Sheet);
            return Convert.ToInt32(sheet) - 1;
        }
    }

    public class _Worksheet
    {
        internal readonly _Workbook Parent;
        internal readonly ISheet Sheet;
        internal _Worksheet(_Workbook wb, ISheet sheet) { Parent = wb; Sheet = sheet; }

        internal int MaxRows => Sheet.Workbook.SpreadsheetVersion.MaxRows;
        internal int MaxCols => Sheet.Workbook.SpreadsheetVersion.MaxColumns;

        public string Name
        {
            get => Sheet.SheetName;
            set
            {
                // An empty name is silently ignored here, while Excel raises an error for it.
                if (string.IsNullOrEmpty(value)) return;
                Sheet.Workbook.SetSheetName(Sheet.Workbook.GetSheetIndex(Sheet), value);
            }
        }

        public Range Cells => new Range(this, 1, 1, MaxRows, MaxCols, RangeKind.Cells);
        public Range Rows => new Range(this, 1, 1, MaxRows, MaxCols, RangeKind.Rows);
        public Range Columns => new Range(this, 1, 1, MaxRows, MaxCols, RangeKind.Columns);

        // UsedRange and the formula evaluator are kept until a cell changes (callers ask for UsedRange in loop conditions).
        private Range _used;
        private IFormulaEvaluator _eval;
        private readonly DataFormatter _fmt = new DataFormatter();
        private void Changed() { _used = null; _eval = null; }

        public Range UsedRange => _used ?? (_used = FindUsed());

        private Range FindUsed()
        {
            int r1 = int.MaxValue, r2 = 0, c1 = int.MaxValue, c2 = 0;
            for (int i = Sheet.FirstRowNum; i <= Sheet.LastRowNum; i++)
            {
                IRow row = Sheet.GetRow(i);
                if (row == null || row.FirstCellNum < 0) continue;
                for (int j = row.FirstCellNum; j < row.LastCellNum; j++)
                {
                    ICell c = row.GetCell(j);
                    if (c == null || c.CellType == CellType.Blank) continue;
                    r1 = Math.Min(r1, i + 1); r2 = Math.Max(r2, i + 1);
                    c1 = Math.Min(c1, j + 1); c2 = Math.Max(c2, j + 1);
                }
            }
            if (r2 == 0) return new Range(this, 1, 1, 1, 1, RangeKind.Cells);
            return new Range(this, r1, c1, r2, c2, RangeKind.Cells);
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            Range a = ToRange(Cell1);
            Range b = _Workbook.IsGiven(Cell2) ? ToRange(Cell2) : a;
            return new Range(this, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2), RangeKind.Cells);
        }

        private Range ToRange(object o)
        {
            if (o is Range r) return r;
            string s = Convert.ToString(o).Replace("$", "");
            string[] parts = s.Split(':');
            var a = new CellReference(parts[0]);
            var b = parts.Length > 1 ? new CellReference(parts[1]) : a;
            return new Range(this, a.Row + 1, a.Col + 1, b.Row + 1, b.Col + 1, RangeKind.Cells);
        }

        internal ICell GetCell(int r, int c, bool create)
        {
            IRow row = Sheet.GetRow(r - 1);
            if (row == null) { if (!create) return null; row = Sheet.CreateRow(r - 1); }
            ICell cell = row.GetCell(c - 1);
            if (cell == null && create) cell = row.CreateCell(c - 1);
            return cell;
        }

        internal object GetValue(int r, int c, bool dates)
        {
            ICell cell = GetCell(r, c, false);
            if (cell == null) return null;
            CellType t = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (t)
            {
                case CellType.Numeric:
                    if (dates && DateUtil.IsCellDateFormatted(cell)) return cell.DateCellValue;
                    return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                // Gives NPOI's error code as an int, not the error value that Excel's Value2
                // returns for an error cell.
                case CellType.Error: return (int)cell.ErrorCellValue;
                default: return null;
            }
        }

        internal void SetValue(int r, int c, object v)
        {
            if (v is Range rv) v = rv.Value2;
            Changed();
            if (v == null || v is Missing || v is DBNull)
            {
                ICell old = GetCell(r, c, false);
                if (old != null) old.SetBlank();
                return;
            }
            ICell cell = GetCell(r, c, true);
            switch (v)
            {
                case bool b: cell.SetCellValue(b); break;
                case DateTime d: cell.SetCellValue(d); break;
                case string s:
                    if (s.Length > 1 && s[0] == '=')
                    {
                        try { cell.SetCellFormula(s.Substring(1)); break; } catch { }
                    }
                    cell.SetCellValue(s);
                    break;
                default:
                    if (v is IConvertible && !(v is char)) { try { cell.SetCellValue(Convert.ToDouble(v)); break; } catch { } }
                    cell.SetCellValue(Convert.ToString(v));
                    break;
            }
        }

        internal string GetText(int r, int c)
        {
            ICell cell = GetCell(r, c, false);
            if (cell == null) return "";
            try
            {
                if (_eval == null) _eval = Sheet.Workbook.GetCreationHelper().CreateFormulaEvaluator();
                return _fmt.FormatCellValue(cell, _eval);
            }
            catch { return Convert.ToString(GetValue(r, c, false)); }
        }

        internal void InsertRows(int at, int n)
        {
            Changed();
            if (at - 1 <= Sheet.LastRowNum) Sheet.ShiftRows(at - 1, Sheet.LastRowNum, n, true, false);
        }

        internal void DeleteRows(int r1, int r2)
        {
            Changed();
            int n = r2 - r1 + 1;
            for (int i = r1; i <= r2; i++) { IRow row = Sheet.GetRow(i - 1); if (row != null) Sheet.RemoveRow(row); }
            if (r2 <= Sheet.LastRowNum) Sheet.ShiftRows(r2, Sheet.LastRowNum, -n, true, false);
        }

        /// <summary>
        /// Moves values only, so formulas come back as their cached results and formats stay where
        /// they were; Excel keeps formulas, adjusting their references, and moves formats with the
        /// cells.
        /// </summary>
        internal void ShiftColumns(int from, int n)
        {
            for (int i = Sheet.FirstRowNum; i <= Sheet.LastRowNum; i++)
            {
                IRow row = Sheet.GetRow(i);
                if (row == null || row.LastCellNum < 0) continue;
                int last = row.LastCellNum;
                if (n > 0)
                    for (int c = last; c >= from; c--) SetValue(i + 1, c + n, GetValue(i + 1, c, true));
                else
                    for (int c = from; c <= last - n; c++) SetValue(i + 1, c + n, GetValue(i + 1, c, true));
                if (n > 0) for (int c = from; c < from + n; c++) SetValue(i + 1, c, null);
            }
        }
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(_Workbook wb, ISheet sheet) : base(wb, sheet) { }
    }

    internal enum RangeKind { Cells, Rows, Columns }

    /// <summary>
    /// Values set on this Font are only stored and never reach the cells, unlike Excel, which
    /// formats the range.
    /// </summary>
    public class Font
    {
        public object Name { get; set; }
        public object Size { get; set; }
        public object Bold { get; set; }
        public object Italic { get; set; }
        public object Strikethrough { get; set; }
        public object Underline { get; set; }
    }

    public class Range
    {
        private readonly _Worksheet _ws;
        internal readonly int R1, C1, R2, C2;
        private readonly RangeKind _kind;
        private Font _font;

        internal Range(_Worksheet ws, int r1, int c1, int r2, int c2, RangeKind kind)
        {
            _ws = ws; R1 = r1; C1 = c1; R2 = r2; C2 = c2; _kind = kind;
        }

        public int Row => R1;
        public int Column => C1;
        public int Count => _kind == RangeKind.Rows ? R2 - R1 + 1 : _kind == RangeKind.Columns ? C2 - C1 + 1 : (R2 - R1 + 1) * (C2 - C1 + 1);
        public Range Cells => new Range(_ws, R1, C1, R2, C2, RangeKind.Cells);
        public Range Rows => new Range(_ws, R1, C1, R2, C2, RangeKind.Rows);
        public Range Columns => new Range(_ws, R1, C1, R2, C2, RangeKind.Columns);
        public Range EntireRow => new Range(_ws, R1, 1, R2, _ws.MaxCols, RangeKind.Rows);
        public Range EntireColumn => new Range(_ws, 1, C1, _ws.MaxRows, C2, RangeKind.Columns);
        public Font Font => _font ?? (_font = new Font());

        [System.Runtime.CompilerServices.IndexerName("_Default")]
        public object this[object RowIndex, object ColumnIndex = null]
        {
            get => get_Item(RowIndex, ColumnIndex);
            set => ((Range)get_Item(RowIndex, ColumnIndex)).Value2 = value;
        }

        public object get_Item(object RowIndex, object ColumnIndex = null)
        {
            bool hasCol = _Workbook.IsGiven(ColumnIndex);
            if (_kind == RangeKind.Rows && !hasCol)
            {
                ParseSpan(RowIndex, out int a, out int b);
                return new Range(_ws, R1 + a - 1, C1, R1 + b - 1, C2, RangeKind.Rows);
            }
            if (_kind == RangeKind.Columns && !hasCol)
            {
                int a, b;
                if (RowIndex is string s && !int.TryParse(s, out _))
                {
                    string[] p = s.Split(':');
                    a = CellReference.ConvertColStringToIndex(p[0]) + 1;
                    b = p.Length > 1 ? CellReference.ConvertColStringToIndex(p[1]) + 1 : a;
                }
                else ParseSpan(RowIndex, out a, out b);
                return new Range(_ws, R1, C1 + a - 1, R2, C1 + b - 1, RangeKind.Columns);
            }
            int r, c;
            if (hasCol)
            {
                r = Convert.ToInt32(RowIndex);
                c = ColumnIndex is string cs && !int.TryParse(cs, out _) ? CellReference.ConvertColStringToIndex(cs) + 1 : Convert.ToInt32(ColumnIndex);
            }
            else
            {
                int i = Convert.ToInt32(RowIndex) - 1, w = C2 - C1 + 1;
                r = i / w + 1; c = i % w + 1;
            }
            return new Range(_ws, R1 + r - 1, C1 + c - 1, R1 + r - 1, C1 + c - 1, RangeKind.Cells);
        }

        private static void ParseSpan(object o, out int a, out int b)
        {
            if (o is string s)
            {
                string[] p = s.Split(':');
                a = int.Parse(p[0].Trim()); b = p.Length > 1 ? int.Parse(p[1].Trim()) : a;
            }
            else a = b = Convert.ToInt32(o);
        }

        public object Value2
        {
            get => GetValues(false);
            set => SetValues(value);
        }

        /// <summary>
        /// The getter returns cell values, not formulas, and the setter hands formula strings to
        /// NPOI's A1-style parser, so R1C1 references are not read as Excel reads them, and a
        /// string NPOI cannot parse is stored as text.
        /// </summary>
        public object FormulaR1C1
        {
            get => GetValues(false);
            set => SetValues(value);
        }

        public object Text
        {
            get => R1 == R2 && C1 == C2 ? _ws.GetText(R1, C1) : (IsUniform() ? _ws.GetText(R1, C1) : "");
        }

        private bool IsUniform()
        {
            string t = _ws.GetText(R1, C1);
            foreach (var p in Each()) if (_ws.GetText(p.Key, p.Value) != t) return false;
            return true;
        }

        private IEnumerable<KeyValuePair<int, int>> Each()
        {
            int r2 = Math.Min(R2, _ws.Sheet.LastRowNum + 1);
            for (int r = R1; r <= r2; r++)
            {
                IRow row = _ws.Sheet.GetRow(r - 1);
                int c2 = Math.Min(C2, row == null ? 0 : row.LastCellNum);
                for (int c = C1; c <= c2; c++) yield return new KeyValuePair<int, int>(r, c);
            }
        }

        private object GetValues(bool dates)
        {
            if (R1 == R2 && C1 == C2) return _ws.GetValue(R1, C1, dates);
            int rows = R2 - R1 + 1, cols = C2 - C1 + 1;
            var arr = Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
            foreach (var p in Each()) arr.SetValue(_ws.GetValue(p.Key, p.Value, dates), p.Key - R1 + 1, p.Value - C1 + 1);
            return arr;
        }

        private void SetValues(object value)
        {
            if (value is Array a && a.Rank == 2)
            {
                int lr = a.GetLowerBound(0), lc = a.GetLowerBound(1);
                for (int r = R1; r <= R2; r++)
                    for (int c = C1; c <= C2; c++)
                    {
                        int i = lr + r - R1, j = lc + c - C1;
                        _ws.SetValue(r, c, i <= a.GetUpperBound(0) && j <= a.GetUpperBound(1) ? a.GetValue(i, j) : null);
                    }
                return;
            }
            if (value is Array a1 && a1.Rank == 1)
            {
                for (int c = C1; c <= C2; c++)
                    _ws.SetValue(R1, c, c - C1 < a1.Length ? a1.GetValue(a1.GetLowerBound(0) + c - C1) : null);
                return;
            }
            // A single value fills at most 65536 rows and 256 columns of the range in this stub,
            // while Excel fills the whole range.
            int rmax = Math.Min(R2, R1 + 65535), cmax = Math.Min(C2, C1 + 255);
            for (int r = R1; r <= rmax; r++)
                for (int c = C1; c <= cmax; c++) _ws.SetValue(r, c, value);
        }

        /// <summary>
        /// Select, Copy and AutoFit do nothing here and return true; Excel selects the range,
        /// copies it to Destination or the clipboard, and resizes the columns.
        /// </summary>
        public object Select() => true;
        public object Copy(object Destination = null) => true;
        public object AutoFit() => true;

        public object Insert(object Shift = null, object CopyOrigin = null)
        {
            bool down = _kind == RangeKind.Rows || (C1 == 1 && C2 == _ws.MaxCols)
                || (_Workbook.IsGiven(Shift) && Convert.ToInt32(Shift) == (int)XlInsertShiftDirection.xlShiftDown && !(R1 == 1 && R2 == _ws.MaxRows));
            if (_kind == RangeKind.Columns || (R1 == 1 && R2 == _ws.MaxRows)) down = false;
            if (down) _ws.InsertRows(R1, R2 - R1 + 1);
            else _ws.ShiftColumns(C1, C2 - C1 + 1);
            return true;
        }

        /// <summary>
        /// A range that is neither whole rows nor whole columns is only cleared here and Shift is
        /// ignored, whereas Excel shifts the remaining cells up or left.
        /// </summary>
        public object Delete(object Shift = null)
        {
            if (_kind == RangeKind.Columns || (R1 == 1 && R2 == _ws.MaxRows))
                _ws.ShiftColumns(C2 + 1, -(C2 - C1 + 1));
            else if (_kind == RangeKind.Rows || (C1 == 1 && C2 == _ws.MaxCols))
                _ws.DeleteRows(R1, R2);
            else
                foreach (var p in Each()) _ws.SetValue(p.Key, p.Value, null);
            return true;
        }
    }
}
