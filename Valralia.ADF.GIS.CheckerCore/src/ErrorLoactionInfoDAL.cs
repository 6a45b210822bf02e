/*
 * Stores and reads the on-map location of a check error. The location is a row in
 * ElementLocationInfo with the element type and extent, plus blob columns for the geometry and its
 * spatial reference, all keyed by the check error's ID. Callers set Model and then call Insert,
 * Update or Delete. Update and both deletes also touch the matching row in the check error table,
 * so the two tables change together. All work goes through the shared
 * ApplicationUtility.GlobalDBHelper, and the write methods log failures, roll back and return
 * false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valralia.ADF.MIS.DB.Public;
using System.Data;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class ErrorLoactionInfoDAL : DALBase<ErrorLoactionInfoDAL>
    {
        /// <summary>
        /// Table and column names that every SQL statement below is built from; the extent columns
        /// carry no F_ prefix.
        /// </summary>
        public static readonly string TABLE_NAME = "ElementLocationInfo";
        public static readonly string Fld_F_ID = "F_ID";
        public static readonly string Fld_F_ELEMENTTYPE = "F_ELEMENTTYPE";
        public static readonly string Fld_F_ELEMENT = "F_ELEMENT";
        public static readonly string Fld_F_XMin = "XMin";
        public static readonly string Fld_F_YMin = "YMin";
        public static readonly string Fld_F_XMax = "XMax";
        public static readonly string Fld_F_YMax = "YMax";
        public static readonly string Fld_F_SpatialReference = "F_SpatialReference";
        /// <summary>
        /// The model that the instance methods read from. Insert, Update and the parameterless
        /// Delete need it set, and Insert and Update also need its CheckError to be set.
        /// </summary>
        private ErrorLoactionInfo _model = null;

        public ErrorLoactionInfo Model
        {
            get { return _model; }
            set { _model = value; }
        }

        //DAL外部使用的方法接口
        public static ErrorLoactionInfoDAL Singlton = new ErrorLoactionInfoDAL();

        public override IList<ErrorLoactionInfoDAL> Select()
        {
            throw new Exception("尚未实现");
        }

        /// <summary>
        /// Inserts the location row first, then writes the geometry blob and the spatial-reference
        /// blob against that row's key. A negative DoSQL result returns false before any blob is
        /// written. Any exception is logged, Rollback is called, and the method returns false.
        /// </summary>
        public override bool Insert()
        {
            try
            {
                // The location row shares its key with the check error record. Update and Delete
                // rely on this to reach both tables by one id, so CheckError must already carry
                // its ID here.
                _model.ErrorId = _model.CheckError.ID;
                //插入基础信息
                string insertsql = SQLStringUtility.GetInsertSQL(TABLE_NAME, GetFieldItems(), ApplicationUtility.GlobalDBHelper);
                if(ApplicationUtility.GlobalDBHelper.DoSQL(insertsql) < 0)
                {
                    return false;
                }

                // 插入文件部分
                if(_model.ElementType == enumElementType.ElementCollection && _model.EleCollection != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The object is turned into bytes and written to the F_ELEMENT blob of the
                        // row inserted above, located by F_ID equal to ErrorId.
                        byte[] buff = CommonUtil.ReadArcObjectToBytes(_model.EleCollection);
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ErrorId, Fld_F_ID, TABLE_NAME, Fld_F_ELEMENT, ref buff);
                        ms.Close();
                    }
                }
                else if(_model.Element != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] buff = CommonUtil.ReadArcObjectToBytes(_model.Element);
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ErrorId, Fld_F_ID, TABLE_NAME, Fld_F_ELEMENT, ref buff);
                        ms.Close();
                    }
                }
                // The spatial reference goes to its own blob column, whichever geometry branch
                // ran. When it is null, that column is not written.
                if(_model.SpatialReference != null)
                {
                    using(MemoryStream ms = new MemoryStream())
                    {
                        byte[] buff = CommonUtil.ReadArcObjectToBytes(_model.SpatialReference);
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(_model.ErrorId, Fld_F_ID, TABLE_NAME, Fld_F_SpatialReference, ref buff);
                        ms.Close();
                    }
                }

                return true;
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Updates both tables inside one transaction. It first sets four text fields of the check
        /// error row, then the location row's type and extent, then the blobs. A negative DoSQL
        /// result throws, so the catch logs it, rolls back and returns false. Commit runs only
        /// after every step has completed.
        /// </summary>
        public override bool Update()
        {
            try
            {
                //更新错误记录中的基础信息
                string whereClause = string.Format("{0} = {1}", CheckErrorDAL.F_ERRORID, _model.ErrorId);
                string updatesql = SQLStringUtility.GetUpdateSQL(CheckErrorDAL.TABLE_NAME, GetCheckErrorUpdateItems(), whereClause, ApplicationUtility.GlobalDBHelper);
                ApplicationUtility.GlobalDBHelper.BeginTransaction();
                if (ApplicationUtility.GlobalDBHelper.DoSQL(updatesql) < 0)
                {
                    throw new Exception("Err");
                }

                // The id is formatted straight in as a number; for example, ErrorId 42 gives the
                // clause "F_ID = 42".
                whereClause = string.Format("{0} = {1}", Fld_F_ID, _model.ErrorId);
                // GetFieldItems includes F_ID itself, so the key column is written again with the
                // same value.
                updatesql = SQLStringUtility.GetUpdateSQL(TABLE_NAME, GetFieldItems(), whereClause, ApplicationUtility.GlobalDBHelper);
                if (ApplicationUtility.GlobalDBHelper.DoSQL(updatesql) < 0)
                {
                    throw new Exception("Err");
                }
                // 插入文件部分
                if (_model.ElementType == enumElementType.ElementCollection && _model.EleCollection != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] buff = CommonUtil.ReadArcObjectToBytes(_model.EleCollection);
                        whereClause = string.Format("{0} = {1}", Fld_F_ID, _model.ErrorId);
                        // This SaveBytes2Blob overload takes a ready where clause, whereas Insert
                        // passes the key value and key column separately.
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(whereClause, TABLE_NAME, Fld_F_ELEMENT, ref buff);
                        ms.Close();
                    }
                }
                else if (_model.Element != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] buff = CommonUtil.ReadArcObjectToBytes(_model.Element);
                        whereClause = string.Format("{0} = {1}", Fld_F_ID, _model.ErrorId);
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(whereClause, TABLE_NAME, Fld_F_ELEMENT, ref buff);
                        ms.Close();
                    }
                }
                if (_model.SpatialReference != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] buff = CommonUtil.ReadArcObjectToBytes(_model.SpatialReference);
                        whereClause = string.Format("{0} = {1}", Fld_F_ID, _model.ErrorId);
                        ApplicationUtility.GlobalDBHelper.SaveBytes2Blob(whereClause, TABLE_NAME, Fld_F_SpatialReference, ref buff);
                        ms.Close();
                    }
                }

                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
                ApplicationUtility.GlobalDBHelper.Rollback(); 
                return false;
            }
        }

        /// <summary>
        /// Deletes the check error row and then the location row for the model's ErrorId in one
        /// transaction. A negative result from either statement throws and leads to Rollback. An id
        /// that matches no rows still returns true, as long as DoSQL does not report a negative
        /// count.
        /// </summary>
        public override bool Delete()
        {
            try
            {
                ApplicationUtility.GlobalDBHelper.BeginTransaction();
                string sql = string.Format("delete from {0} where {1}={2}", CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORID, _model.ErrorId);
                if (ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }
                sql = string.Format("delete from {0} where {1}={2}", TABLE_NAME, Fld_F_ID, _model.ErrorId);
                if(ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }
                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err); 
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Runs the same two deletes as the parameterless Delete but for the given id, so no model
        /// has to be set.
        /// </summary>
        public bool Delete(int id)
        {
            try
            {
                ApplicationUtility.GlobalDBHelper.BeginTransaction();
                string sql = string.Format("delete from {0} where {1}={2}", CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ERRORID, id);
                if (ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }
                sql = string.Format("delete from {0} where {1}={2}", TABLE_NAME, Fld_F_ID, id);
                if (ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }
                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Empties the whole location table, then deletes only the check error rows whose
        /// F_ClassifyFlag equals the integer value of enumCheckErrorType.ArticialCheck; check
        /// errors of other kinds keep their rows. Both deletes share one transaction, so a failure
        /// in the second rolls back the first.
        /// </summary>
        public bool Clear()
        {
            try
            {
                ApplicationUtility.GlobalDBHelper.BeginTransaction();
                string sql = string.Format("delete from {0} ", TABLE_NAME);
                if (ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }
                sql = string.Format("delete from {0} where {1}={2}", CheckErrorDAL.TABLE_NAME, CheckErrorDAL.F_ClassifyFlag, Convert.ToInt32(enumCheckErrorType.ArticialCheck));
                if (ApplicationUtility.GlobalDBHelper.DoSQL(sql) < 0)
                {
                    throw new Exception("err");
                }
                ApplicationUtility.GlobalDBHelper.Commit();
                return true;
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
                ApplicationUtility.GlobalDBHelper.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Reads one location row by id and rebuilds the model from it. Returns null when no row
        /// matches or when anything throws. The blob for the element is decoded either as a
        /// collection or as a single element of the stored type, and the spatial reference is
        /// decoded only when its blob is not null.
        /// </summary>
        public ErrorLoactionInfo GetLoactionInfo(int id)
        {
            try
            {
                string strSql = "select {0} from {1} where {2}={3}";
                strSql = string.Format(strSql, GetFld(), TABLE_NAME, ArtiCheckInfoDAL.Fld_F_ID, id);
                using (IDataReader dr = ApplicationUtility.GlobalDBHelper.DoQuery(strSql))
                if (dr.Read())
                {
                    ErrorLoactionInfo model = new ErrorLoactionInfo();
                    model.ErrorId = id;
                    model.ErrorId = id;
                    // Columns are read by name, so the order produced by GetFld does not matter
                    // here.
                    model.XMin = Convert.ToDouble(dr[Fld_F_XMin]);
                    model.YMin = Convert.ToDouble(dr[Fld_F_YMin]);
                    model.XMax = Convert.ToDouble(dr[Fld_F_XMax]);
                    model.YMax = Convert.ToDouble(dr[Fld_F_YMax]);
                    // The stored integer is cast back to enumElementType, mirroring the
                    // Convert.ToInt32 in GetFieldItems, and that type then picks the decoder
                    // below.
                    model.ElementType = (enumElementType)Convert.ToInt32(dr[Fld_F_ELEMENTTYPE]);
                    if (!Directory.Exists(PersistHelper.FileDir))
                    {
                        Directory.CreateDirectory(PersistHelper.FileDir);
                    }
                    string whereClause = string.Format("{0} = {1}", Fld_F_ID, id);

                    byte[] buff = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(whereClause, TABLE_NAME, Fld_F_ELEMENT);
                    if (model.ElementType == enumElementType.ElementCollection)
                    {
                        model.EleCollection = PersistHelper.ReadFileToElementCollection(buff);
                    }
                    else
                    {
                        model.Element = PersistHelper.ReadFileToElement(buff, model.ElementType);
                    }
                    buff = ApplicationUtility.GlobalDBHelper.ReadBlob2Bytes(whereClause, TABLE_NAME, Fld_F_SpatialReference);
                    if(buff != null)
                    {
                        model.SpatialReference = PersistHelper.ReadFileToSpatialReference(buff);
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
            return null;
        }

        /// <summary>
        /// Selects the main-table columns followed by the location columns, with both tables listed
        /// after from. Any condition tying the two tables together has to come from whereClause,
        /// which is appended exactly as given after " where ". A null or empty clause adds no
        /// filter. Errors are logged and give null.
        /// </summary>
        public DataTable SelectTable(string whereClause)
        {
            try
            {
                string strSql = "select {0},{1} from {2},{3}";
                strSql = string.Format(strSql, GetMainTableFld(), GetFld(), CheckErrorDAL.TABLE_NAME, TABLE_NAME);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    strSql = strSql + " where " + whereClause;
                }
                return ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, strSql, true);
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
                return null;
            }
        }

        /// <summary>
        /// Builds the six numeric columns of the location row from the model: the key, the element
        /// type as its integer enum value, and the four extent bounds. Blob columns are not in this
        /// list because Insert and Update write them separately.
        /// </summary>
        private IList<DBFieldItem> GetFieldItems()
        {
            IList<DBFieldItem> fldInfo = new List<DBFieldItem>();
            fldInfo.Add(new DBFieldItem(Fld_F_ID, _model.ErrorId, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Num));
            fldInfo.Add(new DBFieldItem(Fld_F_ELEMENTTYPE, Convert.ToInt32(_model.ElementType), Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Num));
            fldInfo.Add(new DBFieldItem(Fld_F_XMin, _model.XMin, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Num));
            fldInfo.Add(new DBFieldItem(Fld_F_YMin, _model.YMin, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Num));
            fldInfo.Add(new DBFieldItem(Fld_F_XMax, _model.XMax, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Num));
            fldInfo.Add(new DBFieldItem(Fld_F_YMax, _model.YMax, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Num));

            return fldInfo;
        }

        /// <summary>
        /// Lists the four text columns of the check error table that Update changes: item name,
        /// error description, modify description and layer name. All of them are read from
        /// CheckError.
        /// </summary>
        private IList<DBFieldItem> GetCheckErrorUpdateItems()
        {
            IList<DBFieldItem> fldInfo = new List<DBFieldItem>();
            fldInfo.Add(new DBFieldItem(CheckErrorDAL.F_CheckItemName, _model.CheckError.CheckItemName, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Char));
            fldInfo.Add(new DBFieldItem(CheckErrorDAL.F_ERRORDESCRIPTION, _model.CheckError.ErrorDescription, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Char));
            fldInfo.Add(new DBFieldItem(CheckErrorDAL.F_MODIFYDESC, _model.CheckError.ModifyDesc, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Char));
            fldInfo.Add(new DBFieldItem(CheckErrorDAL.F_LAYERNAME, _model.CheckError.LayerName, Valralia.ADF.MIS.DB.Public.Enum.EnumDBFieldType.Char));
            return fldInfo;
        }

        /// <summary>
        /// Produces "F_ID,F_ELEMENTTYPE,XMin,XMax,YMin,YMax" with no trailing comma, which
        /// SelectTable needs because it joins this list to the main-table list with a single comma.
        /// </summary>
        private string GetFld()
        {
            StringBuilder sbFld = new StringBuilder();
            sbFld.Append(Fld_F_ID + ",");
            sbFld.Append(Fld_F_ELEMENTTYPE + ",");
            sbFld.Append(Fld_F_XMin + ",");
            sbFld.Append(Fld_F_XMax + ",");
            sbFld.Append(Fld_F_YMin + ",");
            sbFld.Append(Fld_F_YMax);

            return sbFld.ToString();
        }

        /// <summary>
        /// Eight check error columns with the error id first; SelectTable places them ahead of the
        /// location columns in its result.
        /// </summary>
        private string GetMainTableFld()
        {
            StringBuilder sbFld = new StringBuilder();
            sbFld.Append(CheckErrorDAL.F_ERRORID + ",");
            sbFld.Append(CheckErrorDAL.F_CHECKITEMCODE + ",");
            sbFld.Append(CheckErrorDAL.F_CheckItemName + ",");
            sbFld.Append(CheckErrorDAL.F_LAYERNAME + ",");
            sbFld.Append(CheckErrorDAL.F_TASKDATAFILE + ",");
            sbFld.Append(CheckErrorDAL.F_EXCEPTIONDESC + ",");
            sbFld.Append(CheckErrorDAL.F_ISMODIFY + ",");
            sbFld.Append(CheckErrorDAL.F_ISEXCEPTION);

            return sbFld.ToString();
        }
    }
}
