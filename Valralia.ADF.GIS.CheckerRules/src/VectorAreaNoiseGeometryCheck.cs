/*
 * Finds small polygons: features in the selected polygon layers whose area is below a threshold
 * derived from the task's map scale. CheckParaValid must run before Execute, because it sets the
 * threshold from the scale string and builds lstCheckClass from the polygon layers that can be
 * opened, logging the others. Execute first adds the feature counts of those layers to TotalCount.
 * It then runs CheckFeatureClass on each layer as read from the topology workspace, stopping at
 * the first layer that fails. CheckFeatureClass computes each polygon's area, either in projected
 * units or approximated from degrees, and adds a CheckError to results for each one below the
 * threshold.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using System.ComponentModel;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.GIS.CheckerCore.DataModel;
namespace Valralia.ADF.GIS.CheckerRules
{

    #region VectorAreaNoiseGeometryCheck 矢量面图层噪声检查

    [Serializable]
    public class VectorAreaNoiseGeometryCheck : SingleLayerTopologyRuleBase
    {
        /// <summary>
        /// Built only by CheckParaValid and excluded from serialization, so a deserialized rule
        /// holds null here until CheckParaValid runs again.
        /// </summary>
        [NonSerialized]
        protected List<CheckClass> lstCheckClass;

        public VectorAreaNoiseGeometryCheck()
        {
            name = "VectorAreaNoiseGeometryCheck";

            aliasName = "碎面检查";
            helpString = "检查指定面图层小于给定面积值的图形";
        }


        /// <summary>
        /// 面积值属性
        /// </summary>
        [DisplayName("1:10000面噪声检查面最小面积")]
        [Category("参数")]
        [Description("请设置面噪声检查面最小面积")]
        protected double NoiseValue1W
        {
            get { return noiseValue1W; }
            set { noiseValue1W = value; }
        }
        [Description("请设置面噪声检查面最小面积")]
        [Category("参数")]
        [DisplayName("1:50000面噪声检查面最小面积")]
        protected double NoiseValue5W
        {
            get { return noiseValue5W; }
            set { noiseValue5W = value; }
        }

        protected double noiseValue1W = 0.01;
        private double noiseValue5W = 0.01;
        /// <summary>
        /// Threshold compared with each polygon's area; it defaults to 0.01 and is replaced in
        /// InitNoiseValueEx (see the example there).
        /// </summary>
        protected double noiseValue = 0.01;
        protected string RegionCode
        {
            get
            {
                string regionCode = string.Empty;
                // Empty when the task name has fewer than 6 characters.
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Name.Length >= 6)
                {
                    regionCode = CommonUtil.Get_XJ_XZQDM_From_FloderName(ApplicationUtility.CurrentRuntime.CurrentTask.Name);
                }
                return regionCode;
            }
        }

        /// <summary>
        /// 检查参数是否有效
        /// </summary>
        public override bool CheckParaValid()
        {
            // The threshold is set before anything else; if the scale string is missing or causes
            // an exception, the previous value stays.
            InitNoiseValueEx();

            // Replaces any earlier log, so messages from a previous validation do not accumulate.
            logMessage = new StringBuilder();

            int nArea = 0;

            string nLine = string.Empty;
            IFeatureClass pFeatCls = null;

            lstCheckClass = new List<CheckClass>();
            foreach (CheckClass featClass in checkFD.CheckClassList)
            {
                // Non-polygon layers are not checked; their names are collected into one
                // comma-separated list for a single message.
                if (featClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    if (string.IsNullOrEmpty(nLine))
                        nLine = featClass.Name;
                    else
                        nLine += "," + featClass.Name;

                    continue;
                }
                nArea++;

                pFeatCls = featClass.GetSourceFeatureClass();
                // A polygon layer that cannot be opened still counts in nArea but is left out of
                // lstCheckClass, so validation can pass with an empty list, and Execute then
                // checks no layer.
                if (pFeatCls == null)
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + featClass.Name + "不存在或为空，将不会进行检查！");
                }
                else
                {
                    lstCheckClass.Add(featClass);
                }
            }

            // Validation fails only when no listed layer is a polygon layer.
            if (nArea == 0)
            {
                AddLogMessage("待检数据集中参加检查的图层：" + checkFD.ToString() + "均不是面图层，将不会进行检查！");
                return false;
            }

            // Non-polygon layers produce only a warning; validation still succeeds.
            if (nLine != "")
            {
                AddLogMessage("待检数据集中参加检查的图层：" + nLine + "不是面图层，将不会进行检查！");
            }

            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            IFeatureClass pFeatCls = null;
            string pWhereClause = string.Empty;
            IQueryFilter queryFilter = null;
            for (int i = 0; i < lstCheckClass.Count; i++)
            {
                // Layers are reopened from the topology workspace, so the counted and checked data
                // is that copy, not the source opened during validation.
                pFeatCls = lstCheckClass[i].GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);

                //获取用户设置的过滤条件
                pWhereClause = GetWhereClause(this, (pFeatCls as IDataset).Name);
                if (!string.IsNullOrEmpty(pWhereClause))
                {
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = pWhereClause;
                }
                else
                {
                    queryFilter = null;
                }

                // Each layer's count here uses the user filter alone (null counts all features);
                // the area condition that CheckFeatureClass adds is not part of this total.
                TotalCount += pFeatCls.FeatureCount(queryFilter);
            }
           
            for (int i = 0; i < lstCheckClass.Count; i++)
            {
                pFeatCls = lstCheckClass[i].GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                // The first layer whose check throws ends Execute with false, and the layers after
                // it are not checked.
                if (!CheckFeatureClass(pFeatCls, lstCheckClass[i].Name))
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Scans one layer and appends an error for each polygon below the threshold; it returns
        /// false only when an exception occurs, which is logged.
        /// </summary>
        private bool CheckFeatureClass(IFeatureClass featClass, string className)
        {
            try
            {
                int oldOID = 0;
                int nErrorCount = 0;
                int indexValueFld = -1;//面积字段的索引值

                #region 获取用户设置的过滤条件
                IQueryFilter queryFilter = null;
                // Builds the filter and returns the area field's index through the ref parameter;
                // -1 means the layer has no area field.
                string pWhereClause = getWhereClause(featClass, className, ref indexValueFld);

                if (!string.IsNullOrEmpty(pWhereClause))
                {
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = pWhereClause;
                }
                #endregion

                IFeature feature;
                ProgressEventArgs progArgs = new ProgressEventArgs();
              
                // Progress Count is the number of features the filter returns; with an area field,
                // that is only the pre-selected candidates.
                progArgs.Count = featClass.FeatureCount(queryFilter);
   
                IFeatureCursor pFeatureCursor = null;
                // With no area field (index -1) the cursor applies only the user filter, and the area
                // comes from the geometry.
                if (indexValueFld == -1)
                {
                    pFeatureCursor = featClass.Search(queryFilter, false);
                }
                else
                {
                    pFeatureCursor = featClass.Search(queryFilter, false);
                }

                feature = pFeatureCursor.NextFeature();
                int nCount = 0;
                string layerName = (featClass as IDataset).Name;
                while (feature != null)
                {
                    //   插入检查实现
                    IGeometry geo = feature.Shape;
                    // Features whose shape is not a polygon are skipped without an error.
                    if (!(geo is IPolygon))
                    {
                        feature = pFeatureCursor.NextFeature();
                        continue;
                    }

                     IPolygon poly = geo as IPolygon;
               
                    double area = (poly as IArea).Area;

                    double areaCm = double.NaN;
                    ISpatialReference poSPReference = geo.SpatialReference;
                    // For projected or unknown coordinate systems, the absolute area is taken as
                    // is, in squared coordinate units.
                    if (poSPReference is IProjectedCoordinateSystem || poSPReference is UnknownCoordinateSystem)
                    {
                        areaCm = Math.Abs(area);
                    }
                    else
                    {
                        // For geographic coordinates, the square root of the degree area is
                        // converted from decimal degrees to metres and then squared. For example,
                        // 1e-8 square degrees gives a side of 1e-4 degrees, about 11.1 m, so
                        // roughly 124 square metres.
                        double areaM = Math.Sqrt(area);
                        IUnitConverter pConer = new UnitConverterClass();
                        double areaKm = pConer.ConvertUnits(areaM, esriUnits.esriDecimalDegrees, esriUnits.esriMeters);
                        areaCm = Math.Abs(areaKm * areaKm);
                    }

                
                    // An error is raised when the area falls below the threshold by more than
                    // TopologyTolerance. With threshold 400 and area 350, the difference of 50
                    // triggers it whenever the tolerance is under 50.
                    double d1 = noiseValue - areaCm;
   
                    if (d1 > TopologyTolerance)
                    {
                        //添加错误
                        nCount++;
                        string currentValue;
                        if (indexValueFld == -1)
                        {
                            currentValue = (areaCm).ToString("f2");
                        }
                        else
                        {
                            currentValue = feature.get_Value(indexValueFld).ToString();
                        }

                        // The recorded OID comes from GetOldOID, so it may differ from
                        // feature.OID, which the OID-based description uses.
                        oldOID = GetOldOID(feature);

                        CheckError checkErr = new CheckError();

                        SetErrorBSMValue(feature, ref checkErr);

                        checkErr.Rule = this;
                        checkErr.ErrorFeatureOID = oldOID;
                        checkErr.ErrorOldOID = oldOID;
                        checkErr.Tag = feature;
                        checkErr.ExtendedAttribute = feature;
                        checkErr.LayerName = layerName;
                        checkErr.ErrorLocateInfo = GetLoacation(feature);
                        checkErr.ErrorDescription = string.Format("{0}({1})图层OID为{2}要素面积为{3}，小于标准碎面值{4}", this.TranslateLayerName(layerName), layerName, feature.OID
                            , areaCm.ToString("#0.00"), noiseValue.ToString("#0.00"));

                        // When the layer has a BSM field, the description is rebuilt with the BSM
                        // in place of the OID.
                        int indexBSM = feature.Fields.FindField("BSM");
                        if (indexBSM >= 0)
                        {
                            string bsm = feature.get_Value(indexBSM).ToString();
                            checkErr.ErrorDescription = string.Format("{0}({1})图层标识码(BSM)为{2}要素面积为{3}，小于标准碎面值{4}", this.TranslateLayerName(layerName), layerName, bsm
                                          , areaCm.ToString("#0.00"), noiseValue.ToString("#0.00"));
                        }
                   
                        SetErrorExtentKeyValue(ref checkErr, feature);
                        results.Add(checkErr);
                        
                        progArgs.CurrentValue = nErrorCount;
                        InvokeProgress(progArgs);
                        progArgs.CurrentValue = nCount;
                        SetErrorExtentKeyValue(ref checkErr, feature);

                        InvokeProgress(progArgs);
                    }
                    

                    feature = pFeatureCursor.NextFeature();
                }

                // The cursor is released after all features are read; if an exception occurs
                // first, the catch only logs it and returns false.
                if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatureCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureCursor);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

       

        private string getWhereClause(IFeatureClass featClass,string className,ref int indexValueFld)
        {
            // User filter from the current check item; it stays empty when no where clauses are
            // configured.
            string defFilter = "";
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                defFilter = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, className);
            }

            string pWhereClause = "";
            indexValueFld = -1;
            if(featClass.AreaField != null)
            {
                // Example: area field Shape_Area with threshold 400 gives "Shape_Area <400"; with
                // the user filter DLBM='011' the clause becomes "Shape_Area <400 and
                // (DLBM='011')". The parentheses keep an OR inside the user filter from escaping
                // the area condition.
                pWhereClause = featClass.AreaField.Name + " <" + noiseValue;
                indexValueFld = featClass.Fields.FindField(featClass.AreaField.Name);
            }
            // Without an area field, the user filter alone is returned; an empty result means no
            // filter at all.
            if (defFilter.Trim() != "")
            {
                if (string.IsNullOrEmpty(pWhereClause))
                    pWhereClause = defFilter;
                else
                    pWhereClause = pWhereClause + " and (" + defFilter + ")";
            }

            return pWhereClause;
        }

        /// <summary>
        /// Reads the ProjectConfig record for RegionCode from Tasks.mdb under the startup folder.
        /// It sets noiseValue to noiseValue1W or noiseValue5W depending on whether the scale text
        /// contains 1:10000 or 1:50000; if both appear, the 1:50000 value wins. The connection is
        /// closed in finally.
        /// </summary>
        private void InitNoiseValue()
        {
            IDBHelper db = new AccessDBHelper();
            db.DBPath = System.Windows.Forms.Application.StartupPath + "\\Template\\Tasks.mdb";
            db.DBPwd = "<DB_PASSWORD>";
            try
            {
                db.connect();

                ProjectConfig obj = ProjectConfig.SelectInfo(db, RegionCode);
                if (obj == null)
                {
                    AddLogMessage("没有配置空间参考。");
                    return;
                }
                if (obj.ProjectBLC.IndexOf("1:10000") >= 0)
                {
                    noiseValue = noiseValue1W;
                }
                if (obj.ProjectBLC.IndexOf("1:50000") >= 0)
                {
                    noiseValue = noiseValue5W;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                if (db.IsConnected())
                    db.DisConnect();
            }
        }

        /// <summary>
        /// 初始化碎面检查面积
        /// </summary>
        private void InitNoiseValueEx()
        {
            try
            {
                // Scale strings that are missing or shorter than 2 characters leave the threshold
                // unchanged (0.01 by default).
                if (string.IsNullOrEmpty(ApplicationUtility.CurrentRuntime.CurrentTask.ScaleStr) ||
                    ApplicationUtility.CurrentRuntime.CurrentTask.ScaleStr.Length < 2)
                    return;

                int nScale = 0;
                string scale = ApplicationUtility.CurrentRuntime.CurrentTask.ScaleStr;
                // Skips the first two characters, such as the "1:" of 1:10000. If the rest does
                // not parse, nScale stays 0 and the threshold becomes 0.
                int.TryParse(scale.Substring(2, scale.Length - 2), out nScale);

                // Squares 0.002 times the scale denominator: for 1:10000, 0.002×10000 is 20,
                // giving a threshold of 400.
                noiseValue = Math.Pow(0.002 * nScale, 2);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 获取检查结果
        /// </summary>
        public override string GetHtmlContent()
        {
            // Returns an empty string when there are no classes; otherwise every class in checkFD
            // is listed with the type fixed to 面状, including layers that CheckParaValid skipped.
            if (checkFD == null ||
                checkFD.CheckClassList == null ||
                checkFD.CheckClassList.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder strHtml = new StringBuilder();
            DataTable dt = new DataTable();
            DataRow dr = null;

            dt.Columns.Add("序号", Type.GetType("System.String"));
            dt.Columns.Add("图层名称", Type.GetType("System.String"));
            dt.Columns.Add("图层代码", Type.GetType("System.String"));
            dt.Columns.Add("图层类型", Type.GetType("System.String"));

            for (int i = 0; i < checkFD.CheckClassList.Count; i++)
            {
                dr = dt.NewRow();

                dr["序号"] = i + 1;

                dr["图层名称"] = checkFD.CheckClassList[i].AliasName;
                dr["图层代码"] = checkFD.CheckClassList[i].Name;
                dr["图层类型"] = "面状";
              
                dt.Rows.Add(dr);
            }

            strHtml.Append(DataTableToHtmlTable(dt));

            return strHtml.ToString();
        }
    }
    #endregion
}
