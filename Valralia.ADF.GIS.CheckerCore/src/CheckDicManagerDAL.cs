/*
 * Maps rows of the DicManager table to and from CheckDicManagerDAL instances, each holding a
 * dictionary's number, key and name. Writes build SQL through SQLStringUtility from the key and
 * name fields and run it with DoSQL. Reads run SELECT text through
 * DBHelper.GlobalDBHelper.DoQueryEx and turn each DataRow into a DAL object; the public filtered
 * queries then copy those objects into CheckDicManager objects. Update and Delete target the row
 * whose F_DICNO equals the instance's DicNo, so that value must be loaded before either is called.
 * The GetKeys helpers pass a key filter on to the CheckDicDetailDAL singleton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Enum;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class CheckDicManagerDAL : DALBase<CheckDicManagerDAL>
    {
        /// <summary>
        /// 字典库
        /// </summary>
        public static CheckDicManagerDAL Singleton = new CheckDicManagerDAL();
        /// <summary>
        /// Table and column names used to build every SQL string in this class;
        /// DataTable2CheckErrorDAL reads columns by these same names.
        /// </summary>
        public const string TABLE_NAME = "DicManager";
        public const string F_DICNO = "F_DICNO";
        public const string F_DICNAME = "F_DICNAME";
        public const string F_DICKEY = "F_DICKEY";

        /// <summary>
        /// The backing fields are written directly by the static converters and by the row reader,
        /// bypassing the properties.
        /// </summary>
        private int _dicNo;
        /// <summary>
        /// 词典编号
        /// </summary>
        public int DicNo
        {
            get { return _dicNo; }
            set { _dicNo = value; }
        }
        private string _dicKey;
        /// <summary>
        /// 词典标识
        /// </summary>
        public string DicKey
        {
            get { return _dicKey; }
            set { _dicKey = value; }
        }
        private string _dicName;
        /// <summary>
        /// 词典名称
        /// </summary>
        public string DicName
        {
            get { return _dicName; }
            set { _dicName = value; }
        }


        /// <summary>
        /// Returns true when DoSQL reports success. Any exception from building or running the
        /// statement is swallowed and returned as false.
        /// </summary>
        public override bool Insert()
        {
            bool flag = false;
            string insertSql = string.Empty;
            try
            {
                // GetFieldItems supplies only key and name, so the inserted row gets no F_DICNO
                // value from this object.
                insertSql = SQLStringUtility.GetInsertSQL(ApplicationUtility.GlobalDBHelper, TABLE_NAME, this.GetFieldItems().ToArray());
                flag = DoSQL(insertSql);
            }
            catch (System.Exception ex)
            {

                flag = false;
            }
            return flag;
        }

        public override bool Update()
        {
            bool flag = false;
            string updateSql = string.Empty;
            try
            {
                // The WHERE text is F_DICNO followed by the number, unquoted; for example, DicNo 5
                // gives F_DICNO=5. Key and name are rewritten, and the number column is not.
                updateSql = SQLStringUtility.GetUpdateSQL(ApplicationUtility.GlobalDBHelper, TABLE_NAME,
                    string.Format("{0}={1}", F_DICNO, _dicNo), this.GetFieldItems().ToArray());
                flag = DoSQL(updateSql);
            }
            catch (System.Exception ex)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Loads every DicManager row as DAL objects with no filter; the overload that takes a
        /// where clause returns CheckDicManager objects instead.
        /// </summary>
        public override IList<CheckDicManagerDAL> Select()
        {
            string sql = "SELECT * FROM " + (CheckDicManagerDAL.TABLE_NAME);
            DataTable dt = DBHelper.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            return DataTable2CheckErrorDAL(dt);
        }

        public override bool Delete()
        {
            // Deletes by F_DICNO, like Update, and returns true only when DeleteRow returns a
            // count above zero, so a number that matches no row yields false. Exceptions are not
            // caught here.
            return DBHelper.GlobalDBHelper.DeleteRow(TABLE_NAME,
                   string.Format("{0}={1}", F_DICNO, _dicNo)) > 0 ? true : false;
        }

        public IList<CheckDicManager> Select(string whereClause)
        {
            string rc;
            // Null, empty or whitespace-only input produces no WHERE clause, so every row is
            // returned. Other text is appended as it is; for example, "F_DICNO=3" gives SELECT *
            // FROM DicManager WHERE F_DICNO=3.
            if (whereClause == null || whereClause.Trim() == string.Empty)
                rc = "";
            else
                rc = " WHERE " + whereClause;
            string sql = "SELECT * FROM " + (CheckDicManagerDAL.TABLE_NAME) + rc;
            DataTable dt = DBHelper.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            return CheckDicManagerDAL2CheckDicManager( DataTable2CheckErrorDAL(dt) );
        }
        public CheckDicManager SelectViaItemID(string code)
        {
            // Looks up by F_DICKEY, not by number, with the quote-doubled code wrapped in single
            // quotes. Returns the first row returned when several share the key, and null when
            // none match.
            IList<CheckDicManager> dals = Select(string.Format("{0} = '{1}'", F_DICKEY, EscapeSqlValue(code)));
            if (dals.Count > 0)
            {
                return dals[0];
            }
            return null;
        }

        public static IList<CheckDicManager> CheckDicManagerDAL2CheckDicManager(IList<CheckDicManagerDAL> dals)
        {
            IList<CheckDicManager> list = new List<CheckDicManager>();
            // Null or empty input gives an empty list, never null.
            if (dals != null && dals.Count > 0)
            {
                foreach (CheckDicManagerDAL dal in dals)
                {
                    CheckDicManager obj = new CheckDicManager();
                    obj.DicKey = dal._dicKey;
                    obj.DicName = dal._dicName;
                    obj.DicNo = dal._dicNo;

                    list.Add(obj);
                }
            }
            return list;
        }
        /// <summary>
        /// Copies the three values field by field into a new DAL object; it is the counterpart of
        /// the instance method CheckDicManagerDAL2CheckDicManager.
        /// </summary>
        public static CheckDicManagerDAL CheckDicManager2CheckDicManagerDAL(CheckDicManager obj)
        {
            CheckDicManagerDAL dal = new CheckDicManagerDAL();
            dal._dicKey = obj.DicKey;
            dal._dicName = obj.DicName;
            dal._dicNo = obj.DicNo;
            return dal;
        }

        public CheckDicManager CheckDicManagerDAL2CheckDicManager()
        {
            CheckDicManager obj = new CheckDicManager();
            obj.DicKey = this._dicKey;
            obj.DicName = this._dicName;
            obj.DicNo = this._dicNo;
            return obj;
        }

        /// <summary>
        /// Builds one DAL per DataRow, reading the number through ValidateDataRow_N and the two
        /// strings through ValidateDataRow_S by column name. A null or empty table gives an empty
        /// list.
        /// </summary>
        private static IList<CheckDicManagerDAL> DataTable2CheckErrorDAL(DataTable table)
        {
            IList<CheckDicManagerDAL> dals = new List<CheckDicManagerDAL>();
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow dr in table.Rows)
                {
                    CheckDicManagerDAL dal = new CheckDicManagerDAL();
                    dal._dicNo = GetSafeDataUtility.ValidateDataRow_N(dr, F_DICNO);
                    dal._dicKey = GetSafeDataUtility.ValidateDataRow_S(dr, F_DICKEY);
                    dal._dicName = GetSafeDataUtility.ValidateDataRow_S(dr, F_DICNAME);
                    dals.Add(dal);
                }
            }
            return dals;
        }

        public static IList<CheckDicDetail> GetKeys(string code)
        {
            // Filters CheckDicDetail rows on the column named by F_DICKEY, using the escaped code.
            return CheckDicDetailDAL.Singleton.Select(string.Format("{0}='{1}'", CheckDicManagerDAL.F_DICKEY, EscapeSqlValue(code)));
        }

        public static IList<CheckDicDetail> GetKeys(CheckDicManager dicManager)
        {
            // This overload filters on the column "F_COCE", using the manager's DicKey; dicManager
            // must not be null.
            return CheckDicDetailDAL.Singleton.Select(string.Format("{0}='{1}'", "F_COCE", EscapeSqlValue(dicManager.DicKey)));
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside a SQL string literal; for
            // example, a'b becomes a''b. Null stays null, and string.Format then writes it as an
            // empty string, so the filter becomes F_DICKEY = ''.
            return value == null ? null : value.Replace("'", "''");
        }

        private List<DBFieldItem> GetFieldItems()
        {
            List<DBFieldItem> lst = new List<DBFieldItem>();
            // The same list feeds both Insert and Update, so adding a field here changes both
            // statements.
            lst.Add(new DBFieldItem(F_DICKEY, _dicKey, EnumDBFieldType.EDFT_String));
            lst.Add(new DBFieldItem(F_DICNAME, _dicName, EnumDBFieldType.EDFT_String));

            return lst;
        }
    }
}
