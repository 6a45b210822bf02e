/*
 * Holds one code item as an integer id plus key, name and code strings, each exposed through a
 * plain get/set property with no checks. The class attributes send property-grid display to
 * DicDetailConvertor and editing to DicDetailUITypeEditor, and mark it serializable.
 */
using System;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.UIEditor.TypeConverter;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 编码项明细
    /// </summary>
    [Editor(typeof(DicDetailUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(DicDetailConvertor))]
    [Serializable]
    public class CheckDicDetail
    {
        #region 变量
        /// <summary>
        /// ID
        /// </summary>
        private int _fid;

        /// <summary>
        /// 键值
        /// </summary>
        private string _dicKey;

        /// <summary>
        /// 名称
        /// </summary>
        private string _dicName;

        /// <summary>
        /// 代码
        /// </summary>
        private string _dicCode; 
        #endregion

        #region 属性
        /// <summary>
        /// ID
        /// </summary>
        public int Fid
        {
            // No initializer or constructor sets the fields, so a new instance has Fid 0 and
            // DicKey, DicName and DicCode null until assigned.
            get { return _fid; }
            set { _fid = value; }
        }

        /// <summary>
        /// 键值
        /// </summary>
        public string DicKey
        {
            get { return _dicKey; }
            set { _dicKey = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string DicName
        {
            get { return _dicName; }
            set { _dicName = value; }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public string DicCode
        {
            get { return _dicCode; }
            set { _dicCode = value; }
        }
        #endregion
    }
}
