/*
 * Part of CheckTask that keeps a task's descriptive settings as plain get/set properties over
 * private fields, with no validation, and releases the task's resources. The rule schema is held
 * only at run time and is left out of serialization, so it must be set again on a task read back
 * from a stream. Release is meant to be called after the task is done, because it removes the
 * task's working folder.
 */
using System;
using Valralia.ADF.MIS.Utility.IO;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Public;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 数据构建任务，将底层数据的状态的转变过程表达为数据构建任务。
    /// 对数据构建任务的描述
    /// </summary>
    [Serializable]
    public partial class CheckTask
    {
        #region 字段
        private string name;
        
        //规则方案
        [NonSerialized]
        private IRuleSchema ruleSchema;

        //检查任务工作目录
        private string workPath;

        //任务描述
        private string description;

        //是否已经执行检查，用于只有“检查构建”工具调用。
        // 依次调用检查器之后执行 ——false
        // 统计器之后执行--->TRUE

        private bool executed;

        //检查任务创建者，可选，用于权限控制
        private string creator;

        //检查任务创建时间，可选，用于权限控制
        private DateTime creationTime;

        //存放拓扑后数据的要素集名称
        private string topoDatasetName;

        #endregion

        #region 属性

        /// <summary>
        /// 检查任务名称
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// 规则方案
        /// </summary>
        public IRuleSchema RuleSchema
        {
            get
            {
                return this.ruleSchema;
            }
            set
            {
                this.ruleSchema = value;
            }
        }

        /// <summary>
        /// 检查任务工作目录
        /// </summary>
        public string WorkPath
        {
            get
            {
                return this.workPath;
            }
            set
            {
                this.workPath = value;
            }
        }

        /// <summary>
        /// 任务描述
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        /// <summary>
        /// 是否已经执行检查，用于只有“检查构建”工具调用。
        /// </summary>
        public bool Executed
        {
            get
            {
                return this.executed;
            }
            set
            {
                this.executed = value;
            }
        }

        /// <summary>
        /// 检查任务创建者，可选，用于权限控制
        /// </summary>
        public string Creator
        {
            get
            {
                return this.creator;
            }
            set
            {
                this.creator = value;
            }
        }

        /// <summary>
        /// 检查任务创建时间，可选，用于权限控制
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return this.creationTime;
            }
            set
            {
                this.creationTime = value;
            }
        }

        /// <summary>
        /// 是否允许执行
        /// </summary>
        public bool AllowExecute
        {
            get
            {
                return this.allowExecute;
            }
            set
            {
                this.allowExecute = value;
            }
        }

        /// <summary>
        /// 存放拓扑后数据的要素集名称
        /// </summary>
        public string TopoDatasetName
        {
            get
            {
                return this.topoDatasetName;
            }
            set
            {
                this.topoDatasetName = value;
            }
        }

        #endregion

        /// <summary>
        /// 检查并重置
        /// </summary>
        public void CheckAndReset()
        {            
        }

        /// <summary>
        /// 释放资源（指日志，构造结果等）
        /// </summary>
        public void Release()
        {
            try
            {
                LogHelper.Debug.Append("检查任务ID -> " + this.ID);
                if (this.ruleSchema != null)
                {
                    this.ruleSchema.Release();
                }
                FileSystem.RemoveFilesAndDirs(this.WorkPath);
            }
            catch
            {
                return;
            }
        }
    }
}
