/*
 * Finds dangling endpoints of line features by running a LineDangles helper on each layer and
 * records each offending feature as a CheckError. CheckParaValid keeps only line layers that have
 * a source feature class, checks the tolerance, and fills the lists that Execute iterates.
 * CheckLayer passes the tolerance as the cluster distance and the rule's where clause to the
 * helper, then converts the helper's error list. The helper's progress events update a shared
 * ProgressEventArgs, which also supplies the count added to TotalCount. A failing layer is logged
 * and skipped, and Execute still returns true.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线悬挂点检查
    /// </summary>
    [Serializable]
    public class LineDanglesCheck : CheckDatasetRuleBase
    {

        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        [NonSerialized]
        protected Dictionary<ESRI.ArcGIS.Geodatabase.IFeatureClass, CheckClass> lstCheckClass;

        /// <summary>
        /// Replaced at the start of each CheckLayer. The progress handlers write the helper's count
        /// and position into it.
        /// </summary>
        [NonSerialized]
        private ProgressEventArgs progressArgs = null; //进度对象 
        /// <summary>
        /// Passed unchanged to LineDangles.Cluster. The setter accepts any value; CheckParaValid
        /// rejects zero or less.
        /// </summary>
        protected double tolerance = 5;
        public LineDanglesCheck()
        {
            this.name = "LineDanglesCheck";
            this.aliasName = "线悬挂点检查(通用算法)";
            this.helpString = "不允许线要素有悬结点，即每一条线段的端点都不能孤立，必须和本要素中其他要素或和自身相接触。例如，宗地边界线段不能有悬结点。违反规则的地方将产生点错误，修正的方法是将有悬点的线段延伸到其他要素上，或者将长出的部分截断后删除。";
        }


        /// <summary>
        /// 待检查图层的容差
        /// </summary>

        [System.ComponentModel.DisplayName("待检查图层的容差(单位：米)")]
        [System.ComponentModel.Description("请设置待检查图层的容差")]
        [System.ComponentModel.Category("参数")]
        public double Tolerance
        {
            get
            {
                return tolerance;
            }
            set
            {
                tolerance = value;
            }
        }

        /// <summary>
        /// 检查参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            int lineLayerCount = 0;
            string notLineLayerNames = string.Empty;
            IFeatureClass pFeatureClass = null;
            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<ESRI.ArcGIS.Geodatabase.IFeatureClass, CheckClass>();
            // Non-line classes are only collected for the log message. A line class without a
            // source feature class still counts as a line layer but is skipped.
            foreach (CheckClass pClass in this.checkFD.CheckClassList)
            {
                if (pClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (String.IsNullOrEmpty(notLineLayerNames))
                    {
                        notLineLayerNames = pClass.Name;
                    }
                    else
                    {
                        notLineLayerNames += "," + pClass.Name;
                    }
                    continue;
                }
                lineLayerCount++;
                pFeatureClass = pClass.GetSourceFeatureClass();
                if (null == pFeatureClass)
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + pClass.Name + "不存在或为空，将不会进行检查！");
                    continue;
                }
                lstFeatureClass.Add(pFeatureClass);
                lstCheckClass.Add(pFeatureClass, pClass);
            }

            // Fails only when no class is a line layer. If every line layer lacks a source feature
            // class, validation still passes with an empty list and Execute checks nothing.
            if (lineLayerCount == 0)
            {
                AddLogMessage("待检数据集中参加检查的图层：" + this.checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }

            if (notLineLayerNames != "")
            {
                AddLogMessage("待检数据集中参加检查的图层：" + notLineLayerNames + "不是线图层，将不会进行检查！");
            }

            if (this.tolerance <= 0)
            {
                AddLogMessage("容差必须为大于0的数");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 规则执行
        /// </summary>
        /// <returns>规则执行是否成功</returns>
        public override bool Execute()
        {

            if (!base.Execute())
            {
                return false;
            }
            // Creates the result list if base.Execute left none.
            if (results == null)
            {
                results = new List<CheckError>();
            }

            IFeatureClass pFeatureClass = null;
            for (int i = 0; i < lstFeatureClass.Count; i++)
            {
                pFeatureClass = lstFeatureClass[i];

                //每个图层的TotalCount在CheckLayer中进行累加
                if (!CheckLayer(pFeatureClass))
                {
                    // A failed layer is logged and the loop moves on; Execute reports success
                    // regardless.
                    AddLogMessage("待检数据集中参加检查的图层:" + ((IDataset)pFeatureClass).Name + "检查出错！");
                    continue;
                }
            }

            return true;
        }

        private bool CheckLayer(IFeatureClass pFeatClass)
        {
            try
            {
                progressArgs = new ProgressEventArgs();

                LineDangles lineDangles = new LineDangles(pFeatClass);
                lineDangles.Geometry = null;


                lineDangles.Cluster = this.tolerance;
                // The handlers are attached to this layer's helper only, so they write into the
                // ProgressEventArgs created just above.
                lineDangles.OnProgressCountChange +=
                    new LineDangles.ProgressEventHandler(lineDangles_OnProgressCountChange);
                //解析的进度：
                lineDangles.OnProgressPositionChange +=
                    new LineDangles.ProgressEventHandler(lineDangles_OnProgressPositionChange);



                // A blank where clause from GetWhereClause leaves the helper's WhereClause as it
                // was.
                string destWhereClause = this.GetWhereClause(this, ((IDataset)pFeatClass).Name);
                if (destWhereClause.Trim() != "")
                {
                    lineDangles.WhereClause = destWhereClause;
                }
                // When GetDangles returns false, the layer adds no errors and nothing to
                // TotalCount, yet it still counts as checked.
                if (lineDangles.GetDangles())
                {
                    DanglesERROR pDanglesERROR = null;
                    CheckError checkError = null;
                    IList<IPoint> lstCheckPoints = null;
                    for (int j = 0; j < lineDangles.DanglesERRORList.Count; j++)
                    {
                        pDanglesERROR = lineDangles.DanglesERRORList[j];

                        checkError = new CheckError();
                        lstCheckPoints = new List<IPoint>();

                        checkError.Rule = this;
                        checkError.ErrorFeatureOID = pDanglesERROR.ObjectID;
                        checkError.ErrorOldOID = pDanglesERROR.ObjectID;
                        // Tag holds the feature fetched by its object ID.
                        checkError.Tag = pFeatClass.GetFeature(pDanglesERROR.ObjectID);
                        checkError.LayerName = ((IDataset)pFeatClass).Name;
                        checkError.ErrorDescription = string.Format("要素ID为{0}的线存在悬挂点", pDanglesERROR.ObjectID);
                        // ExtendedAttribute carries only the endpoints flagged as dangling: the
                        // from point, the to point, or both.
                        if (pDanglesERROR.IsFormPointERROR)
                        {
                            lstCheckPoints.Add(pDanglesERROR.FromPoint);
                        }
                        if (pDanglesERROR.IsToPointERROR)
                        {
                            lstCheckPoints.Add(pDanglesERROR.ToPoint);
                        }
                        checkError.ExtendedAttribute = lstCheckPoints;
                        this.results.Add(checkError);

                    }

                    // Count holds the last value reported through OnProgressCountChange for this
                    // layer.
                    TotalCount += this.progressArgs.Count;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        //改变进度条的位置
        private void lineDangles_OnProgressPositionChange(int iValue)
        {
            progressArgs.CurrentValue = iValue;
            InvokeProgress(progressArgs);

            // DoEvents processes pending window messages so the UI can repaint while the scan runs
            // on this thread.
            System.Windows.Forms.Application.DoEvents();
        }

        //改变进度条的进度范围 
        private void lineDangles_OnProgressCountChange(int iValue)
        {
            progressArgs.Count = iValue;
            InvokeProgress(progressArgs);

            // Same as above, so a new progress range shows up at once.
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
