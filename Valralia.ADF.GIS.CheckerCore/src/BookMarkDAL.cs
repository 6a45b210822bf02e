/*
 * Stores bookmarks (an id, a name, a description and an optional envelope) in the BookMarkInfo
 * table through the global database helper. Each BookMarkDAL wraps one BookMark in Model. Insert,
 * Update and Delete act on that model, while Select, SelectTable and GetCount read the table.
 * Scalar columns go through generated SQL, but the envelope travels as a blob: on write it is
 * saved to a temporary file under PersistHelper.FileDir and copied into F_ENVELOP, and on read
 * each row's blob is copied out to a temporary file and parsed back. Failures are logged and
 * returned as false, zero, null or an empty list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.IO;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using Valralia.ADF.MIS.DB.Public.ADODotNet;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Enum;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geoprocessing;
using System.Xml.Serialization;
using ESRI.ArcGIS.Display;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class BookMarkDAL : DALBase<BookMarkDAL>
    {
        #region 变量
        public static readonly string TABLE_NAME = "BookMarkInfo";
        public static readonly string Fld_F_ID = "F_ID";
        public static readonly string Fld_F_NAME = "F_NAME";
        public static readonly string Fld_F_DESC = "F_DESC";
        /// <summary>
        /// The column name is F_ENVELOP and holds the envelope blob; it appears in neither the
        /// SELECT list from GetFld nor the field list from GetFieldItems, and is read and written
        /// only through the blob calls.
        /// </summary>
        public static readonly string Fld_F_ENVELOPE = "F_ENVELOP";
        /// <summary>
        /// Shared instance that starts with no Model, so through it only the members that do not
        /// touch the model (Select, SelectTable, GetCount, Clear) produce results.
        /// </summary>
        public static BookMarkDAL Singlton = new BookMarkDAL();
        #endregion

        #region 属性
        /// <summary>
        /// Row that Insert, Update, Delete and GetFieldItems read; it must be set first, otherwise
        /// the null dereference is caught inside those methods and they return false.
        /// </summary>
        private BookMark _model;
        public BookMark Model
        {
            set { _model = value; }
            get { return _model; }
        }
        #endregion

        #region 重载父类
        /// <summary>
        /// Loads every row with no filter and wraps each BookMark in its own new BookMarkDAL whose
        /// Model is that bookmark.
        /// </summary>
        public override IList<BookMarkDAL> Select()
        {
            IList<BookMarkDAL> alCurForm = new List<BookMarkDAL>();

            try
            {
                List<BookMark> LstForm = Select(null);

                BookMarkDAL objItem = null;
                foreach (BookMark bookmark in LstForm)
                {
                    objItem = new BookMarkDAL();
                    objItem.Model = bookmark;
                    alCurForm.Add(objItem);
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }

            return alCurForm;
        }

        public override bool Insert()
        {
            try
            {
                // The new id is the current maximum plus one: on an empty table MAX returns NULL,
                // so the id stays 1; with a maximum of 7 the new row gets 8.
                int nNewId = 1;
                string strSql = "select max(" + Fld_F_ID + ") as NewID from " + TABLE_NAME;
                IDataReader dr = ApplicationUtility.GlobalDBHelper.DoQuery(strSql);
                object objMaxId = null;
                if (dr.Read()&&!dr.IsDBNull(0))
                {
                    objMaxId = dr[0];
                    nNewId = Convert.ToInt32(objMaxId);
                    nNewId++;
                }

                // The id is stored on the model before GetFieldItems runs, so the INSERT carries
                // the new id and the blob step below can find the row by it.
                _model.Id=nNewId;
                string strSQL = SQLStringUtility.GetInsertSQL( TABLE_NAME, GetFieldItems(), ApplicationUtility.GlobalDBHelper);
                // Only a negative result from DoSQL counts as failure here; zero affected rows
                // still goes on to the envelope step.
                if ( ApplicationUtility.GlobalDBHelper.DoSQL(strSQL) < 0)
                         return false;

                //保存范围值
                IEnvelope pEnvelope;
                string strEnvelopePath,strWhere;
                if (_model.EnveLope != null)
                {
                    pEnvelope=_model.EnveLope;
                    //范围到文件
                    strEnvelopePath = PersistHelper.FileDir + "\\" + Path.GetRandomFileName(); ;
                    // The file must be complete before SaveFile2Blob reads it, and the blob can
                    // only be written after the INSERT because its WHERE clause targets the new
                    // id.
                    PersistHelper.SaveEnvelopeToFile(pEnvelope, strEnvelopePath);
                    strWhere = string.Format("{0} = {1}", Fld_F_ID, nNewId);
                    //更新到数据库
                    ApplicationUtility.GlobalDBHelper.SaveFile2Blob(strEnvelopePath, strWhere, TABLE_NAME, Fld_F_ENVELOPE, false);
                    //删除临时文件
                    File.Delete(strEnvelopePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        public override bool Update()
        {
            try
            {
                // Rewrites only F_ID, F_DESC and F_NAME of the row with the model's id; the
                // envelope blob is left as it is. True only when at least one row changed, so an
                // unknown id gives false.
                string strWhere = string.Format("{0}={1}", Fld_F_ID,_model.Id);
                string strSQL = SQLStringUtility.GetUpdateSQL(TABLE_NAME, GetFieldItems(), strWhere, ApplicationUtility.GlobalDBHelper);
                return ApplicationUtility.GlobalDBHelper.DoSQL(strSQL)>0;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        public override bool Delete()
        {
            try
            {
                // Removes the single row whose id matches the model; false when no row had that
                // id.
                string strWhere = string.Format("delete from {0} where {1}={2}", TABLE_NAME, Fld_F_ID, _model.Id);
                return ApplicationUtility.GlobalDBHelper.DoSQL(strWhere) > 0;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        public bool Clear()
        {
            try
            {
                // Removes every bookmark; an already empty table affects zero rows and so reports
                // false.
                string strWhere = string.Format("delete from {0} ",TABLE_NAME);
                return ApplicationUtility.GlobalDBHelper.DoSQL(strWhere) > 0;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// whereClause is appended verbatim after WHERE, and null or empty counts the whole table.
        /// A query error, or a reader with no row, yields 0.
        /// </summary>
        public int GetCount(string whereClause)
        {
            try
            {
                int nResult = 0;
                string strSQL = string.Format("select count(1) from {0}", TABLE_NAME);
                if (!String.IsNullOrEmpty(whereClause))
                {
                    strSQL = strSQL + " where " + whereClause;
                }
                IDataReader dr = ApplicationUtility.GlobalDBHelper.DoQuery(strSQL);
                if (dr.Read())
                {
                    nResult = Convert.ToInt32(dr[0]);
                    dr.Close();
                }
                return nResult;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return 0;
            }
        }


        #endregion

        #region 公共操作
        /// <summary>
        /// Takes the same raw WHERE text as SelectTable and converts the rows, envelopes included.
        /// </summary>
        public List<BookMark> Select(string whereClause)
        {
            DataTable dt = SelectTable(whereClause);
            return DataTable2BookMark(dt);
        }

        public DataTable SelectTable(string whereClause)
        {
            try
            {
                // The column list from GetFld leaves out the blob column; DataTable2BookMark
                // fetches the blob separately for each row.
                string strSQL = string.Format("select {0} from {1}", GetFld(), TABLE_NAME);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    strSQL = strSQL + " where " + whereClause;
                }
                DataTable dtResult=ApplicationUtility.GlobalDBHelper.DoQueryEx(TABLE_NAME, strSQL, true);
                return dtResult;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                // A failed query returns null, which DataTable2BookMark turns into an empty list.
                return null;
            }
        }
        #endregion

        #region 私有函数
        /// <summary>
        /// Column and value list shared by the INSERT and UPDATE generators; the envelope is not in
        /// it and is handled as a blob instead.
        /// </summary>
        private IList<DBFieldItem> GetFieldItems()
        {
            IList<DBFieldItem> Fields = new List<DBFieldItem>();
            Fields.Add(new DBFieldItem(Fld_F_ID, _model.Id, EnumDBFieldType.Number));
            Fields.Add(new DBFieldItem(Fld_F_DESC, _model.Desc, EnumDBFieldType.String));
            Fields.Add(new DBFieldItem(Fld_F_NAME, _model.Name, EnumDBFieldType.String));
  
            return Fields;
        }

        /// <summary>
        /// Builds one BookMark per row. A null table throws on Rows and lands in the outer catch,
        /// so the caller gets an empty list.
        /// </summary>
        private List<BookMark> DataTable2BookMark(DataTable dtResult)
        {
            List<BookMark> lstResult = new List<BookMark>();

            try
            {
                BookMark pMark = null;
                string strTempFile,strWhere;
                foreach (DataRow dr in dtResult.Rows)
                {
                    pMark = new BookMark();
                    pMark.Id = Convert.ToInt32(dr[Fld_F_ID]);
                    pMark.Name = Convert.ToString(dr[Fld_F_NAME]);
                    pMark.Desc = Convert.ToString(dr[Fld_F_DESC]);

                    // Envelope loading has its own try so that a row whose blob cannot be copied
                    // out or parsed is still added, just without an envelope assigned here. The
                    // temporary name gets Definition.CONST_EXT_ENVELOPE appended before the blob
                    // is written to it.
                    try{
                        strTempFile = PersistHelper.FileDir + "\\" + Path.GetRandomFileName()+Definition.CONST_EXT_ENVELOPE;
                        strWhere = string.Format("{0} = {1}", Fld_F_ID, pMark.Id);
                        ApplicationUtility.GlobalDBHelper.ReadBlob2File(strTempFile, strWhere, TABLE_NAME, Fld_F_ENVELOPE);
                        //值赋予对象
                        pMark.EnveLope=PersistHelper.ReadFileToEnvelope(strTempFile);
                        //删除临时文件
                        File.Delete(strTempFile);
                    }catch(Exception exp){
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(exp);
                    }
                    lstResult.Add(pMark);
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return lstResult;
        }

        /// <summary>
        /// Produces "F_ID,F_NAME,F_DESC" for the SELECT list.
        /// </summary>
        private string GetFld()
        {
            string strResult = Fld_F_ID + ",";
             strResult = strResult + Fld_F_NAME + ",";
              strResult = strResult + Fld_F_DESC;
             return strResult;
        }

        #endregion



    }
}
