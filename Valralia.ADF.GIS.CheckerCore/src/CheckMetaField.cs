/*
 * A serializable description of one field to be checked. It carries a name and alias, a length, a
 * numeric range, a special value, a dictionary name or an explicit value list, and a MetaDataModel
 * reference. It is edited in a property grid through CheckMetaFieldUITypeEditor. ToString returns
 * the name, which is the text that lists and grids show for the object.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// With the base TypeConverter, the grid shows the object's ToString text and does not expand
    /// its sub-properties.
    /// </summary>
    [Serializable, Editor(typeof(CheckMetaFieldUITypeEditor), typeof(UITypeEditor)), TypeConverter(typeof(TypeConverter))]
    public class CheckMetaField
    {
        private string aliasName;
        private MetaDataModel checkDataModel;
        private int _fieldLength;
        private bool _isEnumValuesFromDic;
        private double _maxValue;
        private double _minValue;
        private string _dicName;
        private string _specialValue;
        private string name;
        private System.Collections.Generic.List<string> _valueList;

        /// <summary>
        /// Both constructors set the same defaults: empty strings, an empty value list and −1 for
        /// both range bounds. FieldLength starts at 0, IsEnumValuesFromDic at false, and the name
        /// stays null here.
        /// </summary>
        public CheckMetaField()
        {
            this._dicName = "";
            this._valueList = new System.Collections.Generic.List<string>();
            this._maxValue = -1.0;
            this._minValue = -1.0;
            this._specialValue = "";
            this.aliasName = "";
        }

        public CheckMetaField(string name)
        {
            this._dicName = "";
            this._valueList = new System.Collections.Generic.List<string>();
            this._maxValue = -1.0;
            this._minValue = -1.0;
            this._specialValue = "";
            this.aliasName = "";
            this.name = name;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string AliasName
        {
            get
            {
                return this.aliasName;
            }
            set
            {
                this.aliasName = value;
            }
        }

        public string SpecialValue
        {
            get
            {
                return this._specialValue;
            }
            set
            {
                this._specialValue = value;
            }
        }

        public double MaxValue
        {
            get
            {
                return this._maxValue;
            }
            set
            {
                this._maxValue = value;
            }
        }

        public double MinValue
        {
            get
            {
                return this._minValue;
            }
            set
            {
                this._minValue = value;
            }
        }

        public int FieldLength
        {
            get
            {
                return this._fieldLength;
            }
            set
            {
                this._fieldLength = value;
            }
        }

        public bool IsEnumValuesFromDic
        {
            get
            {
                return this._isEnumValuesFromDic;
            }
            set
            {
                this._isEnumValuesFromDic = value;
            }
        }

        public string DicName
        {
            get
            {
                return this._dicName;
            }
            set
            {
                this._dicName = value;
            }
        }

        public MetaDataModel CheckDataModel
        {
            get
            {
                return this.checkDataModel;
            }
            set
            {
                this.checkDataModel = value;
            }
        }

        /// <summary>
        /// The setter replaces the list object itself, so assigning null leaves ValueList null
        /// despite the constructor default.
        /// </summary>
        public System.Collections.Generic.List<string> ValueList
        {
            get
            {
                return this._valueList;
            }
            set
            {
                this._valueList = value;
            }
        }

        /// <summary>
        /// Returns null when no name was set, as after the parameterless constructor.
        /// </summary>
        public override string ToString()
        {
            return this.name;
        }
    }
}
