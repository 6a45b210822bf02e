/*
 * Declares the delegate types for checker events: double clicks on a check item or item type,
 * dictionary manager processing, execution log, progress and task-finished notices, a selection of
 * dictionaries passed as one string, a double-clicked description, messages, the steps before and
 * after a tool runs, and toolbox changes.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region event

    public delegate void CheckItemDbClickHandler(CheckItem item);
    public delegate void CheckItemTypeDbClickHandler(CheckItemType itemType);
    public delegate void DicManagerProcessEventHandler(CheckDicManager manager);
    public delegate void ExecuteLogEventHandler(object sender, LogEventEventArgs args);
    public delegate void ExecuteProgressEventHandler(object sender, ProgressEventArgs progressArgs);
    public delegate void ExecuteTaskFinishedLogEventHandler(object sender, TaskFininshedLogEventArgs args);
    public delegate void GetSelectDicsEventHandler(string strSelectDics);
    public delegate void MessageEventHandler(object sender, GPMessageEventArgs e);
    public delegate void OnDoubleClickItemEventHandler(string description);
    public delegate void PostToolExecuteEventHandler(object sender, GPPostToolExecuteEventArgs e);
    public delegate void PreToolExecuteEventHandler(object sender, GPPreToolExecuteEventArgs e);
    /// <summary>
    /// Carries only the plain EventArgs, so handlers get nothing beyond the sender.
    /// </summary>
    public delegate void ToolboxChangedEventHandler(object sender, EventArgs e);

    #endregion
}
