/*
 * Runs a ScriptMethod through one lazily created static ScriptEngine with safe subset on, a 1000
 * ms timeout and no UI. ExecuteScript turns the method's name and parameter values into a call
 * expression, resets the engine, sets the language and evaluates the call against the generated
 * script. Engine error and timeout events are rethrown as exceptions.
 */
using System;
using System.Text;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class ScriptEngineUtil
    {
        private static ScriptEngine _scriptEngine = null;

        private static void InitScriptEngine()
        {
            _scriptEngine = new ScriptEngine();
            _scriptEngine.UseSafeSubset = true;
            _scriptEngine.RunError += new ScriptEngine.RunErrorEventHandler(_scriptEngine_RunError);
            _scriptEngine.RunTimeout += new ScriptEngine.RunTimeoutEventHandler(_scriptEngine_RunTimeout);
            _scriptEngine.Timeout = 1000;
            _scriptEngine.AllowUI = false;
        }

        private static void _scriptEngine_RunTimeout()
        {
            throw new Exception("执行超时");
        }

        private static void _scriptEngine_RunError(string ErrorMessage)
        {
            throw new Exception(ErrorMessage);
        }

        /// <summary>
        /// 执行脚本函数
        /// </summary>
        /// <param name="method">脚本函数</param>
        /// <returns></returns>
        public static object ExecuteScript(ScriptMethod method)
        {
            string codebody = method.GetScript();

            string strEval = method.MethodName + "(";
            if (method.Parameters != null && method.Parameters.Length > 0)
            {
                foreach (ScriptParameter parameter in method.Parameters)
                {
                    if (parameter.Type == EnumScriptParameterType.String)
                    {
                        // String parameters go through GetStringLiteral rather than GetExpression,
                        // so quotes and control characters are escaped for the target language.
                        strEval += GetStringLiteral(parameter.Value, method.Language) + ',';
                    }
                    else
                    {
                        strEval += parameter.GetExpression() + ',';
                    }
                }
                strEval = strEval.TrimEnd(',');
            }

            strEval += ")";

            if (_scriptEngine == null)
            {
                InitScriptEngine();
            }

            // Reset discards code added by earlier calls, so each run sees only this method's
            // script.
            _scriptEngine.Reset();
            _scriptEngine.Language = method.Language;

            return _scriptEngine.Eval(strEval, codebody);
        }

        /// <summary>
        /// Reads the shared engine, which stays null until ExecuteScript has run once.
        /// </summary>
        public static string GetLastErrorMessage()
        {
            return _scriptEngine.GetErrorMessage();
        }

        private static string GetStringLiteral(object value, EnumScriptLanguage language)
        {
            string text = Convert.ToString(value);
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in text)
            {
                // VBScript doubles quotes and splits control characters out as ChrW calls, so a
                // tab in a<TAB>b becomes "a" & ChrW(9) & "b".
                if (language == EnumScriptLanguage.VBscript)
                {
                    if (c == '"') sb.Append("\"\"");
                    else if (c < ' ') sb.Append("\" & ChrW(").Append((int)c).Append(") & \"");
                    else sb.Append(c);
                }
                else
                {
                    if (c == '"' || c == '\\' || c == '\'' || c < ' ' || c == '\u2028' || c == '\u2029')
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                }
            }
            sb.Append('"');
            return sb.ToString();
        }
    }
}
