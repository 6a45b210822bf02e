/*
 * Defines the contract for a control that edits one rule through CheckRule, and raises one event
 * for saving and another for leaving without saving.
 */
using System;



namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    //控件委托
    public delegate void CheckerControlCommitHandler(object sender, EventArgs eventArgs);    //控件保存
    /// <summary>
    /// Both delegates share the standard sender and EventArgs signature, so one handler method can
    /// subscribe to either event.
    /// </summary>
    public delegate void CheckerControlCancelHandler(object sender, EventArgs eventArgs);    //控件取消

    //控件接口
    public interface ICheckControl
    {
        event CheckerControlCommitHandler OnCheckControlSaveError;     //保存数据库
        event CheckerControlCancelHandler OnCheckerControlCancel;      //退出不保存

        /// <summary>
        /// 检查项
        /// </summary>
        IRule CheckRule
        {
            set;
            get;
                      
        }  
    }
}
