/*
 * Reads and writes project configuration records in the TBDM_XZQ_PROJECT table. Insert turns the
 * eight string fields of the Model property into an insert statement and runs it through the DB
 * helper. SelectWhereT asks the base class for a DataTable and creates one new ProjectConfigDAL
 * per row, whose Model FetchDataRow fills column by column. The instance's Model is the only
 * state, and Insert depends on it being set beforehand.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Enum;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.GIS.CheckerCore.DataModel;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.DAL
{
    /// <summary>
    /// 项目属性对照数据操作类
    /// </summary>
    public class ProjectConfigDAL : DBObject<ProjectConfigDAL>
    {
        /// <summary>
        /// Every caller of Instance shares this one object, so a Model assigned through it stays
        /// visible to all of them until replaced; assign Model right before calling Insert.
        /// </summary>
        public static readonly ProjectConfigDAL Instance = new ProjectConfigDAL();

        /// <summary>
        /// 获取或设置数据模型
        /// </summary>
        public ProjectConfig Model { get; set; } 

        /// <summary>
        /// These column names are used both by GetInsertSQLString and FetchDataRow; ID is also the
        /// key field passed to the base class, and it is read back but never written by Insert.
        /// </summary>
        private const string CONST_TABLENAME = "TBDM_XZQ_PROJECT";
        private const string CONST_FLD_ID = "ID";
        private const string CONST_FLD_CODE = "F_CODE";
        private const string CONST_FLD_NAME = "F_NAME";
        private const string CONST_FLD_ZBLX = "F_ZBLX";
        private const string CONST_FLD_ZBX = "F_ZBX";
        private const string CONST_FLD_BLC = "F_BLC";
        private const string CONST_FLD_FDLX = "F_FDLX";
        private const string CONST_FLD_DH = "F_DH";
        private const string CONST_FLD_TY = "F_TY";

        /// <summary>
        /// Uses ID as key, this table and the Add operation; SelectWhereT relies on this
        /// constructor to create one object per fetched row.
        /// </summary>
        public ProjectConfigDAL()
            : this(CONST_FLD_ID, CONST_TABLENAME, EnumDBOperate.Add)
        {            
        }

        public ProjectConfigDAL(string keyFieldName, string tableName, EnumDBOperate dbOp)
            : base(keyFieldName, tableName, dbOp)
        { 
            
        }
        
        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public override bool Insert(IDBHelper iDBH)
        {
            //获取数据库帮助类对象
            ADF.MIS.DB.Public.DBHelper dbHelper = iDBH as ADF.MIS.DB.Public.DBHelper;
            try
            {
                // If iDBH is not the concrete DBHelper, the cast yields null and Insert returns
                // false without building any SQL; a null Model also gives false.
                if (dbHelper != null && this.Model != null)
                {
                    string strSql = GetInsertSQLString(iDBH);
                    // Success requires DoSQL to report at least one affected row; zero rows falls
                    // through to false.
                    if (dbHelper.DoSQL(strSql) > 0)
                    {
                        return true;
                    }
                } 
            }
            catch (Exception e)
            {
                // Any failure while building or running the statement surfaces as a plain
                // Exception carrying only the original message text.
                throw new Exception(e.Message);
            }
            return false;
        }

        /// <summary>
        /// 获取添加操作SQL语句
        /// </summary>
        /// <returns>返回添加SQL语句</returns>
        private string GetInsertSQLString(IDBHelper iDBH)
        {           
            // All eight columns are sent as DB_STRING and ID is left out; the iDBH passed on to
            // SQLStringUtility is the same helper Insert later runs the statement with.
            IList<DBFieldItem> flds = new List<DBFieldItem>();
            flds.Add(new DBFieldItem(CONST_FLD_CODE, this.Model.ProjectCode, EnumDBFieldType.DB_STRING));
            flds.Add(new DBFieldItem(CONST_FLD_NAME, this.Model.ProjectName, EnumDBFieldType.DB_STRING));
            flds.Add(new DBFieldItem(CONST_FLD_ZBLX, this.Model.ProjectZBLX, EnumDBFieldType.DB_STRING));
            flds.Add(new DBFieldItem(CONST_FLD_ZBX, this.Model.ProjectZBX, EnumDBFieldType.DB_STRING));
            flds.Add(new DBFieldItem(CONST_FLD_BLC, this.Model.ProjectBLC, EnumDBFieldType.DB_STRING));
            flds.Add(new DBFieldItem(CONST_FLD_FDLX, this.Model.ProjectFDLX, EnumDBFieldType.DB_STRING));
            flds.Add(new DBFieldItem(CONST_FLD_DH, this.Model.ProjectDH, EnumDBFieldType.DB_STRING));
            flds.Add(new DBFieldItem(CONST_FLD_TY, this.Model.ProjectTY, EnumDBFieldType.DB_STRING));
            string sql = SQLStringUtility.GetInsertSQL(CONST_TABLENAME, flds, iDBH);
            return sql;
        }

        /// <summary>
        /// 工具函数（仅供内部调用，分层使用）
        /// 数据库表的行列数据赋值到成员变量
        /// </summary>
        /// <param name="row">数据行</param>
        /// <param name="projectDAL">成员变量</param>
        /// <returns></returns>
        private void FetchDataRow(DataRow row, ProjectConfigDAL projectDAL)
        {
            // A fresh ProjectConfig replaces any earlier model. DataRow's indexer throws when a
            // column is missing, so the selected table must contain all nine columns; DBNull cells
            // are skipped and keep the property's default.
            projectDAL.Model = new ProjectConfig();
            if (!Convert.IsDBNull(row[CONST_FLD_ID]))
            {
                projectDAL.Model.ProjectID = Convert.ToInt32(row[CONST_FLD_ID]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_CODE]))
            {
                projectDAL.Model.ProjectCode = Convert.ToString(row[CONST_FLD_CODE]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_NAME]))
            {
                projectDAL.Model.ProjectName = Convert.ToString(row[CONST_FLD_NAME]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_ZBLX]))
            {
                projectDAL.Model.ProjectZBLX = Convert.ToString(row[CONST_FLD_ZBLX]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_ZBX]))
            {
                projectDAL.Model.ProjectZBX = Convert.ToString(row[CONST_FLD_ZBX]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_BLC]))
            {
                projectDAL.Model.ProjectBLC = Convert.ToString(row[CONST_FLD_BLC]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_FDLX]))
            {
                projectDAL.Model.ProjectFDLX = Convert.ToString(row[CONST_FLD_FDLX]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_DH]))
            {
                projectDAL.Model.ProjectDH = Convert.ToString(row[CONST_FLD_DH]);
            }
            if (!Convert.IsDBNull(row[CONST_FLD_TY]))
            {
                projectDAL.Model.ProjectTY = Convert.ToString(row[CONST_FLD_TY]);
            }
        }

        /// <summary>
        /// 获取符合指定条件的泛型集合
        /// </summary>
        /// <param name="iDBH">数据库提供者</param>
        /// <param name="whereClause">SQL语句的查询条件</param>
        /// <returns>返回符合指定条件的泛型集合</returns>
        public override List<ProjectConfigDAL> SelectWhereT(IDBHelper iDBH, string whereClause)
        {
            // A null table from the base query yields an empty list; each row gets its own
            // ProjectConfigDAL, so the returned models are not shared with each other or with
            // Instance.
            System.Data.DataTable dt = base.SelectWhere(iDBH, whereClause);
            List<ProjectConfigDAL> result = new List<ProjectConfigDAL>();
            try
            {
                if (dt != null)
                {
                    ProjectConfigDAL modelTemp = null;
                    foreach (DataRow row in dt.Rows)
                    {
                        modelTemp = new ProjectConfigDAL();
                        FetchDataRow(row, modelTemp);
                        result.Add(modelTemp);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }   
        }
    }
}
