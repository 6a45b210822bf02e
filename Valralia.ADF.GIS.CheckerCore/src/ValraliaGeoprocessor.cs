/*
 * Wraps one ArcGIS Geoprocessor and routes its tool messages into GPLogHelper. The constructor
 * creates the geoprocessor and an event handler and subscribes to the start, message and end
 * events. The Execute and Create methods then run tools on that shared instance, log any exception
 * and return false for it. Dispose removes the subscriptions and releases the COM object, so the
 * instance must not be used afterwards.
 */
using System;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.CommonUtil;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.AnalysisTools;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 空间分析组件
    /// </summary>
    public class ValraliaGeoprocessor : IDisposable
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public ValraliaGeoprocessor()
        {
            // Events are registered right after creation, so every later run, including the first,
            // is logged.
            geoprocessor = new Geoprocessor();
            gpEventHandler = new GPMessageEventHandler();
            RegisterGeoProcessorEvents(geoprocessor, gpEventHandler);
        }

        #region 包装GP 方法

        private Geoprocessor geoprocessor;
        private GPMessageEventHandler gpEventHandler;

        /// <summary>
        /// 执行GP处理过程  刷新是否覆盖输出
        /// </summary>
        /// <param name="Process">GP过程</param>
        /// <param name="pOverwriteOutput">刷新是否覆盖输出</param>
        /// <returns>执行是否成功</returns>
        public bool ExecuteGPProcess(IGPProcess Process, bool pOverwriteOutput)
        {
            bool blnSuccess = true;
            // OverwriteOutput is state of the shared geoprocessor. The value set here carries into
            // later calls, including CreatePersonalGDB and CreateFileGDB, which never set it.
            geoprocessor.OverwriteOutput = pOverwriteOutput;
            // Calling DoEvents before and after the blocking Execute lets the Windows Forms
            // message loop handle pending messages such as repaints.
            Application.DoEvents();
            try
            {
                //执行空间分析工具  
                geoprocessor.Execute(Process, null);
            }
            catch (Exception er)
            {
                // The value Execute returns is discarded, so true means only that no exception was
                // thrown.
                LogHelper.Error.Append(er);
                blnSuccess = false;
            }
            Application.DoEvents();
            return blnSuccess;
        }

        /// <summary>
        /// 刷新内存，是否覆盖文件
        /// </summary>
        /// <param name="ToolName"></param>
        /// <param name="pParameterArray"></param>
        /// <param name="pOverwriteOutput"></param>
        /// <returns></returns>
        public bool ExecuteGPToolByName(string ToolName, IVariantArray pParameterArray, bool pOverwriteOutput)
        {
            bool blnSuccess = true;
            geoprocessor.OverwriteOutput = pOverwriteOutput;
            Application.DoEvents();
            try
            {
                // ToolName and pParameterArray go to the geoprocessor as given. An unknown tool or
                // a wrong parameter order shows up only as a logged exception and a false result.
                geoprocessor.Execute(ToolName, pParameterArray, null);

            }
            catch (Exception er)
            {
                LogHelper.Error.Append(er);
                blnSuccess = false;
            }
            Application.DoEvents();
            return blnSuccess;
        }

        /// <summary>
        /// 注册一个组地理处理过程事件
        /// </summary>
        /// <param name="m_Geoprocessor">Geoprocessor对象</param>
        /// <param name="gpEventHandler">处理过程回调对象</param>
        /// <returns></returns>
        private void RegisterGeoProcessorEvents(Geoprocessor m_Geoprocessor, GPMessageEventHandler gpEventHandler)
        {
            try
            {
                // If registration throws, the exception is swallowed and tools still run, only
                // without log lines.
                m_Geoprocessor.RegisterGeoProcessorEvents(gpEventHandler);
                gpEventHandler.GPMessage += new Valralia.ADF.GIS.CheckerCore.MessageEventHandler(gpEventHandler_GPMessage);
                gpEventHandler.GPPreToolExecute += new Valralia.ADF.GIS.CheckerCore.PreToolExecuteEventHandler(gpEventHandler_GPPreToolExecute);
                gpEventHandler.GPToolboxChanged += new Valralia.ADF.GIS.CheckerCore.ToolboxChangedEventHandler(gpEventHandler_GPToolboxChanged);
                gpEventHandler.GPPostToolExecute += new Valralia.ADF.GIS.CheckerCore.PostToolExecuteEventHandler(gpEventHandler_GPPostToolExecute);
            }
            catch
            {
                //do nothing;
            }

        }

        /// <summary>
        /// 释放组地理过程事件
        /// </summary>
        /// <param name="gpEventHandler"></param>
        /// <returns></returns>
        private void UnRegisterGeoProcessorEvents(Geoprocessor m_Geoprocessor, GPMessageEventHandler gpEventHandler)
        {
            try
            {
                // C# delegates compare equal by target and method, so these new delegate instances
                // still remove the handlers added at registration.
                gpEventHandler.GPMessage -= new Valralia.ADF.GIS.CheckerCore.MessageEventHandler(gpEventHandler_GPMessage);
                gpEventHandler.GPPreToolExecute -= new Valralia.ADF.GIS.CheckerCore.PreToolExecuteEventHandler(gpEventHandler_GPPreToolExecute);
                gpEventHandler.GPToolboxChanged -= new Valralia.ADF.GIS.CheckerCore.ToolboxChangedEventHandler(gpEventHandler_GPToolboxChanged);
                gpEventHandler.GPPostToolExecute -= new Valralia.ADF.GIS.CheckerCore.PostToolExecuteEventHandler(gpEventHandler_GPPostToolExecute);
                m_Geoprocessor.UnRegisterGeoProcessorEvents(gpEventHandler);
            }
            catch
            {
                //do noting
            }

        }

        /// <summary>
        /// 执行工具后，日志记录调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gpEventHandler_GPPostToolExecute(object sender, GPPostToolExecuteEventArgs e)
        {
            GPLogHelper.SetLog("***" + e.Name + "执行结束.");
        }

        void gpEventHandler_GPToolboxChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 空间分析执行之前的调用函数  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void gpEventHandler_GPPreToolExecute(object sender, GPPreToolExecuteEventArgs e)
        {
            // Together with the post-execute handler, this brackets each tool's messages in the
            // log with *** markers naming the tool.
            GPLogHelper.SetLog("***开始执行：" + e.Name);
        }

        /// <summary>
        /// 消息函数调用时调用的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gpEventHandler_GPMessage(object sender, GPMessageEventArgs e)
        {
            GPLogHelper.SetLog(e.Message);
        }

        #endregion

        #region 创建数据库
        /// <summary>
        /// 创建本地数据库
        /// </summary>
        /// <param name="sPath">数据库路径</param>
        /// <param name="sName">数据库名</param>
        /// <returns></returns>
        public bool CreatePersonalGDB(string sPath, string sName)
        {

            try
            {
                // The tool is given sPath as the output folder and sName as the database name. Any
                // exception it throws is logged and returns false.
                CreatePersonalGDB pCreatePersonGDB = null;
                pCreatePersonGDB = new CreatePersonalGDB();
                pCreatePersonGDB.out_folder_path = sPath;
                pCreatePersonGDB.out_name = sName;

                Application.DoEvents();

                geoprocessor.Execute(pCreatePersonGDB, null);
               
                Application.DoEvents();
                return true;
            }

            catch (Exception er)
            {
                LogHelper.Error.Append(er);
                return false;
            }
        }

        /// <summary>
        /// 创建文件数据库
        /// </summary>
        /// <param name="sPath">数据库路径</param>
        /// <param name="sName">数据库名</param>
        /// <returns>是否成功</returns>
        public bool CreateFileGDB(string sPath, string sName)
        {
            try
            {
                // Follows the same flow as CreatePersonalGDB, using the file geodatabase tool.
                CreateFileGDB pCreateFileGDB = null;
                pCreateFileGDB = new CreateFileGDB();
                pCreateFileGDB.out_folder_path = sPath;
                pCreateFileGDB.out_name = sName;
               
                Application.DoEvents();
              
                geoprocessor.Execute(pCreateFileGDB, null);
               
                Application.DoEvents();

                return true;
            }
            catch (Exception er)
            {
                LogHelper.Error.Append(er);
                return false;
            }
        }
        #endregion

        #region 释放处理过程接口
        /// <summary>
        /// 释放空间分析处理
        /// </summary>
        public void Dispose()
        {
            // The handlers are removed before the COM object is released. The forced garbage
            // collection and the wait for pending finalizers then run right away rather than
            // whenever the runtime chooses.
            UnRegisterGeoProcessorEvents(geoprocessor, this.gpEventHandler);
            ComReleaser.ReleaseCOMObject(geoprocessor);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

        }
        #endregion
    }
}
