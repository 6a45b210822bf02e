/*
 * Holds one bookmark (id, name, description and extent envelope) and sends its queries and writes
 * through the shared BookMarkDAL singleton. Insert and Delete first assign this instance to the
 * singleton's Model and then call it, so the DAL acts on whichever bookmark was assigned last.
 * Those two steps must run back to back.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 表示检查工程中错误列表中的书签实体表
    /// </summary>
    public class BookMark
    {
        /// <summary>
        /// 属性
        /// </summary>
        private int _id;

        private string _name;

        private string _desc;

        private IEnvelope _enveLope;

        /// <summary>
        /// 序号
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// 书签名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// 书签描述
        /// </summary>
        public string Desc
        {
            get { return _desc; }
            set { _desc = value; }
        }
        /// <summary>
        /// 范围几何对象
        /// </summary>
        public IEnvelope EnveLope
        {
            get { return _enveLope; }
            set { _enveLope = value; }
        }

        /// <summary>
        /// 根据查询语句查询书签
        /// </summary>
        public static List<BookMark> Select(string whereClause)
        {
            // The clause goes to the DAL unchanged, so the caller must write it in the bookmark
            // table's field syntax.
            return BookMarkDAL.Singlton.Select(whereClause);
        }

        /// <summary>
        /// 验证书签名称是否重复
        /// </summary>
        public static bool IsNameConfilc(string name)
        {
            // Null is treated as an empty name, and single quotes are doubled so the value stays
            // one SQL literal; for example, a'b becomes the condition F_NAME-field = 'a''b'.
            string sql = string.Format(" {0} = '{1}'", BookMarkDAL.Fld_F_NAME, (name ?? string.Empty).Replace("'", "''"));
            // Any matching row, even the bookmark's own, counts as a conflict.
            return BookMarkDAL.Singlton.GetCount(sql) > 0;
        }

        /// <summary>
        /// 插入新书签对象
        /// </summary>
        public bool Insert()
        {
            BookMarkDAL.Singlton.Model = this;
            return BookMarkDAL.Singlton.Insert();
        }

        /// <summary>
        /// 删除书签对象
        /// </summary>
        public bool Delete()
        {
            BookMarkDAL.Singlton.Model = this;
            return BookMarkDAL.Singlton.Delete();
        }

   
    }
}
