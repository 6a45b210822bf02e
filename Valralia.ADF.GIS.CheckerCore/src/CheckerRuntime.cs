/*
 * Holds the state of one checking session: the scheme in use, a rule configuration manager, and
 * either a single current task or a container of tasks for batch runs. IsBatchExcuted decides
 * which of these GetCheckTask searches, and assigning TaskContainer sets that flag. The
 * application mode is fixed at RuntimeMode because its property has no setter.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 当前运行时
    /// </summary>
    public class CheckerRuntime
    {
        private enumApplicationMode applicationMode;
        private RuleConfigManager currentRuleConfigManager;
        private CheckScheme currentScheme;
        private bool isBatchExcuted;
        private CheckTask currentTask;
        private CheckTaskContainer taskContainer;

        /// <summary>
        /// 当前检查运行时的构造函数
        /// </summary>
        public CheckerRuntime()
        {
            // The rule configuration manager is created here and only exposed through a getter, so
            // it lives as long as this runtime.
            applicationMode = enumApplicationMode.RuntimeMode;
            currentRuleConfigManager=new RuleConfigManager();
        }

        /// <summary>
        /// 应用模式
        /// </summary>
        public enumApplicationMode ApplicationMode
        {
            get { return applicationMode; }
        }

        /// <summary>
        /// 使用的的方案
        /// </summary>
        public CheckScheme CurrentScheme
        {
            get { return currentScheme; }
            set { currentScheme = value; }
        }   
        
        /// <summary>
        /// 当前单检查任务
        /// </summary>
        public CheckTask CurrentTask
        {
            get { return currentTask; }
            set { currentTask = value; }
        }

        /// <summary>
        /// 是否是批量执行
        /// </summary>
        public bool IsBatchExcuted
        {
            get { return isBatchExcuted; }
            set { isBatchExcuted = value; }
        }

        /// <summary>
        /// 任务容器
        /// </summary>
        public CheckTaskContainer TaskContainer
        {
            get { return taskContainer; }
            set
            {
                // Assigning a container switches to batch mode even when the value is null. The
                // flag can later be cleared through IsBatchExcuted without clearing the container.
                taskContainer = value;
                isBatchExcuted = true;
            }
        }

        /// <summary>
        /// 获取检查任务
        /// </summary>
        /// <param name="taskDataFile"></param>
        /// <returns></returns>
        public CheckTask GetCheckTask(string taskDataFile)
        {
            CheckTask checkTask = null;
            // In single mode, the current task is returned only if its DLG data file name equals
            // taskDataFile exactly. Otherwise the result is null.
            if (!isBatchExcuted)
            {
                if (this.currentTask != null
                    && this.currentTask.DataSource.DLGDataSource.DataFileName == taskDataFile)
                {
                    checkTask = this.currentTask;                    
                }

                return checkTask;
            }
            else
            {
                // Batch mode reads taskContainer.Tasks, so a container must be assigned first. The
                // first task whose DLG data file name matches wins, and null comes back when none
                // match.
                for (int i = 0; i < taskContainer.Tasks.Count; i++)
                {
                    if (taskContainer.Tasks[i].DataSource.DLGDataSource.DataFileName == taskDataFile)
                    {
                        checkTask = taskContainer.Tasks[i];
                        break;
                    }
                }

                return checkTask;
            }
        }

        /// <summary>
        /// 规则配置管理器
        /// </summary>
        public RuleConfigManager CurrentRuleConfigManager
        {
            get
            {
                return currentRuleConfigManager;
            }
        }
    }
}
