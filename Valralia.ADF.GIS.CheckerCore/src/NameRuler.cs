/*
 * Holds the settings used to name data files: an EnumDataFileNameRuler choice, a map scale and an
 * optional CustomNameRuler. The parameterless constructor leaves the custom rule null, while the
 * other constructor builds one from a type and content. Clone copies the two enum values and
 * rebuilds the custom rule as a new object.
 */
using System;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 命名规则
    /// </summary>
    [Serializable]
    public class NameRuler
    {
        /// <summary>
        /// 空构造函数
        /// </summary>
        public NameRuler()
        {
        }
        /// <summary>
        /// Sets only the custom rule; the file rule and scale keep their defaults of
        /// SameWithCurrentFile and emsLarge.
        /// </summary>
        public NameRuler(EnumCustomNameRulerType type, object content)
        {
            _customNameRuler = new CustomNameRuler(type, content);
        }

        #region 属性集
        /// <summary>
        /// 文件命名规则
        /// </summary>
        private EnumDataFileNameRuler _fileNameRuler = EnumDataFileNameRuler.SameWithCurrentFile;
        public EnumDataFileNameRuler FileNameRuler
        {
            get { return _fileNameRuler; }
            set { this._fileNameRuler = value; }
        }

        /// <summary>
        /// 比例尺
        /// </summary>
        private enumMapScale _scale = enumMapScale.emsLarge;
        public enumMapScale Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        /// <summary>
        /// 自定义命名规则
        /// </summary>
        private CustomNameRuler _customNameRuler;
        public CustomNameRuler CustomNameRuler
        {
            get
            {
                return _customNameRuler;
            }
            set
            {
                _customNameRuler = value;
            }
        }
        #endregion

        #region 深度拷贝
        /// <summary>
        /// 深度拷贝
        /// </summary>
        /// <returns></returns>
        public NameRuler Clone()
        {
            NameRuler clone = new NameRuler();
            clone.FileNameRuler = this._fileNameRuler;
            clone.Scale = _scale;
            // A null custom rule becomes a new default CustomNameRuler in the clone, so a clone
            // never has a null CustomNameRuler even when its source does.
            if (this._customNameRuler == null)
            {
                clone.CustomNameRuler = new CustomNameRuler();
            }
            else
            {
                // Type and CustomString go through the constructor, and the placeholder name and
                // entries are copied afterwards. This needs the new rule's Placeholder and its
                // Placeholders list to exist already.
                clone.CustomNameRuler = new CustomNameRuler(this._customNameRuler.Type, this._customNameRuler.CustomString);
                clone.CustomNameRuler.Placeholder.Name = this._customNameRuler.Placeholder.Name;
                // AddRange copies the entries into the clone's own list, so the lists are
                // separate, but any reference-type entries are shared between source and clone.
                clone.CustomNameRuler.Placeholder.Placeholders.AddRange(this._customNameRuler.Placeholder.Placeholders);
            }

            return clone;
        }
        #endregion
    }
}
