// Stand-in for Microsoft Office Word interop (Microsoft.Office.Interop.Word): the in-memory document (paragraphs, tables, bookmarks, pictures) and its .docx reading and writing through NPOI XWPF.
//
// Files: every document is read and written as .docx (OOXML) content, whatever its name says (a
// report named *.doc holds docx content). Templates (Template\*ErrorTemplate.doc, ErrorTemplate.doc,
// the evaluation report template) must therefore be docx files.
// Bookmarks: real Word bookmarks of the docx, i.e. in a paragraph
//   <w:bookmarkStart w:id="1" w:name="项目名称"/> [optional runs] <w:bookmarkEnd w:id="1"/>
// (NPOI: paragraph.GetCTP().AddNewBookmarkStart() with name and id, then AddNewBookmarkEnd() with
// the same id). Start and end must lie in the same paragraph (body or table cell); the text between
// them is the bookmark's range, empty for a point bookmark.
// On save the body is written afresh from the model into the opened package, so styles, headers,
// footers and page settings of a template are kept; the first table of a template is tables[1].
// Kept from a template's body: paragraphs (text, bold, size, font, colour, alignment, pictures,
// hyperlink and simple-field text) and tables (cells, gridSpan, vMerge); other body content
// (content controls, shapes, fields' codes) is dropped on save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.XWPF.UserModel;

namespace Microsoft.Office.Interop.Word
{
    internal class WFmt
    {
        public string Name;
        public float Size;
        public int Bold;
        public int Color = (int)WdColor.wdColorAutomatic;
        public byte[] Picture;
        public string PictureName;

        public WFmt Clone() => (WFmt)MemberwiseClone();
        public bool Same(WFmt o) => o != null && Name == o.Name && Size == o.Size && Bold == o.Bold
            && Color == o.Color && Picture == null && o.Picture == null;
    }

    internal class WPara
    {
        public const char PictureChar = '\u0001';
        public readonly List<char> C = new List<char>();
        public readonly List<WFmt> F = new List<WFmt>();
        public WdParagraphAlignment Align = WdParagraphAlignment.wdAlignParagraphLeft;
        public WFmt Mark = new WFmt();
        public string Text => new string(C.ToArray());

        public WPara NewLike() => new WPara { Align = Align, Mark = Mark.Clone() };
    }

    internal class WCell
    {
        public readonly List<object> Paras = new List<object>();
        public int Span = 1;
        public int VMerge; // 0 none, 1 restart, 2 continue
        public WdCellVerticalAlignment VAlign = WdCellVerticalAlignment.wdCellAlignVerticalTop;
        public int Shade = (int)WdColor.wdColorAutomatic;
    }

    internal class WRow { public readonly List<WCell> Cells = new List<WCell>(); }

    internal class WTable
    {
        public readonly List<WRow> Rows = new List<WRow>();
        public WdLineStyle Inside = WdLineStyle.wdLineStyleSingle, Outside = WdLineStyle.wdLineStyleSingle;
        public int GridCols
        {
            get { int n = 1; foreach (var r in Rows) { int s = 0; foreach (var c in r.Cells) s += c.Span; n = Math.Max(n, s); } return n; }
        }
    }

    internal class WBookmark { public WPara P; public int S, E; }

    // One paragraph in document order with its first character position. Owner is the list that
    // holds it: the body's block list or a cell's paragraph list.
    internal class WSeg
    {
        public WPara P;
        public int Start;
        public List<object> Owner;
        public WCell Cell;
        public int Len => P.C.Count;
        public bool LastInOwner => Owner[Owner.Count - 1] == P || !(Owner[Owner.IndexOf(P) + 1] is WPara);
    }

    internal class WDoc
    {
        public readonly List<object> Blocks = new List<object>();
        public readonly Dictionary<string, WBookmark> Bookmarks = new Dictionary<string, WBookmark>();
        public XWPFDocument Source;
        public bool Landscape;
        // Ranges handed out, moved along when text before them changes (as Word does).
        private readonly List<WeakReference<Range>> _live = new List<WeakReference<Range>>();
        private int _liveLimit = 512;

        public void Track(Range r)
        {
            if (_live.Count >= _liveLimit)
            {
                _live.RemoveAll(w => !w.TryGetTarget(out _));
                _liveLimit = Math.Max(512, _live.Count * 2);
            }
            _live.Add(new WeakReference<Range>(r));
        }

        // Positions at or after oldEnd move by the change in length; positions inside [start, oldEnd) go to start.
        private void Shift(int start, int oldEnd, int newLen)
        {
            int delta = newLen - (oldEnd - start);
            foreach (var w in _live)
            {
                if (!w.TryGetTarget(out Range r)) continue;
                int a = Map(r.Start, start, oldEnd, delta), b = Map(r.End, start, oldEnd, delta);
                r.Start = a; r.End = Math.Max(a, b);
            }
        }

        private static int Map(int x, int start, int oldEnd, int delta) => x <= start ? x : x >= oldEnd ? x + delta : start;

        // Runs a structural change (tables, rows, merges) and moves the ranges that lie at or after 'at'.
        public void Edit(int at, Action change)
        {
            Layout(out int before);
            change();
            _segs = null; _byPara = null; _byCell = null;
            Layout(out int after);
            if (after != before) Shift(at, at, after - before);
        }

        public WDoc() { Blocks.Add(new WPara()); }

        private List<WSeg> _segs;
        private int _end;

        // The paragraph list is kept until the text or the structure changes (Replace, Edit).
        public List<WSeg> Layout(out int end)
        {
            if (_segs != null) { end = _end; return _segs; }
            var list = new List<WSeg>();
            int pos = 0;
            foreach (object b in Blocks)
            {
                if (b is WPara p) { list.Add(new WSeg { P = p, Start = pos, Owner = Blocks }); pos += p.C.Count + 1; continue; }
                foreach (WRow r in ((WTable)b).Rows)
                {
                    foreach (WCell c in r.Cells)
                        foreach (WPara cp in c.Paras) { list.Add(new WSeg { P = cp, Start = pos, Owner = c.Paras, Cell = c }); pos += cp.C.Count + 1; }
                    pos += 1;
                }
            }
            _end = end = pos;
            return _segs = list;
        }

        public List<WSeg> Layout() => Layout(out _);

        // Index of the first paragraph that ends (mark included) after pos, less one; segments are in position order.
        private int From(int pos)
        {
            var segs = Layout();
            int lo = 0, hi = segs.Count;
            while (lo < hi) { int mid = (lo + hi) / 2; if (segs[mid].Start + segs[mid].Len + 1 <= pos) lo = mid + 1; else hi = mid; }
            return Math.Max(0, lo - 1);
        }

        private Dictionary<WPara, WSeg> _byPara;
        private Dictionary<WCell, WSeg[]> _byCell;

        public WSeg SegOf(WPara p)
        {
            if (_byPara == null) { _byPara = new Dictionary<WPara, WSeg>(); foreach (var s in Layout()) _byPara[s.P] = s; }
            return _byPara.TryGetValue(p, out WSeg r) ? r : null;
        }

        // First and last paragraph of a cell.
        public WSeg[] CellSegs(WCell c)
        {
            if (_byCell == null)
            {
                _byCell = new Dictionary<WCell, WSeg[]>();
                foreach (var s in Layout())
                    if (s.Cell != null) { if (_byCell.TryGetValue(s.Cell, out var fl)) fl[1] = s; else _byCell[s.Cell] = new[] { s, s }; }
            }
            return _byCell.TryGetValue(c, out WSeg[] r) ? r : null;
        }

        // Paragraph segments touched by [start, end); an empty range gives the paragraph holding start.
        public List<WSeg> Touched(int start, int end)
        {
            var res = new List<WSeg>();
            var segs = Layout();
            for (int k = From(start); k < segs.Count && segs[k].Start <= end; k++)
            {
                WSeg s = segs[k];
                int sEnd = s.Start + s.Len + 1;
                if (start == end ? (start >= s.Start && start < sEnd) : (s.Start < end && sEnd > start)) res.Add(s);
            }
            if (res.Count == 0 && segs.Count > 0) res.Add(segs[segs.Count - 1]);
            return res;
        }

        public string GetText(int start, int end)
        {
            var sb = new StringBuilder();
            int pos = 0;
            foreach (object b in Blocks)
            {
                if (b is WPara p) { Append(sb, p, pos, start, end, "\r"); pos += p.C.Count + 1; continue; }
                foreach (WRow r in ((WTable)b).Rows)
                {
                    foreach (WCell c in r.Cells)
                        for (int i = 0; i < c.Paras.Count; i++)
                        {
                            var cp = (WPara)c.Paras[i];
                            Append(sb, cp, pos, start, end, i == c.Paras.Count - 1 ? "\r\a" : "\r");
                            pos += cp.C.Count + 1;
                        }
                    if (pos >= start && pos < end) sb.Append("\r\a");
                    pos += 1;
                }
            }
            return sb.ToString();
        }

        private static void Append(StringBuilder sb, WPara p, int pos, int start, int end, string mark)
        {
            for (int i = 0; i < p.C.Count; i++) if (pos + i >= start && pos + i < end) sb.Append(p.C[i]);
            int m = pos + p.C.Count;
            if (m >= start && m < end) sb.Append(mark);
        }

        // Replaces the characters of [start, end) by text (CR, LF or CRLF make paragraph breaks) and
        // returns the end of the inserted text. The last paragraph mark of a cell or of the body is kept.
        public int Replace(int start, int end, string text)
        {
            text = (text ?? "").Replace("\r\a", "").Replace("\a", "").Replace("\r\n", "\r").Replace('\n', '\r');
            var segs = Layout();
            int i = segs.FindIndex(From(start), s => start >= s.Start && start <= s.Start + s.Len);
            if (i < 0) i = segs.Count - 1;
            WSeg a = segs[i];
            int offA = Math.Min(start - a.Start, a.Len);
            int j = i, offB = offA;
            for (int k = i; k < segs.Count && segs[k].Owner == a.Owner; k++)
            {
                WSeg s = segs[k];
                if (k > i && s.Start > end) break;
                j = k;
                offB = Math.Max(0, Math.Min(end - s.Start, s.Len));
                if (end <= s.Start + s.Len) break;
                if (s.LastInOwner) { offB = s.Len; break; }
                if (end == s.Start + s.Len + 1 && k + 1 < segs.Count && segs[k + 1].Owner == a.Owner) { j = k + 1; offB = 0; break; }
            }
            if (j == i && offB < offA) offB = offA;
            int oldEnd = segs[j].Start + offB;
            WPara pa = a.P, pb = segs[j].P;
            WFmt fmt = offA < pa.C.Count ? pa.F[offA] : offA > 0 ? pa.F[offA - 1] : pa.Mark;
            if (fmt.Picture != null) fmt = pa.Mark;
            var tailC = pb.C.GetRange(offB, pb.C.Count - offB);
            var tailF = pb.F.GetRange(offB, pb.F.Count - offB);
            WdParagraphAlignment tailAlign = pb.Align;
            WFmt tailMark = pb.Mark;
            // Drop the paragraphs after the first one up to the last touched one.
            List<object> owner = a.Owner;
            int ia = owner.IndexOf(pa);
            var removed = owner.GetRange(ia + 1, owner.IndexOf(pb) - ia);
            if (j > i) owner.RemoveRange(ia + 1, removed.Count);
            pa.C.RemoveRange(offA, pa.C.Count - offA);
            pa.F.RemoveRange(offA, pa.F.Count - offA);
            string[] pieces = text.Split('\r');
            WPara cur = pa;
            int insert = ia;
            for (int k = 0; k < pieces.Length; k++)
            {
                if (k > 0)
                {
                    cur = new WPara { Align = pa.Align, Mark = fmt.Clone() };
                    owner.Insert(++insert, cur);
                }
                foreach (char ch in pieces[k]) { cur.C.Add(ch); cur.F.Add(fmt); }
            }
            if (pieces.Length > 1) { cur.Align = tailAlign; cur.Mark = tailMark; }
            cur.C.AddRange(tailC);
            cur.F.AddRange(tailF);
            int curBase = cur.C.Count - tailC.Count;
            // Bookmarks survive a replacement. When the new text has no paragraph break and a
            // bookmark's range is exactly [start, end), its start stays and its end moves to the
            // end of the inserted text, so the bookmark spans the new text. Word instead deletes a
            // bookmark whose whole range is replaced through Range.Text.
            foreach (var bm in Bookmarks.Values)
            {
                WPara p0 = bm.P;
                Move(ref bm.P, ref bm.S, p0, pa, pb, offA, offB, cur, curBase, removed);
                WPara p1 = p0;
                Move(ref p1, ref bm.E, p0, pa, pb, offA, offB, cur, curBase, removed);
                if (p1 != bm.P) bm.E = bm.S;
            }
            if (j == i && pieces.Length == 1 && _segs != null)
            {
                // Same paragraphs, only one got longer or shorter: move the later starts.
                int delta = text.Length - (oldEnd - start);
                for (int k = i + 1; k < segs.Count; k++) segs[k].Start += delta;
                _end += delta;
            }
            else { _segs = null; _byPara = null; _byCell = null; }
            Shift(start, oldEnd, text.Length);
            return start + text.Length;
        }

        private static void Move(ref WPara p, ref int off, WPara old, WPara pa, WPara pb, int offA, int offB, WPara cur, int curBase, List<object> removed)
        {
            if (old == pa && off <= offA && !(pa == pb && offB > offA && off >= offB)) return;
            if (old == pb && off >= offB) { p = cur; off = off - offB + curBase; return; }
            if (old == pa || removed.Contains(old)) { p = cur; off = curBase; }
        }

        public void Format(int start, int end, Action<WFmt> change)
        {
            var done = new Dictionary<WFmt, WFmt>();
            Func<WFmt, WFmt> map = f => { if (!done.TryGetValue(f, out var g)) { g = f.Clone(); change(g); done[f] = g; } return g; };
            var segs = Layout();
            for (int k = From(start); k < segs.Count && segs[k].Start <= end; k++)
            {
                WSeg s = segs[k];
                int m = s.Start + s.Len;
                if (m < start) continue;
                for (int i = Math.Max(0, start - s.Start), last = Math.Min(s.Len, end - s.Start); i < last; i++) s.P.F[i] = map(s.P.F[i]);
                if ((m >= start && m < end) || (start == end && start >= s.Start && start <= m)) s.P.Mark = map(s.P.Mark);
            }
        }

        public WFmt FormatAt(int start)
        {
            var segs = Layout();
            for (int k = From(start); k < segs.Count && segs[k].Start <= start; k++)
            {
                WSeg s = segs[k];
                if (start >= s.Start && start <= s.Start + s.Len) return start - s.Start < s.Len ? s.P.F[start - s.Start] : s.P.Mark;
            }
            return new WFmt();
        }

        // ---------- docx reading ----------
        public static WDoc Load(string path)
        {
            var d = new WDoc();
            d.Blocks.Clear();
            using (var ms = new MemoryStream(File.ReadAllBytes(path)))
                d.Source = new XWPFDocument(ms);
            foreach (IBodyElement e in d.Source.BodyElements)
            {
                if (e is XWPFParagraph xp) d.Blocks.Add(d.ReadPara(xp));
                else if (e is XWPFTable xt) d.Blocks.Add(d.ReadTable(xt));
            }
            if (d.Blocks.Count == 0 || !(d.Blocks[d.Blocks.Count - 1] is WPara)) d.Blocks.Add(new WPara());
            var sz = d.Source.Document.body.sectPr?.pgSz;
            d.Landscape = sz != null && sz.orientSpecified && sz.orient == ST_PageOrientation.landscape;
            return d;
        }

        private WPara ReadPara(XWPFParagraph xp)
        {
            var p = new WPara();
            // Only centred, right and justified alignment are read. Any other docx alignment, such
            // as distributed, comes back as left, where Word would keep it.
            switch (xp.Alignment)
            {
                case ParagraphAlignment.CENTER: p.Align = WdParagraphAlignment.wdAlignParagraphCenter; break;
                case ParagraphAlignment.RIGHT: p.Align = WdParagraphAlignment.wdAlignParagraphRight; break;
                case ParagraphAlignment.BOTH: p.Align = WdParagraphAlignment.wdAlignParagraphJustify; break;
            }
            // The open-bookmark map is local to one paragraph. A bookmarkEnd in a later paragraph
            // is never matched, so that bookmark stays a point at its start, while Word keeps a
            // multi-paragraph range.
            var open = new Dictionary<string, string>();
            void AddRun(CT_R r)
            {
                var xr = new XWPFRun(r, xp);
                var f = new WFmt { Bold = xr.IsBold ? 1 : 0, Name = xr.FontFamily };
                if (xr.FontSize > 0) f.Size = (float)xr.FontSize;
                string col = xr.GetColor();
                if (!string.IsNullOrEmpty(col) && col.Length == 6 && col != "auto")
                {
                    int rgb = Convert.ToInt32(col, 16);
                    f.Color = ((rgb & 0xFF) << 16) | (rgb & 0xFF00) | ((rgb >> 16) & 0xFF);
                }
                foreach (char ch in xr.ToString()) { p.C.Add(ch); p.F.Add(f); }
                foreach (XWPFPicture pic in xr.GetEmbeddedPictures())
                {
                    var pf = f.Clone();
                    pf.Picture = pic.GetPictureData()?.Data;
                    pf.PictureName = pic.GetPictureData()?.FileName;
                    if (pf.Picture != null) { p.C.Add(WPara.PictureChar); p.F.Add(pf); }
                }
                p.Mark = f;
            }
            foreach (object item in xp.GetCTP().Items)
            {
                if (item is CT_R r) AddRun(r);
                else if (item is CT_Hyperlink1 h) foreach (CT_R hr in h.GetRList()) AddRun(hr);
                else if (item is CT_SimpleField sf) foreach (CT_R fr in sf.GetRList()) AddRun(fr);
                else if (item is CT_Bookmark b)
                {
                    if (string.IsNullOrEmpty(b.name)) continue;
                    Bookmarks[b.name] = new WBookmark { P = p, S = p.C.Count, E = p.C.Count };
                    open[b.id ?? ""] = b.name;
                }
                else if (item is CT_MarkupRange m && open.TryGetValue(m.id ?? "", out string name))
                {
                    Bookmarks[name].E = p.C.Count;
                }
            }
            return p;
        }

        private WTable ReadTable(XWPFTable xt)
        {
            var t = new WTable();
            foreach (XWPFTableRow xr in xt.Rows)
            {
                var r = new WRow();
                foreach (XWPFTableCell xc in xr.GetTableCells())
                {
                    var c = new WCell();
                    foreach (XWPFParagraph cp in xc.Paragraphs) c.Paras.Add(ReadPara(cp));
                    if (c.Paras.Count == 0) c.Paras.Add(new WPara());
                    // Cell shading and cell widths are not read from the docx. A template's shaded
                    // cells therefore report wdColorAutomatic and are saved unshaded, unlike Word,
                    // which keeps both.
                    CT_TcPr pr = xc.GetCTTc().tcPr;
                    if (pr != null)
                    {
                        if (pr.gridSpan != null && int.TryParse(pr.gridSpan.val, out int span)) c.Span = Math.Max(1, span);
                        if (pr.vMerge != null) c.VMerge = pr.vMerge.valSpecified && pr.vMerge.val == ST_Merge.restart ? 1 : 2;
                    }
                    // Only centred vertical alignment is read. A bottom-aligned cell in a template
                    // comes back top-aligned and is saved that way.
                    if (xc.GetVerticalAlignment() == XWPFTableCell.XWPFVertAlign.CENTER) c.VAlign = WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                    r.Cells.Add(c);
                }
                t.Rows.Add(r);
            }
            return t;
        }

        // ---------- docx writing ----------
        public void Save(string path)
        {
            XWPFDocument x = Source ?? (Source = new XWPFDocument());
            while (x.BodyElements.Count > 0) x.RemoveBodyElement(0);
            foreach (object b in Blocks)
            {
                if (b is WPara p) WritePara(x.CreateParagraph(), p);
                else WriteTable(x, (WTable)b);
            }
            CT_Body body = x.Document.body;
            if (Landscape || body.sectPr != null)
            {
                CT_SectPr sp = body.sectPr ?? (body.sectPr = new CT_SectPr());
                CT_PageSz sz = sp.pgSz ?? (sp.pgSz = new CT_PageSz { w = 11906, wSpecified = true, h = 16838, hSpecified = true });
                bool isLand = sz.w > sz.h;
                if (Landscape != isLand) { ulong w = sz.w; sz.w = sz.h; sz.h = w; }
                if (Landscape) { sz.orient = ST_PageOrientation.landscape; sz.orientSpecified = true; }
            }
            var ms = new MemoryStream();
            x.Write(ms);
            File.WriteAllBytes(path, ms.ToArray());
        }

        private static void WritePara(XWPFParagraph xp, WPara p)
        {
            switch (p.Align)
            {
                case WdParagraphAlignment.wdAlignParagraphCenter: xp.Alignment = ParagraphAlignment.CENTER; break;
                case WdParagraphAlignment.wdAlignParagraphRight: xp.Alignment = ParagraphAlignment.RIGHT; break;
                case WdParagraphAlignment.wdAlignParagraphJustify: xp.Alignment = ParagraphAlignment.BOTH; break;
                default: xp.Alignment = ParagraphAlignment.LEFT; break;
            }
            int i = 0;
            while (i < p.C.Count)
            {
                WFmt f = p.F[i];
                XWPFRun r = xp.CreateRun();
                Style(r, f);
                if (f.Picture != null)
                {
                    AddPicture(r, f);
                    i++;
                    continue;
                }
                var sb = new StringBuilder();
                while (i < p.C.Count && (p.F[i] == f || p.F[i].Same(f)) && p.C[i] != WPara.PictureChar) sb.Append(p.C[i++]);
                if (sb.Length == 0) { i++; continue; }
                r.SetText(sb.ToString());
            }
        }

        private static void Style(XWPFRun r, WFmt f)
        {
            if (f.Bold != 0) r.IsBold = true;
            if (f.Size > 0) r.FontSize = f.Size;
            if (!string.IsNullOrEmpty(f.Name)) { r.FontFamily = f.Name; r.SetFontFamily(f.Name, FontCharRange.EastAsia); }
            if (f.Color >= 0) r.SetColor(((f.Color & 0xFF) << 16 | (f.Color & 0xFF00) | ((f.Color >> 16) & 0xFF)).ToString("X6"));
        }

        private static void AddPicture(XWPFRun r, WFmt f)
        {
            // If the image cannot be decoded, the picture is written as JPEG at 200 by 150 pixels.
            // Any decoded format other than PNG, BMP or GIF is also labelled JPEG.
            int w = 200, h = 150, type = (int)PictureType.JPEG;
            try
            {
                using (var img = System.Drawing.Image.FromStream(new MemoryStream(f.Picture)))
                {
                    w = img.Width; h = img.Height;
                    if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png)) type = (int)PictureType.PNG;
                    else if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Bmp)) type = (int)PictureType.BMP;
                    else if (img.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Gif)) type = (int)PictureType.GIF;
                }
            }
            catch { }
            // Pictures are written at their pixel size, and wider ones are scaled to 400 pixels.
            // For example, an 800 by 600 image becomes 400 by 300, that is 3,810,000 by 2,857,500
            // EMU. The display size a picture had in the document read is not kept, whereas Word
            // keeps it.
            double scale = w > 400 ? 400.0 / w : 1;
            const int emuPerPixel = 9525;
            r.AddPicture(new MemoryStream(f.Picture), type, f.PictureName ?? "picture", (int)(w * scale * emuPerPixel), (int)(h * scale * emuPerPixel));
        }

        private void WriteTable(XWPFDocument x, WTable t)
        {
            int grid = t.GridCols;
            XWPFTable xt = x.CreateTable(t.Rows.Count, grid);
            CT_Tbl ct = xt.GetCTTbl();
            CT_TblPr tp = ct.tblPr ?? ct.AddNewTblPr();
            tp.tblW = new CT_TblWidth { w = "5000", type = ST_TblWidth.pct, typeSpecified = true };
            // Every table is written at full page width with equal column widths of 9000 or 13800
            // twips divided by the grid count. Column widths from a template or from code are not
            // kept, unlike Word.
            ulong colW = (ulong)((Landscape ? 13800 : 9000) / grid);
            if (ct.tblGrid == null) ct.AddNewTblGrid();
            while (ct.tblGrid.gridCol.Count < grid) ct.tblGrid.AddNewGridCol();
            foreach (var gc in ct.tblGrid.gridCol) { gc.w = colW; gc.wSpecified = true; }
            // Borders are written as single black half-point lines, or as none for
            // wdLineStyleNone. Any other WdLineStyle is saved as single, and a template table's
            // own border style is replaced.
            var inside = t.Inside == WdLineStyle.wdLineStyleNone ? XWPFTable.XWPFBorderType.NONE : XWPFTable.XWPFBorderType.SINGLE;
            var outside = t.Outside == WdLineStyle.wdLineStyleNone ? XWPFTable.XWPFBorderType.NONE : XWPFTable.XWPFBorderType.SINGLE;
            xt.SetInsideHBorder(inside, 4, 0, "000000");
            xt.SetInsideVBorder(inside, 4, 0, "000000");
            xt.SetTopBorder(outside, 4, 0, "000000");
            xt.SetBottomBorder(outside, 4, 0, "000000");
            xt.SetLeftBorder(outside, 4, 0, "000000");
            xt.SetRightBorder(outside, 4, 0, "000000");
            for (int i = 0; i < t.Rows.Count; i++)
            {
                WRow r = t.Rows[i];
                XWPFTableRow xr = xt.GetRow(i);
                while (xr.GetTableCells().Count > r.Cells.Count) xr.RemoveCell(xr.GetTableCells().Count - 1);
                while (xr.GetTableCells().Count < r.Cells.Count) xr.AddNewTableCell();
                for (int k = 0; k < r.Cells.Count; k++)
                {
                    WCell c = r.Cells[k];
                    XWPFTableCell xc = xr.GetCell(k);
                    CT_Tc tc = xc.GetCTTc();
                    CT_TcPr pr = tc.tcPr ?? tc.AddNewTcPr();
                    pr.tcW = new CT_TblWidth { w = (colW * (ulong)c.Span).ToString(), type = ST_TblWidth.dxa, typeSpecified = true };
                    if (c.Span > 1) pr.gridSpan = new CT_DecimalNumber { val = c.Span.ToString() };
                    if (c.VMerge == 1) pr.vMerge = new CT_VMerge { val = ST_Merge.restart, valSpecified = true };
                    else if (c.VMerge == 2) pr.vMerge = new CT_VMerge();
                    if (c.VAlign == WdCellVerticalAlignment.wdCellAlignVerticalCenter) xc.SetVerticalAlignment(XWPFTableCell.XWPFVertAlign.CENTER);
                    else if (c.VAlign == WdCellVerticalAlignment.wdCellAlignVerticalBottom) xc.SetVerticalAlignment(XWPFTableCell.XWPFVertAlign.BOTTOM);
                    if (c.Shade >= 0) xc.SetColor(((c.Shade & 0xFF) << 16 | (c.Shade & 0xFF00) | ((c.Shade >> 16) & 0xFF)).ToString("X6"));
                    for (int n = 0; n < c.Paras.Count; n++)
                    {
                        XWPFParagraph xp = n < xc.Paragraphs.Count ? xc.Paragraphs[n] : xc.AddParagraph();
                        WritePara(xp, (WPara)c.Paras[n]);
                    }
                }
            }
        }
    }
}
