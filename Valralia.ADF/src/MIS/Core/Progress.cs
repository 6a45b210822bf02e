/*
 * Shows a modeless busy window, with a marquee bar and a message, while long work runs on the UI
 * thread. Start logs the message, then either updates the window held in the caller's static field
 * or creates and shows a new one; Stop closes, disposes and clears that field. ProgressBarUtil and
 * ProgressBarUtilEx hold separate windows, so both can be open at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.MIS.Core.Public.interfaces
{
    /// <summary>Receiver of simple notifications (splash messages, map axis and selection changes).</summary>
    public interface ISimpleCallBack
    {
    }
}

namespace Valralia.ADF.MIS.Core.Public.util
{
    /// <summary>A small window with a running bar and a message, shown while a long task runs.</summary>
    internal class ProgressWindow : Form
    {
        readonly Label label;
        public ProgressWindow(string message)
        {
            Text = "请稍候";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false; ShowInTaskbar = false; TopMost = true;
            ClientSize = new Size(360, 70);
            label = new Label { Text = message ?? "", Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleLeft };
            var bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Bottom, Height = 22, MarqueeAnimationSpeed = 30 };
            Controls.Add(bar); Controls.Add(label);
        }
        /// <summary>
        /// Application.DoEvents lets the new text paint while the caller keeps the UI thread busy.
        /// </summary>
        public void SetMessage(string message) { label.Text = message ?? ""; Application.DoEvents(); }
    }

    /// <summary>Progress window of the main program (one at a time).</summary>
    public static class ProgressBarUtil
    {
        static ProgressWindow window;

        public static void StartProgressBar(string message) { Start(ref window, message, null); }
        public static void StopProgressBar() { Stop(ref window); }

        /// <summary>
        /// w is the caller's own static field, passed by ref so that a new window, or null after a
        /// failure, is stored back there.
        /// </summary>
        internal static void Start(ref ProgressWindow w, string message, Form owner)
        {
            LogHelper.Debug.Append(message);
            // The message is logged before this check, so a run without an interactive session
            // still records it but never creates a window.
            if (!Interaction.IsInteractive) return;
            try
            {
                // A second Start while the window is open only changes its text; no second window
                // is stacked.
                if (w != null && !w.IsDisposed) { w.SetMessage(message); return; }
                w = new ProgressWindow(message);
                if (owner != null && !owner.IsDisposed) { w.StartPosition = FormStartPosition.CenterParent; w.Show(owner); }
                else w.Show();
                Application.DoEvents();
            }
            catch (Exception ex) { LogHelper.Error.Append(ex); w = null; }
        }

        internal static void Stop(ref ProgressWindow w)
        {
            try { if (w != null && !w.IsDisposed) { w.Close(); w.Dispose(); } }
            catch (Exception ex) { LogHelper.Error.Append(ex); }
            // Cleared even when closing threw, so the next Start makes a fresh window.
            w = null;
        }
    }

    /// <summary>Progress window shown over a given owner form.</summary>
    public static class ProgressBarUtilEx
    {
        static ProgressWindow window;
        static bool started;

        public static bool isStarted { get { return started; } }

        public static void StartProgressBar(string message, Form owner)
        {
            // Set before the window is shown, so isStarted reads true after this call even when no
            // window appears.
            started = true;
            ProgressBarUtil.Start(ref window, message, owner);
        }

        public static void StopProgressBar()
        {
            started = false;
            ProgressBarUtil.Stop(ref window);
        }
    }
}
