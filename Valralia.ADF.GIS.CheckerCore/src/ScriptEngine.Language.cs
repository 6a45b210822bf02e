/*
 * Builds the script engine on a new script control in the given language, attaching the control's
 * error and timeout handlers before the control is stored in _msc and the language is set.
 */
using MSScriptControl;

namespace Valralia.ADF.GIS.CheckerCore
{
    internal partial class ScriptEngine
    {
        /// <summary>
        /// 以指定语言创建脚本控件，并把它的错误、超时事件转给 RunError、RunTimeout。
        /// </summary>
        public ScriptEngine(EnumScriptLanguage language)
        {
            ScriptControlClass control = new ScriptControlClass();
            control.DScriptControlSource_Event_Error += new DScriptControlSource_ErrorEventHandler(ScriptEngine_Error);
            control.DScriptControlSource_Event_Timeout += new DScriptControlSource_TimeoutEventHandler(ScriptEngine_Timeout);
            _msc = control;
            Language = language;
        }
    }
}
