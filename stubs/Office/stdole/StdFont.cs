// Stand-in for OLE Automation fonts (stdole): StdFont / StdFontClass / IFontDisp keep a font's name, size and style.
namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }
        decimal Size { get; set; }
        bool Bold { get; set; }
    }

    public class StdFont : IFontDisp
    {
        public string Name { get; set; } = "Arial";
        public decimal Size { get; set; } = 9;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
    }

    public class StdFontClass : StdFont { }
}
