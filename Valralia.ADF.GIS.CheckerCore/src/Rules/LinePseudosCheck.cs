/*
 * Finds pseudo-nodes in the line layers of the check dataset and turns each reported one into a
 * CheckError. CheckParaValid must run before Execute, because it is what fills the cached,
 * non-serialized lists. It keeps only line classes whose source feature class opens, warns about
 * non-line classes and rejects a non-positive tolerance. Execute hands each cached feature class
 * to CheckLayer, which sets up a LinePseudos search with the tolerance, the check fields and the
 * rule's where clause, then converts its results. Progress events from the search pass through a
 * shared ProgressEventArgs to InvokeProgress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 通用算法线伪节点检查(伪节点为度或价为2的结点，本检查中价为2的结点认为是伪节点)
    /// </summary>
    [Serializable]
    public class LinePseudosCheck : CheckDatasetRuleBase
    {
        /// <summary>
        /// 需要进行检查的字段集合
        /// </summary>
        protected CheckFields checkFields;

        /// <summary>
        /// Filled only by CheckParaValid and not serialized, so after deserialization it stays null
        /// until validation runs again.
        /// </summary>
        [NonSerialized]  //用于存储缓存数据
        protected List<IFeatureClass> lstFeatureClass;//需要检查伪节点的图层列表
        /// <summary>
        /// Maps each opened feature class to the CheckClass it came from; Dictionary.Add throws if
        /// the same feature class instance is added twice.
        /// </summary>
        [NonSerialized]
        protected Dictionary<IFeatureClass, CheckClass> lstCheckClass;
        //进度条事件
        [NonSerialized]
        private ProgressEventArgs progressArgs;

        /// <summary>
        /// 待检查图层容差
        /// </summary>
        protected double tolerance = 0.010;


        /// <summary>
        /// 构造函数
        /// </summary>
        public LinePseudosCheck()
        {
            name = "LinePseudosCheck";
            aliasName = "线伪节点检查(通用算法)";
            helpString = "不能有伪结点，即线段的端点不能仅仅是两个端点的接触点（自身首位接触是例外），例如河流。违反规则的地方将产生点错误，修正的方法是将伪结点两边的线段合并为一个条线，伪结点自然消除。";
        }

        /// <summary>
        /// 设置容差值
        /// </summary>
        [Description("请设置待检查图层的容差"), DisplayName("待检查图层的容差(单位：米)"), Category("参数")]
        public double Tolerance
        {
            get { return tolerance; }
            set { tolerance = value; }
        }

        /// <summary>
        /// 需要进行伪节点检查的字段集合
        /// </summary>
        [Category("参数"), Description("需要进行伪节点检查的字段名称集合"), DisplayName("伪节点检查字段")]
        public CheckFields CheckFields
        {
            get
            {
                return checkFields;
            }
            set
            {
                checkFields = value;
            }
        }
        /// <summary>
        /// 检查输入参数的合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // iCount counts line classes even when their feature class fails to open. So a dataset
            // whose line layers all fail to open still passes, and Execute then finds an empty
            // list.
            int iCount = 0;
            string strDesc = string.Empty;
            IFeatureClass pFeatureClass = null;
            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();
            foreach (CheckClass pCheckClass in checkFD.CheckClassList)
            {
                // Non-line classes are gathered into one comma-separated list for a single
                // warning; they do not fail validation as long as at least one line class exists.
                if (pCheckClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (string.IsNullOrEmpty(strDesc))
                    {
                        strDesc = pCheckClass.Name;
                    }
                    else
                    {
                        strDesc += "," + pCheckClass.Name;
                    }
                    continue;
                }
                iCount++;
                pFeatureClass = pCheckClass.GetSourceFeatureClass();
                if (pFeatureClass == null)
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + pCheckClass.Name + "不存在或为空，将不会进行检查！");
                    continue;
                }
                lstFeatureClass.Add(pFeatureClass);
                lstCheckClass.Add(pFeatureClass, pCheckClass);
            }
            //判断参与检查的图层中是否有线类型图层
            if (iCount == 0)
            {
                AddLogMessage("待检数据集中参加检查的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }
            if (strDesc != "")
            {
                AddLogMessage("待检数据集中参加检查的图层：" + strDesc + "不是线图层，将不会进行检查！");
            }
            //判断容差
            if (this.tolerance <= 0)
            {
                AddLogMessage("容差必须为大于0的数");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 执行检查的方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            //初始化
            if (!base.Execute())
            {
                return false;
            }
            // 对待检查的要素进行线伪结点检查
            if (this.results == null)
            {
                this.results = new List<CheckError>();
            }
            IFeatureClass pPolylineFeatClass = null;
            for (int n = 0; n < lstFeatureClass.Count; n++)
            {
                pPolylineFeatClass = lstFeatureClass[n];
                //检查
                if (!CheckLayer(pPolylineFeatClass))
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + ((IDataset)pPolylineFeatClass).Name + "检查出错！");
                    continue;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查一个要素类
        /// </summary>
        /// <param name="pFeatClass"></param>
        /// <returns></returns>
        private bool CheckLayer(IFeatureClass pFeatClass)
        {
            try
            {
                // A fresh args object is made per layer; the two progress handlers write Count and
                // CurrentValue into it while GetPseudos runs.
                progressArgs = new ProgressEventArgs();
                LinePseudos pLinePseudos = new LinePseudos(pFeatClass, this.checkFields);
                pLinePseudos.Geometry = null;
                pLinePseudos.Cluster = this.tolerance;
                pLinePseudos.OnProgressCountChange += new LinePseudos.ProgressEventHandler(linePseudos_OnProgressCountChange);
                pLinePseudos.OnProgressPositionChange += new LinePseudos.ProgressEventHandler(linePseudos_OnProgressPositionChange);
                //待检查数据用检查类设定的参数过滤
                string strFilter = GetWhereClause(this, ((IDataset)pFeatClass).Name);
                // The filter is looked up by the layer's dataset name, and whitespace-only text
                // counts as no filter.
                if (strFilter.Trim() != "")
                {
                    pLinePseudos.WhereClause = strFilter;
                }

                //运行
                if (pLinePseudos.GetPseudos())
                {
                    //获取检查出的错误要素
                    PseudosERROR pErrorPseudos = null;
                    CheckError error = null;
                    IList<IPoint> ptList = null;
                    // Each PseudosERROR becomes one CheckError. ExtendedAttribute holds zero, one
                    // or two points, namely whichever of the from and to ends are flagged, so a
                    // line with both ends bad still yields a single error.
                    for (int i = 0; i < pLinePseudos.PseudosERRORList.Count; i++)
                    {
                        pErrorPseudos = pLinePseudos.PseudosERRORList[i];

                        //创建错误描述
                        error = new CheckError();
                        ptList = new List<IPoint>();
                        error.Rule = this;
                        error.ErrorFeatureOID = pErrorPseudos.ObjectID;
                        error.ErrorOldOID = pErrorPseudos.ObjectID;
                        // GetFeature fetches the feature again by its ObjectID so that the error
                        // keeps a reference to the offending line.
                        error.Tag = pFeatClass.GetFeature(pErrorPseudos.ObjectID);
                        error.LayerName = ((IDataset)pFeatClass).Name;
                        error.ErrorDescription = string.Format("要素ID为{0}的线存在伪节点", pErrorPseudos.ObjectID);

                        if (pErrorPseudos.IsFormPointERROR)
                        {
                            ptList.Add(pErrorPseudos.FromPoint);
                        }
                        if (pErrorPseudos.IsToPointERROR)
                        {
                            ptList.Add(pErrorPseudos.ToPoint);
                        }
                        error.ExtendedAttribute = ptList;
                        results.Add(error);
                    }
                    // progressArgs.Count is set only by the count-change handler, so TotalCount
                    // grows by zero if LinePseudos never raised that event for this layer.
                    TotalCount += progressArgs.Count;
                }
                // A false return from GetPseudos adds no errors but is still treated as success
                // for this layer.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false, which Execute turns into a
                // per-layer message.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        //进度条事件
        void linePseudos_OnProgressPositionChange(int iValue)
        {
            progressArgs.CurrentValue = iValue;
            InvokeProgress(progressArgs);
            // DoEvents runs pending window messages so the UI can repaint the progress between
            // updates.
            System.Windows.Forms.Application.DoEvents();
        }
        void linePseudos_OnProgressCountChange(int iValue)
        {
            // Records the total that the search reports for this layer; CheckLayer later adds it
            // to TotalCount.
            progressArgs.Count = iValue;
            InvokeProgress(progressArgs);
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
