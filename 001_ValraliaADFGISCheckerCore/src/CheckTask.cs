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
    public class CheckTask
    {
        #region 字段
        /// <summary>
        /// Assigned by CheckTaskDAL.Insert from the next free F_ID, and used as the key by Update
        /// and Delete.
        /// </summary>
        private int id;
        private string name;
        
        //规则方案编码
        private int schemaID;

        //任务的最终评分字符串，ToString表达,(3.0系统中不使用! 仅保留字段，存储任务短信评分信息）
        private string taskScore;

        //规则方案
        [NonSerialized]
        private IRuleSchema ruleSchema;

        //检查任务状态
        private EnumCheckTaskState taskState;

        //检查任务类型，从检查规则库中读取相关属性，如果有多个检查任务，就从第一个检查任务中获取相关属性
        private int  taskType;

        //检查任务工作目录
        private string workPath;

        //数据构建的源数据文件，包括数据文件或包含数据的文件夹，不是空间数据中的"工作空间"
        private string dataSourcePath; //需要encoding，即支持中文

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

        //是否允许执行
        private bool allowExecute;

        //存放拓扑后数据的要素集名称
        private string topoDatasetName;

        //检查是否被标记
        private bool marked;

        //检查表版本
        private int version;
        //(3.0只会存在一个Personal GDB,定义10M时，检查10MTXT,拓扑数据已经存在personal gdb里了（ctask）)
        private string topologyPersonalGDBPath;
        #endregion

        #region 属性
        /// <summary>
        /// 检查任务编码
        /// </summary>
        public int ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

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
        /// 规则方案编码
        /// </summary>
        public int SchemaID
        {
            get
            {
                return this.schemaID;
            } 
            set
            {
                this.schemaID = value;
            }
        }
        /// <summary>
        /// 任务的最终评分字符串，ToString表达(现已废弃不使用，仅保留字段，存储任务短信评分信息）
        /// </summary>
        public string TaskScore
        {
            get
            {
                return this.taskScore;
            }
            set
            {
                this.taskScore = value;
            }
        }

        /// <summary>
        /// 规则方案
        /// </summary>
        public IRuleSchema RuleSchema
        {
            get
            {
                // Null after deserialization, because the field is marked NonSerialized, so it
                // must be assigned again before use.
                return this.ruleSchema;
            }
            set
            {
                this.ruleSchema = value;
            }
        }

        /// <summary>
        /// 检查任务状态
        /// </summary>
        public EnumCheckTaskState TaskState
        {
            get
            {
                // Stored in the database as its integer value, so enum members must keep their
                // numbers.
                return this.taskState;
            }
            set
            {
                this.taskState = value;
            }
        }

        /// <summary>
        /// 检查任务类型，从检查规则库中读取相关属性，如果有多个检查任务，就从第一个检查任务中获取相关属性
        /// </summary>
        public int TaskType
        {
            get
            {
                return this.taskType;
            }
            set
            {
                this.taskType = value;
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
        /// 数据构建的源数据文件，包括数据文件或包含数据的文件夹，不是空间数据中的"工作空间"
        /// </summary>
        public string DataSourcePath
        {
            get
            {
                return this.dataSourcePath;
            }
            set
            {
                this.dataSourcePath = value;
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
                // Stored as 1 or 0, and read back as true for any value above 0.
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
                // Left at DateTime's default unless set, and written as-is to F_CREATETIME.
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

        /// <summary>
        /// 检查是否被标记
        /// </summary>
        public bool Marked
        {
            get
            {
                return this.marked;
            }
            set
            {
                this.marked = value;
            }
        }

        /// <summary>
        /// 检查表版本
        /// </summary>
        public int Version
        {
            set { this.version = value; }
            // Written to F_VERSION and used to tell check table versions apart.
            get { return this.version; }
        }

        /// <summary>
        /// 检查表中存储的拓扑结果PersonalGDB的地址
        /// </summary>
        public string TopologyPersonalGDBPath
        {
            set { this.topologyPersonalGDBPath = value; }
            get 
            {
                //如果属性为null则返回空格
                if (this.topologyPersonalGDBPath == null)
                {
                    // A null is replaced by a single space and stored, so this getter never
                    // returns null. A task saved through the DAL writes a space, not NULL.
                    this.topologyPersonalGDBPath = " ";
                }
                return this.topologyPersonalGDBPath; 
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckTask()
        {
            // Defaults for a new task: not executed, allowed to run, not marked. BinaryFormatter
            // does not run this constructor, so deserialized tasks take these values from the
            // stream.
            this.executed = false;
            this.allowExecute = true;
            this.marked = false;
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
                // Logs the ID so each release can be traced to its task.
                LogHelper.Debug.Append("检查任务ID -> " + this.id);
                if (this.ruleSchema != null)
                {
                    // The rule schema is released before the work folder is removed.
                    this.ruleSchema.Release();
                }
                // Passes WorkPath to RemoveFilesAndDirs, so call Release only once the work
                // folder's contents are no longer needed.
                FileSystem.RemoveFilesAndDirs(this.WorkPath);
            }
            catch
            {
                // Any failure is swallowed. If the schema release throws, the work folder is not
                // removed.
                return;
            }
        }
    }
}
