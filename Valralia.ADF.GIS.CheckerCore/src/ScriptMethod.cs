/*
 * Holds a script function's name, body, language and name-unique parameter list, and renders them
 * into complete function source for the script engine. Parameter names are matched with
 * case-sensitive String.CompareTo throughout. ParametersString joins the names into the
 * declaration list that GetScript uses. Clone copies the definition but not the parameter values.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class ScriptMethod
    {
        private string _methodName = "MethodName";
        private List<ScriptParameter> _parameters = new List<ScriptParameter>();
        private string _methodBody = string.Empty;
        private EnumScriptLanguage _language;

        public ScriptMethod()
        {
        }
        /// <summary>
        /// The array is added as given, without the duplicate-name check AppendParameters makes,
        /// and a null array throws from AddRange.
        /// </summary>
        public ScriptMethod(string methodBody, ScriptParameter[] parameters)
        {
            _methodBody = methodBody;
            _parameters.AddRange(parameters);
        }

        public string MethodName
        {
            get { return _methodName; }
            set { _methodName = value; }
        }
        public ScriptParameter[] Parameters
        {
            // Returns a new array on each call, but its elements are the same ScriptParameter
            // objects the method holds.
            get { return _parameters.ToArray(); }
        }
        public string ParametersString
        {
            get
            {
                // Names are joined with commas: parameters a and b give "a,b", and none gives an
                // empty string.
                string parmeterStr = "";
                foreach (ScriptParameter parmeter in _parameters)
                {
                    parmeterStr += parmeter.Name + ",";
                }
                if (parmeterStr.Length > 0)
                {
                    parmeterStr = parmeterStr.TrimEnd(',');
                }
                return parmeterStr;
            }
        }
        public string MethodBody
        {
            get { return _methodBody; }
            set { _methodBody = value; }
        }
        public EnumScriptLanguage Language
        {
            get { return _language; }
            set { _language = value; }
        }

        /// <summary>
        /// A parameter whose name is already present is silently ignored, so the first one is kept.
        /// </summary>
        public void AppendParameters(ScriptParameter param)
        {
            if (!ContiansParameters(param.Name))
                _parameters.Add(param);
        }

        /// <summary>
        /// Removes only the first parameter with a matching name and does nothing when none
        /// matches.
        /// </summary>
        public void RemoveParameters(string name)
        {
            for (int i = 0; i < _parameters.Count; i++)
            {
                if (_parameters[i].Name.CompareTo(name) == 0)
                {
                    _parameters.RemoveAt(i--);
                    return;
                }
            }
        }

        public bool ContiansParameters(string name)
        {
            foreach (ScriptParameter parmeter in _parameters)
            {
                if (parmeter.Name.CompareTo(name) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the value on the first parameter with that name; unknown names are ignored.
        /// </summary>
        public void SetParameterValue(string name, object value)
        {
            foreach (ScriptParameter parameter in _parameters)
            {
                if (parameter.Name.CompareTo(name) == 0)
                {
                    parameter.Value = value;
                    return;
                }
            }
        }
        public string GetScript()
        {
            string methodTemplate = string.Empty;
            // For a language not handled by this switch, the template stays empty, so GetScript
            // returns an empty string.
            switch (_language)
            {
                case EnumScriptLanguage.JavaScript:
                case EnumScriptLanguage.JScript:
                    // Doubled braces are string.Format escapes for literal braces: name f,
                    // parameters a,b and body return a+b; give function f(a,b), then the body on
                    // its own line between braces, ending with };.
                    methodTemplate = "function {0}({1})\r\n{{\r\n{2}\r\n}};";
                    break;
                case EnumScriptLanguage.VBscript:
                    methodTemplate = "Function {0}({1})\r\n{2}\r\nEnd Function";
                    break;
            }
            string script = string.Format(methodTemplate, _methodName, ParametersString, _methodBody);
            return script;
        }
        public ScriptMethod Clone()
        {
            ScriptMethod method = new ScriptMethod();
            method.MethodName = this._methodName;
            method.MethodBody = this._methodBody;
            method.Language = this._language;
            foreach (ScriptParameter parameter in this._parameters)
            {
                // New parameters keep name and type only, so each clone starts with the default
                // empty-string Value.
                method.AppendParameters(new ScriptParameter(parameter.Name, parameter.Type));
            }
            return method;
        }
    }
}
