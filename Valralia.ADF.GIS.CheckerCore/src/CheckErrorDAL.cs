/*
 * Stores quality-check error records in the ERRORINFO table and reads them back as CheckError
 * models, counts and report tables. A CheckErrorDAL instance wraps one model in Model. Insert and
 * Update first write the scalar columns built by GetFieldInsertItems or GetFieldUpdateItems. They
 * then store the location, image, plane-position and elevation-point objects as BinaryFormatter
 * blobs keyed by ERRORID, so the row and its ID must exist before any blob is saved. Queries build
 * SQL text for the shared GlobalDBHelper and pass result tables to DataTable2CheckError,
 * DataTable2CheckErrorNotWithGraph or DataTable2CheckErrorDAL, which differ in how much blob and
 * location data they read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Drawing;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Each instance carries one CheckError in Model for the instance-level Insert, Update and
    /// Delete. The static members and the query methods never read Model, so the shared Singleton
    /// can serve them without a model being set.
    /// </summary>
    public class CheckErrorDAL : DALBase<CheckErrorDAL>
    {
        #region static

        /// <summary>
        /// Every query in this class targets this table, except the overloads that take a table
        /// name from the caller and put it into the SQL as given.
        /// </summary>
        public static readonly string TABLE_NAME = "ERRORINFO";
        /// <summary>
        /// Primary key column. Insert reads its maximum back after the insert, and every blob read
        /// or write finds its row through this column and the model's ID.
        /// </summary>
        public static readonly string F_ERRORID = "ERRORID";
        /// <summary>
        /// Holds the rule's Name. GetRules lists its distinct values, and the converters copy it
        /// back into Rule.Name.
        /// </summary>
        public static readonly string F_RULEID = "RULEID";
        /// <summary>
        /// Holds the rule's AliasName. Both field builders write an empty string here when the
        /// model has no Rule.
        /// </summary>
        public static readonly string F_RULE = "RULE";
        /// <summary>
        /// DataTable2CheckError copies this column into both the model and its Rule, so the two
        /// categories match after a read.
        /// </summary>
        public static readonly string F_CHECKITEMCATEGORY = "CHECKITEMCATEGORY";
        /// <summary>
        /// Free text level. GetVipErrorCount, GetImpErrorCount and GetNorErrorCount compare it with
        /// fixed string literals, so stored text must match those literals exactly to be counted.
        /// </summary>
        public static readonly string F_ERRORLEVEL = "ERRORLEVEL";
        /// <summary>
        /// Stored as 0 or 1 from the model's bool. Readers treat any value above zero as true, and
        /// several counts and averages keep only rows holding 0 here.
        /// </summary>
        public static readonly string F_ISEXCEPTION = "ISEXCEPTION";
        public static readonly string F_EXCEPTIONDESC = "EXCEPTIONDESC";
        public static readonly string F_ERRORDESCRIPTION = "ERRORDESCRIPTION";
        public static readonly string F_LAYERNAME = "LAYERNAME";
        public static readonly string F_RELATEDLAYERNAME = "RELATEDLAYERNAME";
        public static readonly string F_FIELDNAME = "FIELDNAME";
        /// <summary>
        /// GetErrorsOfLayer skips rows whose value in this column is -1.
        /// </summary>
        public static readonly string F_ERRORFEATUREOID = "ERRORFEATUREOID";
        /// <summary>
        /// Blob column holding a BinaryFormatter-serialized ErrorLocation. It is written only after
        /// the row exists and is read back by DataTable2CheckError and DataTable2CheckErrorDAL.
        /// </summary>
        public static readonly string F_ERRORLOCATION = "ERRORLOCATION";
        //检查编号，给情报网用的，本身无意义
        public static readonly string F_GHCHECKITEMCODE = "GHCHECKITEMCODE";
        public static readonly string F_ERROROLDOID = "ERROROLDOID";
        public static readonly string F_RELATEDFEATURES = "RELATEDFEATURES";
        public static readonly string F_TASKDATAFILE = "TASKDATAFILE";
        /// <summary>
        /// Counts, paging and averages match this column by prefix with LIKE, so a code also
        /// selects every longer code that starts with it. For example, 0101 also matches 010102.
        /// </summary>
        public static readonly string F_CHECKITEMCODE = "CHECKITEMCODE";
        /// <summary>
        /// Stored as 0 or 1 and read back through Convert.ToBoolean, which turns any non-zero value
        /// into true.
        /// </summary>
        public static readonly string F_ISMODIFY = "ISMODIFY";
        public static readonly string F_MODIFYDESC = "MODIFYDESC";
        public static readonly string F_CheckItemName = "CheckItemName";
        /// <summary>
        /// 质检分类标识
        /// </summary>
        public static readonly string F_ClassifyFlag = "ClassifyFlag";

        /// <summary>
        /// 检查文件的绝对路径
        /// </summary>
        public static readonly string F_CHECKOBJECTFILE = "CHECKOBJECTFILE";

        /// <summary>
        /// 错误图形字段
        /// </summary>
        public static readonly string F_ERRORIMAGE = "ERRORQUICKVIEW";

        /// <summary>
        /// 图幅号
        /// </summary>
        public static readonly string F_MapSheet = "MapSheet";

        /// <summary>
        /// 土改坐标信息
        /// </summary>
        public static readonly string F_POSITIONINFO = "PositionInfo";
        /// <summary>
        /// Numeric column that the three CalculateErrorInValue overloads turn into a mean, a mean
        /// of absolute values or a root-mean-square.
        /// </summary>
        public static readonly string F_ERRORINVALUE = "ERRORINVALUE";
        /// <summary>
        /// Declared alongside the other column names but not read or written anywhere in this
        /// class.
        /// </summary>
        public static readonly string F_QualityItemCode = "QualityItemCode";
        /// <summary>
        /// Integer feature level. GetFeatureVipErrorCount counts rows holding 2,
        /// GetFeatureImpErrorCount rows holding 1 and GetFeatureNorErrorCount rows holding 0.
        /// </summary>
        public static readonly string F_ErrorFeatureLevel = "ErrorFeatureLevel";
        /// <summary>
        /// 专门增加检查对象的类型——针对XZ项目中三态数据
        /// </summary>
        public static readonly string F_CHECKOBJECTTYPE = "CHECKOBJECTTYPE";

        /// <summary>
        /// Written only when the model's value is non-empty, so rows without one keep whatever the
        /// column holds by default.
        /// </summary>
        public static readonly string F_ERRORFEATUREBSM = "ERRORFEATUREBSM";

        /// <summary>
        /// 统计字段名称 针对统计类错误
        /// </summary>
        public static readonly string F_EXTENTKEY = "EXTENTKEY";

        /// <summary>
        /// 统计字段的值 针对统计类错误
        /// </summary>
        public static readonly string F_EXTENTVALUE = "EXTENTVALUE";

        //内外业一致性检查字段
        public static readonly string F_DotMark = "DotMark";
        /// <summary>
        /// Blob column for a BinaryFormatter-serialized PlanePositionPrecision object, written by
        /// Insert and Update and restored only by DataTable2CheckError.
        /// </summary>
        public static readonly string F_PLANEPOSITIONINFO = "PLANEPOSITIONINFO";
        public static readonly string F_ReferenceX = "ReferenceX";
        public static readonly string F_ReferenceY = "ReferenceY";
        public static readonly string F_MapX = "MapX";
        public static readonly string F_MapY = "MapY";
        public static readonly string F_ErrorX = "ErrorX";
        public static readonly string F_ErrorY = "ErrorY";
        public static readonly string F_DistanceError = "DistanceError";
        /// <summary>
        /// Blob column for a BinaryFormatter-serialized ElevationPointError object, handled in the
        /// same way as the plane-position blob.
        /// </summary>
        public static readonly string F_ELEVATIONPOINTINFO = "ELEVATIONPOINTINFO";
        public static readonly string F_ReferenceElevationValue = "ReferenceElevationValue";
        public static readonly string F_MapElevationValue = "MapElevationValue";
        public static readonly string F_DValue = "DValue";
        //等高线
        public static readonly string F_CONTOURELEVATIONINFO = "CONTOURELEVATIONINFO";
        /// <summary>
        /// Carries the same column name as F_ReferenceX, and the next constant the same name as
        /// F_ReferenceY, so each pair refers to one column.
        /// </summary>
        public static readonly string F_ContourReferenceX = "ReferenceX";
        public static readonly string F_ContourReferenceY = "ReferenceY";
        public static readonly string F_ContourReferenceZ = "ReferenceZ";
        public static readonly string F_InterpolateZ = "InterpolateZ";
        public static readonly string F_ElevationError = "ElevationError";


        /// <summary>
        /// Shared instance created when the type loads. Its Model stays null, so it suits only
        /// members that never read Model, such as the queries and counts.
        /// </summary>
        public static CheckErrorDAL Singleton = new CheckErrorDAL();

        #endregion

        /// <summary>
        /// The record that Insert, Update and Delete read from and write to. All three dereference
        /// it without a null test, so it must be set before any of them is called.
        /// </summary>
        private CheckError _model;

        /// <summary>
        /// Assigning a model does not load or save anything. The next Insert or Update writes
        /// whatever the model holds at that moment.
        /// </summary>
        public CheckError Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        /// <param name="value">字符串值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal. For
            // example, O'Neil becomes O''Neil. A null value passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Insert方法
        /// </summary>
        /// <returns>bool</returns>
        public override bool Insert()
        {
            bool success = false;
            System.String sql = System.String.Empty;
            try
            {
                // The insert field list draws a new key from GetNextID, so the row is inserted
                // with its ERRORID already filled.
                sql = SQLStringUtility.GetInsertSQL(TABLE_NAME, 
                    this.GetFieldInsertItems(),
                    ApplicationUtility.GlobalDBHelper);

                success = this.DoSQL(sql);

                // Blobs are keyed by ERRORID, so the key must be on the model before any of them
                // is written. The table's maximum key is read back for that purpose.
                if (success == true)//获取新添加错误的ID值
                {
                    // Falls back to 1 when the query gives no row or a null maximum.
                    int newID = 1;
                    string sql2 = "select max(" + CheckErrorDAL.F_ERRORID + ") as NewID from " + TABLE_NAME;
                    System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql2);
                    object obj = null;
                    if (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            obj = reader["NewID"];//这里是最大的ID
                            newID = System.Convert.ToInt32(obj);
                        }
                        
                    }
                    // After a successful insert, callers see the stored key on the model, and
                    // later Update and Delete calls on this instance use it in their WHERE
                    // clauses.
                    this._model.ID = newID;
                    reader.Close();
                    reader.Dispose();

                    //写入错误几何
                    if (this._model.ErrLocation != null)
                    {
                        // The ErrorLocation is serialized with BinaryFormatter into memory, and
                        // the stream's buffer is stored in the ERRORLOCATION blob of the row whose
                        // key was just read.
                        using (System.IO.MemoryStream ms = new MemoryStream())
                        {
                            BinaryFormatter serializer = new BinaryFormatter();
                            serializer.Serialize(ms, _model.ErrLocation);

                            byte[] data = ms.GetBuffer();
                            ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ID, F_ERRORID,
                                                                             TABLE_NAME,
                                                                             F_ERRORLOCATION, ref data);
                            ms.Close();
                        }
                    }

                    //写入错误图像
                    if (this._model.ErrorImage != null)
                    {
                        // The image takes the same serialize-then-store path into the
                        // ERRORQUICKVIEW column, and DataTable2CheckError reverses it with a
                        // matching Deserialize.
                        using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                        {
                            BinaryFormatter serializer = new BinaryFormatter();
                            serializer.Serialize(ms, this._model.ErrorImage);

                            byte[] data = ms.GetBuffer();
                            ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ID, F_ERRORID,
                                                                             TABLE_NAME,
                                                                             F_ERRORIMAGE, ref data);

                            ms.Close();
                        }
                    }
                    //写入错误定位信息
                    if (this._model.ErrorLocateInfo != null)
                    {
                        // && binds tighter than ||, so the test passes when EleCollection is
                        // non-null and non-empty, or when Element alone is set. An info object
                        // with neither is not stored.
                        if (this._model.ErrorLocateInfo.EleCollection != null &&
                            this._model.ErrorLocateInfo.EleCollection.Count > 0 ||
                            this._model.ErrorLocateInfo.Element != null)
                        {
                            // The back reference lets the location info's own Insert reach this
                            // error, including the ID assigned above. It must therefore be set
                            // before that Insert runs.
                            this._model.ErrorLocateInfo.CheckError = this._model;
                            this._model.ErrorLocateInfo.Insert();
                        }
                    }
                    //平面位置中误差错误定位信息
                    if (this._model.PositionPrecisionInfo != null)
                    {
                        // Plane-position and elevation-point details are stored the same way in
                        // their own blob columns, and each is skipped when the model's property is
                        // null.
                        using (System.IO.MemoryStream ms = new MemoryStream())
                        {
                            BinaryFormatter serializer = new BinaryFormatter();
                            serializer.Serialize(ms, _model.PositionPrecisionInfo);

                            byte[] data = ms.GetBuffer();
                            ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ID, F_ERRORID,
                                                                             TABLE_NAME,
                                                                             F_PLANEPOSITIONINFO, ref data);
                            ms.Close();
                        }
                    }
                    //高程点错误定位信息
                    if (this._model.ElevationPointErrorInfo != null)
                    {
                        using (System.IO.MemoryStream ms = new MemoryStream())
                        {
                            BinaryFormatter serializer = new BinaryFormatter();
                            serializer.Serialize(ms, _model.ElevationPointErrorInfo);

                            byte[] data = ms.GetBuffer();
                            ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ID, F_ERRORID,
                                                                             TABLE_NAME,
                                                                             F_ELEVATIONPOINTINFO, ref data);
                            ms.Close();
                        }
                    }
                }
                // Returns the outcome of the row insert. Later blob and location-info writes that
                // finish without throwing do not change it.
                return success;
            }
            catch (Exception ex)
            {
                // Any exception, from the insert or from a later blob write, is logged and
                // reported as false, even when the row itself was already inserted.
                LogHelper.Error.Append(ex);
                success = false;
                return success;
            }
        }

        /// <summary>
        /// Update方法
        /// </summary>
        /// <returns>bool</returns>
        public override bool Update()
        {
            bool success = false;
            System.String sql = System.String.Empty;
            try
            {
                // Targets the single row whose ERRORID equals the model's ID. The SET list also
                // writes ERRORID with that same value, so the key does not change.
                sql = SQLStringUtility.GetUpdateSQL(TABLE_NAME,
                    this.GetFieldUpdateItems(),
                    String.Format(@"{0}={1}", F_ERRORID, _model.ID), 
                    ApplicationUtility.GlobalDBHelper);

                success = this.DoSQL(sql);

                //写入错误几何
                if (success && _model.ErrLocation != null)
                {
                    // The location is rewritten only after the row update succeeds. It is
                    // serialized through SerializationUtility and stored with the SaveBytes2Blob
                    // overload that takes a WHERE clause.
                    byte[] bytes = SerializationUtility.Serialize2Binary<ErrorLocation>(_model.ErrLocation);
                    ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(String.Format(@"{0}={1}", F_ERRORID, _model.ID),
                                                      TABLE_NAME,
                                                      F_ERRORLOCATION, ref bytes);
                }


                //写入错误图像
                if (success && this._model.ErrorImage != null)
                {
                    // The image follows the same rule: it is rewritten only when the update
                    // succeeded and an image is present.
                    byte[] bytes = SerializationUtility.Serialize2Binary<System.Drawing.Image>(_model.ErrorImage);
                    ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(String.Format(@"{0}={1}", F_ERRORID, _model.ID),
                                                      TABLE_NAME,
                                                      F_ERRORIMAGE, ref bytes);
                }

                //写入错误定位信息
                if (this._model.ErrorLocateInfo != null)
                {
                    // Same test as in Insert. Here the location info's Update is called instead,
                    // with the back reference set again first.
                    if (this._model.ErrorLocateInfo.EleCollection != null &&
                        this._model.ErrorLocateInfo.EleCollection.Count > 0 ||
                        this._model.ErrorLocateInfo.Element != null)
                    {
                        this._model.ErrorLocateInfo.CheckError = this._model;
                        this._model.ErrorLocateInfo.Update();
                    }
                }
                //平面位置中误差错误定位信息
                if (this._model.PositionPrecisionInfo != null)
                {
                    // These two blobs are written whenever their object is present, keyed by the
                    // model's ID through the same BinaryFormatter path that Insert uses.
                    using (System.IO.MemoryStream ms = new MemoryStream())
                    {
                        BinaryFormatter serializer = new BinaryFormatter();
                        serializer.Serialize(ms, _model.PositionPrecisionInfo);

                        byte[] data = ms.GetBuffer();
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ID, F_ERRORID,
                                                                         TABLE_NAME,
                                                                         F_PLANEPOSITIONINFO, ref data);
                        ms.Close();
                    }
                }
                //高程点错误定位信息
                if (this._model.ElevationPointErrorInfo != null)
                {
                    using (System.IO.MemoryStream ms = new MemoryStream())
                    {
                        BinaryFormatter serializer = new BinaryFormatter();
                        serializer.Serialize(ms, _model.ElevationPointErrorInfo);

                        byte[] data = ms.GetBuffer();
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ID, F_ERRORID,
                                                                         TABLE_NAME,
                                                                         F_ELEVATIONPOINTINFO, ref data);
                        ms.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false. Writes that finished before the
                // exception stay in place.
                LogHelper.Error.Append(ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// 该方法不再使用，始终返回 null
        /// </summary>
        /// <returns></returns>
        [Obsolete("该方法不再使用，始终返回 null")]
        public override IList<CheckErrorDAL> Select()
        {
            // Callers that need rows use Select(string), SelectAll or SelectByPage instead.
            return null;
        }

        /// <summary>
        /// 删除单条错误信息
        /// </summary>
        /// <returns>bool</returns>
        public override bool Delete()
        {
            // Removes only the row that matches the model's ID, through the static Delete. The
            // blobs go with it because they are columns of that row.
            return CheckErrorDAL.Delete(String.Format(@"{0}={1}", F_ERRORID, _model.ID));
        }

        /// <summary>
        /// 清理所有错误信息
        /// </summary>
        public static void Clear()
        {
            try
            {
                // Has no WHERE clause, so every row in the table is removed. Failures are logged
                // and swallowed, and the caller gets no result to test.
                string sql = "DELETE FROM  " + TABLE_NAME;
                Utility.ApplicationUtility.GlobalDBHelper.DoSQL(sql);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 清理自动检查错误
        /// </summary>
        public static void ClearAutoErr()
        {
            try
            {
                // The enum is written as its integer value, matching how both field builders store
                // Classify in ClassifyFlag.
                string sql = string.Format("DELETE FROM  {0} where {1} = {2}",
                    TABLE_NAME, F_ClassifyFlag, Convert.ToInt32(enumCheckErrorType.AutoCheck));
                Utility.ApplicationUtility.GlobalDBHelper.DoSQL(sql);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 清理自动检查错误的定位信息
        /// </summary>
        public static void ClearAutoLocationErr()
        {
            try
            {
                // The subquery reads ERRORINFO, so this must run before ClearAutoErr, because once
                // those error rows are gone it matches nothing. The flag value 0 is written here
                // as a literal, not taken from the enum.
                string sql = string.Format("Delete from ElementLocationInfo where F_ID in(Select ERRORID from ERRORINFO where ClassifyFlag=0)");
                Utility.ApplicationUtility.GlobalDBHelper.DoSQL(sql);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 根据whereString构建Delete字符串
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns>bool</returns>
        public static bool Delete(string whereClause)
        {
            // A null or empty clause leaves the statement without WHERE, which deletes every row
            // in the table.
            string sql = "DELETE FROM  " + TABLE_NAME;
            if (!String.IsNullOrEmpty(whereClause))
            {
                sql += "  where  " + whereClause;
            }
            // Any non-negative affected count counts as success, including 0 when nothing matched.
            return Utility.ApplicationUtility.GlobalDBHelper.DoSQL(sql) >= 0;
        }

        /// <summary>
        /// 根据whereString构建查询DataTable的SQL语句
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns>DataTable</returns>
        public DataTable SelectEx(String whereClause)
        {
            // A clause made only of spaces counts as empty, and the query then returns the whole
            // table.
            string strWhere = (whereClause == null || whereClause.Trim() == System.String.Empty) ? "" : " WHERE " + whereClause;
            string sql = "SELECT * FROM " + TABLE_NAME + " " + strWhere;
            return Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
        }


        /// <summary>
        /// 查询所有不重复的规则编码
        /// </summary>
        /// <returns>List[string]</returns>
        public List<string> SelectDesitinctCheckItemCodes()
        {
            List<string> check = new List<string>();
            // Codes come back in descending order. A null code becomes an empty string through
            // Convert.ToString on DBNull.
            string sql = string.Format("select distinct {0} from {1} order by {0} desc", F_CHECKITEMCODE, TABLE_NAME);
            DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            foreach (DataRow row in table.Rows)
            {
                check.Add(Convert.ToString(row[F_CHECKITEMCODE]));
            }
            return check;
        }

        /// <summary>
        /// 构建导出到Excel的错误信息DataTable
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns>DataTable</returns>
        public System.Data.DataTable SelectErrorToExcel(String whereClause)
        {
            try
            {
                DataTable dtCheckItemCodes=new DataTable();
                // Grouping yields each distinct code once, and each code then drives its own
                // capped query below.
                string sqlCheckItemCodes = string.Format(@"Select CHECKITEMCODE from {0} group by CHECKITEMCODE",
                                                         CheckErrorDAL.TABLE_NAME);
                dtCheckItemCodes =
                    ApplicationUtility.GlobalDBHelper.DoQueryEx(CheckErrorDAL.TABLE_NAME, sqlCheckItemCodes,
                                                                        true);
                System.Data.DataTable dt = new DataTable();
                // This query gives the result table the aliased column set that the merge below
                // relies on. It asks for at most one row with an empty code, so it adds data only
                // if such a row exists.
                string sql =
                    "SELECT top 1 " +
                    "CHECKITEMCODE as 规则编码," +
                    "CheckItemName as 规则名称," +
                    "ERRORDESCRIPTION as 错误描述," +
                    "LAYERNAME as 检查对象," +
                    "FIELDNAME as 检查字段," +
                    "ERRORFEATUREBSM as 标识码," +
                    "iif(ISEXCEPTION=0,'否','是') as 例外," +
                    "EXCEPTIONDESC as 例外说明 " +
                    "FROM " +
                    TABLE_NAME + " where CHECKITEMCODE=''";
                dt = ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
                // Each code contributes at most 1000 rows. For example, three codes with 1500, 20
                // and 0 errors give 1000 + 20 rows, and the code with no match is skipped.
                foreach (DataRow dataRow in dtCheckItemCodes.Rows)
                {
                    sql =
                    "SELECT top 1000 " +
                    "CHECKITEMCODE as 规则编码," +
                    "CheckItemName as 规则名称," +
                    "ERRORDESCRIPTION as 错误描述," +
                    "LAYERNAME as 检查对象," +
                    "FIELDNAME as 检查字段," +
                    "ERRORFEATUREBSM as 标识码," +
                    "iif(ISEXCEPTION=0,'否','是') as 例外," +
                    "EXCEPTIONDESC as 例外说明 " +
                    "FROM " +
                    TABLE_NAME + " where CHECKITEMCODE='" + EscapeSqlValue(Convert.ToString(dataRow[0])) + "'";
                    DataTable newdt = new DataTable();
                    newdt =
                   ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
                    if (newdt.Rows.Count > 0)
                    {
                        // Merge appends rows by matching column names, which is why every query
                        // here uses the same aliases.
                        dt.Merge(newdt);
                    }
                }
                
                return dt;
            }
            catch (Exception ex)
            {
                // Failures are logged and give null rather than an empty table, so callers must
                // test for null.
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 根据规则编码获取错误信息
        /// </summary>
        /// <param name="itemCode">规则编码</param>
        /// <returns></returns>
        public System.Data.DataTable SelectErrorToExcelByItemCode(String itemCode)
        {
            string sql;
            DataTable dataTable;
            try
            {
                // Matches the code exactly, caps the result at 50000 rows, and adds an EXTENTVALUE
                // column that the per-code queries in SelectErrorToExcel leave out.
                sql =
                    "SELECT top 50000 " +
                    "CHECKITEMCODE as 规则编码," +
                    "CheckItemName as 规则名称," +
                    "ERRORDESCRIPTION as 错误描述," +
                    "LAYERNAME as 检查对象," +
                    "FIELDNAME as 检查字段," +
                    "ERRORFEATUREBSM as 标识码," +
                    "iif(ISEXCEPTION=0,'否','是') as 例外," +
                    "EXCEPTIONDESC as 例外说明," +
                    "EXTENTVALUE as 备注 " +
                    "FROM " +
                    TABLE_NAME + " where CHECKITEMCODE='" + EscapeSqlValue(itemCode) + "'";
                dataTable =
                    ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
                return dataTable;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 根据whereString构建查询DataTable的SQL语句
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns>IList[ICheckError]</returns>
        public IList<ICheckError> Select(String whereClause)
        {
            // Unlike SelectByPage, results go through the full converter. It issues one location
            // lookup and up to four blob reads per row, so large results cost several extra reads
            // per error.
            string strWhere = (whereClause == null || whereClause.Trim() == System.String.Empty) ? "" : " WHERE " + whereClause;
            string sql = "SELECT * FROM " + TABLE_NAME + " " + strWhere;
            DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            return CheckErrorDAL.DataTable2CheckError(table);
        }

        /// <summary>
        /// 根据条件获得错误个数
        /// </summary>
        /// <param name="whereClause">查询条件</param>
        /// <returns></returns>
        public int SelectCount(String whereClause)
        {
            //执行SQL脚本
            int num = 0;
            try
            {
                string strWhere = (whereClause == null || whereClause.Trim() == System.String.Empty) ? "" : " WHERE " + whereClause;
                // count(1) returns one row even when nothing matches, so Rows[0][0] is 0 rather
                // than missing. Any failure is logged and also gives 0.
                string sql = "SELECT count(1) FROM " + TABLE_NAME + " " + strWhere;
                DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
                num = Convert.ToInt32(table.Rows[0][0]);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }
            return num;
        }

        /// <summary>
        /// 根据条件获得指定表中的错误个数
        /// </summary>
        /// <param name="whereClause">查询条件</param>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public int SelectCountInSpecialTable(String whereClause,string tableName)
        {
            //执行SQL脚本
            int num = 0;
            try
            {
                string strWhere = (whereClause == null || whereClause.Trim() == System.String.Empty) ? "" : " WHERE " + whereClause;
                // Same as SelectCount, but run against the caller's table name as given.
                string sql = "SELECT count(1) FROM " + tableName + " " + strWhere;
                DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(tableName, sql, true);
                num = Convert.ToInt32(table.Rows[0][0]);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }
            return num;
        }


        /// <summary>
        /// 查询所有错误信息
        /// </summary>
        /// <returns>IList[ICheckError]</returns>
        public IList<ICheckError> SelectAll()
        {
            // Converts every row in full, with the same per-row location lookup and blob reads as
            // Select(string).
            string sql = "SELECT * FROM " + TABLE_NAME;
            DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            return CheckErrorDAL.DataTable2CheckError(table);
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的错误信息
        /// </summary>
        /// <param name="code">检查项编码</param>
        /// <param name="type">错误类型</param>
        /// <returns></returns>
        public IList<ICheckError> SelectViaItemID(string code, enumCheckErrorType type)
        {
            code = EscapeSqlValue(code);
            string strSql = string.Empty;
            // AutoAndArticialCheck means no classification filter. Any other type limits rows to
            // ClassifyFlag equal to that enum's integer value.
            if (type == enumCheckErrorType.AutoAndArticialCheck)
            {
                strSql = string.Format(@"{0} LIKE '{1}%'", F_CHECKITEMCODE, code);
            }
            else
            {
                strSql = string.Format(@"{0} LIKE '{1}%' AND {2}={3}", F_CHECKITEMCODE, code, F_ClassifyFlag, (int)type);
            }
            IList<ICheckError> checkErrors = Select(strSql);
            if (checkErrors.Count > 0)
            {
                return checkErrors;
            }
            else
            {
                return Select(strSql);
            }
        }

        /// <summary>
        /// 根据规则编码获取指定的错误信息
        /// </summary>
        /// <param name="code">规则编码</param>
        /// <returns></returns>
        public IList<ICheckError> SelectByPage(string code, enumCheckErrorType type, int start, int end)
        {
            code = EscapeSqlValue(code);
            string strSql = string.Empty;
            // Builds the same prefix and classification filter as SelectViaItemID and hands it to
            // the private paging query.
            if (type == enumCheckErrorType.AutoAndArticialCheck)
            {
                strSql = string.Format(@"{0} LIKE '{1}%'", F_CHECKITEMCODE, code);
            }
            else
            {
                strSql = string.Format(@"{0} LIKE '{1}%' AND {2}={3}", F_CHECKITEMCODE, code, F_ClassifyFlag, (int)type);
            }
            return SelectByPage(strSql, start, end);
        }

        /// <summary>
        /// 根据规则编码获取指定的错误信息
        /// </summary>
        /// <param name="code">规则编码</param>
        /// <returns></returns>
        public IList<ICheckError> SelectByPage(string code, enumCheckErrorType type, bool isException, int start, int end)
        {
            code = EscapeSqlValue(code);
            string strSql = string.Empty;
            if (type == enumCheckErrorType.AutoAndArticialCheck)
            {
                // isException becomes 0 or 1 through Convert.ToInt32 and is part of the filter in
                // both branches. The classification test is added only for types other than
                // AutoAndArticialCheck.
                strSql = string.Format(@"{0} LIKE '{1}%' AND {2}={3}", F_CHECKITEMCODE, code, F_ISEXCEPTION, Convert.ToInt32(isException));
            }
            else
            {
                strSql = string.Format(@"{0} LIKE '{1}%' AND {2}={3} AND {4}={5}", F_CHECKITEMCODE, code, F_ISEXCEPTION, Convert.ToInt32(isException), F_ClassifyFlag, (int)type);
            }
            return SelectByPage(strSql, start, end);
        }


        /// <summary>
        /// 根据whereString构建分页查询DataTable的SQL语句
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns>IList[ICheckError]</returns>
        private IList<ICheckError> SelectByPage(String whereClause, int start, int end)
        {
            try
            {
                // start and end are row offsets, with end exclusive. end minus start is the page
                // size, and end divided by it is the 1-based page number, so start 40 and end 60
                // give size 20 and page 3. If end equals start the division throws, and the catch
                // returns null.
                int pagesize = end - start;
                int curpage = end / pagesize;
                int numPage = 0;
                int totalRecord = 0;


                string strSql = string.Format("Select count(0) from {0} where {1}", TABLE_NAME, whereClause);
                Int32.TryParse(ApplicationUtility.GlobalDBHelper.QueryScalar(strSql).ToString(), out totalRecord);
                // The page count rounds up, so 45 matching rows at size 20 give 2 full pages plus
                // 1, which is 3.
                numPage = (totalRecord / pagesize) + ((totalRecord % pagesize) > 0 ? 1 : 0);
                // On the last page the size shrinks to the rows left, 45 - 40 = 5 in the example,
                // so the TOP query below does not reach back into the previous page.
                if (curpage == numPage)
                {
                    pagesize = totalRecord - start;
                }
                // The innermost query takes the newest end rows by ERRORID, the middle one
                // re-sorts them ascending and keeps the first pagesize, and the outer one restores
                // descending order. With end 60 and size 5 over 45 rows, this returns the five
                // lowest IDs, newest first.
                strSql = string.Format(@"SELECT * FROM (SELECT TOP {0} * FROM (SELECT TOP {1} * FROM {2} where {3} ORDER BY ERRORID DESC) ORDER BY ERRORID) ORDER BY ERRORID DESC", pagesize, end, TABLE_NAME, whereClause);

                DataTable table = ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, strSql, true);
                // Paging uses the converter that skips blobs and location info, so a page needs no
                // extra query per row.
                IList<ICheckError> errors = DataTable2CheckErrorNotWithGraph(table);
                return errors;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }


        /// <summary>
        /// 根据检查项编码获得该检查项的错误数量
        /// </summary>
        /// <returns></returns>
        public int GetErrorCount(string code, enumCheckErrorType errorType)
        {
            code = EscapeSqlValue(code);
            int type = (int)errorType;
            string sql = string.Empty;
            // The first query uses * as the LIKE wildcard and the fallback below uses %. A zero
            // from the first triggers the second, so the prefix count works with either wildcard
            // convention of the database.
            if (errorType == enumCheckErrorType.AutoAndArticialCheck)
            {
                sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                                string.Format(@" LIKE '{0}*'",code);
            }
            else
            {
                sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                                string.Format(@" LIKE '{0}*' and {1} = {2}", code, F_ClassifyFlag, type);
            }
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader != null && reader.Read())
            {
                // The cast needs the provider to return COUNT(*) as a 32-bit integer. Any other
                // boxed numeric type makes it throw.
                int num = (int)reader["NUM"];
                reader.Close();
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    // Same filters as above, with % in place of *. If this query gives no row
                    // either, the method returns 0.
                    if (errorType == enumCheckErrorType.AutoAndArticialCheck)
                    {
                        sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                        string.Format(" LIKE '{0}%'", code);
                    }
                    else
                    {
                        sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                        string.Format(" LIKE '{0}%' and {1} = {2}", code, F_ClassifyFlag, type);
                    }
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        reader2.Close();
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的错误数量
        /// </summary>
        /// <returns></returns>
        public int GetErrorCount(string code, enumCheckErrorType errorType, bool isException)
        {
            code = EscapeSqlValue(code);
            int type = (int)errorType;
            string sql = string.Empty;
            if (errorType == enumCheckErrorType.AutoAndArticialCheck)
            {
                // Same as the two-argument overload, with an added ISEXCEPTION test. For example,
                // isException false keeps only rows stored with 0.
                sql = "SELECT COUNT(*) AS NUM FROM " +
                      TABLE_NAME + " WHERE " + F_ISEXCEPTION + "=" + Convert.ToInt32(isException) + " AND " +
                      F_CHECKITEMCODE + string.Format(@" LIKE '{0}*'", code);
            }
            else
            {
                sql = "SELECT COUNT(*) AS NUM FROM " +
                                      TABLE_NAME + " WHERE " + F_ISEXCEPTION + "=" + Convert.ToInt32(isException) + " AND " +
                                      F_CHECKITEMCODE + string.Format(@" LIKE '{0}*' and {1} = {2}", code, F_ClassifyFlag, type);
            }
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader != null && reader.Read())
            {
                int num = (int)reader["NUM"];
                reader.Close();
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    // Falls back to % when the * query counts zero, keeping the same exception and
                    // classification tests.
                    if (errorType == enumCheckErrorType.AutoAndArticialCheck)
                    {
                        sql = "SELECT COUNT(*) AS NUM FROM " +
                              TABLE_NAME + " WHERE " + F_ISEXCEPTION + "=" + Convert.ToInt32(isException) + " AND " +
                              F_CHECKITEMCODE + string.Format(@" LIKE '{0}%'", code);
                    }
                    else
                    {
                        sql = "SELECT COUNT(*) AS NUM FROM " +
                                              TABLE_NAME + " WHERE " + F_ISEXCEPTION + "=" + Convert.ToInt32(isException) + " AND " +
                                              F_CHECKITEMCODE + string.Format(@" LIKE '{0}%' and {1} = {2}", code, F_ClassifyFlag, type);
                    }
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        reader2.Close();
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据编码获得极重要错误数量
        /// </summary>
        /// <returns></returns>
        public int GetVipErrorCount(string code)
        {
            code = EscapeSqlValue(code);
            // Counts rows whose ERRORLEVEL text equals the literal, across every classification
            // and including exceptions. The * form is tried first, and % only when it counts zero.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*'", code) + " And ERRORLEVEL = '极重要要素'";
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%'", code) + " And ERRORLEVEL = '极重要要素'";
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据编码获得重要错误数量
        /// </summary>
        /// <returns></returns>
        public int GetImpErrorCount(string code)
        {
            code = EscapeSqlValue(code);
            // Same two-step prefix count as GetVipErrorCount, with a different ERRORLEVEL literal.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*'", code) + " And ERRORLEVEL = '重要要素'";
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%'", code) + " And ERRORLEVEL = '重要要素'";
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据编码获得一般错误数量
        /// </summary>
        /// <returns></returns>
        public int GetNorErrorCount(string code)
        {
            code = EscapeSqlValue(code);
            // Same two-step prefix count again, with a third ERRORLEVEL literal. Rows whose level
            // matches none of the three literals are counted by none of these methods.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*'", code) + " And ERRORLEVEL = '一般要素'";
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%'", code) + " And ERRORLEVEL = '一般要素'";
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的错误数量
        /// </summary>
        /// <returns></returns>
        public int GetErrorCount(string code)
        {
            // A null or empty code returns 0 at once. An empty prefix would otherwise match every
            // row.
            if (string.IsNullOrEmpty(code))
            {
                return 0;
            }
            code = EscapeSqlValue(code);
            string sql = string.Empty;
            
            System.Data.IDataReader reader = null;
            bool hasReader = false;
            
            {
                // This overload tries % first and falls back to * only when the query gives no
                // reader or no row. A zero count from the % query is returned as it is.
                sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                string.Format(@" LIKE '{0}%'", code);
                // Queries through DBHelper.GlobalDBHelper rather than the ApplicationUtility
                // helper that the other counts use.
                reader = DBHelper.GlobalDBHelper.DoQuery(sql);
                if (reader != null)
                {
                    hasReader = reader.Read();
                }
                if (reader == null || !hasReader)
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}*'", code);
                    reader = DBHelper.GlobalDBHelper.DoQuery(sql);
                    if (reader == null)
                    {
                        return 0;
                    }
                    hasReader = reader.Read();
                }
            }
            if (hasReader)
            {
                int num = (int)reader["NUM"];
                return num;
            }
            
            return 0;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的要素级极重要错误数量
        /// </summary>
        /// <returns></returns>
        public int GetFeatureVipErrorCount(string code)
        {
            code = EscapeSqlValue(code);
            // Counts non-exception rows with ErrorFeatureLevel 2 under the code prefix. The * form
            // runs first, and % only when that counts zero.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*' AND {1}=0", code,F_ISEXCEPTION) + " And ErrorFeatureLevel = 2";
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%' AND {1}=0", code, F_ISEXCEPTION) + " And ErrorFeatureLevel = 2";
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的要素级重要错误数量
        /// </summary>
        /// <returns></returns>
        public int GetFeatureImpErrorCount(string code)
        {
            code = EscapeSqlValue(code);
            // Same as GetFeatureVipErrorCount, but for ErrorFeatureLevel 1.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*' AND {1}=0", code,F_ISEXCEPTION) + " And ErrorFeatureLevel = 1";
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%' AND {1}=0", code, F_ISEXCEPTION) + " And ErrorFeatureLevel = 1";
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的要素级一般错误数量
        /// </summary>
        /// <returns></returns>
        public int GetFeatureNorErrorCount(string code)
        {
            code = EscapeSqlValue(code);
            // Same as GetFeatureVipErrorCount, but for ErrorFeatureLevel 0.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*' AND {1}=0", code,F_ISEXCEPTION) + " And ErrorFeatureLevel = 0";
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%' AND {1}=0", code, F_ISEXCEPTION) + " And ErrorFeatureLevel = 0";
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2.Read())
                    {
                        int num2 = (int)reader2["NUM"];
                        return num2;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的要素级错误总数
        /// </summary>
        /// <returns></returns>
        public int GetFeatureErrorCount(string code)
        {
            code = EscapeSqlValue(code);
            // Counts every non-exception row under the prefix regardless of level. It equals the
            // sum of the three level counts only when stored levels are limited to 0, 1 and 2.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*' AND {1}=0", code,F_ISEXCEPTION);
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader != null && reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%' AND {1}=0", code, F_ISEXCEPTION);
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2 != null && reader2.Read())
                    {
                        num = (int)reader2["NUM"];
                        return num;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs the same query and fallback as GetFeatureErrorCount: non-exception rows whose code
        /// starts with the given code, with * tried before %.
        /// </summary>
        public int GetErrorCountConfirmed(string code)
        {
            code = EscapeSqlValue(code);
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*' AND {1}=0", code, F_ISEXCEPTION);
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader != null && reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%' AND {1}=0", code, F_ISEXCEPTION);
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2 != null && reader2.Read())
                    {
                        num = (int)reader2["NUM"];
                        return num;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取已确认
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public int GetErrorCountConfirmedEx(string code)
        {
            code = EscapeSqlValue(code);
            // Has no ISEXCEPTION test, so exception rows are included, unlike
            // GetErrorCountConfirmed.
            string sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                            string.Format(@" LIKE '{0}*' ", code);
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
            if (reader != null && reader.Read())
            {
                int num = (int)reader["NUM"];
                if (num > 0)
                {
                    return num;
                }
                else
                {
                    sql = "SELECT COUNT(*) AS NUM FROM " + TABLE_NAME + " WHERE " + F_CHECKITEMCODE +
                    string.Format(@" LIKE '{0}%' ", code);
                    System.Data.IDataReader reader2 = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                    if (reader2 != null && reader2.Read())
                    {
                        num = (int)reader2["NUM"];
                        return num;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的错误值平均值
        /// </summary>
        /// <returns></returns>
        public double CalculateErrorInValue(string code, enumCheckErrorType type)
        {
            code = EscapeSqlValue(code);
            double result = 0.0;
            string strSql = "";
            if (type == enumCheckErrorType.AutoAndArticialCheck)
            {
                strSql = string.Format(@"{0} LIKE '{1}%'", F_CHECKITEMCODE, code);
            }
            else
            {
                strSql = string.Format(@"{0} LIKE '{1}%' AND {2}={3}", F_CHECKITEMCODE, code, F_ClassifyFlag, (int)type);
            }

            string whereClause = (strSql == null || strSql.Trim() == System.String.Empty) ? "" : " WHERE " + strSql;
            // SUM skips null values while COUNT(*) counts every matching row, so nulls pull the
            // mean toward zero. For example, 2 and null give 2 / 2 = 1.
            string sql = string.Format(@"SELECT SUM({0}),COUNT(*) FROM {1}{2}", F_ERRORINVALUE, TABLE_NAME, whereClause);
            DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            int count = 0;
            if (table.Rows.Count > 0)
            {
                // A null sum, as when no row matches, becomes 0.
                result = (table.Rows[0][0] == System.DBNull.Value) ? 0 : Convert.ToDouble(table.Rows[0][0]);
                count = (table.Rows[0][1] == System.DBNull.Value) ? 0 : Convert.ToInt32(table.Rows[0][1]);
            }
            if (count != 0)
            {
                // The mean is rounded to two places, so 1.2, -0.4 and 0.7 give 1.5 / 3 = 0.5. With
                // no rows the result stays 0.
                result = Math.Round(result / count, 2);
            }
            return result;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的错误值绝对值的平均值
        /// </summary>
        /// <returns></returns>
        public double CalculateErrorInValue(string code)
        {
            code = EscapeSqlValue(code);
            double result = 0.0;
            string strSql = "";
            // Excludes exception rows and ignores classification.
            strSql = string.Format(@"{0} LIKE '{1}%' AND {2}=0", F_CHECKITEMCODE, code,F_ISEXCEPTION);
            
            string whereClause = (strSql == null || strSql.Trim() == System.String.Empty) ? "" : " WHERE " + strSql;
            // Averages absolute values, so -3 and 1 give 4 / 2 = 2 instead of the plain mean -1.
            string sql = string.Format(@"SELECT SUM(ABS({0})),COUNT(*) FROM {1}{2}", F_ERRORINVALUE, TABLE_NAME, whereClause);
            DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            int count = 0;
            if (table.Rows.Count > 0)
            {
                result = (table.Rows[0][0] == System.DBNull.Value) ? 0 : Convert.ToDouble(table.Rows[0][0]);
                count = (table.Rows[0][1] == System.DBNull.Value) ? 0 : Convert.ToInt32(table.Rows[0][1]);
            }
            if (count != 0)
            {
                result = Math.Round(result / count, 2);
            }
            return result;
        }

        /// <summary>
        /// 根据检查项编码获得该检查项的某种精度类型的中误差
        /// </summary>
        /// <returns></returns>
        public double CalculateErrorInValue(string code, enumQulityPrecision precisionType)
        {
            code = EscapeSqlValue(code);
            double result = 0.0;
            string strSql = "";
            strSql = string.Format(@"{0} LIKE '{1}%' AND {2}=0", F_CHECKITEMCODE, code, F_ISEXCEPTION);

            string whereClause = (strSql == null || strSql.Trim() == System.String.Empty) ? "" : " WHERE " + strSql;
            // Fetches every value instead of an aggregate, and the loop below squares each one.
            string sql = string.Format(@"SELECT {0} FROM {1}{2}", F_ERRORINVALUE, TABLE_NAME, whereClause);
            DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            int count = 0;
            if (table != null && table.Rows.Count > 0)
            {
                count = table.Rows.Count;
                double sum = 0.0;
                for (int index = 0; index < table.Rows.Count; index++)
                {
                    // A null value counts as 0 but still adds to count, which lowers the result.
                    result = (table.Rows[index][0] == System.DBNull.Value) ? 0 : Convert.ToDouble(table.Rows[index][0]);
                    sum += result * result;
                }
                // When every value is zero or null the sum is 0, and the result keeps the last
                // value read, which is then 0.
                if (sum > 0)
                {
                    // Root-mean-square over count rows for PrecisionHigh and over twice the count
                    // otherwise. For example, 3 and 4 give sqrt(25 / 2) = 3.54 or sqrt(25 / 4) =
                    // 2.5.
                    if (precisionType == enumQulityPrecision.PrecisionHigh)
                    {
                        result = Math.Round(Math.Sqrt(sum / (double)count), 2);
                    }
                    else
                    {
                        result = Math.Round(Math.Sqrt(sum / (double)(2*count)), 2);
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// 获取 由错误信息提取的图层列表
        /// </summary>
        /// <param name="ingroeException">例外是否返回</param>
        /// <returns>图层名称列表</returns>
        public IList<string> GetLayers(bool ingroeException)
        {
            IList<string> layerlist = new List<string>();
            string strSql = string.Format(@"SELECT DISTINCT({0}) FROM {1}", F_LAYERNAME, TABLE_NAME,F_ISEXCEPTION);
            // Passing false adds the ISEXCEPTION=0 filter, so exception rows are left out. Passing
            // true lists layers from all rows.
            if (ingroeException == false)
            {
                strSql += @" WHERE " + F_ISEXCEPTION + "=0";
            }

            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(strSql);
            while (reader.Read())
            {
                // Null and empty layer names are skipped, so the list holds only named layers.
                if (reader[0] != null && reader[0].ToString() != string.Empty)
                {
                    layerlist.Add(reader[0].ToString());
                }
            }
            return layerlist;
        }

        /// <summary>
        /// 通过图层名称获取错误列表
        /// </summary>
        /// <param name="layerName">图层名称</param>
        /// <param name="ingroeException">是否忽略例外</param>
        /// <returns>错误列表</returns>
        public IList<ICheckError> GetErrorsOfLayer(string layerName, bool ingroeException)
        {
            layerName = EscapeSqlValue(layerName);
            // Matches the layer name exactly and skips rows whose feature OID is -1.
            string strSql = string.Format(@" {1}='{2}' AND {3}<>-1 ", TABLE_NAME, F_LAYERNAME, layerName,F_ERRORFEATUREOID);
            // Here true adds ISEXCEPTION=0, which is the reverse of GetLayers, where false adds
            // it.
            if (ingroeException)
            {
                strSql = strSql + " AND " + F_ISEXCEPTION + @" =0";

            }

            return Select(strSql);
        }

        /// <summary>
        /// 获取与错误相关联的质检规则
        /// </summary>
        /// <returns>所有与错误相关联的质检规则</returns>
        public static IList<string> GetRules()
        {
            IList<string> rules = new List<string>();
            string strSql = string.Format(@"SELECT DISTINCT({0}) FROM {1}", F_RULEID, TABLE_NAME);
            System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(strSql);
            while (reader.Read())
            {
                // Null rule IDs come back as empty strings, because ToString on DBNull returns an
                // empty string.
                rules.Add(reader[F_RULEID].ToString());
            }
            return rules;
        }

        #region 转换值

        /// <summary>
        /// 将 CheckErrorBll 中包装的一组 CheckErrorDAL 转换为一组 ICheckError
        /// </summary>
        /// <param name="dals">一组包装类型</param>
        /// <returns>一组 Model 类型</returns>
        public static IList<ICheckError> CheckErrorDAL2CheckError(IList<CheckErrorDAL> dals)
        {
            IList<ICheckError> total = new List<ICheckError>();
            // A null or empty input gives an empty list, never null. Wrappers whose Model is null
            // add null entries.
            if (dals != null && dals.Count > 0)
            {
                foreach (CheckErrorDAL dal in dals)
                {
                    total.Add(dal.Model);
                }
            }
            return total;
        }

        /// <summary>
        /// 将一个 ICheckError 转换为 包装类型
        /// </summary>
        /// <param name="obj">一个 Model 类型</param>
        /// <returns>包装后的对象</returns>
        public static CheckErrorDAL CheckError2CheckErrorDAL(ICheckError obj)
        {
            CheckErrorDAL DAL = new CheckErrorDAL();
            // as yields null for any ICheckError that is not a CheckError, and Model is then null.
            DAL.Model = obj as CheckError;
            return DAL;
        }

        /// <summary>
        /// 将 DataTable 转换为 IList[ICheckError]
        /// </summary>
        /// <param name="table">包含质检错误数据的DataTable</param>
        /// <returns>CheckErrorInfo的数组</returns>
        public static IList<ICheckError> DataTable2CheckError(DataTable table)
        {
            IList<ICheckError> checkErros = new List<ICheckError>();
            // A null or empty table gives an empty list.
            if (table != null && table.Rows.Count > 0)
            {
                CheckError checkError = null;
                foreach (DataRow dr in table.Rows)
                {
                    checkError = new CheckError();
                    checkError.ID = dr.ValidateDataRow_N(F_ERRORID);
                    checkError.CheckItemCategory = dr.ValidateDataRow_S(F_CHECKITEMCATEGORY);
                    checkError.ErrorDescription = dr.ValidateDataRow_S(F_ERRORDESCRIPTION);
                    checkError.ErrorLevel = dr.ValidateDataRow_S(F_ERRORLEVEL);
                    checkError.ErrorFeatureOID = dr.ValidateDataRow_N(F_ERRORFEATUREOID);
                    checkError.ErrorOldOID = dr.ValidateDataRow_N(F_ERROROLDOID);
                    checkError.FieldName = dr.ValidateDataRow_S(F_FIELDNAME);
                    checkError.IsException = dr.ValidateDataRow_N(F_ISEXCEPTION) > 0;
                    checkError.ExceptionDesc = dr.ValidateDataRow_S(F_EXCEPTIONDESC);
                    checkError.LayerName = dr.ValidateDataRow_S(F_LAYERNAME);
                    checkError.RelatedLayerName = dr.ValidateDataRow_S(F_RELATEDLAYERNAME);
                    checkError.RelatedFeatures = dr.ValidateDataRow_S(F_RELATEDFEATURES);

                    // Only the rule's category, alias and name are restored, from the row's own
                    // columns.
                    checkError.Rule = new RuleBase();
                    checkError.Rule.CheckItemCategory = dr.ValidateDataRow_S(F_CHECKITEMCATEGORY);
                    checkError.Rule.AliasName = dr.ValidateDataRow_S(F_RULE);
                    checkError.Rule.Name = dr.ValidateDataRow_S(F_RULEID);

                    checkError.TaskDataFile = dr.ValidateDataRow_S(F_TASKDATAFILE);
                    checkError.CheckObjectFile = dr.ValidateDataRow_S(F_CHECKOBJECTFILE);
                    checkError.CheckItemCode = dr.ValidateDataRow_S(F_CHECKITEMCODE);
                    checkError.IsModify = Convert.ToBoolean(dr.ValidateDataRow_N(F_ISMODIFY));
                    checkError.ModifyDesc = dr.ValidateDataRow_S(F_MODIFYDESC);
                    checkError.CheckItemName = dr.ValidateDataRow_S(F_CheckItemName);
                    checkError.Classify = (enumCheckErrorType)dr.ValidateDataRow_N(F_ClassifyFlag);
                    checkError.FeatureLevel = (enumFeatureLevel)dr.ValidateDataRow_N(F_ErrorFeatureLevel);
                    //获取定位要素
                    checkError.ErrorLocateInfo = ErrorLoactionInfo.GetLocationInfo(checkError.ID);
                    checkError.ExtentKey = dr.ValidateDataRow_S(F_EXTENTKEY);
                    checkError.ExtentValue = dr.ValidateDataRow_S(F_EXTENTVALUE);
                    checkError.ErrorFeatureBSM = dr.ValidateDataRow_S(F_ERRORFEATUREBSM);
                    // The model joins the list before its blobs are read. The reads below fill
                    // properties on that same object.
                    checkErros.Add(checkError);

                    //检查错误轨迹
                    try
                    {
                        // Each blob has its own try, so a missing or unreadable blob leaves just
                        // that property unset and the row stays in the result.
                        byte[] content = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(checkError.ID, F_ERRORID, CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORLOCATION);
                        // Null content means nothing is stored, and ErrLocation stays at its
                        // default.
                        if (content != null)
                        {
                            MemoryStream memStream = new MemoryStream();
                            try
                            {
                                memStream.Write(content, 0, content.Length);
                                memStream.Position = 0;

                                BinaryFormatter formatter = new BinaryFormatter();

                                ErrorLocation errLocation = (ErrorLocation)formatter.Deserialize(memStream);
                                memStream.Close();
                                checkError.ErrLocation = errLocation;


                            }
                            finally
                            {
                                if (memStream != null)
                                    memStream.Dispose();
                            }

                        }

                    }
                    catch
                    {

                    }


                    //值错误提示图片
                    try
                    {
                        // Restores the image with the same read and Deserialize steps, into
                        // ErrorImage.
                        byte[] content = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(checkError.ID, F_ERRORID, CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORIMAGE);
                        if (content != null)
                        {
                            MemoryStream memStream = new MemoryStream();
                            try
                            {
                                memStream.Write(content, 0, content.Length);
                                memStream.Position = 0;

                                BinaryFormatter formatter = new BinaryFormatter();

                                System.Drawing.Image image = (System.Drawing.Image)formatter.Deserialize(memStream);
                                memStream.Close();
                                checkError.ErrorImage = image;


                            }

                            finally
                            {
                                if (memStream != null)
                                    memStream.Dispose();
                            }

                        }

                    }
                    catch
                    {

                    }


                    //平面位置误差错误提示图片
                    try
                    {
                        // Reads the plane-position blob that Insert and Update store, and casts
                        // the deserialized object to PlanePositionPrecision.
                        byte[] content = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(checkError.ID, F_ERRORID, CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_PLANEPOSITIONINFO);
                        if (content != null)
                        {
                            MemoryStream memStream = new MemoryStream();
                            try
                            {
                                memStream.Write(content, 0, content.Length);
                                memStream.Position = 0;

                                BinaryFormatter formatter = new BinaryFormatter();

                                object info = formatter.Deserialize(memStream);
                                memStream.Close();
                                checkError.PositionPrecisionInfo = (PlanePositionPrecision)info;


                            }

                            finally
                            {
                                if (memStream != null)
                                    memStream.Dispose();
                            }

                        }

                    }
                    catch { }

                    //高程注记误差错误提示图片
                    try
                    {
                        // Reads the elevation-point blob the same way and casts it to
                        // ElevationPointError.
                        byte[] content = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(checkError.ID, F_ERRORID, CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ELEVATIONPOINTINFO);
                        if (content != null)
                        {
                            MemoryStream memStream = new MemoryStream();
                            try
                            {
                                memStream.Write(content, 0, content.Length);
                                memStream.Position = 0;

                                BinaryFormatter formatter = new BinaryFormatter();

                                object info = formatter.Deserialize(memStream);
                                memStream.Close();
                                checkError.ElevationPointErrorInfo = (ElevationPointError)info;


                            }

                            finally
                            {
                                if (memStream != null)
                                    memStream.Dispose();
                            }

                        }

                    }
                    catch { }

                }
            }
            return checkErros;
        }

        /// <summary>
        /// 将 DataTable 转换为 IList[ICheckError]，不读取图形信息
        /// </summary>
        /// <param name="table">包含质检错误数据的DataTable</param>
        /// <returns>CheckErrorInfo的数组</returns>
        public static IList<ICheckError> DataTable2CheckErrorNotWithGraph(DataTable table)
        {
            IList<ICheckError> checkErros = new List<ICheckError>();
            // Maps the same scalar columns as DataTable2CheckError but reads no location info and
            // no blobs, so it issues no query per row.
            if (table != null && table.Rows.Count > 0)
            {
                CheckError checkError = null;
                foreach (DataRow dr in table.Rows)
                {
                    checkError = new CheckError();
                    checkError.ID = dr.ValidateDataRow_N(F_ERRORID);
                    checkError.CheckItemCategory = dr.ValidateDataRow_S(F_CHECKITEMCATEGORY);
                    checkError.ErrorDescription = dr.ValidateDataRow_S(F_ERRORDESCRIPTION);
                    checkError.ErrorLevel = dr.ValidateDataRow_S(F_ERRORLEVEL);
                    checkError.ErrorFeatureOID = dr.ValidateDataRow_N(F_ERRORFEATUREOID);
                    checkError.ErrorOldOID = dr.ValidateDataRow_N(F_ERROROLDOID);
                    checkError.FieldName = dr.ValidateDataRow_S(F_FIELDNAME);
                    checkError.IsException = dr.ValidateDataRow_N(F_ISEXCEPTION) > 0;
                    checkError.ExceptionDesc = dr.ValidateDataRow_S(F_EXCEPTIONDESC);
                    checkError.LayerName = dr.ValidateDataRow_S(F_LAYERNAME);
                    checkError.RelatedLayerName = dr.ValidateDataRow_S(F_RELATEDLAYERNAME);
                    checkError.RelatedFeatures = dr.ValidateDataRow_S(F_RELATEDFEATURES);

                    checkError.Rule = new RuleBase();
                    checkError.Rule.CheckItemCategory = dr.ValidateDataRow_S(F_CHECKITEMCATEGORY);
                    checkError.Rule.AliasName = dr.ValidateDataRow_S(F_RULE);
                    checkError.Rule.Name = dr.ValidateDataRow_S(F_RULEID);
                    checkError.TaskDataFile = dr.ValidateDataRow_S(F_TASKDATAFILE);
                    checkError.CheckObjectFile = dr.ValidateDataRow_S(F_CHECKOBJECTFILE);
                    checkError.CheckItemCode = dr.ValidateDataRow_S(F_CHECKITEMCODE);
                    checkError.IsModify = Convert.ToBoolean(dr.ValidateDataRow_N(F_ISMODIFY));
                    checkError.ModifyDesc = dr.ValidateDataRow_S(F_MODIFYDESC);
                    checkError.CheckItemName = dr.ValidateDataRow_S(F_CheckItemName);
                    checkError.Classify = (enumCheckErrorType)dr.ValidateDataRow_N(F_ClassifyFlag);
                    checkError.FeatureLevel = (enumFeatureLevel)dr.ValidateDataRow_N(F_ErrorFeatureLevel);
                    checkError.ExtentKey = dr.ValidateDataRow_S(F_EXTENTKEY);
                    checkError.ExtentValue = dr.ValidateDataRow_S(F_EXTENTVALUE);
                    checkError.ErrorFeatureBSM = dr.ValidateDataRow_S(F_ERRORFEATUREBSM);

                    checkErros.Add(checkError);
                }
            }
            return checkErros;
        }


        /// <summary>
        ///   将DataTable转换为 IList[CheckErrorDAL]
        /// </summary>
        /// <param name="table">包含质检错误数据的DataTable</param>
        /// <returns>CheckErrorDAL的数组</returns>
        public static IList<CheckErrorDAL> DataTable2CheckErrorDAL(DataTable table)
        {
            IList<CheckErrorDAL> checkerrors = new List<CheckErrorDAL>();
            if (table != null && table.Rows.Count > 0)
            {
                CheckErrorDAL checkerror = null;
                foreach (DataRow dr in table.Rows)
                {
                    // Each row becomes its own wrapper with a fresh model, ready for Update or
                    // Delete on that row.
                    checkerror = new CheckErrorDAL();
                    checkerror.Model = new CheckError();
                    checkerror.Model.CheckItemCategory = dr.ValidateDataRow_S(F_CHECKITEMCATEGORY);
                    checkerror.Model.ErrorDescription = dr.ValidateDataRow_S(F_ERRORDESCRIPTION);
                    checkerror.Model.ID = dr.ValidateDataRow_N(F_ERRORID);
                    checkerror.Model.ErrorLevel = dr.ValidateDataRow_S(F_ERRORLEVEL);
                    checkerror.Model.ErrorFeatureOID = dr.ValidateDataRow_N(F_ERRORFEATUREOID);
                    checkerror.Model.ErrorOldOID = dr.ValidateDataRow_N(F_ERROROLDOID);
                    checkerror.Model.FieldName = dr.ValidateDataRow_S(F_FIELDNAME);
                    checkerror.Model.IsException = dr.ValidateDataRow_N(F_ISEXCEPTION) > 0;
                    checkerror.Model.ExceptionDesc = dr.ValidateDataRow_S(F_EXCEPTIONDESC);
                    checkerror.Model.LayerName = dr.ValidateDataRow_S(F_LAYERNAME);
                    checkerror.Model.RelatedLayerName = dr.ValidateDataRow_S(F_RELATEDLAYERNAME);
                    checkerror.Model.RelatedFeatures = dr.ValidateDataRow_S(F_RELATEDFEATURES);
                    // Only alias and name are restored on the rule here. The rule category is left
                    // at its default.
                    checkerror.Model.Rule = new RuleBase();
                    checkerror.Model.Rule.AliasName = dr.ValidateDataRow_S(F_RULE);
                    checkerror.Model.Rule.Name = dr.ValidateDataRow_S(F_RULEID);
                    checkerror.Model.TaskDataFile = dr.ValidateDataRow_S(F_TASKDATAFILE);
                    checkerror.Model.CheckObjectFile = dr.ValidateDataRow_S(F_CHECKOBJECTFILE);

                    checkerror.Model.ExtentKey = dr.ValidateDataRow_S(F_EXTENTKEY);
                    checkerror.Model.ExtentValue = dr.ValidateDataRow_S(F_EXTENTVALUE);

                    checkerror.Model.CheckItemCode = dr.ValidateDataRow_S(F_CHECKITEMCODE);
                    checkerror.Model.IsModify = Convert.ToBoolean(dr.ValidateDataRow_N(F_ISMODIFY));
                    checkerror.Model.ModifyDesc = dr.ValidateDataRow_S(F_MODIFYDESC);
                    checkerror.Model.CheckItemName = dr.ValidateDataRow_S(F_CheckItemName);
                    checkerror.Model.Classify = (enumCheckErrorType)dr.ValidateDataRow_N(F_ClassifyFlag);
                    checkerror.Model.FeatureLevel = (enumFeatureLevel)dr.ValidateDataRow_N(F_ErrorFeatureLevel);

                    //检查错误轨迹
                    try
                    {
                        // If the blob is missing, the Write call throws, and the empty catch
                        // leaves ErrLocation unset while the row is still kept.
                        byte[] content = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(checkerror.Model.ID, F_ERRORID, CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORLOCATION);

                        MemoryStream memStream = new MemoryStream();
                        try
                        {
                            memStream.Write(content, 0, content.Length);
                            memStream.Position = 0;

                            BinaryFormatter formatter = new BinaryFormatter();

                            ErrorLocation errLocation = (ErrorLocation)formatter.Deserialize(memStream);
                            memStream.Close();
                            checkerror.Model.ErrLocation = errLocation;


                        }

                        finally
                        {
                            if (memStream != null)
                                memStream.Dispose();
                        }
                    }
                    catch
                    {

                    }


                    //值错误提示图片
                    try
                    {
                        // Restores the image the same way. This converter does not read the
                        // plane-position and elevation-point blobs.
                        byte[] content = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(checkerror.Model.ID, F_ERRORID, CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORIMAGE);
                        MemoryStream memStream = new MemoryStream();
                        try
                        {
                            memStream.Write(content, 0, content.Length);
                            memStream.Position = 0;

                            BinaryFormatter formatter = new BinaryFormatter();


                            System.Drawing.Image errLocation = (System.Drawing.Image)formatter.Deserialize(memStream);
                            memStream.Close();
                            checkerror.Model.ErrorImage = errLocation;


                        }

                        finally
                        {
                            if (memStream != null)
                                memStream.Dispose();
                        }
                    }
                    catch
                    {

                    }

                    checkerrors.Add(checkerror);

                }
            }
            return checkerrors;


        }


        #endregion


        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="errOID">错误ID</param>
        /// <returns>错误实体</returns>
        public ICheckError GetCheckError(int errOID)
        {
            ICheckError error = null;
            try
            {
                // Uses at most the first matching row, through the full converter with its blob
                // reads.
                string sql = "SELECT * FROM " + TABLE_NAME + " where " + F_ERRORID + " = " + errOID;
                DataTable errTable = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
                // A missing row gives null, and so does any exception.
                if (errTable == null || errTable.Rows.Count == 0)
                    return null;
                IList<ICheckError> errs = CheckErrorDAL.DataTable2CheckError(errTable);
                if (errs.Count > 0)
                {
                    error = errs[0];
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                error = null;
            }
            return error;
        }

        /// <summary>
        /// 获取指定表中的错误信息
        /// </summary>
        /// <param name="errOID">错误ID</param>
        /// <param name="tableName">表名</param>
        /// <returns>错误实体</returns>
        public ICheckError GetCheckError(int errOID,string tableName)
        {
            //执行SQL脚本
            ICheckError result = null;
            try
            {
                ICheckError error = null;

                // Reads the row from the caller's table through the DAL converter, whose blob
                // reads still address ERRORINFO by its own TABLE_NAME.
                string sql = "SELECT * FROM " + tableName + " where " + F_ERRORID + " = " + errOID;
                DataTable table = Utility.ApplicationUtility.GlobalDBHelper.DoQueryEx(tableName, sql, true);
                if (table == null || table.Rows.Count == 0)
                    return null;
                IList<CheckErrorDAL> errs = DataTable2CheckErrorDAL(table);
                IList<ICheckError> checkErrors = CheckErrorDAL.CheckErrorDAL2CheckError(errs);

                if (checkErrors.Count > 0)
                {
                    error = checkErrors[0];
                }
                result = error;

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// 更新错误数据是否例外
        /// </summary>
        /// <param name="errId">错误ID</param>
        /// <param name="isExcpetion">是否例外</param>
        /// <returns></returns>
        public bool UpDateIsException(int errId, bool isExcpetion)
        {
            bool ok;
            try
            {
                int val = isExcpetion ? 1 : 0;
                string sql = string.Format(@"update {0} set {1} = {2} where {3} = {4} ", TABLE_NAME, F_ISEXCEPTION, val, F_ERRORID, errId);
                // Returns true only when at least one row changed, so an unknown ID gives false.
                // Exceptions also give false and are not logged.
                ok = (ApplicationUtility.GlobalDBHelper.DoSQL(sql) > 0);
            }
            catch
            {
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// 更新指定表中错误数据是否例外
        /// </summary>
        /// <param name="errId">错误ID</param>
        /// <param name="isExcpetion">是否例外</param>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public bool UpDateIsException(int errId, bool isExcpetion, string tableName)
        {
            bool ok;
            try
            {
                int val = isExcpetion ? 1 : 0;
                // Runs the same update against the caller's table.
                string sql = string.Format(@"update {0} set {1} = {2} where {3} = {4} ", tableName, F_ISEXCEPTION, val, F_ERRORID, errId);
                ok = (ApplicationUtility.GlobalDBHelper.DoSQL(sql) > 0);
            }
            catch
            {
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// 获得插入记录用的字段数组
        /// </summary>
        /// <returns>字段对象列表</returns>
        private IList<DBFieldItem> GetFieldInsertItems()
        {
            IList<DBFieldItem> list = new List<DBFieldItem>();
            // The key written here comes from GetNextID. After the insert, Insert sets the model's
            // ID from the table's maximum ERRORID.
            list.Add(new DBFieldItem(F_ERRORID, this.GetNextID(TABLE_NAME, F_ERRORID),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_CHECKITEMCATEGORY, _model.CheckItemCategory,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERRORDESCRIPTION, _model.ErrorDescription,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERRORFEATUREOID, _model.ErrorFeatureOID,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_ERRORLEVEL, _model.ErrorLevel,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERROROLDOID, _model.ErrorOldOID,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_FIELDNAME, _model.FieldName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            // Bools and enums are stored as integers. For example, IsException true becomes 1, and
            // Classify becomes its enum value.
            list.Add(new DBFieldItem(F_ISEXCEPTION, Convert.ToInt32(_model.IsException),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_EXCEPTIONDESC, _model.ExceptionDesc,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_LAYERNAME, _model.LayerName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_RELATEDLAYERNAME, _model.RelatedLayerName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_RELATEDFEATURES, _model.RelatedFeatures,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_CHECKOBJECTFILE, _model.CheckObjectFile,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_EXTENTKEY, _model.ExtentKey,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_EXTENTVALUE, _model.ExtentValue,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));

            // A model without a Rule stores empty strings in both rule columns rather than
            // throwing.
            string ruleAliasName = _model.Rule == null ? String.Empty : _model.Rule.AliasName;
            list.Add(new DBFieldItem(F_RULE, ruleAliasName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            string ruleName = _model.Rule == null ? String.Empty : _model.Rule.Name;
            list.Add(new DBFieldItem(F_RULEID, ruleName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_TASKDATAFILE, _model.TaskDataFile,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_CHECKITEMCODE, _model.CheckItemCode,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_GHCHECKITEMCODE, _model.GhCheckItemCode,
               Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ISMODIFY, Convert.ToInt32(_model.IsModify),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_MODIFYDESC, _model.ModifyDesc,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERRORINVALUE, _model.ErrorInValue,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_CheckItemName, _model.CheckItemName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ClassifyFlag, Convert.ToInt32(_model.Classify),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_ErrorFeatureLevel, Convert.ToInt32(_model.FeatureLevel),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            // Leaving the column out when the value is null or empty lets the database supply its
            // default on insert.
            if (!string.IsNullOrEmpty(_model.ErrorFeatureBSM))
            {
                list.Add(new DBFieldItem(F_ERRORFEATUREBSM, _model.ErrorFeatureBSM.ToString(),
                  Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            }
            // The image column is listed only when there is no image, with a null value. A present
            // image is written as a blob by Insert after the row exists.
            if (_model.ErrorImage == null)
            {

                list.Add(new DBFieldItem(F_ERRORIMAGE, _model.ErrorImage,
                    Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Image));
            }
            return list;
        }

        /// <summary>
        /// 获得更新记录用的字段数组
        /// </summary>
        /// <returns>字段对象列表</returns>
        private IList<DBFieldItem> GetFieldUpdateItems()
        {
            IList<DBFieldItem> list = new List<DBFieldItem>();
            // Uses the model's existing ID instead of drawing a new key, matching the WHERE clause
            // that Update builds.
            list.Add(new DBFieldItem(F_ERRORID, _model.ID,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_CHECKITEMCATEGORY, _model.CheckItemCategory,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERRORDESCRIPTION, _model.ErrorDescription,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERRORFEATUREOID, _model.ErrorFeatureOID,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_ERRORLEVEL, _model.ErrorLevel,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERROROLDOID, _model.ErrorOldOID,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_FIELDNAME, _model.FieldName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ISEXCEPTION, Convert.ToInt32(_model.IsException),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_EXCEPTIONDESC, _model.ExceptionDesc,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_LAYERNAME, _model.LayerName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_RELATEDLAYERNAME, _model.RelatedLayerName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_RELATEDFEATURES, _model.RelatedFeatures,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_CHECKOBJECTFILE, _model.CheckObjectFile,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));

            list.Add(new DBFieldItem(F_EXTENTKEY, _model.ExtentKey,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_EXTENTVALUE, _model.ExtentValue,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));

            string ruleAliasName = _model.Rule == null ? String.Empty : _model.Rule.AliasName;
            list.Add(new DBFieldItem(F_RULE, ruleAliasName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            string ruleName = _model.Rule == null ? String.Empty : _model.Rule.Name;
            list.Add(new DBFieldItem(F_RULEID, ruleName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_TASKDATAFILE, _model.TaskDataFile,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_CHECKITEMCODE, _model.CheckItemCode,

                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_GHCHECKITEMCODE, _model.GhCheckItemCode,
               Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ISMODIFY, Convert.ToInt32(_model.IsModify),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_MODIFYDESC, _model.ModifyDesc,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ERRORINVALUE, _model.ErrorInValue,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_CheckItemName, _model.CheckItemName,
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            list.Add(new DBFieldItem(F_ClassifyFlag, Convert.ToInt32(_model.Classify),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            list.Add(new DBFieldItem(F_ErrorFeatureLevel, Convert.ToInt32(_model.FeatureLevel),
                Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Number));
            // As on insert, an empty value leaves the column out, so Update keeps whatever was
            // stored there.
            if (!string.IsNullOrEmpty(_model.ErrorFeatureBSM))
            {
                list.Add(new DBFieldItem(F_ERRORFEATUREBSM, _model.ErrorFeatureBSM.ToString(),
                    Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.String));
            }
            // With no image the column is set to null. When an image is present, Update writes the
            // blob after the row instead.
            if (_model.ErrorImage == null)
            {
                list.Add(new DBFieldItem(F_ERRORIMAGE, _model.ErrorImage,
                    Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Image));
            }
            return list;
        }
    }
}
