/*
 * Wraps a Microsoft Script Control so callers can evaluate expressions or run script functions.
 * Each Eval or Run call first adds the given code body to the control, then works against all code
 * added so far, so bodies accumulate until Reset. The language overloads change the control's
 * language only when it differs before delegating. Error details are read from the control's Error
 * object and formatted into one message, both by GetErrorMessage and when raising RunError.
 */
using System;
using MSScriptControl;

namespace Valralia.ADF.GIS.CheckerCore
{
    internal partial class ScriptEngine
    {
        public delegate void RunErrorEventHandler(string ErrorMessage);
        public delegate void RunTimeoutEventHandler();

        private MSScriptControl.ScriptControl _msc = null;

        public EnumScriptLanguage Language
        {
            // Enum.Parse is case-sensitive, so the control's language string must exactly match an
            // EnumScriptLanguage name or an ArgumentException is thrown; the setter writes the
            // enum member name.
            get { return (EnumScriptLanguage)Enum.Parse(typeof(EnumScriptLanguage), _msc.Language); }
            set { _msc.Language = value.ToString(); }
        }
        public event RunErrorEventHandler RunError;
        public event RunTimeoutEventHandler RunTimeout;

        public ScriptEngine()
            : this(EnumScriptLanguage.JavaScript)
        {
        }

        /// <summary>
        /// 计算表达式值
        /// </summary>
        /// <param name="expression">表达式</param>
        /// <param name="codeBody">函数地址(脚本代码体）</param>
        /// <returns></returns>
        public object Eval(string expression, string codeBody)
        {
            // The body is added before evaluating so the expression can call functions it defines.
            _msc.AddCode(codeBody);
            return _msc.Eval(expression);
        }

        /// <summary>
        /// 计算表达式值
        /// </summary>
        /// <param name="language">脚本语言</param>
        /// <param name="expression">表达式</param>
        /// <param name="codeBody">函数地址(脚本代码体）</param>
        /// <returns></returns>
        public object Eval(EnumScriptLanguage language, string expression, string codeBody)
        {
            if (this.Language != language)
            {
                this.Language = language;
            }
            return Eval(expression, codeBody);
        }

        /// <summary>
        /// 调用脚本代码
        /// </summary>
        /// <param name="mainFunctionName">调用的主方法名称</param>
        /// <param name="parameters">调用的主方法所需参数</param>
        /// <param name="codeBody">函数地址(脚本代码体）</param>
        /// <returns></returns>
        public object Run(string mainFunctionName, object[] parameters, string codeBody)
        {
            _msc.AddCode(codeBody);
            // The array is passed by ref because the control's Run takes it that way; the caller's
            // own array variable is not reassigned.
            return _msc.Run(mainFunctionName, ref parameters);
        }

        /// <summary>
        /// 调用脚本代码
        /// </summary>
        /// <param name="language">脚本语言</param>
        /// <param name="mainFunctionName">调用的主方法名称</param>
        /// <param name="parameters">调用的主方法所需参数</param>
        /// <param name="codeBody">函数地址(脚本代码体）</param>
        /// <returns></returns>
        public object Run(EnumScriptLanguage language, string mainFunctionName, object[] parameters, string codeBody)
        {
            if (this.Language != language)
            {
                this.Language = language;
            }
            return Run(mainFunctionName, parameters, codeBody);
        }

        public void Reset()
        {
            _msc.Reset();
        }

        /// <summary>
        /// Passed straight through to the control, which measures it in milliseconds.
        /// </summary>
        public int Timeout
        {
            get { return _msc.Timeout; }
            set { _msc.Timeout = value; }
        }
        /// <summary>
        /// 在运行脚本时是否显示用户界面
        /// </summary>
        public bool AllowUI
        {
            get { return _msc.AllowUI; }
            set { _msc.AllowUI = value; }
        }
        public bool UseSafeSubset
        {
            get { return _msc.UseSafeSubset; }
            set { _msc.UseSafeSubset = true; }
        }
        public string GetErrorMessage()
        {
            string errorMessage = "在您的脚本代码中，" + "第 " + _msc.Error.Line + "行，" + "第 " +
                   _msc.Error.Column + "列出现错误 " + _msc.Error.Number + " (" + _msc.Error.Description + ")";
            return errorMessage;
        }
        private void OnError()
        {
            if (RunError != null)
            {
                string errorMessage = "在您的脚本代码中，" + "第 " + _msc.Error.Line + "行，" + "第 " +
                    _msc.Error.Column + "列出现错误 " + _msc.Error.Number + " (" + _msc.Error.Description + ")";
                RunError(errorMessage);
            }
        }
        private void OnTimeout()
        {
            if (RunTimeout != null)
            {
                RunTimeout();
            }
        }
        /// <summary>
        /// Forward control error and timeout notifications to OnError and OnTimeout, which raise
        /// the public events only when subscribed.
        /// </summary>
        private void ScriptEngine_Error()
        {
            OnError();
        }

        private void ScriptEngine_Timeout()
        {
            OnTimeout();
        }
    }
}
