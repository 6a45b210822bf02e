/*
 * Keeps process-wide selection settings in static fields. These are a shared ISelectionEnvironment
 * with default search distances and methods, plus flags for the graphic selection mode,
 * active-layer-only selection and attribute display. The static constructor fills in the defaults
 * before first use. The two clone helpers copy the same nine selection properties, one into a
 * given environment and the other into a new one.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 选择方式使用的环境对象
    /// </summary>
    public class GwSelEnvironment
    {
        /// <summary>
        /// One instance serves the whole process, so a change made through it is seen by every user
        /// of this class.
        /// </summary>
        public static ISelectionEnvironment SelEnv;     //设置选择方式的环境对象
        public static int ClearGraph;                   //图形选择方式
        public static bool TopLayer;                    //是否只选择活动图层
        public static bool ShowAttr;                    //是否显示属性
        /// <summary>
        /// Not set in the static constructor, so it starts as false.
        /// </summary>
        public static bool ValueOfCombinationMethodBeSet;

        static GwSelEnvironment()
        {
            SelEnv = new SelectionEnvironmentClass();

            // Area, line and point searches all use distance 3 and the tolerance is 3. Every
            // method tests intersection, and each selection replaces the previous one.
            // DefaultColor keeps the new environment's own value.
            SelEnv.AreaSearchDistance = 3;
            SelEnv.AreaSelectionMethod = esriSpatialRelEnum.esriSpatialRelIntersects;
            SelEnv.CombinationMethod = esriSelectionResultEnum.esriSelectionResultNew;
            SelEnv.LinearSearchDistance = 3;
            SelEnv.LinearSelectionMethod = esriSpatialRelEnum.esriSpatialRelIntersects;

            SelEnv.PointSearchDistance = 3;
            SelEnv.PointSelectionMethod = esriSpatialRelEnum.esriSpatialRelIntersects;
            SelEnv.SearchTolerance = 3;

            ClearGraph = 0;
            TopLayer = true;
            ShowAttr = false;
        }

        /// <summary>
        /// 克隆选择环境
        /// </summary>
        /// <param name="sourceEnv"></param>
        /// <param name="TargetEnv"></param>
        /// <returns></returns>
        public static ISelectionEnvironment CloneSelEnv(ISelectionEnvironment sourceEnv, ISelectionEnvironment TargetEnv)
        {
            // Writes onto the given TargetEnv and returns that same object, so a null target
            // throws. Properties other than these nine keep their target values.
            TargetEnv.AreaSearchDistance = sourceEnv.AreaSearchDistance;
            TargetEnv.AreaSelectionMethod = sourceEnv.AreaSelectionMethod;
            TargetEnv.CombinationMethod = sourceEnv.CombinationMethod;
            TargetEnv.DefaultColor = sourceEnv.DefaultColor;
            TargetEnv.LinearSearchDistance = sourceEnv.LinearSearchDistance;
            TargetEnv.LinearSelectionMethod = sourceEnv.LinearSelectionMethod;
            TargetEnv.PointSearchDistance = sourceEnv.PointSearchDistance;
            TargetEnv.PointSelectionMethod = sourceEnv.PointSelectionMethod;
            TargetEnv.SearchTolerance = sourceEnv.SearchTolerance;
            return TargetEnv;
        }

        /// <summary>
        /// 克隆ISelectionEnvironment 对象
        /// </summary>
        /// <param name="selectionEnvironment"></param>
        /// <returns></returns>
        public static ISelectionEnvironment CloneSelectionEnvironment(ISelectionEnvironment selectionEnvironment)
        {
            // Copies the same nine properties as CloneSelEnv, but into a fresh environment whose
            // other settings are that class's own defaults.
            ISelectionEnvironment returnValue = new SelectionEnvironmentClass();

            returnValue.AreaSearchDistance = selectionEnvironment.AreaSearchDistance;
            returnValue.AreaSelectionMethod = selectionEnvironment.AreaSelectionMethod;
            returnValue.CombinationMethod = selectionEnvironment.CombinationMethod;
            returnValue.DefaultColor = selectionEnvironment.DefaultColor;
            returnValue.LinearSearchDistance = selectionEnvironment.LinearSearchDistance;
            returnValue.LinearSelectionMethod = selectionEnvironment.LinearSelectionMethod;
            returnValue.PointSearchDistance = selectionEnvironment.PointSearchDistance;
            returnValue.PointSelectionMethod = selectionEnvironment.PointSelectionMethod;
            returnValue.SearchTolerance = selectionEnvironment.SearchTolerance;

            return returnValue;
        }
    }
}
