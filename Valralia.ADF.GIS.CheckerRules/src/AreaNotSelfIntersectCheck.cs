/*
 * Reports polygons whose boundary segments cross each other, scanning each layer feature by
 * feature instead of building a geodatabase topology. CheckParaValid must run before Execute,
 * because it fills lstFeatureClass and lstCheckClass with the polygon classes of CheckDataset that
 * exist. Execute first counts the features that each class's where clause selects, to set the
 * progress total. It then calls CheckFeatureClass for each class, which walks a cursor and asks
 * CheckFeature whether any two boundary segments cross. Each failing feature becomes a CheckError
 * in the shared results list, with its BSM, location, extent and error level filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Data;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>面层内要素自相交检查</summary>
    [Serializable]
    public class AreaNotSelfIntersectCheck : RuleBase
    {
        public AreaNotSelfIntersectCheck()
        {
            AliasName = "面层内要素自相交细";
            //系统自动识别Name为基类IRule的Name属性
            base.Name = "AreaNotSelfIntersectCheck";
            Category = "空间图形数据检查";
            HelpString = "面层内要素自相交细";
        }

        /// <summary>
        /// Holds the CheckDataset property value; CheckParaValid reads its CheckClassList, so it
        /// must be set before validation.
        /// </summary>
        private CheckDataset _checkDataset = null;
        //原数据图层
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        /// <summary>
        /// Maps each loaded feature class back to its CheckClass so CheckFeatureClass can hand it
        /// to ProcessErrorLevel. Like lstFeatureClass, it is NonSerialized and is rebuilt on every
        /// CheckParaValid call.
        /// </summary>
        [NonSerialized]
        protected Dictionary<IFeatureClass, CheckClass> lstCheckClass;
        private double _tolerence = 0.01;
        [Description("设置需要检查的面对象所在的图层，通过过滤条件设置具体的检查地物类，允许选择多个图层")]
        [DisplayName("面图层")]
        [Category("参数")]
        public CheckDataset CheckDataset
        {
            get
            {
                return _checkDataset;
            }
            set
            {
                _checkDataset = value;
            }
        }

        [Description("注记之间的实地距离，单位：m")]
        [DisplayName("拓扑容差")]
        [Category("参数")]
        public Double Tolerence
        {
            get
            {
                return _tolerence;
            }
            set
            {
                _tolerence = value;
            }
        }

        /// <summary>
        /// iCount is incremented before the null check, so validation can succeed even when every
        /// polygon class fails to load, which leaves Execute with empty lists.
        /// </summary>
        public override bool CheckParaValid()
        {
            int iCount = 0; //可参与检查的图层数
            string noFeatureClass = string.Empty;  //非面图层的记录
            IFeatureClass pFeatureClass = null;

            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();

            foreach (CheckClass checkClass in this._checkDataset.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    // Collects the names of non-polygon classes as comma-separated text, for
                    // example "A" and then "A,B".
                    if (string.IsNullOrEmpty(noFeatureClass))
                    {
                        noFeatureClass = checkClass.Name;
                    }
                    else
                    {
                        noFeatureClass = noFeatureClass + "," + checkClass.Name;
                    }

                    continue;
                }

                iCount++;
                pFeatureClass = checkClass.GetSourceFeatureClass();

                if (pFeatureClass == null)
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + checkClass.Name + "不存在或为空，将不会进行检查！");
                    continue;
                }

                lstFeatureClass.Add(pFeatureClass);
                // Dictionary.Add throws ArgumentException on a duplicate key, which happens if two
                // check classes return the same feature class object.
                lstCheckClass.Add(pFeatureClass, checkClass);

            }//end foreach

            if (iCount == 0)
            {
                // CheckDataset is joined into the message through its ToString.
                AddLogMessage("待检数据集中参加拓扑的图层：" + CheckDataset + "均不是面图层，将不会进行检查！");
                return false;
            }

            // Non-polygon layers only produce a warning, and validation continues with the polygon
            // layers.
            if (noFeatureClass != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + noFeatureClass + "不是面图层，将不会进行检查！");
            }

            if (!base.CheckParaValid())
                return false;
            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
                return false;

            // results is created on demand because CheckFeatureClass adds to it directly.
            if (this.results == null)
                this.results = new List<CheckError>();

            int iTotal = 0;
            int iCurrent = 0;

            IFeatureClass pFeatureClass = null;
            string whereClause = string.Empty;
           
            //计算待检图层的总对象数目
            IQueryFilter pQueryFilter = new QueryFilterClass();
            // This first pass only counts features so that progress can show current/total. A null
            // or empty where clause counts the whole class.
            for (int i = 0; i < lstFeatureClass.Count; i++)
            {
                pFeatureClass = lstFeatureClass[i];

                whereClause = GetWhereClause(this, (pFeatureClass as IDataset).Name);
                if (string.IsNullOrEmpty(whereClause))
                    pQueryFilter.WhereClause = null;
                else
                    pQueryFilter.WhereClause = whereClause;

                iTotal = iTotal + pFeatureClass.FeatureCount(pQueryFilter);
            }//end for i

            //拓扑检查处理
            ProgressEventArgs progressEvents = new ProgressEventArgs();
            progressEvents.Count = iTotal;
            this.TotalCount = iTotal;
            // A failure in one class is logged and the loop moves on, so Execute returns true even
            // when every class fails.
            for (int i = 0; i < lstFeatureClass.Count; i++)
            {
                pFeatureClass = lstFeatureClass[i];
                bool isSucess = CheckFeatureClass(pFeatureClass, progressEvents,ref iCurrent, lstCheckClass[pFeatureClass]);

                if (!isSucess)
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + ((IDataset)pFeatureClass).Name + "检查出错！");
                    continue;
                }
            }//end for i
            return true;
        }

        /// <summary>
        /// iCurrent is passed by ref, so numbering continues across classes: if the first class has
        /// 40 features, the second class's first feature is reported as 41.
        /// </summary>
        private bool CheckFeatureClass(IFeatureClass featureClass, ProgressEventArgs progressArgs,ref int iCurrent, CheckClass checkClass)
        {
            try
            {

                IQueryFilter aQueryFilter = new QueryFilterClass();
                aQueryFilter.WhereClause = GetWhereClause(this, ((IDataset)featureClass).Name);
                // A recycling cursor reuses one feature object on each NextFeature call, so each
                // feature's values must be read during its own loop iteration.
                IFeatureCursor featureCursor = featureClass.Search(aQueryFilter, true);
                IFeature aFeature = featureCursor.NextFeature();
                while (aFeature != null)
                {
                    // CurrentValue takes the value before the increment and the message the value
                    // after, so the first feature reports 0 and "1/total".
                    progressArgs.CurrentValue = iCurrent++;
                    progressArgs.Message = string.Format("正在处理第{0}/{1}个数据。", iCurrent, progressArgs.Count);
                    InvokeProgress(progressArgs);

                    //检查
                    IGeometryBag errorPoints;
                    if (!CheckFeature(aFeature, out errorPoints))
                    {
                        // The BSM value starts as the OID. If the field exists but its text does
                        // not parse, TryParse sets bsmValue to 0.
                        int bsm = aFeature.Fields.FindField("BSM");
                        int bsmValue = aFeature.OID;
                        if (bsm >= 0)
                            Int32.TryParse(aFeature.get_Value(bsm).ToString(), out bsmValue);
                        string errorDesc = string.Format("{0}({1})图层标识码为{2}的要素存在自相交错误", TranslateLayerName(((IDataset)featureClass).Name), ((IDataset)featureClass).Name, bsmValue);
                        CheckError checkError = new CheckError();
                        checkError.Rule = this;
                        checkError.ErrorOldOID = aFeature.OID;
                        checkError.ErrorFeatureOID = aFeature.OID;
                        // When the field exists, ErrorFeatureBSM stores the raw field text, while
                        // the description uses the parsed integer.
                        checkError.ErrorFeatureBSM = bsm >= 0 ? aFeature.get_Value(bsm).ToString() : bsmValue.ToString();
                        checkError.ErrorDescription = string.Format(errorDesc, ((IDataset)featureClass).Name, aFeature.OID);
                        checkError.LayerName = ((IDataset)featureClass).Name;
                        checkError.RelatedLayerName = ((IDataset)featureClass).Name;
                        checkError.ErrorLocateInfo = GetLoacation(aFeature);
                        this.SetErrorExtentKeyValue(ref checkError, aFeature);
                        ProcessErrorLevel(checkClass, aFeature, ref checkError);//处理错误等级
                        results.Add(checkError);
                    }
                    //while 循环到下一个要素
                    aFeature = featureCursor.NextFeature();
                }
                // The COM cursor is released once the loop has read past the last feature.
                CommonUtil.ReleaseComObject(featureCursor);
                if (aFeature != null)
                {
                    CommonUtil.ReleaseComObject(aFeature);
                }
            }
            catch (Exception ex)
            {
                //数据操作错误
                LogHelper.Error.Append(ex);
                // An exception stops the scan of this class, but errors already added to results
                // stay there.
                return false;
            }
            return true;
        }

        /// <summary>
        /// For every pair of boundary segments (j, k), it wraps each segment in its own
        /// single-segment polyline and tests Crosses. The 0-dimension intersection points of each
        /// crossing pair are collected in errorPoints, and the method returns true only when none
        /// are found. With n segments this makes n×n tests, including each segment against itself
        /// and each pair in both orders, so one crossing adds its point twice.
        /// </summary>
        private bool CheckFeature(IFeature feature, out IGeometryBag errorPoints)
        {
            ISpatialReference pSpatialReference = feature.Shape.SpatialReference;
            errorPoints = new GeometryBag();
            

            // A polygon's Boundary is a polyline made of all its rings, so segments of different
            // rings, holes included, are also tested against each other.
            IPolyline pBoundary = ((ITopologicalOperator)feature.Shape).Boundary as IPolyline;
            ISegmentCollection pSemColl=pBoundary as ISegmentCollection;
            ISegment pSegment=null;
            ISegment pSegment2 = null;
            for (int j = 0; j < pSemColl.SegmentCount; j++)
            {
                pSegment = pSemColl.get_Segment(j);
                IPolyline pPolyline = new PolylineClass();
                object opt = Type.Missing;
                ((ISegmentCollection)pPolyline).AddSegment(pSegment, ref opt, ref opt);
                if (null!=pSpatialReference)
                    pPolyline.Project(pSpatialReference);

                for (int k = 0; k < pSemColl.SegmentCount; k++)
                {
                    pSegment2 = pSemColl.get_Segment(k);
                    IPolyline pPolyline2 = new PolylineClass();
                    ((ISegmentCollection)pPolyline2).AddSegment(pSegment2, ref opt, ref opt);
                    if (null != pSpatialReference)
                        pPolyline2.Project(pSpatialReference);
                    // Crosses is false for segments that only share an endpoint or that overlap
                    // collinearly, so neighbouring segments meeting at a vertex are not reported.
                    if (((IRelationalOperator)pPolyline).Crosses(pPolyline2))
                    {
                        IPointCollection pCol = ((ITopologicalOperator)pPolyline).Intersect(pPolyline2, esriGeometryDimension.esriGeometry0Dimension) as IPointCollection;
                        if (pCol!=null&&pCol.PointCount>0)
                        {
                            for (int l = 0; l < pCol.PointCount; l++)
                            {
                                IPoint pPoint = pCol.get_Point(l);
                                ((IGeometryCollection)errorPoints).AddGeometry(pPoint, ref opt, ref opt);
                            }
                        }
                    }
                }
            }
            return ((IGeometryCollection)errorPoints).GeometryCount > 0 ? false : true;
        }

        public override string GetHtmlContent()
        {
            // Returns an empty string when no dataset or no layer is configured.
            if (this._checkDataset == null || this._checkDataset.CheckClassList == null ||
               this._checkDataset.CheckClassList.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            DataTable dt = new DataTable();
            DataRow dr = null;

            #region 生成dataTable
            dt.Columns.Add("序号", Type.GetType("System.String"));
            dt.Columns.Add("图层名称", Type.GetType("System.String"));
            dt.Columns.Add("图层代码", Type.GetType("System.String"));
            dt.Columns.Add("图层类型", Type.GetType("System.String"));
            for (int i = 0; i < _checkDataset.CheckClassList.Count; i++)
            {
                dr = dt.NewRow();
                // Rows are numbered by position, and the type column is the fixed polygon label
                // for every row, whatever the class's FeatureLayerType.
                dr["序号"] = i + 1;
                dr["图层名称"] = _checkDataset.CheckClassList[i].AliasName;
                dr["图层代码"] = _checkDataset.CheckClassList[i].Name;
                dr["图层类型"] = "面状";
                dt.Rows.Add(dr);
            }
            #endregion
            sb.Append(DataTableToHtmlTable(dt));
            return sb.ToString();
        }
    }
}
