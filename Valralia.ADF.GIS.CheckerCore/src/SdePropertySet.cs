using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// SDE数据库连接信息。
    /// </summary>
    [Serializable()]
    public class SdePropertySet
    {
        /// <summary>
        /// Values are stored as given, with no validation, so null or empty settings pass through
        /// unchanged.
        /// </summary>
        private string server;      //SDE服务器名称（IP或数据库名称）

        private string instance;    //SDE端口号（sde:oracle10g:...时无此项）

        private string database;    //SDE数据库名（sde:sqlserver:... 时有）

        private string userName;   //用户名

        private string password;   //口令

        private string encryptPwd;//加密后的口令。

        private string version;     //版本名

        /// <summary>
        /// 空构造函数，供序列化使用。
        /// </summary>
        public SdePropertySet()
        {
        }

        /// <summary>
        /// 初始化。
        /// </summary>
        /// <param name="sServer"></param>
        /// <param name="sUser"></param>
        /// <param name="sPassword"></param>
        /// <param name="sInstance"></param>
        /// <param name="sVersion"></param>
        public SdePropertySet(string sServer, string sUser, string sPassword, string sInstance, string sVersion)
        {
            // Database and EncryptPwd are not set by this constructor and stay null until
            // assigned.
            Server = sServer;
            UserName = sUser;
            Password = sPassword;
            Instance = sInstance;
            Version = sVersion;
        }

        /// <summary>
        ///  SDE服务器名称（IP或数据库名称）
        /// </summary>
        public string Server
        {
            get { return server; }
            set { server = value; }
        }

        /// <summary>
        ///  SDE端口号（
        ///  对于Microsoft SQL Server SDE数据库为空 ；
        ///  非空时,为Oracle SDE数据库实例名称
        ///  .注:LAN连接时必须提供此属性
        ///  .对于DB2 SDE数据库,实例为5151 ）
        /// </summary>
        public string Instance
        {
            get { return instance; }
            set { instance = value; }
        }
     

        /// <summary>
        /// SDE数据库名。
        /// </summary>
        public string Database
        {
            get { return database; }
            set { database = value; }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// 口令。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]      //XML序列化忽略
        public string Password
        {
            // Excluded from XML serialization, so the plain password is never written to XML and
            // is null after loading from XML.
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// 加密后的口令。
        /// </summary>
        [System.Xml.Serialization.XmlElement("Password")]
        public string EncryptPwd
        {
            // Serialized under the element name Password, so that XML element holds this value
            // rather than the plain one. No encryption happens here; Password and EncryptPwd are
            // set independently.
            get { return encryptPwd; }
            set { encryptPwd = value; }
        }

        /// <summary>
        /// 版本名
        /// .注:TCP Connection不接受此参数
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
    }
}
