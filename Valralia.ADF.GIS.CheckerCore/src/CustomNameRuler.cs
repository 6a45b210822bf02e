/*
 * Serializable naming rules. CustomNameRuler holds either a literal string or a placeholder
 * pattern, chosen by Type. CheckNamePlaceholder keeps the pattern's display text and its segments.
 * No regular expression is stored: DataModelUtility builds one from the segments and the name each
 * time RegexStringOfName is read, so changing either changes the match at once.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 自定义的文件命名规则：固定字符串、脚本、占位符格式或插件。
    /// </summary>
    [Serializable]
    public class CustomNameRuler
    {
        private EnumCustomNameRulerType type = EnumCustomNameRulerType.String;
        private string customString = string.Empty;
        private CheckNamePlaceholder placeholder = new CheckNamePlaceholder();

        public CustomNameRuler()
        {
        }

        public CustomNameRuler(EnumCustomNameRulerType type, object content)
        {
            this.type = type;
            // Content that is a CheckNamePlaceholder fills Placeholder, whatever type is passed.
            // Any other content is kept as its ToString text, and null is kept as empty. The
            // member not filled keeps its default value.
            if (content is CheckNamePlaceholder p)
            {
                placeholder = p;
            }
            else
            {
                customString = content == null ? string.Empty : content.ToString();
            }
        }

        public EnumCustomNameRulerType Type { get { return type; } set { type = value; } }

        /// <summary>前缀、后缀等固定字符串（也用于脚本、插件的内容）</summary>
        public string CustomString { get { return customString; } set { customString = value ?? string.Empty; } }

        /// <summary>占位符格式的名称</summary>
        public CheckNamePlaceholder Placeholder { get { return placeholder; } set { placeholder = value ?? new CheckNamePlaceholder(); } }

        public override string ToString()
        {
            // Only the Placeholder type shows the pattern. Every other type, including script and
            // plugin, shows CustomString.
            return type == EnumCustomNameRulerType.Placeholder ? placeholder.ToString() : customString;
        }
    }

    /// <summary>
    /// 由占位符组成的名称格式，如“[测区号]_c.zip”：Name 为显示文本，Placeholders 为各段（字面文字的类型为 enumUnKnown）。
    /// </summary>
    [Serializable]
    public class CheckNamePlaceholder
    {
        private string name = string.Empty;
        private List<CheckPlaceholder> placeholders = new List<CheckPlaceholder>();

        public string Name { get { return name; } set { name = value ?? string.Empty; } }

        public List<CheckPlaceholder> Placeholders { get { return placeholders; } set { placeholders = value ?? new List<CheckPlaceholder>(); } }

        /// <summary>名称格式的正则表达式（整名匹配）；没有名称时为空串</summary>
        public string RegexStringOfName
        {
            // A null from DataModelUtility becomes an empty string, so callers never receive null.
            get { return DataModelUtility.GetRegexStringFromName(placeholders, name) ?? string.Empty; }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
