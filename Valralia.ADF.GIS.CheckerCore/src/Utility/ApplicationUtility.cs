/*
 * Static, process-wide state for the checker: the application mode, the current designer and
 * runtime, the item and rule being checked, a node counter, database helpers and a default
 * projection. Until InitObject runs, the mode holds its enum default, and the designer and runtime
 * stay null unless set through their setters. Editors such as the table picker read these values
 * directly. A helper also removes a folder-connection registry key left by an open-data dialog.
 */
using System;
using Microsoft.Win32;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class ApplicationUtility
    {
        #region 全局变量
        private static ISpatialReference _checkPrjInfo;         //默认投影坐标系,生成检查报表的元素使用

        public static ISpatialReference CheckPrjInfo
        {
            get { return _checkPrjInfo; }
            set { _checkPrjInfo = value; }
        }
        #endregion

        #region 静态变量

        private static CheckItem curCheckItem;      //正在执行的检查项
        private static Rules.RuleBase curCheckRule;  //正在执行的规则对象
        /// <summary>
        /// A plain counter with no logic here; it starts at 0 and is read and written through
        /// NCount.
        /// </summary>
        private static int nCount;                  //记录当前生成的节点的个数
        public static IDBHelper GlobalDBHelper;     //搜索自定义类型返回的检查结果集操作类对象
        public static IDBHelper SystemDBHelper;     //检查方案元数据
        /// <summary>
        /// Label written in front of identification-code values in check messages.
        /// </summary>
        public static string BSMString = "标识码(BSM)";  //消息中标识码字段的标注

        public static CheckItem CurCheckItem
        {
            get { return ApplicationUtility.curCheckItem; }
            set { ApplicationUtility.curCheckItem = value; }
        }
        public static Rules.RuleBase CurCheckRule
        {
            get { return ApplicationUtility.curCheckRule; }
            set { ApplicationUtility.curCheckRule = value; }
        }
        public static int NCount
        {
            get { return ApplicationUtility.nCount; }
            set { ApplicationUtility.nCount = value; }
        }

        #endregion
        private static enumApplicationMode applicationMode;
        /// <summary>
        /// Read-only, so InitObject is the only way the mode changes.
        /// </summary>
        public static enumApplicationMode ApplicationMode
        {
            get { return applicationMode; }
        }
        private static CheckerDesigner currentDesigner;
        public static CheckerDesigner CurrentDesigner
        {
            get { return currentDesigner; }
            set { currentDesigner = value; }
        }
        private static CheckerRuntime currentRuntime;
        public static CheckerRuntime CurrentRuntime
        {
            get { return currentRuntime; }
            set { currentRuntime = value; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="Scheme"></param>
        /// <param name="AppMode"></param>
        public static void InitObject(CheckScheme Scheme, enumApplicationMode AppMode)
        {
            // The mode is stored before any object is created, even when Scheme is null.
            applicationMode = AppMode;

            // DesignMode creates only the designer, RuntimeMode only the runtime, and any other mode
            // both. Objects from an earlier call are not cleared, so a later RuntimeMode init
            // leaves the old designer in place.
            if (AppMode == enumApplicationMode.DesignMode)
            {
                currentDesigner = new CheckerDesigner();
                if (Scheme != null)
                {
                    currentDesigner.CurrentScheme = Scheme;
                    currentDesigner.CurrentDataStruct = Scheme.DataStruct;
                }
            }
            else if (AppMode == enumApplicationMode.RuntimeMode)
            {
                currentRuntime = new CheckerRuntime();
                // Unlike the designer branches, the runtime receives the scheme even when it is
                // null.
                currentRuntime.CurrentScheme = Scheme;

            }
            else
            {
                currentDesigner = new CheckerDesigner();
                if (Scheme != null)
                {
                    currentDesigner.CurrentScheme = Scheme;
                    currentDesigner.CurrentDataStruct = Scheme.DataStruct;
                }
                currentRuntime = new CheckerRuntime();
                currentRuntime.CurrentScheme = Scheme;

            }
        }
        /// <summary>
        /// 重载初始化
        /// </summary>
        /// <param name="AppMode"></param>
        public static void InitObject(enumApplicationMode AppMode)
        {
            // Gives the designer a non-null, empty data structure. The CheckTable editor needs one
            // before it shows its picker.
            CheckScheme scheme = new CheckScheme();
            CheckDataStruct dataStruct=new CheckDataStruct();
            scheme.DataStruct = dataStruct;
            InitObject(scheme, AppMode);
        }

        private static enumEsriDemFormat esriFormatType;
      
        /// <summary>
        /// esri的标准栅格数据结构
        /// </summary>
        public static enumEsriDemFormat EsriFormatType
        {
            get { return esriFormatType; }
            set { esriFormatType = value; }
        }

        #region 清除OpenDataDlalog控件打开过的文件夹截留信息

        /// <summary>
        /// 删除OpenDataDlalog控件打开过后在注册表中遗留下的文件夹截留信息
        /// </summary>
        public static void DeletOpenDataDialogRegEditKey()
        {
            try
            {
                RegistryKey regKey = Registry.CurrentUser;
                // throwOnMissingSubKey is true, so a missing key throws. A key that still has
                // subkeys also makes DeleteSubKey throw. The empty catch swallows both, and Close
                // is then skipped.
                regKey.DeleteSubKey(@"valralia\OpenDialog\Settings\FolderConnection",true);
                regKey.Close();
            }
            catch (Exception)
            {
            	
            }
        }

        #endregion
    }
}
