using System;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 数据检查中，将选择的记录信息传递到详细信息界面需要的EventArgs
    /// </summary>
    class DataObjectEventArgs:EventArgs 
    {
        /// <summary>
        /// 数据内部对象
        /// </summary>
        private GwDataObject _DataObject;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataObjectEventArgs()
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pObject">数据内部对象</param>
        public DataObjectEventArgs(GwDataObject pObject)
        {
            // The record is kept as passed; null is accepted and read back unchanged through
            // DataObject.
            this._DataObject = pObject;
        }

       /// <summary>
       /// 数据内部对象
       /// </summary>
        public GwDataObject DataObject
        {
            get { return _DataObject; }
            // The public setter lets the parameterless constructor be followed by assignment.
            set {_DataObject = value; }
        }
    }
}
