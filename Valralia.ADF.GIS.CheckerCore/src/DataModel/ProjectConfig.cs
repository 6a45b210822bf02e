/*
 * Row model for a region's project configuration, filled by ProjectConfigDAL and looked up by
 * region code.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.DAL;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerCore.DataModel
{
    /// <summary>
    /// 行政区工程配置（表 TBDM_XZQ_PROJECT）：编码、名称、坐标类型、坐标系、比例尺、分带类型、带号、投影。
    /// </summary>
    public class ProjectConfig
    {
        public int ProjectID { get; set; }
        public string ProjectCode { get; set; } = string.Empty;
        public string ProjectName { get; set; } = string.Empty;
        public string ProjectZBLX { get; set; } = string.Empty;
        public string ProjectZBX { get; set; } = string.Empty;
        public string ProjectBLC { get; set; } = string.Empty;
        public string ProjectFDLX { get; set; } = string.Empty;
        public string ProjectDH { get; set; } = string.Empty;
        public string ProjectTY { get; set; } = string.Empty;

        /// <summary>按行政区编码取工程配置；没有时返回null</summary>
        public static ProjectConfig SelectInfo(IDBHelper db, string regionCode)
        {
            // Single quotes are doubled so the code stays one SQL string literal. Example: O'K
            // becomes F_CODE='O''K'. A null code searches for the empty code.
            string where = "F_CODE='" + (regionCode ?? string.Empty).Replace("'", "''") + "'";
            List<ProjectConfigDAL> list = ProjectConfigDAL.Instance.SelectWhereT(db, where);
            // When several rows share the code, the first one returned is used.
            return list != null && list.Count > 0 ? list[0].Model : null;
        }
    }
}
