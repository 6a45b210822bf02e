//功能描述：元数据模型类
using System.Collections.Generic;
using System;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region 元数据模型类

    /// <summary>
    /// 描述：元数据模型类
    /// </summary>
    [Serializable]
    public class MetaDataModel : ICheckOM
    {
        /// <summary>
        /// Ordered list of metadata fields; the string indexer searches it front to back, and the
        /// Fields setter can replace it wholesale.
        /// </summary>
        private List<CheckMetaField> fields;
        private string name;
        private enumMapScale scale;
        private enumMetadataType dataType;
        /// <summary>
        /// Starts as true, so a new model counts as cell data until set otherwise.
        /// </summary>
        private bool _isCellData = true;        //应为数据集或数据单元
        /// <summary>
        /// Both field-name settings start as empty strings rather than null.
        /// </summary>
        private string _mapNOField = "";        //图号
        private string _mapNameField = "";      //图名

        /// <summary>
        /// 构造元数据模型类的新实例
        /// </summary>
        public MetaDataModel()
        {
            // The list is created here so Fields and the indexer work on a new model without any
            // setup.
            fields = new List<CheckMetaField>();
        }

        public bool IsCellData
        {
            get
            {
                return _isCellData;
            }
            set
            {
                _isCellData = value;
            }
        }

        public string MapNOField
        {
            get
            {
                return _mapNOField;
            }
            set
            {
                _mapNOField = value;
            }
        }

        public string MapNameField
        {
            get
            {
                return _mapNameField;
            }
            set
            {
                _mapNameField = value;
            }
        }

        /// <summary>
        ///获取元数据字段列表
        /// </summary>
        public List<CheckMetaField> Fields
        {
            get
            {
                return fields;
            }
            // Assigning null here makes the string indexer throw on its next lookup, because it
            // enumerates the list without a null check.
            set
            {
                fields = value;
            }
        }
        /// <summary>
        ///获取或设置指定名称字段
        /// </summary>
        /// <param name="name">元数据字段名称</param>
        public CheckMetaField this[string name]
        {
            // Lookup is case-insensitive and returns the first matching field; with fields "Scale"
            // and "SCALE", the key "scale" yields "Scale", and no match gives null. Only a getter
            // exists, so fields are added through Fields.
            get
            {
                foreach (CheckMetaField f in fields)
                {
                    if (String.Compare(f.Name, name, true) == 0)
                        return f;
                }
                return null;
            }
        }

        /// <summary>
        /// 返回模型中的元数据名称
        /// </summary>
        /// <returns>元数据模型名称</returns>
        public override string ToString()
        {
            // Returns the raw name, which is null until Name is set.
            return this.name;
        }

        /// <summary>
        ///获取或设定名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        ///获取或设定比例尺
        /// </summary>
        public enumMapScale Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }
        /// <summary>
        ///获取或设定元数据类型
        /// </summary>
        public enumMetadataType DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                dataType = value;
            }
        }


    }
    #endregion
}
