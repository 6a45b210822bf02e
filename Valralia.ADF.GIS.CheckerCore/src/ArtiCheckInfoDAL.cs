/*
 * Stores manual-check error records in two tables. One is a general check-error row written
 * through the model's CheckError object. The other is a row in ElementLocationInfo, keyed by the
 * same id, that holds the element type, a bounding box and a serialized geometry blob. Insert,
 * Update, Delete and Clear each run inside one transaction on ApplicationUtility.GlobalDBHelper;
 * on any exception they log it, roll back and return false. Insert, Update and the parameterless
 * Delete act on the ArtiCheckInfo held in Model, so it must be set first. GetArtiCheckInfo and
 * SelectTable read data back from both tables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Valralia.ADF.MIS.DB;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public;
using System.IO;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Data access for the location part of a manual-check record; the constants below name the
    /// columns of ElementLocationInfo.
    /// </summary>
    public class ArtiCheckInfoDAL : DALBase<ArtiCheckInfoDAL>
    {
        //表名
        public static readonly string TABLE_NAME = "ElementLocationInfo";

        //表字段名
        //错误编号
        public static readonly string Fld_F_ID = "F_ID";

        //错误要素类型
        public static readonly string Fld_F_ELEMENTTYPE = "F_ELEMENTTYPE";

        //错误要素
        public static readonly string Fld_F_ELEMENT = "F_ELEMENT";

        //错误所在范围
        public static readonly string Fld_F_XMin = "XMin";
        //错误所在范围
        public static readonly string Fld_F_YMin = "YMin";
        //错误所在范围
        public static readonly string Fld_F_XMax = "XMax";
        //错误所在范围
        public static readonly string Fld_F_YMax = "YMax";


        /// <summary>
        /// Shared instance; because Model is instance state, every user of this instance sees the
        /// last record assigned to it.
        /// </summary>
        public static ArtiCheckInfoDAL Singlton = new ArtiCheckInfoDAL();


        /// <summary>
        /// Record used by Insert, Update and the parameterless Delete; it is null until Model is
        /// set, and those methods dereference it.
        /// </summary>
        private ArtiCheckInfo _model = null;

        /// <summary>
        /// model
        /// </summary>
        public ArtiCheckInfo Model
        {
            get { return _model; }
            set { _model = value; }
        }

        #region 重写

        /// <summary>
        /// Not supported; reading goes through GetArtiCheckInfo, GetLoactionInfo or SelectTable
        /// instead.
        /// </summary>
        public override IList<ArtiCheckInfoDAL> Select()
        {
            throw new Exception("尚未实现");
        }

        public override bool Insert()
        {
            try
            {
                // The check-error row, the location row and the blob write all share this
                // transaction, so a failure at any step rolls back all of them.
                ApplicationUtility.GlobalDBHelper.BeginTransaction();
                // Marks the error as a manual check; Clear later finds these check-error rows by
                // this classify value.
                _model.CheckError.Classify = enumCheckErrorType.ArticialCheck;
                // Add must run first because it produces the id; the location row below reuses
                // that id as its F_ID, so both tables share one key.
                if (!_model.CheckError.Add())
                {
                    throw new Exception("Err");
                }
                else
                {
                    _model.Id = _model.CheckError.ID;
                }

                string insertSql = SQLStringUtility.GetInsertSQL(ArtiCheckInfoDAL.TABLE_NAME,
                    this.GetFieldItems(), ApplicationUtility.GlobalDBHelper);

                // Only a negative DoSQL result counts as failure; throwing sends control to the
                // catch, which logs and rolls back.
                if (ApplicationUtility.GlobalDBHelper.DoSQL(insertSql) < 0)
                {
                    throw new Exception("Err");
                }

                string tempFile = null;
                string strWhere = null;

                /// 写入几何

                if (_model.LocateInfo.ElementType == enumElementType.ElementCollection
                    && _model.LocateInfo.EleCollection != null)
                {
                    // Geometry is serialized to a randomly named file under PersistHelper.FileDir,
                    // then copied into the F_ELEMENT blob of the row just inserted. The row must
                    // already exist, because the blob write finds it by F_ID, for example "F_ID =
                    // 42" for id 42. With neither a collection nor an element, F_ELEMENT is not
                    // written.
                    tempFile = PersistHelper.FileDir + "\\" + Path.GetRandomFileName();
                    PersistHelper.SaveElementCollectionToFile(_model.LocateInfo.EleCollection, tempFile);
                    strWhere = string.Format("{0} = {1}", Fld_F_ID, _model.Id);
                    ApplicationUtility.GlobalDBHelper.SaveFile2Blob(tempFile, strWhere, ArtiCheckInfoDAL.TABLE_NAME, Fld_F_ELEMENT, false);
                }
                else if (_model.LocateInfo.Element != null)
                {
                    // Single-element path, also taken when the type is ElementCollection but the
                    // collection is null.
                    tempFile = PersistHelper.FileDir + "\\" + Path.GetRandomFileName();
                    PersistHelper.SaveElementToFile(_model.LocateInfo.Element, tempFile);
                    strWhere = string.Format("{0} = {1}", Fld_F_ID, _model.Id);
                    ApplicationUtility.GlobalDBHelper.SaveFile2Blob(tempFile, strWhere, ArtiCheckInfoDAL.TABLE_NAME, Fld_F_ELEMENT, false);
                }

                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        public override bool Update()
        {
            try
            {
                _model.CheckError.Classify = enumCheckErrorType.ArticialCheck;

                // The check-error row is found by its error id, which equals the F_ID of the
                // location row, so one id updates both tables.
                string strCheckErrorWhere = string.Format("{0} = {1}", CheckErrorDAL.F_ERRORID, _model.Id);
                // Only item name, error description, modify description and layer name are written
                // back to the check-error row.
                string updateCheckErrorSql = SQLStringUtility.GetUpdateSQL(CheckErrorDAL.TABLE_NAME,
                    this.GetCheckErrorUpdateItems(), strCheckErrorWhere, ApplicationUtility.GlobalDBHelper);


                ApplicationUtility.GlobalDBHelper.BeginTransaction();
                if (ApplicationUtility.GlobalDBHelper.DoSQL(updateCheckErrorSql) < 0)
                {
                    throw new Exception("Err");
                }

                string strWhere = string.Format("{0} = {1}", Fld_F_ID, _model.Id);

                // Rewrites the type and bounding box of the location row, setting F_ID to the same
                // value it already has.
                string updateSql = SQLStringUtility.GetUpdateSQL(ArtiCheckInfoDAL.TABLE_NAME,
                    this.GetFieldItems(), strWhere, ApplicationUtility.GlobalDBHelper);

                if (ApplicationUtility.GlobalDBHelper.DoSQL(updateSql) < 0)
                {
                    throw new Exception("Err");
                }

                string tempFile = null;

                ///更新几何

                if (_model.LocateInfo.ElementType == enumElementType.ElementCollection
                    && _model.LocateInfo.EleCollection != null)
                {
                    // Same geometry write as in Insert; when neither a collection nor an element
                    // is present, the stored blob stays as it was.
                    tempFile = PersistHelper.FileDir + "\\" + Path.GetRandomFileName();
                    PersistHelper.SaveElementCollectionToFile(_model.LocateInfo.EleCollection, tempFile);
                    strWhere = string.Format("{0} = {1}", Fld_F_ID, _model.Id);
                    ApplicationUtility.GlobalDBHelper.SaveFile2Blob(tempFile, strWhere, ArtiCheckInfoDAL.TABLE_NAME, Fld_F_ELEMENT, false);
                }
                else if (_model.LocateInfo.Element != null)
                {
                    tempFile = PersistHelper.FileDir + "\\" + Path.GetRandomFileName();
                    PersistHelper.SaveElementToFile(_model.LocateInfo.Element, tempFile);
                    strWhere = string.Format("{0} = {1}", Fld_F_ID, _model.Id);
                    ApplicationUtility.GlobalDBHelper.SaveFile2Blob(tempFile, strWhere, ArtiCheckInfoDAL.TABLE_NAME, Fld_F_ELEMENT, false);
                }

                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        public override bool Delete()
        {
            try
            {
                ApplicationUtility.GlobalDBHelper.BeginTransaction();

                // Removes the check-error row before the location row, both matched by the model's
                // id; a statement that matches no rows is not treated as failure, since only
                // negative results throw.
                string strSql = string.Format("delete from {0} where {1}={2}",
                    CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORID, _model.Id);

                if (ApplicationUtility.GlobalDBHelper.DoSQL(strSql) < 0)
                {
                    throw new Exception("err");
                }

                strSql = string.Format("delete from {0} where {1}={2}",
                    ArtiCheckInfoDAL.TABLE_NAME, Fld_F_ID, _model.Id);

                if (ApplicationUtility.GlobalDBHelper.DoSQL(strSql) < 0)
                {
                    throw new Exception("err");
                }

                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Same two deletions as Delete(), but for an explicit id, so Model need not be set.
        /// </summary>
        public bool Delete(int id)
        {
            try
            {
                ApplicationUtility.GlobalDBHelper.BeginTransaction();

                string strSql = string.Format("delete from {0} where {1}={2}",
                    CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORID, id);

                if (ApplicationUtility.GlobalDBHelper.DoSQL(strSql) < 0)
                {
                    throw new Exception("err");
                }

                strSql = string.Format("delete from {0} where {1}={2}",
                    ArtiCheckInfoDAL.TABLE_NAME, Fld_F_ID, id);

                if (ApplicationUtility.GlobalDBHelper.DoSQL(strSql) < 0)
                {
                    throw new Exception("err");
                }

                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Removes every location row and every check-error row classified as a manual check,
        /// leaving other check-error rows in place.
        /// </summary>
        public bool Clear()
        {
            try
            {
                ApplicationUtility.GlobalDBHelper.BeginTransaction();

                string sql = string.Format("delete from {0} ", ArtiCheckInfoDAL.TABLE_NAME);

                if (ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }

                // The classify flag is compared against the enum's integer value.
                sql = string.Format("delete from {0} where {1}={2}", CheckErrorDAL.TABLE_NAME
                    , CheckErrorDAL.F_ClassifyFlag, Convert.ToInt32(enumCheckErrorType.ArticialCheck));

                if (ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }

                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        #endregion

      

        /// <summary>
        /// 获取人工检查信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ArtiCheckInfo GetArtiCheckInfo(int id)
        {
            // Builds the record from both sources. CheckError is null if GetCheckError returns
            // anything other than a CheckError. LocateInfo is null when no location row exists or
            // reading it fails.
            ArtiCheckInfo info = new ArtiCheckInfo();
            info.Id = id;
            info.CheckError = CheckError.GetCheckError(id) as CheckError;
            info.LocateInfo = this.GetLoactionInfo(id);

            return info;
        }

        /// <summary>
        /// 获取定位要素信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public LoactionInfo GetLoactionInfo(int id)
        {
            string strSql = null;
            IDataReader r = null;
            try
            {
                // Selects the scalar columns only; the geometry blob is read into a file
                // separately below.
                strSql = string.Format("select {0} from {1} where {2}={3}",
                    this.GetFld(), ArtiCheckInfoDAL.TABLE_NAME, Fld_F_ID, id);

                r = ApplicationUtility.GlobalDBHelper.DoQuery(strSql);
                // Only the first matching row is used; no row gives null.
                if (r.Read())
                {
                    LoactionInfo model = new LoactionInfo();
                    model.ErrorId = id;
                    model.XMin = Convert.ToDouble(r[Fld_F_XMin]);
                    model.YMin = Convert.ToDouble(r[Fld_F_YMin]);
                    model.XMax = Convert.ToDouble(r[Fld_F_XMax]);
                    model.YMax = Convert.ToDouble(r[Fld_F_YMax]);
                    // ElementType is stored as the enum's integer, as GetFieldItems writes it.
                    model.ElementType = (enumElementType)Convert.ToInt32(r[Fld_F_ELEMENTTYPE]);

                    string tempDir;
                    // ReadBlob2File writes into this directory, so it is created on demand.
                    if (!Directory.Exists(PersistHelper.FileDir))
                    {
                        Directory.CreateDirectory(PersistHelper.FileDir);
                    }
                    // A random name plus the envelope extension, so repeated reads get separate
                    // files.
                    tempDir = PersistHelper.FileDir + "\\" + Path.GetRandomFileName() + Definition.CONST_EXT_ENVELOPE;
                    strSql = string.Format("{0} = {1}", Fld_F_ID, id);
                    ApplicationUtility.GlobalDBHelper.ReadBlob2File(tempDir, strSql, TABLE_NAME, Fld_F_ELEMENT);

                    // The stored type decides how the file is parsed: as a collection, or as one
                    // element of that type.
                    if (model.ElementType == enumElementType.ElementCollection)
                    {
                        model.EleCollection = PersistHelper.ReadFileToElementCollection(tempDir);
                    }
                    else
                    {
                        model.Element = PersistHelper.ReadFileToElement(tempDir, model.ElementType);
                    }

                    return model;
                }
                else
                {
                    return null;
                }

            }
            catch
            {
            }
            finally
            {
                // The reader is closed on every path, including the returns inside the try.
                if (r != null)
                {
                    r.Close();
                }
            }

            // Reached only after the empty catch swallows an exception, so read errors show up as
            // null, just like a missing row.
            return null;

        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="whereClause">条件语句</param>
        /// <returns></returns>
        public DataTable SelectTable(string whereClause)
        {
            string strSql = null;

            try
            {
                // Both tables are listed without a join condition, so rows are paired only by what
                // whereClause supplies; with a null or empty clause every combination of rows
                // comes back.
                strSql = string.Format("select {0},{1} from {2},{3}"
                    , this.GetMainTableFld(), this.GetFld(), CheckErrorDAL.TABLE_NAME, ArtiCheckInfoDAL.TABLE_NAME);

                if (!string.IsNullOrEmpty(whereClause))
                {
                    strSql += " where " + whereClause;
                }
                // Any exception is logged and the method returns null instead of a table.
                return ApplicationUtility.GlobalDBHelper.DoQueryEx(ArtiCheckInfoDAL.TABLE_NAME, strSql, true);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);

            }
            return null;
        }

        #region 私有函数

        /// <summary>
        /// 数据表字段集
        /// </summary>
        /// <returns></returns>
        private IList<DBFieldItem> GetFieldItems()
        {
            // Column values for ElementLocationInfo, used by both Insert and Update; all six are
            // sent as numbers, with ElementType converted to its integer.
            IList<DBFieldItem> fields = new List<DBFieldItem>();
            fields.Add(new DBFieldItem(Fld_F_ID, _model.Id, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumNumber));
            fields.Add(new DBFieldItem(Fld_F_ELEMENTTYPE, Convert.ToInt32(_model.LocateInfo.ElementType), Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumNumber));
            fields.Add(new DBFieldItem(Fld_F_XMin, _model.LocateInfo.XMin, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumNumber));
            fields.Add(new DBFieldItem(Fld_F_YMin, _model.LocateInfo.YMin, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumNumber));
            fields.Add(new DBFieldItem(Fld_F_XMax, _model.LocateInfo.XMax, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumNumber));
            fields.Add(new DBFieldItem(Fld_F_YMax, _model.LocateInfo.YMax, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumNumber));
            return fields;
        }

        private IList<DBFieldItem> GetCheckErrorUpdateItems()
        {
            IList<DBFieldItem> fields = new List<DBFieldItem>();
            fields.Add(new DBFieldItem(CheckErrorDAL.F_CheckItemName, _model.CheckError.CheckItemName, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumText));
            fields.Add(new DBFieldItem(CheckErrorDAL.F_ERRORDESCRIPTION, _model.CheckError.ErrorDescription, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumText));
            fields.Add(new DBFieldItem(CheckErrorDAL.F_MODIFYDESC, _model.CheckError.ModifyDesc, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumText));
            fields.Add(new DBFieldItem(CheckErrorDAL.F_LAYERNAME, _model.CheckError.LayerName, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.EnumText));
            return fields;
        }

        /// <summary>
        /// 外键字段集合
        /// </summary>
        private string GetFld()
        {
            // Column list for ElementLocationInfo without F_ELEMENT; GetLoactionInfo reads values
            // by column name, so the order does not matter there.
            StringBuilder sbField = new StringBuilder();
            sbField.Append(ArtiCheckInfoDAL.Fld_F_ID +",");
            sbField.Append(ArtiCheckInfoDAL.Fld_F_ELEMENTTYPE +",");
            sbField.Append(ArtiCheckInfoDAL.Fld_F_XMin +",");
            sbField.Append(ArtiCheckInfoDAL.Fld_F_XMax + ",");
            sbField.Append(ArtiCheckInfoDAL.Fld_F_YMin +",");
            sbField.Append(ArtiCheckInfoDAL.Fld_F_YMax);
            return sbField.ToString();
        }

        private string GetMainTableFld()
        {
            // Check-error columns that SelectTable places before the location columns.
            StringBuilder sbField = new StringBuilder();
            sbField.Append(CheckErrorDAL.F_ERRORID + ",");
            sbField.Append(CheckErrorDAL.F_CHECKITEMCODE + ",");
            sbField.Append(CheckErrorDAL.F_CheckItemName + ",");
            sbField.Append(CheckErrorDAL.F_LAYERNAME + ",");
            sbField.Append(CheckErrorDAL.F_TASKDATAFILE + ",");
            sbField.Append(CheckErrorDAL.F_EXCEPTIONDESC + ",");
            sbField.Append(CheckErrorDAL.F_ISMODIFY + ",");
            sbField.Append(CheckErrorDAL.F_ISEXCEPTION);
            return sbField.ToString();
        }


  
        #endregion
    }
}
