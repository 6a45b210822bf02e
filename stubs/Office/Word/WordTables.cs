// Stand-in for Microsoft Office Word interop (Microsoft.Office.Interop.Word): tables, rows, cells, borders and shading over the model in WordModel.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public class Tables : IEnumerable
    {
        private readonly _Document _doc;
        internal Tables(_Document doc) { _doc = doc; }

        private List<WTable> All()
        {
            var l = new List<WTable>();
            foreach (object b in _doc.M.Blocks) if (b is WTable t) l.Add(t);
            return l;
        }

        public int Count => All().Count;
        public Table this[int Index] => new Table(_doc, All()[Index - 1]);
        public IEnumerator GetEnumerator() { foreach (var t in All()) yield return new Table(_doc, t); }

        /// <summary>
        /// DefaultTableBehavior and AutoFitBehavior are ignored in this stub. In Word they choose
        /// the table's default style and autofit mode.
        /// </summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            WDoc m = _doc.M;
            int start = Range.Start;
            if (Range.End > start && Range.Text.Trim('\r', '\a').Length > 0) m.Replace(start, Range.End, "");
            WSeg s = m.Touched(start, start)[0];
            // Word can add a table inside a table cell (a nested table), but this stub throws
            // instead.
            if (s.Owner != m.Blocks) throw new NotSupportedException("Tables inside table cells are not supported.");
            var t = new WTable();
            for (int r = 0; r < NumRows; r++)
            {
                var row = new WRow();
                for (int c = 0; c < NumColumns; c++)
                {
                    var cell = new WCell();
                    cell.Paras.Add(new WPara { Mark = s.P.Mark.Clone() });
                    row.Cells.Add(cell);
                }
                t.Rows.Add(row);
            }
            int idx = m.Blocks.IndexOf(s.P);
            bool after = start > s.Start && s.Len > 0;
            m.Edit(after ? s.Start + s.Len + 1 : s.Start, () =>
            {
                if (after) idx++;
                m.Blocks.Insert(idx, t);
                if (idx + 1 >= m.Blocks.Count || !(m.Blocks[idx + 1] is WPara)) m.Blocks.Insert(idx + 1, new WPara());
            });
            return new Table(_doc, t);
        }
    }

    public class Table
    {
        internal readonly _Document Doc;
        internal readonly WTable T;
        internal Table(_Document doc, WTable t) { Doc = doc; T = t; }

        public Rows Rows => new Rows(this);
        public Columns Columns => new Columns(T);
        public Borders Borders => new Borders(T);

        public Cell Cell(int Row, int Column)
        {
            // Word reports a missing cell with a COMException carrying this message, while this
            // stub throws ArgumentOutOfRangeException.
            if (Row < 1 || Row > T.Rows.Count || Column < 1 || Column > T.Rows[Row - 1].Cells.Count)
                throw new ArgumentOutOfRangeException(nameof(Row), "The requested member of the collection does not exist.");
            WRow r = T.Rows[Row - 1];
            return new Cell(this, r, r.Cells[Column - 1]);
        }

        public Range Range
        {
            get
            {
                int s = -1, e = 0, pos = 0;
                foreach (object b in Doc.M.Blocks)
                {
                    if (b is WPara p) { pos += p.C.Count + 1; continue; }
                    if (b == T) s = pos;
                    foreach (WRow r in ((WTable)b).Rows)
                    {
                        foreach (WCell c in r.Cells) foreach (WPara cp in c.Paras) pos += cp.C.Count + 1;
                        pos += 1;
                    }
                    if (b == T) { e = pos; break; }
                }
                return new Range(Doc, Math.Max(0, s), e);
            }
        }

        internal Range CellRange(WCell c)
        {
            WSeg[] fl = Doc.M.CellSegs(c);
            if (fl == null) return new Range(Doc, 0, 0, false);
            return new Range(Doc, fl[0].Start, fl[1].Start + fl[1].Len + 1, false);
        }
    }

    public class Columns
    {
        private readonly WTable _t;
        internal Columns(WTable t) { _t = t; }
        public int Count => _t.GridCols;
    }

    public class Borders
    {
        private readonly WTable _t;
        internal Borders(WTable t) { _t = t; }
        public WdLineStyle InsideLineStyle { get => _t.Inside; set => _t.Inside = value; }
        public WdLineStyle OutsideLineStyle { get => _t.Outside; set => _t.Outside = value; }
    }

    public class Shading
    {
        private readonly List<WCell> _cells;
        internal Shading(List<WCell> cells) { _cells = cells; }
        public WdColor BackgroundPatternColor
        {
            // When the cells have different shading, this getter returns the first cell's colour.
            // Word returns wdUndefined in that case.
            get => _cells.Count > 0 ? (WdColor)_cells[0].Shade : WdColor.wdColorAutomatic;
            set { foreach (var c in _cells) c.Shade = (int)value; }
        }
    }

    public class Rows
    {
        private readonly Table _t;
        internal Rows(Table t) { _t = t; }
        public int Count => _t.T.Rows.Count;
        public Row this[int Index] => new Row(_t, _t.T.Rows[Index - 1]);

        public Row Add(ref object BeforeRow)
        {
            List<WRow> rows = _t.T.Rows;
            WRow model = BeforeRow is Row b ? b.R : rows[rows.Count - 1];
            var nr = new WRow();
            foreach (WCell c in model.Cells)
            {
                var nc = new WCell { Span = c.Span, VAlign = c.VAlign, Shade = c.Shade };
                var fp = (WPara)c.Paras[0];
                WPara np = fp.NewLike();
                if (fp.F.Count > 0 && fp.F[0].Picture == null) np.Mark = fp.F[0].Clone();
                nc.Paras.Add(np);
                nr.Cells.Add(nc);
            }
            bool before = BeforeRow is Row;
            _t.Doc.M.Edit(_t.Range.End, () =>
            {
                if (before) rows.Insert(rows.IndexOf(model), nr);
                else rows.Add(nr);
            });
            return new Row(_t, nr);
        }
    }

    public class Row
    {
        private readonly Table _t;
        internal readonly WRow R;
        internal Row(Table t, WRow r) { _t = t; R = r; }
        public Cells Cells => new Cells(_t, R);
    }

    public class Cells
    {
        private readonly Table _t;
        private readonly WRow _r;
        internal Cells(Table t, WRow r) { _t = t; _r = r; }
        public Cell this[int Index] => new Cell(_t, _r, _r.Cells[Index - 1]);
        public Shading Shading => new Shading(_r.Cells);
    }

    public class Cell
    {
        private readonly Table _t;
        private readonly WRow _r;
        internal readonly WCell C;
        internal Cell(Table t, WRow r, WCell c) { _t = t; _r = r; C = c; }

        public Range Range => _t.CellRange(C);
        public WdCellVerticalAlignment VerticalAlignment { get => C.VAlign; set => C.VAlign = value; }
        public void Select() => Range.Select();

        // Word joins the contents of the merged cells: the paragraphs of every non-empty cell, in order.
        private static void Gather(WCell into, List<WCell> from)
        {
            var paras = new List<object>();
            foreach (var c in from)
                if (c.Paras.Exists(p => ((WPara)p).C.Count > 0)) paras.AddRange(c.Paras);
            if (paras.Count == 0) return;
            into.Paras.Clear();
            into.Paras.AddRange(paras);
        }

        public void Merge(Cell MergeTo) => _t.Doc.M.Edit(_t.Range.End, () => DoMerge(MergeTo));

        private void DoMerge(Cell MergeTo)
        {
            List<WRow> rows = _t.T.Rows;
            int r1 = rows.IndexOf(_r), r2 = rows.IndexOf(MergeTo._r);
            int c1 = _r.Cells.IndexOf(C), c2 = MergeTo._r.Cells.IndexOf(MergeTo.C);
            if (r1 > r2) { int x = r1; r1 = r2; r2 = x; }
            if (c1 > c2) { int x = c1; c1 = c2; c2 = x; }
            var tops = new List<WCell>();
            for (int r = r1; r <= r2; r++)
            {
                WRow row = rows[r];
                if (c1 >= row.Cells.Count) continue;
                WCell first = row.Cells[c1];
                var span = new List<WCell> { first };
                for (int k = c1 + 1; k <= c2 && c1 + 1 < row.Cells.Count; k++)
                {
                    WCell next = row.Cells[c1 + 1];
                    first.Span += next.Span;
                    span.Add(next);
                    row.Cells.RemoveAt(c1 + 1);
                }
                Gather(first, span);
                tops.Add(first);
            }
            if (tops.Count > 1)
            {
                WCell top = tops[0];
                Gather(top, tops);
                top.VMerge = 1;
                for (int k = 1; k < tops.Count; k++)
                {
                    tops[k].VMerge = 2;
                    tops[k].Paras.Clear();
                    tops[k].Paras.Add(new WPara());
                }
            }
        }

        public void Split(ref object NumRows, ref object NumColumns)
        {
            // NumRows is ignored here, so a cell is only split into columns. In Word, NumRows also
            // splits the cell into that many rows.
            int n = Arg.Given(NumColumns) ? Convert.ToInt32(NumColumns) : 1;
            _t.Doc.M.Edit(_t.Range.End, () => DoSplit(n));
        }

        private void DoSplit(int n)
        {
            if (n <= 1) return;
            int at = _r.Cells.IndexOf(C);
            int span = Math.Max(1, C.Span / n);
            C.Span = span;
            for (int k = 1; k < n; k++)
            {
                var nc = new WCell { Span = span, VAlign = C.VAlign, Shade = C.Shade };
                nc.Paras.Add(((WPara)C.Paras[0]).NewLike());
                _r.Cells.Insert(at + k, nc);
            }
        }
    }
}
