/*
 * Holds progress data for batch feature work: TransferResult records source and target class
 * names, feature counts and timing for an import and formats a summary line, while
 * DeleteFeaturesResult records how many features of a class were due for deletion and how many
 * were deleted.
 */
using System;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class TransferResult
    {
        public string trgFCName;
        public string srcFCName;
        public int totalFCount;
        public int completeFCount;
        public DateTime startTime;
        public DateTime endTime;

        public enumTransResultType TransResultType;

        public TransferResult()
        {
            trgFCName = string.Empty;
            srcFCName = string.Empty;
            totalFCount = 0;
            completeFCount = 0;
            TransResultType = enumTransResultType.enumTransNotBegin;
        }

        /// <summary>
        /// Elapsed time comes from startTime and endTime, which the constructor never sets; e.g.
        /// srcFCName "roads", 40 of 50 gives "图层:roads导入结束,成功导入要素 40 个,共 50个要素,用时: …".
        /// </summary>
        public override string ToString()
        {
            string usingTime = Utility.CommonUtil.GetElapsedTimeString(startTime, endTime);
            return "图层:" + srcFCName + "导入结束,成功导入要素 " + completeFCount + " 个,共 " + totalFCount + "个要素,用时: " + usingTime;
        }
    }

    public class DeleteFeaturesResult
    {
        /// <summary>
        /// 要素集名称
        /// </summary>
        public string FCName;

        /// <summary>
        /// 需要删除的个数
        /// </summary>
        public int NeedDelCount;

        /// <summary>
        /// 已删除的个数
        /// </summary>
        public int HasDelCount;

        public DeleteFeaturesResult()
        {
            FCName = string.Empty;
            NeedDelCount = 0;
            HasDelCount = 0;
        }      
    }
}
