/*
 * Holds one placeholder definition: its text, an expected length, a character-class type and a
 * descriptive tag. These are plain get/set properties with no checks between them, and ToString
 * gives the placeholder text itself.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Marked Serializable so that BinaryFormatter can write it within an object graph.
    /// </summary>
    [Serializable()]
    public class CheckPlaceholder
    {
        #region 定义类型和属性
        private string _placeholder;
        /// <summary>
        /// 占位符(getter/setter)
        /// </summary>
        public string Placeholder
        {
            get
            {
                return this._placeholder;
            }
            set
            {
                this._placeholder = value;
            }
        }
        /// <summary>
        /// Stored on its own; nothing here keeps it equal to Placeholder.Length, and it stays 0
        /// until set.
        /// </summary>
        private int _lengthOfPlaceholder;
        /// <summary>
        /// 占位符长度
        /// </summary>
        public int LengthOfPlaceholder
        {
            get
            {
                return this._lengthOfPlaceholder;
            }
            set
            {
                this._lengthOfPlaceholder = value;
            }
        }
        /// <summary>
        /// Starts at enumUnKnown (-1); without this initializer it would be 0, a value the enum
        /// does not name.
        /// </summary>
        private EnumPlaceholderType _placeholderType = EnumPlaceholderType.enumUnKnown;
        /// <summary>
        /// 类型信息(getter/setter)
        /// </summary>
        public EnumPlaceholderType PlaceholderType
        {
            get
            {
                return this._placeholderType;
            }
            set
            {
                this._placeholderType = value;
            }
        }
        private string _placeholderTag;
        /// <summary>
        /// 占位符描述
        /// </summary>
        public string PlaceholderTag
        {
            get
            {
                return this._placeholderTag;
            }
            set
            {
                this._placeholderTag = value;
            }
        }
        #endregion

        #region 方法结构函数和析构函数
        public CheckPlaceholder()
        {

        }
        #endregion

        #region ToString()方法
        /// <summary>
        /// 获取该占位符的字符串表现形式
        /// </summary>
        /// <returns>返回表示占位符的字符串表现形式</returns>
        public override string ToString()
        {
            // Returns null while Placeholder has never been set.
            return this._placeholder;
        }
        #endregion
    }

}
