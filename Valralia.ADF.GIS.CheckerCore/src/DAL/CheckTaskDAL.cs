/*
 * Reads and writes check tasks in the TBCHECK_TASK table through an IDBHelper passed in by the
 * caller, with one shared instance reached through SingleInstance. Insert and Update build the
 * same seventeen-column list from a CheckTask and hand it to SQLStringUtility for the SQL text,
 * which DoSQL then runs. Select runs a SELECT * with an optional WHERE and maps each row back
 * through FillDataInfo, which reads the same seventeen columns. Booleans are stored as 1 or 0 and
 * read back as greater than zero, and the task state is stored as its integer value. A new column
 * must be added to Insert, Update and FillDataInfo together.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Public.Enum;
using System.Data;
using Valralia.ADF.MIS.DB.Public;

namespace Valralia.ADF.GIS.CheckerCore.DAL
{
    /// <summary>
    /// 检查任务数据库操作对象
    /// </summary>
    internal class CheckTaskDAL
    {
        //单件实体
        static CheckTaskDAL _instance = null;

        /// <summary>
        /// 单件实体
        /// </summary>
        public static CheckTaskDAL SingleInstance
        {
            // The instance is created on first access and then shared by every caller; it holds no
            // state, since each method works only on the db and task passed in.
            get
            {
                if (_instance == null)
                {
                    _instance = new CheckTaskDAL();
                }

                return _instance;
            }
        }
        
        /// <summary>
        /// 插入检查任务
        /// </summary>
        /// <param name="db"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public bool Insert(IDBHelper db, CheckTask task)
        {
            string sqlString = string.Empty;
            IList<DBFieldItem> checkTaskCloumns = new List<DBFieldItem>();

            // The new ID is written back into the caller's task before the insert runs, so the
            // task carries it even if the insert then fails.
            task.ID = db.GetNextValidID("TBCHECK_TASK", "F_ID");            
            checkTaskCloumns.Add(new DBFieldItem("F_ID", task.ID, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_NAME", task.Name, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_SCHEMEID", task.SchemaID, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TASKSCORE", task.TaskScore, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_STATE", (int)task.TaskState, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TASKTYPE", task.TaskType, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TASKPATH", task.WorkPath, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_DESCRIPTION", task.Description, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_CREATOR", task.Creator, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_CREATETIME", task.CreationTime, EnumDBFieldType.EN_DB_DATETIME));
            checkTaskCloumns.Add(new DBFieldItem("F_DATASOURCE", task.DataSourcePath, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_ISEXECUTED", task.Executed ? 1 : 0, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_ALLOWEXECUTE", task.AllowExecute ? 1 : 0, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TOPODATASETNAME", task.TopoDatasetName, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_MARKED", task.Marked ? 1 : 0, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_VERSION", task.Version, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TOPODATASOURCE", task.TopologyPersonalGDBPath, EnumDBFieldType.EN_DB_STRING));

            // If building the SQL throws, the error is only logged and sqlString stays empty, and
            // that empty string is what DoSQL receives below.
            try
            {
                sqlString = SQLStringUtility.GetInsertSQL("TBCHECK_TASK", checkTaskCloumns, db); 
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            // Success means DoSQL reported at least one affected row; a return of 0 or less gives
            // false.
            bool result = db.DoSQL(sqlString) > 0;

            return result;
        }

        /// <summary>
        /// 根据编码删除检查任务表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Delete(IDBHelper db, int id)
        {
            // The id is written unquoted, e.g. id 7 gives F_ID = 7.
            string whereClause = "F_ID = " + id;
            db.DeleteRow("TBCHECK_TASK", whereClause);

            // The result of DeleteRow is not checked, so true is returned whether or not a row was
            // removed.
            return true;
        }

        /// <summary>
        /// 更新检查任务记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        public bool Update(IDBHelper db, CheckTask task)
        {
            string sqlString = string.Empty;
            // Unlike Delete and Select, the id is quoted here, e.g. ID 7 gives F_ID = '7'.
            string whereClause = "F_ID = '" + task.ID + "'";

            IList<DBFieldItem> checkTaskCloumns = new List<DBFieldItem>();
            // F_ID is included in the SET list with its current value, so the key is written back
            // unchanged; the list matches Insert column for column.
            checkTaskCloumns.Add(new DBFieldItem("F_ID", task.ID, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_NAME", task.Name, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_SCHEMEID", task.SchemaID, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TASKSCORE", task.TaskScore, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_STATE", (int)task.TaskState, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TASKTYPE", task.TaskType, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TASKPATH", task.WorkPath, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_DESCRIPTION", task.Description, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_CREATOR", task.Creator, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_CREATETIME", task.CreationTime, EnumDBFieldType.EN_DB_DATETIME));
            checkTaskCloumns.Add(new DBFieldItem("F_DATASOURCE", task.DataSourcePath, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_ISEXECUTED", task.Executed ? 1 : 0, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_ALLOWEXECUTE", task.AllowExecute ? 1 : 0, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TOPODATASETNAME", task.TopoDatasetName, EnumDBFieldType.EN_DB_STRING));
            checkTaskCloumns.Add(new DBFieldItem("F_MARKED", task.Marked ? 1 : 0, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_VERSION", task.Version, EnumDBFieldType.EN_DB_INT));
            checkTaskCloumns.Add(new DBFieldItem("F_TOPODATASOURCE", task.TopologyPersonalGDBPath, EnumDBFieldType.EN_DB_STRING));

            // Unlike Insert, errors while building the SQL are not caught here and reach the
            // caller.
            sqlString = SQLStringUtility.GetUpdateSQL("TBCHECK_TASK", checkTaskCloumns, whereClause, db);

            bool result = db.DoSQL(sqlString) > 0;

            return result;
        }

        /// <summary>
        /// 联合查询检查任务详细信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        public List<CheckTask> Select(IDBHelper db, string whereClause)
        {
            //查询基本数据项
            string sqlText = "SELECT " + this.getSelectField() + " FROM TBCHECK_TASK";

            // A null or empty whereClause selects every row; otherwise the text is appended as it
            // is, so it must be a valid condition on TBCHECK_TASK columns.
            if (!string.IsNullOrEmpty(whereClause))
            {
                sqlText += " WHERE " + whereClause;
            }           

            DataTable dt = db.DoQueryEx("TBCHECK_TASK", sqlText, true);

            // No rows gives null rather than an empty list, so callers must test for null before
            // using the result.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            List<CheckTask> checkTaskList = new List<CheckTask>();
            CheckTask checkTask = null;

            foreach (DataRow dr in dt.Rows)
            {
                // A fresh CheckTask is made for each row; if FillDataInfo fails partway, the
                // partly filled task is still added.
                checkTask = new CheckTask();

                this.FillDataInfo(checkTask, dr);

                checkTaskList.Add(checkTask);
            }

            return checkTaskList;
        }

        /// <summary>
        /// 按任务编号检索检查任务
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public CheckTask Select(IDBHelper db, int id)
        {
            // Reuses the list query, e.g. id 7 gives WHERE F_ID=7.
            List<CheckTask> checkTasks = this.Select(db, "F_ID=" + id);

            if (checkTasks == null || checkTasks.Count == 0)
            {
                return null;
            }

            // If several rows share the ID, only the first one returned by the query is used.
            return checkTasks[0];
        }

        /// <summary>
        /// 将检查任务详细信息存储到数据库中
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="iID">任务编码</param>
        private void Save2DB(IDBHelper db, object data, int iID)
        {
            
        }

        /// <summary>
        /// 查询检查任务基本信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="row"></param>
        private void FillDataInfo(CheckTask task, DataRow row)
        {
            // Fields are set in this order; if one read throws, the error is logged and every
            // later field keeps the value the new CheckTask started with.
            try
            {
                task.ID = GetSafeDataUtility.ValidateDataRow_N(row, "F_ID");
                task.Name = GetSafeDataUtility.ValidateDataRow_S(row, "F_NAME");
                task.SchemaID = GetSafeDataUtility.ValidateDataRow_N(row, "F_SCHEMEID");
                task.TaskScore = GetSafeDataUtility.ValidateDataRow_S(row, "F_TASKSCORE");
                // The stored integer is cast straight to EnumCheckTaskState, so a number with no
                // matching member is kept as that number rather than rejected.
                task.TaskState = (EnumCheckTaskState)GetSafeDataUtility.ValidateDataRow_N(row, "F_STATE");
                task.TaskType = GetSafeDataUtility.ValidateDataRow_N(row, "F_TASKTYPE");
                task.WorkPath = GetSafeDataUtility.ValidateDataRow_S(row, "F_TASKPATH");
                task.Description = GetSafeDataUtility.ValidateDataRow_S(row, "F_DESCRIPTION");
                task.Creator = GetSafeDataUtility.ValidateDataRow_S(row, "F_CREATOR");
                task.CreationTime = GetSafeDataUtility.ValidateDataRow_T(row, "F_CREATETIME");
                task.DataSourcePath = GetSafeDataUtility.ValidateDataRow_S(row, "F_DATASOURCE");
                // Any positive value reads as true and zero or a negative value as false, which
                // matches the 1 or 0 written by Insert and Update.
                task.Executed = (GetSafeDataUtility.ValidateDataRow_N(row, "F_ISEXECUTED")) > 0 ? true : false;
                task.AllowExecute = (GetSafeDataUtility.ValidateDataRow_N(row, "F_ALLOWEXECUTE")) > 0 ? true : false;
                task.TopoDatasetName = GetSafeDataUtility.ValidateDataRow_S(row, "F_TOPODATASETNAME");
                task.Marked = (GetSafeDataUtility.ValidateDataRow_N(row, "F_MARKED")) > 0 ? true : false;
                task.Version = GetSafeDataUtility.ValidateDataRow_N(row, "F_VERSION");//新加一个字段 version 来判断检查表版本
                task.TopologyPersonalGDBPath = GetSafeDataUtility.ValidateDataRow_S(row, "F_TOPODATASOURCE");
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 查询字段
        /// </summary>
        /// <returns></returns>
        private string getSelectField()
        {
            // All columns are selected, and FillDataInfo picks the ones it needs by name.
            return "*";
        }
    }
}
