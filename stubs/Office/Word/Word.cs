// Stand-in for Microsoft Office Word interop (Microsoft.Office.Interop.Word): application, documents, ranges, tables, bookmarks and pictures over the model in WordModel.cs (saved as .docx through NPOI).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Microsoft.Office.Interop.Word
{
    public enum WdColor { wdColorAutomatic = -16777216, wdColorBlack = 0, wdColorRed = 255, wdColorGray20 = 13421772 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphRight = 2, wdAlignParagraphJustify = 3 }
    public enum WdCellVerticalAlignment { wdCellAlignVerticalTop = 0, wdCellAlignVerticalCenter = 1, wdCellAlignVerticalBottom = 3 }
    public enum WdLineStyle { wdLineStyleNone = 0, wdLineStyleSingle = 1 }
    public enum WdOrientation { wdOrientPortrait = 0, wdOrientLandscape = 1 }
    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }
    public enum WdInlineShapeType { wdInlineShapePicture = 3, wdInlineShapeOLEControlObject = 5 }
    public enum WdWindowState { wdWindowStateNormal = 0, wdWindowStateMaximize = 1, wdWindowStateMinimize = 2 }

    internal static class Arg
    {
        public static bool Given(object o) => o != null && !(o is Missing);
    }

    public class _Application
    {
        private readonly Documents _docs;
        private readonly Selection _sel;
        public _Application() { _docs = new Documents(this); _sel = new Selection(this); }
        public Documents Documents => _docs;
        public Selection Selection => _sel;
        public Window ActiveWindow => new Window(this);
        internal Document ActiveDocument => _docs.Active ?? throw new InvalidOperationException("No document is open.");
        /// <summary>
        /// Visible and WindowState are only stored in this stub, so no window is shown or resized
        /// as it is in Word.
        /// </summary>
        public bool Visible { get; set; }
        public WdWindowState WindowState { get; set; }
        /// <summary>
        /// This closes each open document with the given SaveChanges and nothing more, whereas Word
        /// also ends the application.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (Document d in new List<Document>(_docs.List)) d.Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public class ApplicationClass : _Application { }

    public class Window
    {
        private readonly _Application _app;
        internal Window(_Application app) { _app = app; }
        public Selection Selection => _app.Selection;
    }

    public class Documents
    {
        private readonly _Application _app;
        internal readonly List<Document> List = new List<Document>();
        internal Documents(_Application app) { _app = app; }
        internal Document Active => List.Count > 0 ? List[List.Count - 1] : null;

        private Document Take(Document d)
        {
            List.Add(d);
            _app.Selection.Set(d, 0, 0);
            return d;
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            WDoc m = Arg.Given(Template) && File.Exists(Convert.ToString(Template)) ? WDoc.Load(Convert.ToString(Template)) : new WDoc();
            return Take(new Document(_app, m, null));
        }

        public Document AddOld(ref object Template, ref object NewTemplate)
        {
            object a = Missing.Value, b = Missing.Value;
            return Add(ref Template, ref NewTemplate, ref a, ref b);
        }

        /// <summary>
        /// Only FileName is used here. ReadOnly, the passwords, Format and the other options are
        /// ignored, while Word honors them.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = Path.GetFullPath(Convert.ToString(FileName));
            return Take(new Document(_app, WDoc.Load(path), path));
        }

        internal void Remove(Document d)
        {
            List.Remove(d);
            if (Active != null) _app.Selection.Set(Active, 0, 0);
        }
    }

    public class _Document
    {
        internal readonly _Application App;
        internal readonly WDoc M;
        internal _Document(_Application app, WDoc m, string path) { App = app; M = m; FullName = path; }

        public string FullName { get; private set; }
        public Range Content { get { M.Layout(out int end); return new Range(this, 0, end); } }
        public Paragraphs Paragraphs { get { var l = new List<WPara>(); foreach (var s in M.Layout()) l.Add(s.P); return new Paragraphs(this, l); } }
        public Tables Tables => new Tables(this);
        public Bookmarks Bookmarks => new Bookmarks(this);
        public InlineShapes InlineShapes { get { M.Layout(out int end); return new InlineShapes(new Range(this, 0, end, false)); } }

        public Range Range(ref object Start, ref object End)
        {
            M.Layout(out int end);
            int s = Arg.Given(Start) ? Convert.ToInt32(Start) : 0;
            int e = Arg.Given(End) ? Convert.ToInt32(End) : end;
            return new Range(this, Math.Max(0, Math.Min(s, end)), Math.Max(0, Math.Min(e, end)));
        }

        /// <summary>
        /// Only FileName is read. FileFormat, Password and the other arguments are ignored, so the
        /// model's Save writes the file whatever format is asked for, unlike Word.
        /// </summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            SaveTo(FileName);
        }

        /// <summary>
        /// As with SaveAs, every argument except FileName is ignored here.
        /// </summary>
        public void SaveAs2000(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter)
        {
            SaveTo(FileName);
        }

        private void SaveTo(object fileName)
        {
            string path = Arg.Given(fileName) ? Path.GetFullPath(Convert.ToString(fileName)) : FullName;
            if (path == null) throw new InvalidOperationException("The document has no file name.");
            M.Save(path);
            FullName = path;
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (Arg.Given(SaveChanges) && Convert.ToBoolean(SaveChanges) && FullName != null) M.Save(FullName);
            App.Documents.Remove((Document)this);
        }
    }

    public class Document : _Document
    {
        internal Document(_Application app, WDoc m, string path) : base(app, m, path) { }
    }

    public class Range
    {
        internal readonly _Document Doc;
        // Ranges the code may keep are tracked and move with edits; short-lived ones (cells, paragraphs) are not.
        internal Range(_Document doc, int start, int end, bool track = true) { Doc = doc; Start = start; End = Math.Max(start, end); if (track) doc.M.Track(this); }

        public int Start { get; set; }
        public int End { get; set; }

        public string Text
        {
            get => Doc.M.GetText(Start, End);
            set { int s = Start; End = Doc.M.Replace(s, End, value); Start = s; }
        }

        public Font Font => new Font(this);
        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this);
        public Paragraphs Paragraphs { get { var l = new List<WPara>(); foreach (var s in Doc.M.Touched(Start, End)) l.Add(s.P); return new Paragraphs(Doc, l); } }
        public Find Find => new Find(this);

        public void InsertBefore(string Text)
        {
            int s = Start, e = End;
            int len = Doc.M.Replace(s, s, Text) - s;
            Start = s; End = e + len;
        }

        public void Select() { Doc.App.Selection.Set((Document)Doc, Start, End); }
    }

    public class Font
    {
        private readonly Range _r;
        internal Font(Range r) { _r = r; }
        private WFmt F => _r.Doc.M.FormatAt(_r.Start);
        private void Set(Action<WFmt> a) => _r.Doc.M.Format(_r.Start, _r.End, a);
        public string Name { get => F.Name ?? ""; set => Set(f => f.Name = value); }
        public float Size { get => F.Size > 0 ? F.Size : 10.5f; set => Set(f => f.Size = value); }
        public int Bold { get => F.Bold; set => Set(f => f.Bold = value); }
        public WdColor Color { get => (WdColor)F.Color; set => Set(f => f.Color = (int)value); }
    }

    public class ParagraphFormat
    {
        private readonly Range _r;
        internal ParagraphFormat(Range r) { _r = r; }
        public WdParagraphAlignment Alignment
        {
            get => _r.Paragraphs.First.Alignment;
            set => _r.Paragraphs.Alignment = value;
        }
    }

    public class Paragraph
    {
        private readonly _Document _doc;
        internal readonly WPara P;
        internal Paragraph(_Document doc, WPara p) { _doc = doc; P = p; }
        public WdParagraphAlignment Alignment { get => P.Align; set => P.Align = value; }
        public Range Range
        {
            get
            {
                WSeg s = _doc.M.SegOf(P);
                return s == null ? new Range(_doc, 0, 0, false) : new Range(_doc, s.Start, s.Start + s.Len + 1, false);
            }
        }
    }

    public class Paragraphs
    {
        private readonly _Document _doc;
        private readonly List<WPara> _list;
        internal Paragraphs(_Document doc, List<WPara> list) { _doc = doc; _list = list; }
        public Paragraph First => new Paragraph(_doc, _list[0]);
        public Paragraph Last => new Paragraph(_doc, _list[_list.Count - 1]);
        public WdParagraphAlignment Alignment
        {
            get => _list[0].Align;
            set { foreach (var p in _list) p.Align = value; }
        }
    }

    public class Selection
    {
        private readonly _Application _app;
        private Range _r;
        internal Selection(_Application app) { _app = app; }
        internal void Set(Document d, int s, int e) { _r = new Range(d, s, e); }
        private Range Cur { get { if (_r == null) Set(_app.ActiveDocument, 0, 0); return _r; } }

        public Range Range => new Range(Cur.Doc, Cur.Start, Cur.End);
        public ParagraphFormat ParagraphFormat => Cur.ParagraphFormat;
        public InlineShapes InlineShapes => new InlineShapes(Range);
        public PageSetup PageSetup => new PageSetup(Cur.Doc);
        public void InsertBefore(string Text) => Cur.InsertBefore(Text);
    }

    public class PageSetup
    {
        private readonly _Document _doc;
        internal PageSetup(_Document doc) { _doc = doc; }
        public WdOrientation Orientation
        {
            get => _doc.M.Landscape ? WdOrientation.wdOrientLandscape : WdOrientation.wdOrientPortrait;
            set => _doc.M.Landscape = value == WdOrientation.wdOrientLandscape;
        }
    }

    public class Find
    {
        private readonly Range _r;
        internal Find(Range r) { _r = r; }
        public string Text { get; set; } = "";
        public Replacement Replacement { get; } = new Replacement();
        /// <summary>
        /// This does nothing here, since this Find keeps no formatting criteria; in Word it removes
        /// formatting from the search.
        /// </summary>
        public void ClearFormatting() { }

        /// <summary>
        /// MatchWholeWord, MatchWildcards, Forward, Wrap, Format and the remaining match options
        /// are ignored. The search is always a plain forward substring match inside the range,
        /// unlike Word, which applies those options.
        /// </summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl)
        {
            string what = Arg.Given(FindText) ? Convert.ToString(FindText) : Text;
            string with = Arg.Given(ReplaceWith) ? Convert.ToString(ReplaceWith) : Replacement.Text ?? "";
            bool matchCase = Arg.Given(MatchCase) && Convert.ToBoolean(MatchCase);
            int mode = Arg.Given(Replace) ? Convert.ToInt32(Replace) : 0;
            if (string.IsNullOrEmpty(what)) return false;
            var cmp = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            bool found = false;
            int from = _r.Start;
            while (true)
            {
                int hit = -1;
                foreach (var s in _r.Doc.M.Touched(from, _r.End))
                {
                    int k = s.P.Text.IndexOf(what, Math.Max(0, from - s.Start), cmp);
                    if (k >= 0 && s.Start + k + what.Length <= _r.End) { hit = s.Start + k; break; }
                }
                if (hit < 0 || from > _r.End) break;
                found = true;
                if (mode == 0) { _r.Start = hit; _r.End = hit + what.Length; break; }
                _r.Doc.M.Replace(hit, hit + what.Length, with);
                from = hit + with.Replace("\r\n", "\r").Length;
                if (mode == 1) break;
            }
            return found;
        }
    }

    public class Replacement
    {
        public string Text { get; set; } = "";
        /// <summary>
        /// This is empty here, whereas in Word it clears the formatting set for the replacement
        /// text.
        /// </summary>
        public void ClearFormatting() { }
    }

    public class Bookmark
    {
        private readonly _Document _doc;
        private readonly string _name;
        internal Bookmark(_Document doc, string name) { _doc = doc; _name = name; }
        public Range Range
        {
            get
            {
                WBookmark b = _doc.M.Bookmarks[_name];
                WSeg s = _doc.M.SegOf(b.P);
                if (s == null) return new Range(_doc, 0, 0);
                return new Range(_doc, s.Start + Math.Min(b.S, s.Len), s.Start + Math.Min(Math.Max(b.E, b.S), s.Len));
            }
        }
        public void Delete() => _doc.M.Bookmarks.Remove(_name);
    }

    public class Bookmarks
    {
        private readonly _Document _doc;
        internal Bookmarks(_Document doc) { _doc = doc; }
        public bool Exists(string Name) => _doc.M.Bookmarks.ContainsKey(Name);

        public Bookmark get_Item(ref object Index)
        {
            if (Index is string name)
            {
                // Word raises a COM error for an unknown bookmark name, but this stub throws
                // ArgumentException instead.
                if (!Exists(name)) throw new ArgumentException("The requested member of the collection does not exist: " + name);
                return new Bookmark(_doc, name);
            }
            var names = new List<string>(_doc.M.Bookmarks.Keys);
            return new Bookmark(_doc, names[Convert.ToInt32(Index) - 1]);
        }
    }

    public class OLEFormat
    {
        /// <summary>
        /// This is always null here, whereas Word gives the embedded OLE object.
        /// </summary>
        public object Object => null;
    }

    public class InlineShape
    {
        private readonly _Document _doc;
        private readonly WFmt _pic;
        internal InlineShape(_Document doc, WFmt pic) { _doc = doc; _pic = pic; }
        /// <summary>
        /// This always reports a picture, whereas Word reports each shape's actual type.
        /// </summary>
        public WdInlineShapeType Type => WdInlineShapeType.wdInlineShapePicture;
        public OLEFormat OLEFormat => new OLEFormat();

        public void Delete()
        {
            foreach (var s in _doc.M.Layout())
            {
                int k = s.P.F.IndexOf(_pic);
                if (k >= 0) { _doc.M.Replace(s.Start + k, s.Start + k + 1, ""); return; }
            }
        }
    }

    public class InlineShapes : IEnumerable
    {
        private readonly Range _r;
        internal InlineShapes(Range r) { _r = r; }

        private List<InlineShape> All()
        {
            var l = new List<InlineShape>();
            foreach (var s in _r.Doc.M.Touched(_r.Start, _r.End))
                for (int i = 0; i < s.Len; i++)
                    if (s.P.F[i].Picture != null && s.Start + i >= _r.Start && s.Start + i < Math.Max(_r.End, _r.Start + 1)) l.Add(new InlineShape(_r.Doc, s.P.F[i]));
            return l;
        }

        /// <summary>
        /// An index outside 1..Count gives null here, whereas Word raises an error.
        /// </summary>
        public InlineShape this[int Index] { get { var l = All(); return Index >= 1 && Index <= l.Count ? l[Index - 1] : null; } }
        public IEnumerator GetEnumerator() => All().GetEnumerator();

        /// <summary>
        /// LinkToFile and SaveWithDocument are ignored, so the file's bytes are always embedded,
        /// whereas Word can link to the file instead.
        /// </summary>
        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            Range at = Range as Range ?? _r;
            // The picture goes after the text of the anchor's last paragraph (a cell keeps its text).
            var segs = at.Doc.M.Touched(at.Start, at.End);
            WSeg s = segs[segs.Count - 1];
            int pos = Math.Min(at.End, s.Start + s.Len);
            var f = at.Doc.M.FormatAt(Math.Max(at.Start, pos - 1)).Clone();
            f.Picture = File.ReadAllBytes(FileName);
            f.PictureName = Path.GetFileName(FileName);
            at.Doc.M.Replace(pos, pos, WPara.PictureChar.ToString());
            foreach (var seg in at.Doc.M.Layout())
                if (pos >= seg.Start && pos < seg.Start + seg.Len && seg.P.C[pos - seg.Start] == WPara.PictureChar && seg.P.F[pos - seg.Start].Picture == null)
                { seg.P.F[pos - seg.Start] = f; break; }
            return new InlineShape(at.Doc, f);
        }
    }
}
