/*
 * For each configured layer, finds base-sheet features lying in a band along the edge shared with
 * the bottom or right neighbour sheet, and records an error for every neighbour feature whose
 * compared attributes are equal. Execute derives the sheet number from the task's data file name,
 * gets the neighbour data through BetweenJoinHelper and the sheet frame through
 * CommonUtil.GetFreameGeometry. It then calls CheckNeighboMapExistSameFeature once for each
 * neighbour layer that opens. That method builds tolerance bands around the shared boundary
 * segment, queries both layers with one spatial filter, and compares every base/neighbour pair on
 * the fields chosen by GetFieldIndexList. Each matching pair is appended as a CheckError to the
 * inherited results list, and TotalCount receives the summed per-call counts.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.DataSource;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.GeometryCheckClass;
using ESRI.ArcGIS.ADF.COMSupport;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.AnalysisTools;
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// The rule is a serializable RuleBase subclass; its parameters are the three properties below,
    /// described by System.ComponentModel attributes that property editors such as PropertyGrid
    /// read.
    /// </summary>
    [Serializable]
    class FeatureJoinUnqiue : RuleBase
    {
        /// <summary>
        /// Drives both which layers are checked, since Execute passes it to GetCheckFieldsClass,
        /// and which attributes are compared, since GetFieldIndexList keeps the entries whose
        /// CheckClassName equals a layer's dataset name.
        /// </summary>
        protected CheckFields checkFields;

        [System.ComponentModel.DisplayName("检查字段集合")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("需要进行检查的图层和字段集合")]
        public CheckFields CheckFields
        {
            get { return checkFields; }
            set { checkFields = value; }
        }

        /// <summary>
        /// Distance handed to CommonUtility.LineBuffer on both sides of the shared boundary
        /// segment; the default 1 gives buffers at -1 and 1. The band is built in the base layer's
        /// spatial reference and is only projected afterwards for the neighbour.
        /// </summary>
        private double mapTolerance = 1;
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("获取接边要素的容差")]
        [System.ComponentModel.DisplayName("接边范围容差")]
        public double MapTolerance
        {
            get { return mapTolerance; }
            set { mapTolerance = value; }
        }


        /// <summary>
        /// Passed to CommonUtil.GetFreameGeometry together with the sheet number; a null frame from
        /// that call ends Execute early.
        /// </summary>
        private bool _isHasDH = true;
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("是否带带号:")]
        [System.ComponentModel.Description("投影是否有带号")]
        public bool IsHasDH
        {
            get { return _isHasDH; }
            set { _isHasDH = value; }
        }

        /// <summary>
        /// Sets the identity strings kept by RuleBase: the internal name, the edge-match category,
        /// the display alias and the help text.
        /// </summary>
        public FeatureJoinUnqiue()
        {
            base.name = "FeatureJoinUnqiue";
            base.category = "接边检查规则";
            base.aliasName = "邻接图幅要素检查";
            base.helpString = "检查相邻图幅的接边线附近，是否每一幅图内都存在指定属性相同的要素";
        }

        public override bool CheckParaValid()
        {
            // Base validation runs first; then at least one layer/field entry must exist, because
            // both the layer list and the compared fields come from CheckFields.
            if (!base.CheckParaValid()) return false;
           
            if (this.CheckFields == null || this.CheckFields.Fields.Count == 0)
            {
                AddLogMessage("未设置需要进行检查的图层和字段集合");
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            // Stops when RuleBase.Execute reports failure, before any neighbour data is opened.
            if (!base.Execute()) return false;

            // The sheet number is the task data file name without its extension, e.g. ABC.mdb
            // gives ABC; BetweenJoinHelper and GetFreameGeometry both work from it.
            string baseMapNumber = System.IO.Path.GetFileNameWithoutExtension(ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.DataFileName);
            //获取图幅对象
            #region 获取图幅对象,理论上下方图幅就已经足够了
            BetweenJoinHelper joinHelper = new BetweenJoinHelper(baseMapNumber);
            // Without any neighbour data the rule returns false rather than reporting zero errors.
            if (!joinHelper.IsValid())
            {
                this.AddLogMessage("没有找到接边数据！");
                return false;
            }
            //取得图幅
            IGeometry frameGeo = CommonUtil.GetFreameGeometry(baseMapNumber, _isHasDH);
            if (frameGeo == null)
            {
                AddLogMessage("不是标准图幅！");
                return false;
            }

            #endregion


            // One CheckClass per configured layer; the progress Count equals the number of layers,
            // not features.
            List<CheckClass> checkClasses = GetCheckFieldsClass(checkFields);
            ProgressEventArgs proArgs = new ProgressEventArgs();
            proArgs.Count = checkClasses.Count;

            IEnvelope frameEnvelop = frameGeo.Envelope;

            IFeatureClass originFeatureClass = null;
            IFeatureClass upFeatureClass = null;
            IFeatureClass downFeatureClass = null;
            IFeatureClass leftFeatureClass = null;
            IFeatureClass rightFeatureClass = null;
            ISpatialReference mapSpatialReference = null;
            IGeoDataset geoDataset = null;

            // These counters span the whole loop: iCheckCount is the 1-based layer index for
            // progress, curErrorCount is overwritten by each CheckNeighboMapExistSameFeature call
            // and then added to totalErrorCount.
            bool isNeedProject = false;
            int iCheckCount = 0;
            int totalErrorCount = 0;
            int curErrorCount = 0;
            foreach (CheckClass checkClass in checkClasses)
            {
                iCheckCount++;
                // The neighbour classes below are looked up by this layer's name, so a neighbour
                // sheet lacking the layer gives null and that side is skipped.
                originFeatureClass = checkClass.GetSourceFeatureClass();
                //下方和右方图层
                geoDataset = originFeatureClass as IGeoDataset;
                // The base layer's spatial reference is what CheckAndAlertSpatial compares each
                // neighbour class against; that call does not change it.
                mapSpatialReference = geoDataset.SpatialReference;

                downFeatureClass = joinHelper.GetFeatureClass(enumMapIDPositionType.Bottom, checkClass.Name);
                if (downFeatureClass != null)
                {
                    // CheckAndAlertSpatial returns true for any non-null class whether or not the
                    // references differ, so isNeedProject here only means the neighbour can be
                    // checked; the search band is projected inside
                    // CheckNeighboMapExistSameFeature.
                    isNeedProject = CheckAndAlertSpatial(ref downFeatureClass, ref mapSpatialReference, joinHelper.BottomJoinMapNum);
                    if (isNeedProject)
                    {
                        // The bottom data path supplies the neighbour sheet number for the error
                        // text and is stored on each error; the boolean result is not read, so a
                        // failed comparison shows only in the error log.
                        CheckNeighboMapExistSameFeature(joinHelper.BottomJoinDataPath, baseMapNumber, checkFields, originFeatureClass, downFeatureClass, frameGeo, ref curErrorCount);
                        // curErrorCount holds the number of base features found inside the band,
                        // not the number of matched pairs.
                        totalErrorCount += curErrorCount;
                    }
                }
                // leftFeatureClass receives the neighbour at the Right position and is paired with
                // RightJoinMapNum and RightJoinDataPath.
                leftFeatureClass = joinHelper.GetFeatureClass(enumMapIDPositionType.Right, checkClass.Name);
                if (leftFeatureClass != null)
                {
                    isNeedProject = CheckAndAlertSpatial(ref leftFeatureClass, ref mapSpatialReference, joinHelper.RightJoinMapNum);
                    if (isNeedProject)
                    {
                        CheckNeighboMapExistSameFeature(joinHelper.RightJoinDataPath, baseMapNumber, checkFields, originFeatureClass, leftFeatureClass, frameGeo, ref curErrorCount);
                        totalErrorCount += curErrorCount;
                    }
                }
                // Progress is reported once per layer, after both of its neighbours have been
                // compared.
                proArgs.CurrentValue = iCheckCount;
                proArgs.Message = string.Format("正在检查图幅{0} 图层{1} 的相邻图幅重复要素", baseMapNumber, checkClass.Name);
                InvokeProgress(proArgs); 
            }
            // Releases the COM references still held in these variables after the loop and nulls
            // each one so it cannot be released twice.
            if (upFeatureClass != null)
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(upFeatureClass);
                upFeatureClass = null;
            }
            if (downFeatureClass != null)
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(downFeatureClass);
                downFeatureClass = null;
            }
            if (rightFeatureClass != null)
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(rightFeatureClass);
                rightFeatureClass = null;
            }
            if (leftFeatureClass != null)
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(leftFeatureClass);
                leftFeatureClass = null;
            }

            // TotalCount becomes the sum of the per-call counts, the number of base features found
            // in the bands over all layers and both sides; the error records themselves are in
            // results.
            this.TotalCount = totalErrorCount;
            return true;
        }


        #region MyRegion

        /// <summary>
        /// Adds one CheckError to results for every base/neighbour pair with equal compared fields.
        /// count is set to the number of base features found, before any comparison. Any exception,
        /// including a null list from a failed search, is logged and returns false.
        /// </summary>
        private bool CheckNeighboMapExistSameFeature(string targetDataFile, string mapNumber, CheckFields pCheckFields, IFeatureClass pOrgFeatureClass, IFeatureClass pTargetFeatClass, IGeometry pFrameGeometry, ref int count)
        {
            try
            {
                bool isNeedProject = false;
                // targetMapNumber only appears in the error text; mapNumber is the base sheet.
                string targetMapNumber = System.IO.Path.GetFileNameWithoutExtension(targetDataFile);
                string orgLayerName = (pOrgFeatureClass as IDataset).Name;

                // The frame and sheet number are wrapped for GetMatchLine, which derives from them
                // and both classes the single segment that both bands below are built around.
                MatchBoundaryObject mapBoundarie = new MatchBoundaryObject();
                mapBoundarie.Boundary = pFrameGeometry;
                mapBoundarie.GeometryName = mapNumber;
                //求边界线(原因:避免将点层周边的边界也作为要素返回了)
                ISegment matchLine = CommonUtility.GetMatchLine(pOrgFeatureClass, pTargetFeatClass, mapBoundarie, ref isNeedProject);
                //结合容差求平行线
                IPolygon frameInnerBuffer = CommonUtility.LineBuffer(matchLine, -1 * this.mapTolerance);
                // With the inner band above, this signed buffering gives two bands: with
                // MapTolerance 1 the distances are -1 and 1. Only base features contained in the
                // inner band and neighbour features contained in the outer band are compared.
                IPolygon frameOuterBuffer = CommonUtility.LineBuffer(matchLine, this.mapTolerance);
                //获取相交要素
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.Geometry = frameInnerBuffer;
                // esriSpatialRelContains keeps features lying wholly inside the band geometry, so
                // a feature crossing the band edge is not returned.
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;//包含
                // The where clause configured for the base layer name also restricts the neighbour
                // query below; an empty clause leaves the filter without one.
                string whereClause = GetWhereClause(this, orgLayerName);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    spatialFilter.WhereClause = whereClause;
                }

                List<IFeature> sourcePolyInnerString = GetFeaturesByFilter(spatialFilter, pOrgFeatureClass);
                // Set whether or not any pair matches; a null list from a failed search throws
                // here and ends in the catch.
                count = sourcePolyInnerString.Count;
                // The same filter, with the base layer's where clause, queries the neighbour; this
                // holds because the neighbour layer was opened under the same layer name.
                // The band is in the base layer's coordinates; a neighbour stored in another
                // spatial reference is searched with the band projected into it.
                if (CommonUtil.IsNeedProject((pOrgFeatureClass as IGeoDataset).SpatialReference, (pTargetFeatClass as IGeoDataset).SpatialReference))
                {
                    frameOuterBuffer.SpatialReference = (pOrgFeatureClass as IGeoDataset).SpatialReference;
                    frameOuterBuffer.Project((pTargetFeatClass as IGeoDataset).SpatialReference);
                }
                // Swapping only Geometry keeps the Contains relation and the where clause of the
                // base query.
                spatialFilter.Geometry = frameOuterBuffer;
                List<IFeature> targetPolyInnerString = GetFeaturesByFilter(spatialFilter, pTargetFeatClass);

                //根据检查内容获取这些字段索引
                List<int> fieldIndexs = GetFieldIndexList(pOrgFeatureClass, pCheckFields);

                // fieldIndexs is resolved on the base class, and this single list is passed to
                // CompareAttribute for both features of each pair.
                CheckError checkError = null;
                // Every base feature is compared with every neighbour feature, so a base feature
                // equal to three neighbour features yields three errors, and the work grows with
                // the product of the two list sizes.
                foreach (IFeature orgFeature in sourcePolyInnerString)
                {
                    foreach (IFeature targetFeature in targetPolyInnerString)
                    {
                        //比较这两个要素的属性是否相同:比较图层
                        if (CommonUtility.CompareAttribute(orgFeature, targetFeature, fieldIndexs))
                        {
                            //添加到checkError中 
                            checkError = new CheckError();
                            // Both OID fields carry the base feature's OID; the neighbour
                            // feature's OID appears only in the description, and the neighbour
                            // file path and class alias go to TaskDataFile and ExtendedAttribute.
                            checkError.ErrorFeatureOID = orgFeature.OID;
                            checkError.ErrorOldOID = orgFeature.OID; 
                            checkError.LayerName = orgLayerName;
                            checkError.TaskDataFile = targetDataFile;
                            
                            checkError.Rule = this;
                            checkError.ExtendedAttribute = pTargetFeatClass.AliasName;
                            checkError.ErrorDescription = string.Format("图幅{0}的图层{1}中的要素{2}与接边图幅{3} 中的图层{1}中的要素{4} 指定属性相同", mapNumber, orgLayerName, orgFeature.OID, targetMapNumber, targetFeature.OID);
                            results.Add(checkError);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Errors added to results before the exception stay in the list.
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads every feature matching the filter into a list; returns null after logging if the
        /// search or a read throws.
        /// </summary>
        private List<IFeature> GetFeaturesByFilter(ISpatialFilter pSpatialFilter, IFeatureClass pFeatureClass)
        {
            IFeatureCursor pFeatureCur = null;
            IFeature pFeature = null;
            try
            {
                List<IFeature> pFeatureList = new List<IFeature>();
                // Recycling is false so each NextFeature call returns a separate IFeature object
                // that stays valid in the list after the cursor moves on.
                pFeatureCur = pFeatureClass.Search(pSpatialFilter, false);
                pFeature = pFeatureCur.NextFeature();
                while (pFeature != null)
                {
                    pFeatureList.Add(pFeature);
                    pFeature = pFeatureCur.NextFeature();
                }
                return pFeatureList;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            finally
            {
                // The cursor is released whether reading succeeded or not; after a full read
                // pFeature is already null, so its release matters only when reading stopped
                // early.
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureCur);
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeature);
                pFeatureCur = null;
                pFeature = null;
            }
        }

        /// <summary>
        /// Returns indexes in CheckFields order for the entries whose CheckClassName equals the
        /// class's dataset name exactly (case-sensitive, untrimmed), skipping geometry and blob
        /// fields.
        /// </summary>
        private List<int> GetFieldIndexList(IFeatureClass pFeatureClass, CheckFields pCheckFields)
        {
            string orgLayerName = (pFeatureClass as IDataset).Name;
            List<int> fieldIndexList = new List<int>();
            int index = -1;
            string fieldName = string.Empty;
            enumFieldType fieldType = enumFieldType.FieldTypeUnknown;
            for (int i = 0; i < pCheckFields.Fields.Count; i++)
            {
                fieldName = pCheckFields[i].Name;
                if (orgLayerName == pCheckFields[i].CheckClassName)
                {
                    fieldType = pCheckFields[i].FieldType;
                    if (fieldType != enumFieldType.FieldTypeGeometry && fieldType != enumFieldType.FieldTypeBlob)
                    {
                        // FindField gives -1 for a name the class lacks, and that -1 is added to
                        // the list as it is.
                        index = pFeatureClass.FindField(fieldName);
                        fieldIndexList.Add(index);
                    }
                }
            }
            return fieldIndexList;
        }

        #region 敷过时

        /// <summary>
        /// Builds one equality clause: numeric and OID types unquoted, e.g. CODE = 5; strings
        /// quoted with embedded quotes doubled, so a'b gives NAME = 'a''b' and null gives NAME =
        /// ''. Every other type yields an empty string.
        /// </summary>
        private string FormatClause(string fieldName, string fieldVal, enumFieldType fieldType)
        {
            string whereClause = string.Empty;
            switch (fieldType)
            {
                case enumFieldType.FieldTypeShort:
                case enumFieldType.FieldTypeFloat:
                case enumFieldType.FieldTypeLong:
                case enumFieldType.FieldTypeDouble:
                case enumFieldType.FieldTypeOID:
                    whereClause = string.Format("{0} = {1}", fieldName, fieldVal);
                    break;
                case enumFieldType.FieldTypeString:
                    whereClause = string.Format("{0} = '{1}'", fieldName, fieldVal == null ? fieldVal : fieldVal.Replace("'", "''"));
                    break;
                case enumFieldType.FieldTypeUnknown:
                case enumFieldType.FieldTypeBlob:
                case enumFieldType.FieldTypeGeometry:
                default:
                    break;
            }
            return whereClause;
        }

        /// <summary>
        /// Groups configured fields by CheckClassName into checkLayerFields, creating a
        /// CheckLayerField the first time a layer is seen and adding later fields of that layer to
        /// it. Fields whose class does not open are skipped; a null pCheckFields leaves the list
        /// untouched.
        /// </summary>
        private void GetCheckLayerFields(CheckFields pCheckFields, ref List<CheckLayerField> checkLayerFields)
        {
            if (pCheckFields == null) return;
            CheckField pCheckField = null;
            IFeatureClass originFeatureClass = null;
            CheckLayerField pCheckLayerField = null;

            string orgClassName = string.Empty;
            for (int i = 0; i < pCheckFields.Fields.Count; i++)
            {
                pCheckField = pCheckFields[i];
                originFeatureClass = pCheckField.CheckClass.GetSourceFeatureClass();
                if (originFeatureClass != null)
                {
                    orgClassName = pCheckField.CheckClassName;
                    pCheckLayerField = FindCheckLayerField(orgClassName, checkLayerFields);
                    if (pCheckLayerField == null)
                    {
                        pCheckLayerField = new CheckLayerField();
                        pCheckLayerField.FeatureClass = originFeatureClass;
                        pCheckLayerField.CheckClassName = pCheckField.CheckClassName;
                        pCheckLayerField.Add(pCheckField.Name, pCheckField.FieldType);
                        checkLayerFields.Add(pCheckLayerField);
                    }
                    else
                    {
                        pCheckLayerField.Add(pCheckField.Name, pCheckField.FieldType);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by CheckClassName with both sides trimmed but case kept; returns null when
        /// nothing matches.
        /// </summary>
        private CheckLayerField FindCheckLayerField(string checkClassName, List<CheckLayerField> checkLayerFields)
        {
            foreach (CheckLayerField pLayerField in checkLayerFields)
            {
                if (pLayerField.CheckClassName.Trim() == checkClassName.Trim())
                {
                    return pLayerField;
                }
            }
            return null;
        }
        #endregion

        #endregion

        /// <summary>
        /// Like the contour rule, this leaves the neighbour's stored spatial reference as it is;
        /// CheckNeighboMapExistSameFeature projects the search band into it when they differ.
        /// </summary>
        bool CheckAndAlertSpatial(ref IFeatureClass pClass, ref ISpatialReference pBaseSpatial, string mapNumber)
        {
            // Returns true for any non-null neighbour, whichever branch the spatial reference
            // comparison takes, and false for null or when the comparison throws; neither
            // reference is changed.
            try
            {
                ISpatialReference pSpatial = null;
                if (pClass != null)
                {
                    pSpatial = (pClass as IGeoDataset).SpatialReference;
                    if (CommonUtil.IsNeedProject(pBaseSpatial, pSpatial))
                    {//相邻图幅的坐标系统不同时，只在内存中投影查询范围
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// Rewrites the neighbour dataset's stored spatial reference through IGeoDatasetSchemaEdit,
        /// falling back to the feature dataset for a class inside one; if neither supports it, the
        /// call on null throws and is only logged.
        /// </summary>
        void AlterSpatialReference(ISpatialReference pBaseSpatial, IFeatureClass pFcls)
        {
            try
            {
                ISpatialReference pSpatial = pBaseSpatial;
                IGeoDataset pDataset = pFcls as IGeoDataset;
                IGeoDatasetSchemaEdit pGDSE = pDataset as IGeoDatasetSchemaEdit;
                if (pGDSE == null)
                {
                    pGDSE = pFcls.FeatureDataset as IGeoDatasetSchemaEdit;
                }
                pGDSE.AlterSpatialReference(pSpatial);
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            } 
        }

    }
}
