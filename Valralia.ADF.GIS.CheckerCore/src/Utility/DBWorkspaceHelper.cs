/*
 * Keeps one static OLE DB connection, opened through the Jet provider on the path of the workspace
 * assigned to WorkSpace, and runs SQL text against it. Assigning WorkSpace replaces any open
 * connection. Each query method reopens the connection when needed and closes it again when done,
 * so the connection stays closed between calls. All callers share this single connection and
 * workspace.
 */
using System;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public static class DBWorkspaceHelper
    {
        // 数据库连接对象
        private static OleDbConnection m_Connection;

        // 工作空间
        private static IWorkspace m_Workspace;

        // 工作空间
        public static IWorkspace WorkSpace
        {
            get { return m_Workspace; }
            set
            {
                // The workspace is stored before the connection is opened, so if opening throws,
                // WorkSpace still returns the new value while no connection is open.
                m_Workspace = value;

                // 释放以前的Connection
                if (m_Connection != null && m_Connection.State == System.Data.ConnectionState.Open)
                {
                    m_Connection.Close();
                    m_Connection.Dispose();
                    m_Connection = null;
                }

                // Data Source is the workspace's PathName, with the Admin user and an empty
                // password. A null workspace throws here.
                m_Connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + m_Workspace.PathName + ";User ID=Admin;Password=;");
                m_Connection.Open();
            }
        }
        
        // 释放传入的IWorkspace对象，外界调用
        public static void CloseWorkspace1(IWorkspace pWorkspace)
        {
            if (System.Runtime.InteropServices.Marshal.IsComObject(pWorkspace)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pWorkspace);
            // Only this method's parameter is cleared; the caller's variable still holds the
            // released reference.
            pWorkspace = null;
        }

        // 释放工作空间
        public static void CloseDatabasae()
        {
            try
            {
                if (m_Connection != null && m_Connection.State == System.Data.ConnectionState.Open)
                {
                    // Closes without disposing, so the query methods can reopen the same object.
                    m_Connection.Close();
                }
            }
            catch (Exception ex)
            {
                MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        // 返回数据集
        public static DataTable ExcuteQurey(string sqlStr)
        {
            // Errors are reported through TraceHandler and not rethrown, so the caller gets an
            // empty or partly filled table.
            DataTable dataTable = new DataTable();
            OleDbCommand cmd = null;
            OleDbDataAdapter odda = null;
            try
            {
                // A null connection, as when no WorkSpace was set, is not opened here, and the
                // Fill then fails inside the try block.
                if (m_Connection != null && m_Connection.State != System.Data.ConnectionState.Open)
                {
                    m_Connection.Open();
                }
                cmd = new OleDbCommand(sqlStr);
                cmd.Connection = m_Connection;
                odda = new OleDbDataAdapter(cmd);
                odda.Fill(dataTable);
            }
            catch (Exception ex)
            {
                MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
                if (odda != null)
                {
                    odda.Dispose();
                }
                CloseDatabasae();
            }
            return dataTable;

        }

        // 不返回数据集
        // 返回受影响的行数，失败返回-1
        public static int ExcuteNoQurey(string sqlStr)
        {
            // Returns -1 on any exception, including a null connection when no WorkSpace was
            // assigned.
            int iResult = -1;
            OleDbCommand cmd = null;
            try
            {
                if (m_Connection.State == System.Data.ConnectionState.Closed)
                {
                    m_Connection.Open();
                }
                cmd = new OleDbCommand(sqlStr);
                cmd.Connection = m_Connection;
                iResult = cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                iResult = -1;
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
                CloseDatabasae();
            }
            return iResult;
        }
    }
}
