/*
 * For each point of the point layer that passes the rule's where clause, buffers the point and
 * selects the features of an external feature class that intersect the buffer, then compares
 * paired attributes to decide whether to record an error. CheckParaValid has to run before
 * Execute, because it opens the external feature class into _destFeatureClass and splits LineField
 * into _destFields, and Execute and the comparison methods read both. MustNotHaveFeature switches
 * the rule between "a matching feature must lie within the distance" and "no matching feature may
 * lie within the distance". Errors are appended to the inherited results list, and the external
 * workspace is released when Execute ends.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.DevExpressEx;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 点缓冲构面叠盖检查(参照外部图层）
    /// </summary>
    [Serializable]
    public class PointBufferCheckByForeignData : RuleBase
    {
        private CheckClass _layerPoint;  //参与缓冲的点图层
        private CheckFields _pointCheckFields;//参与缓冲的点检查字段
        private double _bufferDistance;//缓冲距离
        private CheckForeignDataSouce _foreignDataSouce;//参照外部的源
        private string _lineField;//参与比较的字段
        private bool _MustNotHaveFeature;//值为假时，点要素一定范围内必须有要素；值为真时，点要素一定范围内不能有要素

        /// <summary>
        /// Not serialized: after deserialization it is null until CheckParaValid opens the external
        /// source again.
        /// </summary>
        [NonSerialized]
        private IFeatureClass _destFeatureClass;
        /// <summary>
        /// External field names from LineField, paired by position with the point layer's check
        /// fields; rebuilt by each CheckParaValid call.
        /// </summary>
        [NonSerialized]
        private List<string> _destFields;
        /// <summary>
        /// Fills the display name, category, internal name and help text inherited from RuleBase.
        /// </summary>
        public PointBufferCheckByForeignData()
        {
            aliasName = "点缓冲检查(参照外部数据源)";
            category = "拓扑检查规则";
            name = "PointBufferCheckByForeignData";
            helpString = "点要素在一定范围内是否有要素存在";
        }

        #region 属性设置
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("点图层")]
        [System.ComponentModel.Description("点图层")]
        public CheckClass LayerPoint
        {
            get { return _layerPoint; }
            set
            {
                // A layer that is not a point layer is rejected with a dialog, and the earlier
                // value stays in place; no exception is thrown.
                if (value.FeatureLayerType != enumFeatureLayerType.FTPoint)
                {
                    DevMessageUtil.ShowMessageDialog("必须为点图层");
                    return;
                }
                _layerPoint = value;
            }
        }
        /// <summary>
        /// 点图层检查字段
        /// </summary>
        [System.ComponentModel.Description("点图层检查字段,只有点要素一定范围内必须有要素设置才有意义")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("点图层检查字段")]
        public CheckFields PointCheckFields
        {
            get { return _pointCheckFields; }
            set
            {
                _pointCheckFields = value;
            }
        }

        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("缓冲距离")]
        [System.ComponentModel.DisplayName("缓冲距离(米)")]
        public double BufferDistance
        {
            get { return _bufferDistance; }
            set
            {
                // Zero or negative values are rejected with a dialog, and the earlier value stays.
                // The field starts at 0, and CheckParaValid does not test it.
                if (value <= 0)
                {
                    DevMessageUtil.ShowMessageDialog("缓冲距离不能小于等于零");
                    return;
                }
                _bufferDistance = value;
            }
        }
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("参照外部检查图层")]
        [System.ComponentModel.Description("参照外部检查图层")]
        public CheckForeignDataSouce ForeignDataSouce
        {
            get { return _foreignDataSouce; }
            set
            {
                _foreignDataSouce = value;
            }
        }
        [System.ComponentModel.DisplayName("目标图层比较字段")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("参与属性比较的字段,多个字段之间必须用分号(;)隔开")]
        public string LineField
        {
            get { return _lineField; }
            set
            {
                _lineField = value;
            }
        }

        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("True：点要素一定范围内不能有要素；False：点要素一定范围内必须有要素")]
        [System.ComponentModel.DisplayName("检查选项")]
        public bool MustNotHaveFeature
        {
            get { return _MustNotHaveFeature; }
            set
            {
                _MustNotHaveFeature = value;
            }
        }

        #endregion

        /// <summary>
        /// Runs its checks in order and stops at the first failure with a log message: both layers
        /// set, point source class opened, source is of point geometry, external class opened. Only
        /// on success are _destFeatureClass and _destFields ready for Execute.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (_layerPoint == null || _foreignDataSouce == null)
            {
                AddLogMessage("参与检查的点图层或参照检查图层不能为空！");
                return false;
            }
            IFeatureClass orgFeatureclass = _layerPoint.GetSourceFeatureClass();
            if (orgFeatureclass == null)
            {
                AddLogMessage("参与检查的点图层为空！");
                return false;
            }
            if (orgFeatureclass.ShapeType != esriGeometryType.esriGeometryPoint)
            {
                AddLogMessage("参与检查的源图层必须为点层！");
                return false;
            }
            _destFeatureClass = _foreignDataSouce.GetSouceFeatureClass();
            if (_destFeatureClass == null)
            {
                InvokeLogMessage(this, "打开外部数据失败!", true);
                return false;
            }
            _destFields = new List<string>();
            // A full-width semicolon is turned into an ASCII one, so either separator works; the
            // stored property is rewritten too. For example "CODE；NAME" becomes "CODE;NAME" and
            // then splits into ["CODE","NAME"].
            if (_lineField != null)
                _lineField = _lineField.Replace('；', ';');
            // A null LineField gives an empty list. CompareTwoFeatureAttr then compares no fields,
            // so every selected feature counts as matching.
            string[] fields = _lineField == null ? new string[0] : _lineField.Split(';');
            for (int i = 0; i < fields.Length; i++)
            {
                _destFields.Add(fields[i]);
            }
            return true;
        }

        /// <summary>
        /// 实现自定义类型的检查
        /// </summary>
        public override bool Execute()
        {
            try
            {
                bool isBufferedProject = false;
                base.Execute();
                //初始化操作
                IMap tmpMap = new MapClass();
                IFeatureClass orgFeatureclass = _destFeatureClass;
                IFeatureLayer orgPLayer = new FeatureLayerClass();
                orgPLayer.FeatureClass = orgFeatureclass;
                orgPLayer.Name = orgFeatureclass.AliasName;
                tmpMap.AddLayer(orgPLayer);
                ISpatialReference defaultBufferedDataSpatialReference = (_layerPoint.GetSourceFeatureClass() as IGeoDataset).SpatialReference;
                ISpatialReference targetFeatureClassSpatialReference = (orgFeatureclass as IGeoDataset).SpatialReference;
                // isBufferedProject is set from CommonUtil.IsNeedProject, given the point layer's
                // and the external class's spatial references. When it is set, each point's shape
                // is projected to the external reference before buffering.
                if (CommonUtil.IsNeedProject(defaultBufferedDataSpatialReference, targetFeatureClassSpatialReference) == true)
                {
                    //需要进行投影转换
                    isBufferedProject = true;
                }

                //遍历时，需要进行过滤。
                IFeatureClass destFeatureClass = _layerPoint.GetSourceFeatureClass();
                IQueryFilter qf = null;
                // With no where clause the filter stays null, so the cursor walks all points.
                // FeatureCount uses the same filter, so the progress total matches the number of
                // loop passes.
                string whereClause = GetWhereClause(this, _layerPoint.Name);
                if (!String.IsNullOrEmpty(whereClause))
                {
                    qf = new QueryFilterClass();
                    qf.WhereClause = whereClause;
                }
                IFeatureCursor pFeatureCursor = destFeatureClass.Search(qf, false);
                IFeature orgFeature = null;
                //获取选择方法
                ISelectionEnvironment pSelectionEnvironment = new SelectionEnvironmentClass();
                // Intersects, with each selection replacing the last: a feature is selected when
                // it touches the buffer at all.
                pSelectionEnvironment.PointSelectionMethod = esriSpatialRelEnum.esriSpatialRelIntersects;
                pSelectionEnvironment.CombinationMethod = esriSelectionResultEnum.esriSelectionResultNew;
                orgFeature = pFeatureCursor.NextFeature();
                ProgressEventArgs eventArgs = new ProgressEventArgs();
                eventArgs.Count = destFeatureClass.FeatureCount(qf);
                eventArgs.CurrentValue = 0;
                this.InvokeProgress(eventArgs);
                // TotalCount gets the same filtered point count that the progress bar uses.
                this.TotalCount = eventArgs.Count;
                while (orgFeature != null)
                {
                    if (isBufferedProject == true)
                    {
                        orgFeature.Shape.Project(targetFeatureClassSpatialReference);
                    }
                    eventArgs.CurrentValue++;
                    this.InvokeProgress(eventArgs);
                    // The buffer is built from ShapeCopy, so the point's own geometry object is
                    // not changed by the operator.
                    ITopologicalOperator pOperator = (ESRI.ArcGIS.Geometry.ITopologicalOperator)orgFeature.ShapeCopy;
                    IGeometry bufferGeometry = pOperator.Buffer(_bufferDistance);
                    // Clearing first keeps features selected for the previous point out of this
                    // point's selection and count.
                    tmpMap.ClearSelection();
                    tmpMap.SelectByShape(bufferGeometry, pSelectionEnvironment, false);
                    //判断属性是否符合
                    CompareAttribute(orgFeature, tmpMap.FeatureSelection, tmpMap.SelectionCount);
                    orgFeature = pFeatureCursor.NextFeature();
                }
                // The cursor is released only on the normal path; an exception skips this line.
                if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatureCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureCursor);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // Runs on success and on failure alike, so the external workspace is released
                // after every Execute.
                _foreignDataSouce.ReleaseWorkspace();
            }
            return true;
        }

        //依据缓冲区的范围和属性比较的字段进行判断
        private void CompareAttribute(IFeature orgFeature, ISelection pSelecion, int selectionCount)
        {
            string destLayerName = (_destFeatureClass as IDataset).Name;
            //原图层选择零个要素
            if (selectionCount == 0 && _MustNotHaveFeature == false)
            {
                CheckError checkError = new CheckError();
                checkError.ErrorDescription = "OBJECTID为" + orgFeature.OID + "的要素周围没有要素";
                checkError.ErrorFeatureOID = orgFeature.OID;
                checkError.ErrorOldOID = orgFeature.OID;
                checkError.Rule = this;
                checkError.LayerName =_layerPoint.Name;
                checkError.RelatedLayerName = destLayerName;
                results.Add(checkError);
            }
            else if (selectionCount > 0)
            {
                bool isExits = false;
                List<int> orgFeatureOidList = new List<int>();
                List<int> pSelectionOidList = new List<int>();
                IEnumFeature pEnumFeature = pSelecion as IEnumFeature;
                ((IEnumFeatureSetup)pEnumFeature).AllFields = true;
                pEnumFeature.Reset();
                IFeature pFeature = pEnumFeature.Next(); ;
                //遍历选择的要素,并比较要素的属性.
                while (pFeature != null)
                {
                    // In must-have mode the loop stops at the first match before adding to
                    // pSelectionOidList. That list is only reported when no match was found, and
                    // in that case it holds every feature in the buffer.
                    if (CompareTwoFeatureAttr(orgFeature, pFeature))
                    {
                        isExits = true;
                        //如果不允许有要素存在
                        if (_MustNotHaveFeature == true)
                        {
                            orgFeatureOidList.Add(pFeature.OID);
                        }
                        else //必须存在
                        {
                            orgFeatureOidList.Add(pFeature.OID);
                            break;
                        }
                    }
                    pSelectionOidList.Add(pFeature.OID);
                    pFeature = pEnumFeature.Next();
                }
                //要素必须存在且要素属性符合的情况下返回
                if (isExits == true && _MustNotHaveFeature == false)
                {
                    return;
                }
                if (isExits == false && _MustNotHaveFeature == false)//要素必须存在，但要素属性不符合
                {
                    // Joins the OIDs with commas and trims the trailing one, e.g. [5,9] gives
                    // "5,9,", which becomes "5,9".
                    string filterOidList = string.Empty;
                    for (int i = 0; i < pSelectionOidList.Count; i++)
                    {
                        filterOidList += pSelectionOidList[i] + ",";
                    }
                    filterOidList = filterOidList.TrimEnd(new char[] { ',' });
                    CheckError checkError = new CheckError();
                    checkError.ErrorDescription = string.Format("OBJECTID为{0}的要素周围有要素:{1},但指定的属性不相同", orgFeature.OID, filterOidList);
                    checkError.ErrorFeatureOID = orgFeature.OID;
                    checkError.ErrorOldOID = orgFeature.OID;
                    checkError.Rule = this;
                    checkError.LayerName = _layerPoint.Name;
                    checkError.RelatedLayerName = destLayerName;
                    results.Add(checkError);
                }
                else if (isExits == true && _MustNotHaveFeature == true) // 要素不允许存在，符合属性条件的要素存在
                {
                    string filterOidList = string.Empty;
                    for (int i = 0; i < orgFeatureOidList.Count; i++)
                    {
                        filterOidList += orgFeatureOidList[i] + ",";
                    }
                    filterOidList = filterOidList.TrimEnd(new char[] { ',' });
                    CheckError checkError = new CheckError();
                    checkError.ErrorDescription = "OBJECTID为" + orgFeature.OID + "的要素周围有OID为" + filterOidList + "的要素";
                    checkError.ErrorFeatureOID = orgFeature.OID;
                    checkError.ErrorOldOID = orgFeature.OID;
                    checkError.Rule = this;
                    checkError.LayerName = _layerPoint.Name;
                    checkError.RelatedLayerName = destLayerName;
                    results.Add(checkError);
                }
            }
        }

        //比较两个要素的属性
        private bool CompareTwoFeatureAttr(IFeature orgFeature, IFeature targetFeature)
        {
            List<string> list = _destFields;
            List<string> orgFields = GetLayerCheckFields(_pointCheckFields, _layerPoint.Name);
            int count = orgFields.Count < list.Count ? orgFields.Count : list.Count;
            string orgValue = string.Empty;
            string filterValue = string.Empty;
            for (int i = 0; i < count; i++)
            {
                int orgFindIndex = orgFeature.Fields.FindField(orgFields[i]);
                int filterFindIndex = targetFeature.Fields.FindField(list[i]);
                if (orgFindIndex == -1 || filterFindIndex == -1)
                {
                    return false;
                }
                orgValue = orgFeature.get_Value(orgFindIndex) == null ? string.Empty : orgFeature.get_Value(orgFindIndex).ToString().Trim();
                filterValue = targetFeature.get_Value(filterFindIndex) == null ? string.Empty : targetFeature.get_Value(filterFindIndex).ToString().Trim();
                if (orgValue != filterValue)
                {
                    return false;
                }  
            }
            return true;
        }  
    }
}
