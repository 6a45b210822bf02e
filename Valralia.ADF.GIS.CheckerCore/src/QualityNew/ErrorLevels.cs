using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore.QualityNew
{
    /// <summary>
    /// 方案的错误等级设置：各等级（名称、是否默认通过、降分）。
    /// </summary>
    [Serializable]
    public class ErrorLevels
    {
        private List<ErrorLevelInfo> errorLevelsList = new List<ErrorLevelInfo>();

        public List<ErrorLevelInfo> ErrorLevelsList
        {
            get { return errorLevelsList; }
            // Assigning null stores an empty list, so readers can iterate the result without a
            // null check.
            set { errorLevelsList = value ?? new List<ErrorLevelInfo>(); }
        }
    }
}
