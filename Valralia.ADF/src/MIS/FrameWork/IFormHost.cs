using System.Windows.Forms;

namespace Valralia.ADF.MIS.FrameWork
{
    /// <summary>Something that shows its own form (a map tool's pop-up): the form, and the window that owns it.</summary>
    public interface IFormHost
    {
        IWin32Window Owner { get; set; }
        Form Form { get; }
    }
}
