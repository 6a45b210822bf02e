/*
 * Defines the application mode, the check task state and a plain numbered error type.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region enum

    [Serializable]
    public enum enumApplicationMode
    {
        DesignMode, RuntimeMode, DesktopMode
    }

    [Serializable]
    public enum EnumCheckTaskState
    {
        /// <summary>
        /// The members have no explicit numbers, so Created is 0 through Finished at 3; the labels
        /// mark a task as pending, checked automatically, checked interactively, or both.
        /// </summary>
        [System.ComponentModel.Description("待查任务")]
        Created,
        [System.ComponentModel.Description("已查任务(自动检查)")]
        AutoCheck,
        [System.ComponentModel.Description("已查任务(人机交互)")]
        Interop,
        [System.ComponentModel.Description("已查任务(自动检查、人机交互)")]
        Finished
    }

    /// <summary>
    /// 错误类型
    /// </summary>
    [Serializable]
    public enum enumErrorType
    {
        ErrorType0 = 0,
        ErrorType1 = 1,
        ErrorType2 = 2,
        ErrorType3 = 3
    }
    #endregion
}
