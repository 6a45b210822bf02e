/*
 * Rule that checks edge matching between the current map sheet and its neighbouring sheets, using
 * an index feature class to find the current sheet's frame. The sheet number is the current data
 * file's name without extension. It selects the frame geometry from the index class and drives
 * BetweenJoinHelper to find the bottom and right neighbour classes. Check fields are grouped per
 * check class, and each non-point class is paired with each neighbour whose spatial reference
 * matches. A MatchChecker then compares features along the frame, its mismatches are added to
 * results as CheckError entries, and TotalCount adds up the input feature counts the checker
 * reports.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF;
using System.ComponentModel;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Collections;
using Valralia.ADF.MIS.Utility.Log;
using System.IO;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 直接利用图层结合表进行图幅间检查
    /// </summary>
    [Serializable]
    class FeatureJoinBetweenFrameByFeatureClass : RuleBase
    {
        /// <summary>
        /// Index layer of sheet frames; its FeaClass is searched on the frame field for the current
        /// sheet.
        /// </summary>
        private FeatureJoinDataSource _feaJoinDataSource;
        /// <summary>
        /// Layers and fields to compare; entries that share a check class are merged by
        /// GetJoinFCAndFields before checking.
        /// </summary>
        private CheckFields checkfields;  

        /// <summary>
        /// Field of the index class holding sheet numbers; an empty value means no frame can be
        /// found.
        /// </summary>
        private string _strFrameField = string.Empty;  //FrameNumber
        /// <summary>
        /// Filled by GetFrameGeometry at the start of each run and not serialized with the rule.
        /// </summary>
        [NonSerialized]
        private IGeometry frameGeo;
        /// <summary>
        /// Passed to the rule item as Tolerance, while cluster below becomes Tolerance4JoinValue.
        /// </summary>
        private double mapTolerance = 1;
        private double cluster = 0.1;  

        /// <summary>
        /// 构造函数
        /// </summary>
        public FeatureJoinBetweenFrameByFeatureClass()
        {
            name = "FeatureJoinBetweenFrameByFeatureClass";
            aliasName = "图幅间接边检查(利用图层结合表)";
            this.category = "接边检查规则";
        }

        /// <summary>
        /// 接边数据源
        /// </summary>
        [Category("参数")]
        [DisplayName("接边数据源")]
        [Description("接边数据源")]
        public FeatureJoinDataSource FeaJoinDataSource
        {
            get { return _feaJoinDataSource; }
            set { _feaJoinDataSource = value; }
        }

        /// <summary>
        /// 图幅号字段
        /// </summary>
        [Category("参数")]
        [DisplayName("图幅号名称字段")]
        [Description("接图表中表示图幅号名称的字段")]
        public string StrFrameField
        {
            get { return _strFrameField; }
            set { _strFrameField = value; }
        }

        /// <summary>
        /// 地图的比较容差
        /// </summary>
        [Category("参数")]
        [DisplayName("接边范围容差")]
        [Description("获取接边要素的容差")]
        public double MapTolerance
        {
            get { return mapTolerance; }
            set { mapTolerance = value; }
        }

        [Category("参数")]
        [DisplayName("接边容差:")]
        [Description("检查容差参数")]
        public double Cluster
        {
            get { return cluster; }
            set { cluster = value; }
        }

        /// <summary>
        /// 接边比较的字段
        /// </summary>
        [Category("参数")]
        [DisplayName("接边比较字段")]
        [Description("接边比较字段")]
        public CheckFields CheckFields
        {
            get { return checkfields; }
            set { checkfields = value; }
        }

        /// <summary>
        /// Requires the base checks, the check fields and a data source. The frame field is not
        /// tested here; leaving it empty later yields no frame and the "no data" message in
        /// ExecuteByChecker.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (checkfields == null)
            {
                AddLogMessage("未设置检查图层集合(属性)！");
                return false;
            }

            if (_feaJoinDataSource ==null)
            {
                AddLogMessage("未设置接边数据源");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行主函数
        /// </summary>
        /// <returns>执行结果</returns>
        public override bool Execute()
        {
            // Base execution runs first; an exception from the check itself is logged and reported
            // as false.
            if (!base.Execute())
            {
                return false;
            }

            bool blResult = false;

            try
            {
               
                blResult = ExecuteByChecker();
            }
            catch (Exception exp)
            {
                LogHelper.Error.Append(exp);
                blResult = false;
            }

            return blResult;
        }

        /// <summary>
        /// 获取当前检查数据的图幅号（取数据文件名）
        /// </summary>
        /// <returns></returns>
        private string getBaseMapNumber()
        {
            // For a data file A1.mdb the sheet number is A1.
            return System.IO.Path.GetFileNameWithoutExtension(ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.DataFileName);
        }

        /// <summary>
        /// 由图层结合表查询获取图幅范围
        /// </summary>
        private void GetFrameGeometry()
        {
            //查询得到图幅范围
            if (_feaJoinDataSource.FeaClass == null)
            {
                // No index class, or no usable frame field, leaves frameGeo null, which
                // ExecuteByChecker reports as having nothing to match.
                this.frameGeo = null; 
                return;
            }

            if (string.IsNullOrEmpty(_strFrameField) || _feaJoinDataSource.FeaClass.Fields.FindField(_strFrameField) == -1)
            {
                this.frameGeo=null;
                return;
            }

            IQueryFilter queryFilter = new QueryFilterClass();
            // Single quotes in the sheet number are doubled so the literal stays intact: field
            // MAPNO and sheet O'1 give MAPNO='O''1'.
            queryFilter.WhereClause =  "" + _strFrameField + "='" +getBaseMapNumber().Replace("'", "''")+ "'";
            // Recycling cursor, and only the first matching feature is used; ShapeCopy keeps its
            // geometry usable after the cursor is released.
            IFeatureCursor pFeatCur = _feaJoinDataSource.FeaClass.Search(queryFilter, true);
            IFeature pmapFeature = pFeatCur.NextFeature();
            
            if (pmapFeature != null)
            {
                this.frameGeo= pmapFeature.ShapeCopy;
            }

            ComReleaser.ReleaseCOMObject(pFeatCur);
        }
        /// <summary>
        /// 执行生成检查结果
        /// </summary>
        /// <returns></returns>
        public bool ExecuteByChecker()
        {
            string strInputMapNumber = getBaseMapNumber();

            GetFrameGeometry();
            if (null == frameGeo) 
            {
                AddLogMessage("没有需要接边的数据！");
                return false; 
            }

            // Writes the sheet number and the frame's X range to the error log as a trace.
            LogHelper.Error.Append("图幅范围：" + strInputMapNumber + frameGeo.Envelope.XMin + "," + frameGeo.Envelope.XMax);  

            BetweenJoinHelper pBetweenJoinHelper = new BetweenJoinHelper(strInputMapNumber);
            // Without neighbour data for this sheet the run stops before any layer is checked.
            if (!pBetweenJoinHelper.IsValid())
            {
                AddLogMessage("没有找到接边数据！");
                return false;
            }

            try
            {
                CheckField pCheckField;
                //设置数据库
                for (int i = 0; i < checkfields.Fields.Count; i++)
                {
                    pCheckField = checkfields.Fields[i] as CheckField;
                    // Each check class is pointed at the current task's workspace before its
                    // source feature class is fetched further down.
                    pCheckField.CheckClass.Workspace = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
                }

                //先对数据进行合并
                ArrayList retLayerList = GetJoinFCAndFields(checkfields);
                //获取基础数据的图层字段 
                IFeatureClass pBaseFC = null;
                //根据比较的图层集合 和比较的字段 获取需要检查的属性列
            
                IFeatureClass pLeftClass = null;
                IFeatureClass pTopClass = null;
                IFeatureClass pRightClass = null;
                IFeatureClass pBottomClass = null;
                ISpatialReference pSpatial = null;

                // nCount takes the InFeatureCount set by each check, and it is added into
                // nTotalCount after every neighbour pass.
                int nTotalCount = 0; 
                int nCount = 0;
                for (int i = 0; i < retLayerList.Count; i++)
                {
                    ItemInfoCur tempItemInfo = (ItemInfoCur)retLayerList[i];
                    string strName = tempItemInfo.Rendervalue.ToString();

                    CheckClass pClass = tempItemInfo.Objectvalue as CheckClass;

                    //获取基础图层
                    if (CheckBaseFeatureClass(ref pBaseFC, pClass))
                    {
                        // The base class's spatial reference is the one each neighbour is compared
                        // against.
                        pSpatial = ((IGeoDataset)pBaseFC).SpatialReference;

                        //设置下边参考图层
                        pBottomClass = pBetweenJoinHelper.GetFeatureClass(enumMapIDPositionType.Bottom, pClass.Name);
                        // Neighbours are tried bottom first, then right. A missing neighbour, or
                        // one whose spatial reference differs, is set to null and not checked.
                        if (!CheckAndAlertSpatial(ref pBottomClass, ref pSpatial, pBetweenJoinHelper.BottomJoinMapNum))
                            pBottomClass = null;
                        else
                        {
                            CheckByFeatureClass(pBaseFC, pBottomClass, this.frameGeo, strInputMapNumber, tempItemInfo,ref nCount);
                            nTotalCount = nTotalCount + nCount;
                        }

                        //设置右边参考图层
                        pRightClass = pBetweenJoinHelper.GetFeatureClass(enumMapIDPositionType.Right, pClass.Name);
                        if (!CheckAndAlertSpatial(ref pRightClass, ref pSpatial, pBetweenJoinHelper.RightJoinMapNum))
                            pRightClass = null;
                        else
                        {
                            CheckByFeatureClass(pBaseFC, pRightClass, this.frameGeo, strInputMapNumber, tempItemInfo, ref nCount);
                            nTotalCount = nTotalCount+nCount;
                        }

                        // Logged when none of the neighbour variables holds an accepted class for
                        // this layer.
                        if (pLeftClass == null && pTopClass == null && pRightClass == null && pBottomClass == null)
                        {
                            string strNotFoundJoinInfo = pClass.Name + "层周边没有可用于接边的图层";
                            AddLogMessage(strNotFoundJoinInfo);
                        }

                    }

                }

                // Releases the COM references held by the final values of these variables once all
                // layers are done.
                if (pLeftClass != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pLeftClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pLeftClass);
                if (pRightClass != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pRightClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pRightClass);
                if (pTopClass != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pTopClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pTopClass);
                if (pBottomClass != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pBottomClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pBottomClass);
                if (pBaseFC != null)
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pBaseFC)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pBaseFC);

                this.TotalCount = nTotalCount;

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

        }

        /// <summary>
        /// 利用结合层裁切后的拓扑检查
        /// </summary>
        private bool CheckByFeatureClass(IFeatureClass InFeatureClass, IFeatureClass OutFeatureClass, IGeometry MapGeometry, string MapNumber, ItemInfoCur checkItem,ref int count)
        {
            // Both classes are needed; with either one null nothing is checked and count is left
            // untouched.
            if (InFeatureClass == null || OutFeatureClass == null)
                return false;

            IMatchChecker MChecker = new MatchCheckerClass();  
            MChecker.InFeatureClass = InFeatureClass;
            MChecker.OutFeatureClass = OutFeatureClass;
            //设置图层过滤条件
            MChecker.InWhereClause = GetWhereClause(this, (InFeatureClass as IDataset).Name);
            MChecker.OutWhereClause = GetWhereClause(this, (OutFeatureClass as IDataset).Name);
            // The frame geometry is the only boundary the matcher compares across, labelled with
            // the sheet number.
            List<MatchBoundaryObject> boundaryObjects = GetMatchBoundary(MapGeometry, MapNumber);

            IRuleItem ruleItem = new RuleItem();
            ruleItem.Boundary = boundaryObjects;
            // MapTolerance goes into Tolerance, Cluster into Tolerance4JoinValue, and FieldIndexs
            // lists the attribute fields to compare.
            ruleItem.Tolerance = MapTolerance;
            ruleItem.Tolerance4JoinValue = Cluster;
            ruleItem.FieldIndexs = GetFieldIndexs(checkItem);

            MChecker.CheckRuleItem = ruleItem;

            List<IErrorMatchRecord> results = null;
            // Results are copied only when BeginCheck succeeds; otherwise false is returned and
            // count keeps its previous value.
            if (MChecker.BeginCheck())
            {
                count= MChecker.InFeatureCount;
                results = MChecker.GetCheckResults();

                // results is created on first use and collects errors from every layer and
                // neighbour pair of the run.
                if (this.results == null)
                {
                    this.results = new List<CheckError>();
                }

                for (int i = 0; i < results.Count; i++)
                {
                    CheckError pErrorMatchRecord = new CheckError();
                    IErrorMatchRecord tempmatch = results[i];

                    pErrorMatchRecord.ErrorFeatureOID = tempmatch.OID1;
                    pErrorMatchRecord.ErrorOldOID = tempmatch.OID1;
                    pErrorMatchRecord.ErrorDescription = tempmatch.ErrorDescription;
                    pErrorMatchRecord.LayerName = tempmatch.InFeatureClassName;
                    pErrorMatchRecord.RelatedLayerName = tempmatch.OutFeatureClassName;
                    // ExtendedAttribute records the sheet number the error belongs to.
                    pErrorMatchRecord.ExtendedAttribute = MapNumber;
                    // An OID1 of -1 leaves Tag unset; any other value makes Tag the feature
                    // fetched from InFeatureClass by that id.
                    if(tempmatch.OID1!=-1)
                        pErrorMatchRecord.Tag = InFeatureClass.GetFeature(tempmatch.OID1);
                    pErrorMatchRecord.Rule = this;
                    pErrorMatchRecord.CheckItemCategory = CheckItemCategory;
                    this.results.Add(pErrorMatchRecord);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Wraps the frame in a one-element list, with the sheet number as its GeometryName.
        /// </summary>
        private List<MatchBoundaryObject> GetMatchBoundary(IGeometry mapGeometry, string mapNumber)
        {
            List<MatchBoundaryObject> boundaryObjects = new List<MatchBoundaryObject>();
            MatchBoundaryObject mboundaryObject = new MatchBoundaryObject();
            mboundaryObject.Boundary = mapGeometry;
            mboundaryObject.GeometryName = mapNumber;
            boundaryObjects.Add(mboundaryObject);

            return boundaryObjects;
        }

        private List<int> GetFieldIndexs(ItemInfoCur checkItem)
        {
            List<int> fieldIndexs = new List<int>();

            // Recovers the names that GetJoinFCAndFields joined with " And ". Upper-casing first
            // makes the split on " AND " match that separator.
            string strNames = checkItem.Rendervalue.ToString().ToUpper();
            CheckClass pCheckClass = checkItem.Objectvalue as CheckClass;
            string[] strNamesArray = strNames.Split(new string[] { " AND " },StringSplitOptions.RemoveEmptyEntries);
            foreach (string strName in strNamesArray)
            {
                try
                {
                    int nFieldIndex = pCheckClass.GetSourceFeatureClass().FindField(strName.Trim());
                    // Only indexes above zero are kept, so a missing field (-1) and the field at
                    // position 0 are both dropped. An exception for one name is ignored and the
                    // remaining names are still looked up.
                    if (nFieldIndex > 0)
                    {
                        fieldIndexs.Add(nFieldIndex);
                    }
                }
                catch {
                }
            }

            return fieldIndexs;
        }

        /// <summary>
        /// Groups check fields by check class, compared through ToString upper-cased and trimmed,
        /// and joins their field names with " And ". Fields NAME and CODE on one class and NAME on
        /// another give two items: the first class with "NAME And CODE" and the other with "NAME".
        /// Items keep the order in which each class first appears.
        /// </summary>
        private System.Collections.ArrayList GetJoinFCAndFields(CheckFields pfields)
        {
            ArrayList retLayerList = new ArrayList();
            for (int i = 0; i < pfields.Fields.Count; i++)
            {
                CheckField tempfield = pfields[i];
                ItemInfoCur tempItem = null;
                bool bContain = false;
                for (int j = 0; j < retLayerList.Count; j++)
                {
                    tempItem = (ItemInfoCur)retLayerList[j];
                    if (tempItem.Objectvalue.ToString().ToUpper().Trim() == tempfield.CheckClass.ToString().ToUpper().Trim())
                    {
                        // An empty name slot is filled directly, so no leading separator is added.
                        if (tempItem.Rendervalue == null || tempItem.Rendervalue.ToString().Trim() == "")
                        {
                            tempItem.Rendervalue = tempfield.Name;
                        }
                        else
                        {
                            tempItem.Rendervalue += " And " + tempfield.Name;
                        }
                        bContain = true;
                        break;
                    }
                }
                if (bContain == false)
                {
                    tempItem = new ItemInfoCur(tempfield.CheckClass, tempfield.Name);
                    retLayerList.Add(tempItem);
                }
            }

            return retLayerList;
        }

        /// <summary>
        /// 获取基础图层
        /// </summary>
        private bool CheckBaseFeatureClass(ref IFeatureClass JoinBaseFClass, CheckClass checkClass)
        {
            // The ref argument is assigned even when false is returned.
            JoinBaseFClass = checkClass.GetSourceFeatureClass();
            if (JoinBaseFClass != null)
            {
                // Point classes are not edge-matched; false makes the caller skip the layer.
                if (JoinBaseFClass.ShapeType == esriGeometryType.esriGeometryPoint)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查并提示需要投影
        /// </summary>
        private bool CheckAndAlertSpatial(ref IFeatureClass pClass, ref ISpatialReference pBaseSpatial, string mapNumber)
        {
            try
            {

                ISpatialReference pSpatial = null;
                // A null neighbour gives false without a message. A neighbour that
                // CommonUtil.IsNeedProject flags is logged with the sheet number and rejected.
                // Exceptions are logged and also give false.
                if (pClass != null)
                {
                    pSpatial = ((IGeoDataset)pClass).SpatialReference;
                    if (CommonUtil.IsNeedProject(pBaseSpatial, pSpatial))
                    {
                        string info = mapNumber + "图幅的" + ((IDataset)pClass).Name + "层的空间参考和当前检查图幅的" + ((IDataset)pClass).Name + "图层的空间参考不一致,无法检查";
                        AddLogMessage(info);
                        return false;
                    }
                    return true;
                }
                return false;
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// Alters the spatial reference of the class itself when it supports schema editing,
        /// otherwise that of its feature dataset; any failure, including neither supporting it, is
        /// logged.
        /// </summary>
        private void AlterSpatialReference(ref IFeatureClass pClass, ref ISpatialReference pSpatial)
        {
            try
            {
                IGeoDataset pDataSet = pClass as IGeoDataset;
                IGeoDatasetSchemaEdit pGeoDataSetEdit = pDataSet as IGeoDatasetSchemaEdit;
                if (pGeoDataSetEdit == null)
                    pGeoDataSetEdit = pClass.FeatureDataset as IGeoDatasetSchemaEdit;
                pGeoDataSetEdit.AlterSpatialReference(pSpatial);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
    }
}
