/*
 * Describes one dataset in a check configuration: its name, the CheckClass entries it contains and
 * the data structure it belongs to, in a form that can be serialized to XML or binary. The
 * workspace is lazy. If none was set, the current task's DLG data source supplies it on first
 * read. Setting it explicitly pushes the same workspace into every contained CheckClass. The
 * lookups return null rather than throwing. GetSourceFeatureDataset opens the feature dataset
 * whose name equals Name and turns any failure into null.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查数据集类
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(CheckDatasetConverter))]
    [System.ComponentModel.Editor(typeof(CheckDatasetUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class CheckDataset
    {
        public CheckDataset()
        {
            // The list starts empty, so the indexers and ToString work on a new instance before
            // anything is added.
            checkClassList = new List<CheckClass>();
        }

        /// <summary>
        /// 数据元素集
        /// </summary>
        [XmlArrayItem("CheckClassList", typeof(CheckClass))]
        public List<CheckClass> CheckClassList
        {
            get { return checkClassList; }
            set { checkClassList = value; }
        }


        private string name;//实体名

        private List<CheckClass> checkClassList;

        /// <summary>
        /// COM objects are left out of serialization and are reacquired at run time through
        /// Workspace or GetSourceFeatureDataset.
        /// </summary>
        [NonSerialized]
        private IFeatureDataset sourceFeatureDataset;
        

        [NonSerialized]
        private IWorkspace workspace;


        private CheckDataStruct _dataStruct;

        /// <summary>
        /// 数据集涉及到的质检空间结构
        /// </summary>
        public Valralia.ADF.GIS.CheckerCore.CheckDataStruct DataStruct
        {
            get
            {
                return _dataStruct;
            }
            set
            {
                _dataStruct = value;
            }
        }


        /// <summary>
        /// 数据集类名
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// 工作空间
        /// </summary>
        public IWorkspace Workspace
        {
            get
            {
                // When there is no current task, null is returned and nothing is cached, so the
                // lookup runs again on the next read. A workspace found this way is not pushed to
                // the check classes, unlike one assigned through the setter.
                if (workspace == null)
                {
                    CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
                    if (task != null)
                    {
                        workspace = task.DataSource.DLGDataSource.Workspace;
                    }
                }

                return workspace;
            }
            set
            {
                workspace = value;
                // Propagation follows the assignment, so each CheckClass receives the new value,
                // including null.
                InitWorkspace();
            }
            
        }
        /// <summary>
        /// 重写索引函数，通过序列号返回相应检查点集对象
        /// </summary>
        public CheckClass this[int index]
        {
            // An out-of-range index returns null; for example, with three classes, index 3 or -1
            // both give null.
            get
            {
                //返回检查点集对象 
                if (index >= 0 && index < checkClassList.Count)
                {
                    return checkClassList[index];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 重写索引函数 根据名称返回实体对象
        /// </summary>
        public CheckClass this[string name]
        {
            get
            {
                //返回检查点集对象 
                foreach(CheckClass pCheckClass in checkClassList)
                {
                    // Matching is exact and case-sensitive, and the first class with that name
                    // wins if names repeat.
                    if (pCheckClass.Name == name)
                    {
                        return pCheckClass;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 重写
        /// </summary>
        public override string ToString()
        {
            // Joins the class names with " ,", for example "A ,B ,C"; an empty list gives "".
            string str = "";
            for (int i = 0; i < checkClassList.Count; i++)
            {
                if (str == "")
                {
                    str = checkClassList[i].Name;
                }
                else
                {
                    str = str + " ," + this.checkClassList[i].Name;
                }
            }
            return str;
        }

        /// <summary>
        /// 获取要素数据集
        /// </summary>
        public IFeatureDataset GetSourceFeatureDataset()
        {
            // If the workspace is null or is not a feature workspace, the cast gives null and the
            // call below throws inside the try, so the method returns null.
            IFeatureWorkspace pFWorkspace = this.Workspace as IFeatureWorkspace;
            try
            {
                // The opened dataset is also kept in sourceFeatureDataset. A failed open returns
                // null but leaves any earlier value in that field.
                sourceFeatureDataset = pFWorkspace.OpenFeatureDataset(this.Name);
                return sourceFeatureDataset;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 通过传入工作空间获取要素数据集
        /// </summary>
        public IFeatureDataset GetSourceFeatureDataset(IWorkspace pWorkspace)
        {
            // This overload uses the given workspace and does not touch the cached
            // sourceFeatureDataset.
            IFeatureWorkspace pFWorkspace = pWorkspace as IFeatureWorkspace;
            try
            {
                IFeatureDataset dataset = pFWorkspace.OpenFeatureDataset(this.Name);
                return dataset;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Called only from the Workspace setter to copy the field value into each contained class.
        /// </summary>
        private void InitWorkspace()
        {
            foreach (CheckClass chkClass in checkClassList)
            {
                chkClass.Workspace = this.workspace;
            }
        }

    }


}
