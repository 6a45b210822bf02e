/*
 * Holds the settings for one new quality-check task: name, working directory, description, the
 * data to check and the scheme path. Values are set either all at once by the five-argument
 * constructor or one by one through the properties, which store and return the fields unchanged.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Marked serializable so the whole parameter set can be serialized, which requires every field
    /// type, including the dictionary's key type, to be serializable too.
    /// </summary>
    [Serializable]
    public class NewTaskManagerPara
    {
        #region Data

        private string taskName;
        private string workPath;
        private string taskDescription;
        /// <summary>
        /// Keyed by data type, so it holds at most one path per type; adding a second path for the
        /// same type replaces or rejects it.
        /// </summary>
        private Dictionary<GeoDataType, string> checkDatas;
        private string checkSchemePath;

        #endregion

        #region Prop
        /// <summary>
        /// 质检任务名称
        /// </summary>
        public string TaskName
        {
            get { return taskName; }
            set { taskName = value; }
        }

        /// <summary>
        /// 工作路径
        /// </summary>
        public string WorkPath
        {
            get { return workPath; }
            set { workPath = value; }
        }

        /// <summary>
        /// 任务描述
        /// </summary>
        public string TaskDescription
        {
            get { return taskDescription; }
            set { taskDescription = value; }
        }

        /// <summary>
        /// 待检数据列表
        /// </summary>
        public Dictionary<GeoDataType, string> CheckDatas
        {
            get { return checkDatas; }
            set { checkDatas = value; }
        }

        /// <summary>
        /// 质检方案路径
        /// </summary>
        public string CheckSchemePath
        {
            get { return checkSchemePath; }
            set { checkSchemePath = value; }
        }

        #endregion

        #region Constructed
        /// <summary>
        /// 构造函数
        /// </summary>
        public NewTaskManagerPara() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="taskName">质检任务名称</param>
        /// <param name="wkPath">质检任务工作目录</param>
        /// <param name="taskDesc">质检任务描述</param>
        /// <param name="datas">待检数据列表</param>
        /// <param name="schemePath">方案路径</param>
        public NewTaskManagerPara(string taskName, string wkPath, string taskDesc, Dictionary<GeoDataType, string> datas, string schemePath)
        {
            // Nothing is checked here, so null or empty arguments are stored as given.
            this.taskName = taskName;
            this.workPath = wkPath;
            this.taskDescription = taskDesc;
            // Stores the caller's dictionary itself, so later changes to it by the caller show up
            // here.
            this.checkDatas = datas;
            this.checkSchemePath = schemePath;
        }
        #endregion
    }
}
