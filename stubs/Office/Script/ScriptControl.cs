// Stand-in for the Microsoft Script Control (MSScriptControl): ScriptControl keeps code added with AddCode and runs it with a small JScript/VBScript interpreter (Interpreter.cs).
using System;
using System.Runtime.InteropServices;

namespace MSScriptControl
{
    public class Error
    {
        public int Number { get; internal set; }
        public string Source { get; internal set; } = "";
        public string Description { get; internal set; } = "";
        public string Text { get; internal set; } = "";
        public int Line { get; internal set; }
        public int Column { get; internal set; }
        public void Clear() { Number = 0; Source = Description = Text = ""; Line = Column = 0; }
    }

    public delegate void DScriptControlSource_ErrorEventHandler();
    public delegate void DScriptControlSource_TimeoutEventHandler();

    public class ScriptControl
    {
        private string _language = "";
        private Interpreter _it;

        public string Language
        {
            get => _language;
            set
            {
                bool vb = IsVb(value);
                if (!vb && !IsJs(value)) throw new COMException("The specified language is not supported: " + value, unchecked((int)0x800A0BB9));
                _language = value;
                _it = new Interpreter(vb);
            }
        }

        public int Timeout { get; set; } = 10000;
        /// <summary>
        /// AllowUI and UseSafeSubset are only stored here and have no effect when code runs. The
        /// Script Control uses them to allow or block user-interface elements and objects not
        /// marked safe for scripting.
        /// </summary>
        public bool AllowUI { get; set; } = true;
        public bool UseSafeSubset { get; set; }
        public Error Error { get; } = new Error();
        public event DScriptControlSource_ErrorEventHandler DScriptControlSource_Event_Error;
        public event DScriptControlSource_TimeoutEventHandler DScriptControlSource_Event_Timeout;

        private static bool IsVb(string l) => string.Equals(l, "VBScript", StringComparison.OrdinalIgnoreCase);
        private static bool IsJs(string l) => string.Equals(l, "JScript", StringComparison.OrdinalIgnoreCase) || string.Equals(l, "JavaScript", StringComparison.OrdinalIgnoreCase);

        private Interpreter It => _it ?? throw new COMException("The Language property is not set.", unchecked((int)0x800A0BB8));

        public void Reset() { if (_it != null) _it = new Interpreter(_it.Vb); Error.Clear(); }
        public void AddCode(string Code) => Guard(() => { It.AddCode(Code, Deadline()); return null; });
        public object Eval(string Expression) => Guard(() => It.Eval(Expression, Deadline()));
        public object Run(string ProcedureName, ref object[] Parameters)
        {
            object[] args = Parameters ?? new object[0];
            return Guard(() => It.Call(ProcedureName, args, Deadline()));
        }

        private DateTime Deadline() => Timeout > 0 ? DateTime.UtcNow.AddMilliseconds(Timeout) : DateTime.MaxValue;

        private object Guard(Func<object> f)
        {
            Error.Clear();
            try { return f(); }
            catch (ScriptError e)
            {
                Error.Number = e.Number; Error.Description = e.Message; Error.Line = e.Line; Error.Column = e.Column;
                Error.Source = (It.Vb ? "Microsoft VBScript" : "Microsoft JScript") + (e.Number == 1002 || e.Number == 1010 || e.Number == 1012 ? " compilation error" : " runtime error");
                if (e.Number == 1 && DScriptControlSource_Event_Timeout != null) DScriptControlSource_Event_Timeout();
                else DScriptControlSource_Event_Error?.Invoke();
                throw new COMException(e.Message, unchecked((int)0x800A0000) | e.Number);
            }
        }
    }

    public class ScriptControlClass : ScriptControl { }
}
