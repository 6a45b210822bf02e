namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// These are const, so their values are compiled into every assembly that uses them; a changed
    /// value needs those assemblies rebuilt.
    /// </summary>
    public class ConstDefinition
    { 
        #region 质检项
       /// <summary>
       /// 平面位置中误差检查
       /// </summary>
        public const string PlanePositionName = "平面位置中误差";
       /// <summary>
       /// 高程注记点检查
       /// </summary>
        public const string ElevationErrorName = "高程注记点高程中误差检查";
        /// <summary>
        /// The DEM item's text below is a suffix of both this name and the elevation-point name, so
        /// a contains or ends-with match on it would also hit these two.
        /// </summary>
        public const string ContourElevationErrorName = "等高线高程中误差检查";
        public const string DEMElevationErrorName = "高程中误差检查";
        /// <summary>
        /// DOM接边检查
        /// </summary>
        public const string DOMSeamLinesName = "DOM接边检查";
        /// <summary>
        /// DOM色彩检查
        /// </summary>
        public const string DOMColorName = "DOM色彩检查";
        /// <summary>
        /// DEMDxf质检项
        /// </summary>
        public const string DEMAndDxfName = "DEM外部数据源检查";
        #endregion

        #region MapLibXTool
        /// <summary>
        /// 在DrawPoint状态下的工具
        /// </summary>
        public const string DrawPointTool = "DrawPointTool";
        /// <summary>
        /// 在DrawLine状态下
        /// </summary>
       public const string DrawLineTool = "DrawLineTool";
        /// <summary>
       /// 在DrawArea状态下
       /// </summary>
       public const string DrawAreaTool = "DrawAreaTool";
        /// <summary>
        /// 高程点检查工具
        /// </summary>
       public const string ElevationPointCheckTool = "ElevationPointCheckTool";
        /// <summary>
        /// 拾取两个点
        /// </summary>
       public const string SelectTwoPointTool = "SelectTwoPointTool";
       /// <summary>
       /// 平面位置中误差检查工具
       /// </summary>
       public const string PlanePositionCheckTool = "PlanePositionCheckTool";
       /// <summary>
       /// 平面位置中误差检查工具
       /// </summary>
       public const string PlanePositionCheckToolEx = "PlanePositionCheckToolEx";
        #endregion

       //质检文件夹命名
       public const string DirectoryName_Task = "质检任务_";
       /// <summary>
       /// A fixed name used as is, while the task name above ends with an underscore.
       /// </summary>
       public const string DirectoryName_Result = "质检结果";
    }
}
