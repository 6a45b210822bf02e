/*
 * Stores one dictionary entry as a number, a key and a name, and hands every table operation to
 * CheckDicManagerDAL. Add, Modify and Delete each convert the current instance with
 * CheckDicManager2CheckDicManagerDAL and return the bool from that call. The static Select and
 * GetManagerByCode go through CheckDicManagerDAL.Singleton instead. DicKeys runs a fresh lookup by
 * the current key on every read, so callers who loop over it should read it once. The
 * TypeConverter and Editor attributes tie the class to property-grid editing, and Browsable(false)
 * keeps DicKeys out of that grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Geoprocessor;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 行业词典管理对象类
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DicManagerConverter))]//扩展控件指定
    [Editor(typeof(DicManagerUITypeEditor), typeof(UITypeEditor))]
    public class CheckDicManager
    {
        #region 变量

        private int _dicNo;
        private string _dicKey;
        private string _dicName;
        #endregion


        #region 属性

        /// <summary>
        /// 词典编号
        /// </summary>
        public int DicNo
        {
            get { return _dicNo; }
            set { _dicNo = value; }
        }

        /// <summary>
        /// 词典Key
        /// </summary>
        public string DicKey
        {
            get { return _dicKey; }
            set { _dicKey = value; }
        }

        /// <summary>
        /// 词典值（名称）
        /// </summary>
        public string DicName
        {
            get { return _dicName; }
            set { _dicName = value; }
        }

        #endregion

        #region 表操作方法

        /// <summary>
        /// 添加一条记录
        /// </summary>
        public bool Add()
        {
            // Builds a new DAL object from the field values as they are now, so set DicNo, DicKey
            // and DicName before calling; the result is whatever the insert reports.
            return CheckDicManagerDAL.CheckDicManager2CheckDicManagerDAL(this).Insert();

        }

        /// <summary>
        /// 修改一条记录
        /// </summary>
        public bool Modify()
        {

            // Uses the same conversion as Add, so which stored record is changed depends on the
            // values currently held in this instance.
            return CheckDicManagerDAL.CheckDicManager2CheckDicManagerDAL(this).Update();

        }

        /// <summary>
        /// 删除当前实例序号
        /// </summary>
        public bool Delete()
        {
            // Also converts from the current values; changing the key or number first changes
            // which record the DAL is asked to remove.
            return CheckDicManagerDAL.CheckDicManager2CheckDicManagerDAL(this).Delete();

        }

        /// <summary>
        /// 各词典下的详细条目
        /// </summary>
        [Browsable(false)]
        public IList<CheckDicDetail> DicKeys
        {
            // Runs a query on each access and passes _dicKey unchanged, including when it is null
            // or empty.
            get { return CheckDicManagerDAL.GetKeys(this._dicKey); }
        }

        /// <summary>
        /// 多条件查询
        /// </summary>
        public static IList<CheckDicManager> Select(string whereClause)
        {
            // Passes the where clause to the DAL unchanged; the caller is responsible for its
            // syntax.
            return CheckDicManagerDAL.Singleton.Select(whereClause);
        }

        /// <summary>
        /// 得到词典对象
        /// </summary>
        /// <param name="code">编码</param>
        /// <returns>词典对象</returns>
        public static CheckDicManager GetManagerByCode(string code)
        {
            // Returns whatever SelectViaItemID yields for the given code.
            return CheckDicManagerDAL.Singleton.SelectViaItemID(code);
        }

        #endregion
    }
}
