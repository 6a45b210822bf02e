/*
 * Pairs a user record (ID, name, password, level) with one shared data-access object that turns it
 * into SQL text against the UserManager table. A caller fills the properties, gives a DBHelper
 * through the write-only DB property, and then calls Insert, Update or Delete. Each of these
 * passes the object and the helper to the matching DAL method. Every DAL write builds its
 * statement by joining values that have had their single quotes doubled, returns false when no
 * helper is given, and treats any non-negative DoSQL result as success.
 */
using System;
using System.Data;
using Valralia.ADF.MIS.DB.Public;
namespace Valralia.ADF.GIS.CheckerUI
{ 
    /// <summary>
	/// ************************* DAL类交互数据定义 ***********************************
	/// </summary>
    public class UserManager
    {
        /// <summary>
        /// All UserManager instances share the one DAL object that GetUserManagerDAL returns.
        /// </summary>
        private UserManagerDAL _userManagerDal = UserManagerDAL.GetUserManagerDAL ();
        #region 公共属性定义
        private string _id;
        public string ID
        {
            get {   return _id;     }
            set {   _id = value;    }
        }
        private string _userLevel;
        public string UserLevel
        {
            get { return _userLevel; }
            set { _userLevel = value; }
        }
        private string _userName;
        public string UserName
        {
            get {   return _userName;   }
            set {   _userName = value;  }
        }
        private string _userPassword;
        public string UserPassword
        {
            get {   return _userPassword;   }
            set {   _userPassword = value;  }
        }
        /// <summary>
        /// If DB is never set before Insert, Update or Delete, _db stays null and each of those
        /// calls returns false without running SQL.
        /// </summary>
        private DBHelper _db;
        public DBHelper DB
        {
            set { _db = value; }
        }
        #endregion

        #region 对DAL类方法的调用
        /// <summary>
        /// ///插入实体表数据
        /// </summary>
        /// <returns></returns>
        public bool Insert()
        {
            return _userManagerDal.Insert(this,_db);
        }

        /// <summary>
        /// 更新实体表数据
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            return _userManagerDal.Update(this,_db);
        }

        /// <summary>
        /// 删除实体表数据
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            return _userManagerDal.Delete(this,_db);
        }
        #endregion
    }

    /// <summary>
    /// ****************************  DAL类处理数据*************************** 
    /// </summary>
    public class UserManagerDAL
    {
        /// <summary>
        /// The instance is made when the type initializes, and nothing shown sets it to null. The
        /// lazy branch in GetUserManagerDAL therefore does not run here.
        /// </summary>
        private static UserManagerDAL _userManagerDAL = new UserManagerDAL();

        #region 属性变量定义
        /// <summary>
        /// These constants hold the column and table names. The SQL strings below spell the same
        /// names out directly.
        /// </summary>
        public const string CONST_ID = "ID";
        public const string CONST_USERNAME = "UserName";
        public const string CONST_USERPASSWORF = "UserPassword";
        public const string CONST_USERLEVEL = "UserLevel";
        public const string CONST_TABLE = "UserManager";
        #endregion

        #region 构造
        private UserManagerDAL()
        {
        }
        public static UserManagerDAL GetUserManagerDAL()
        {
            if (_userManagerDAL == null)
            {
                _userManagerDAL = new UserManagerDAL();
            }
            return _userManagerDAL;
        }
        #endregion
        #region 方法
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            // "O'Neil" becomes "O''Neil", so the quote stays inside the SQL literal. A null input
            // stays null, and null joins into a C# string as empty text, so a null property is
            // stored as ''.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// 将数据插入数据库表
        /// </summary>
        /// <param name="userManager">UserManager对象</param>
        /// <returns>True表示插入成功，False表示插入失败</returns>
        public bool Insert(UserManager userManager,DBHelper db)
        {
            // Insert alone requires an ID and returns false for a null or empty one before
            // touching the database. Update and Delete have no such check, so a null ID makes them
            // target ID=''.
            if (userManager.ID == null||userManager.ID == string.Empty)
            {
                return false;
            }
            string sqlText = "insert into UserManager(ID,UserName,UserPassword,UserLevel) values ('" + EscapeSqlValue(userManager.ID)  + "','" + EscapeSqlValue(userManager.UserName)  + "','" + EscapeSqlValue(userManager.UserPassword) + "','" + EscapeSqlValue(userManager.UserLevel) + "')";

            if (db == null)
            {
                return false;
            }
            int result = db.DoSQL(sqlText);
            // A result of 0 is also taken as success, so only a negative DoSQL result makes this
            // return false.
            if (result >= 0)
            {
                return true;
            }
            else {
                return false;
            }
        }
        /// <summary>
        /// 更新数据库表
        /// </summary>
        /// <param name="userManager">UserManager对象</param>
        /// <returns>True表示更新成功，False表示更新失败</returns>
        public bool Update(UserManager userManager,DBHelper db)
        {
             // The row is found by ID, and all three other columns are always overwritten. A
             // property left null therefore clears its column to ''.
             string sqlText = "update UserManager set UserName='" + EscapeSqlValue(userManager.UserName) + "',UserPassword='" + EscapeSqlValue(userManager.UserPassword) + "',UserLevel='" + EscapeSqlValue(userManager.UserLevel) + "' where ID='" + EscapeSqlValue(userManager.ID) + "'";
                        
             if (db == null)
             {
                 return false;
             }
             int result = db.DoSQL(sqlText);
             if (result >= 0)
             {
                 return true;
             }
             else
             {
                 return false;
             }
        }
        /// <summary>
        /// 删除数据库表
        /// </summary>
        /// <param name="userManager">UserManager对象</param>
        /// <returns>True表示删除成功，False表示删除失败</returns>
        public bool Delete(UserManager userManager,DBHelper db)
        {
             // This removes the row or rows whose ID matches. The ID goes through the same quote
             // doubling as in Insert.
             string sqlText = "delete * from UserManager  where ID='" + EscapeSqlValue(userManager.ID) +"'";
             if (db == null)
            {
                return false;
            }
            int result = db.DoSQL(sqlText);
            if (result >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public DataTable Select(DBHelper db)
        {
            string sqlSel = "Select * from UserManager";
            // With no helper, this returns null instead of an empty table, so callers must check
            // for null.
            if (db == null)
            {
                return null;              
            }
            // The table that DoQueryEx yields is passed back unchanged.
            DataTable resDT = db.DoQueryEx("temp", sqlSel, true);
            return resDT;
        }
        #endregion
    }
}
