/*
 * Describes one named, typed script argument and renders its Value as script source text.
 */
using System;
namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class ScriptParameter
    {
        public string Name = string.Empty;
        public EnumScriptParameterType Type = EnumScriptParameterType.String;
        public object Value = "";

        public ScriptParameter(string name, EnumScriptParameterType type)
        {
            this.Name = name;
            this.Type = type;
        }

        public string GetExpression()
        {
            switch (this.Type)
            {
                case EnumScriptParameterType.String:
                    // String values are wrapped in double quotes with no escaping; Number and
                    // every other type use Value.ToString(), which throws when Value is null.
                    return "\"" + this.Value + "\"";
                case EnumScriptParameterType.Number:
                    return Value.ToString();
                default:  //专题属性
                    return Value.ToString();
            }
        }
    }
}
