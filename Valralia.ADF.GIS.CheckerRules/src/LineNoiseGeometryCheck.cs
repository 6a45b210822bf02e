/*
 * Flags polylines shorter than a minimum length that depends on the map scale. CheckParaValid
 * chooses the threshold from the task's scale and builds lstCheckClass from the line layers whose
 * source feature class can be opened. Execute runs CheckFeatureClass on each of those layers,
 * taken from the topology workspace, and then adds up the layers' filtered feature counts into
 * TotalCount. CheckFeatureClass puts the length test into the query when the class has a length
 * field, tests the geometry length again, and adds one CheckError per short line. CheckParaValid
 * must run before Execute, since lstCheckClass and noiseValue are set there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using System.ComponentModel;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.GIS.CheckerCore.DataModel;
using System.Windows.Forms;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 线噪声检测
    /// </summary>
    [Serializable]
    public class LineNoiseGeometryCheck : SingleLayerTopologyRuleBase
    {
        #region 参数

        /// <summary>
        /// Not serialized: the list is rebuilt by every CheckParaValid call and is null before the
        /// first call.
        /// </summary>
        [NonSerialized]
        protected List<CheckClass> lstCheckClass;

        /// <summary>
        /// “1:10000线噪声检查线最小长度”参数，用来输入1:10000线噪声检查线最小长度。
        /// </summary>
        protected double noiseValue1W = 0.01;
        /// <summary>
        /// “1:10000线噪声检查线最小长度”参数，用来输入1:10000线噪声检查线最小长度。
        /// </summary>
        [CategoryAttribute("参数"), DescriptionAttribute("请设置线噪声检查线最小长度"),
        DisplayNameAttribute("1:10000线噪声检查线最小长度")]
        public double NoiseValue1W
        {
            // This is copied into noiseValue when the task scale is 1:10000.
            get { return noiseValue1W; }
            set { noiseValue1W = value; }
        }

        /// <summary>
        /// “1:50000线噪声检查线最小长度”参数，用来输入1:50000线噪声检查线最小长度。
        /// </summary>
        protected double noiseValue5W = 0.01;
        /// <summary>
        /// “1:50000线噪声检查线最小长度”参数，用来输入1:50000线噪声检查线最小长度。
        /// </summary>
        [CategoryAttribute("参数"), DescriptionAttribute("请设置线噪声检查线最小长度"),
        DisplayNameAttribute("1:50000线噪声检查线最小长度")]
        public double NoiseValue5W
        {
            // This is copied into noiseValue when the task scale is 1:50000.
            get { return noiseValue5W; }
            set { noiseValue5W = value; }
        }

        /// <summary>
        /// The threshold actually used in the query and the comparisons; it keeps its current
        /// value, 0.01 at first, when the scale matches neither case.
        /// </summary>
        protected double noiseValue = 0.01;

        #endregion

        /// <summary>
        /// 此规则的构造函数，会初始化规则的名称和归类
        /// </summary>
        public LineNoiseGeometryCheck()
        {
            // Rule identity and the help text shown to users.
            this.name = "LineNoiseGeometryCheck";
            this.aliasName = "碎线检查";
            this.helpString = "检查指定线图层小于给定长度值的图形";
        }

        /// <summary>
        /// 获取当前任务中的区县代码
        /// </summary>
        protected string RegionCode
        {
            // Task names shorter than 6 characters give an empty code; longer names are passed to
            // CommonUtil to derive it. InitNoiseValue uses it as the lookup key.
            get
            {
                string xzqdm = string.Empty;
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Name.Length >= 6)
                {
                    xzqdm = CommonUtil.Get_XJ_XZQDM_From_FloderName(ApplicationUtility.CurrentRuntime.CurrentTask.Name);
                }
                return xzqdm;
            }
        }

        /// <summary>
        /// 检查参数有效性
        /// </summary>
        /// <returns>bool</returns>
        public override bool CheckParaValid()
        {
            // The threshold is chosen before base validation, so it is set even when validation
            // fails afterwards.
            InitNoiseValueEx();
            if (!base.CheckParaValid())
            {
                return false;
            }

            int featureLayerCount = 0;
            string noneLineLayerName = string.Empty;
            IFeatureClass featureClass = null;
            lstCheckClass = new List<CheckClass>();
            // Non-line layers are gathered into a comma-joined list, so A followed by B gives
            // "A,B". Every line layer is counted, but only those whose source class opens are
            // added to lstCheckClass.
            foreach (CheckClass tempCheckClass in checkFD.CheckClassList)
            {
                if (tempCheckClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (string.IsNullOrEmpty(noneLineLayerName))
                    {
                        noneLineLayerName = tempCheckClass.Name;
                    }
                    else
                    {
                        noneLineLayerName = noneLineLayerName + "," + tempCheckClass.Name;
                    }
                    continue;
                }
                else
                {
                    featureLayerCount++;
                    featureClass = tempCheckClass.GetSourceFeatureClass();
                    if (featureClass != null)
                    {
                        lstCheckClass.Add(tempCheckClass);
                    }
                }
            }

            // The check returns false only when there is no line layer at all; non-line layers
            // produce just a log message.
            if (featureLayerCount == 0)
            {
                this.AddLogMessage("待检数据集中参加检查的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }
            if (noneLineLayerName != "")
            {
                this.AddLogMessage("待检数据集中参加检查的图层：" + noneLineLayerName + "不是线图层，将不会进行检查！");
            }
            return true;
        }

        /// <summary>
        /// 规则执行方法
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            IFeatureClass featureClass = null;
            int totalcount = 0;
            //循环选中的图层进行检查
            for (int i = 0; i < lstCheckClass.Count; i++)
            {
                // The class checked here comes from the task's topology workspace, not from the
                // source class opened during validation.
                featureClass = lstCheckClass[i].GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                //逐图层进行检查
                if (!CheckFeatureClass(featureClass, lstCheckClass[i].Name))
                {
                    // A failing layer stops the loop, so later layers are not checked and
                    // TotalCount is not set.
                    return false;
                }

                //记录本图层要素记录数
                IQueryFilter filter = null;
                // TotalCount counts every feature that matches the rule's own where clause, not
                // only the short ones.
                string whereClause = GetWhereClause(this, (featureClass as IDataset).Name);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    filter = new QueryFilterClass();
                    filter.WhereClause = whereClause;
                }
                totalcount += featureClass.FeatureCount(filter);
            }
            this.TotalCount = totalcount;
            return true;
        }

        /// <summary>
        /// 检查单个图层
        /// </summary>
        /// <param name="featClass"></param>
        /// <returns></returns>
        private bool CheckFeatureClass(IFeatureClass featClass, string className)
        {
            try
            {
                int totalCount = 0;
                int parsedCount = 0;
                int indexValueFld = -1;
                IQueryFilter filter = null;
                // getWhereClause also reports, through indexValueFld, whether the class has a
                // length field that can supply the value shown in messages.
                string whereClause = getWhereClause(featClass, className, ref indexValueFld);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    filter = new QueryFilterClass();
                    filter.WhereClause = whereClause;
                }
                // With a length field this count is already limited to short features, so it
                // matches what the progress reports expect.
                totalCount = featClass.FeatureCount(filter);

                ProgressEventArgs progressEventArg = new ProgressEventArgs();
                progressEventArg.Count = totalCount;
                //逐条取出要素进行长度检查
                IFeatureCursor featureCursor = null;
                // With no length field the cursor applies only the rule's where clause. Length
                // then comes only from the geometry.
                if (indexValueFld == -1)
                {
                    featureCursor = featClass.Search(filter, false);
                }
                else
                {
                    featureCursor = featClass.Search(filter, false);
                }
                IFeature feature = featureCursor.NextFeature();
                // An empty result means there is nothing to report for this layer.
                if (feature == null)
                {
                    return true;
                }
                //要素对应原标准要素
                int tempOldOID = feature.Fields.FindField("OldOID");
                // If the feature has an OldOID field, its value is reported as the error's feature
                // id; otherwise the current OID is used.
                int oldOID = -1;
                string checkClassName = ((IDataset)featClass).Name;
                CheckError error;
                string Value = "";
                IGeometry pGeometry;
                double tolerence;
                int indexBSM;
                string BHPKBH;
                while (feature != null)
                {
                    // The geometry length is tested again for every feature, so classes without a
                    // length field still work. Shapes that are not polylines are skipped without
                    // an error.
                    pGeometry = feature.Shape;
                    if (pGeometry is IPolyline)
                    {
                        tolerence = ((IPolyline)pGeometry).Length;
                        // The comparison is strictly less-than: with noiseValue 0.01, a length of
                        // 0.004 is flagged and a length of 0.01 is not.
                        if (tolerence < noiseValue)
                        {
                            parsedCount++;
                            if (indexValueFld == -1)
                            {
                                // Without a length field, the message shows the geometry length to
                                // two decimals, so 0.004 appears as "0.00"; with a length field it
                                // shows the stored field value.
                                Value = tolerence.ToString("f2");
                            }
                            else
                            {
                                Value = feature.get_Value(indexValueFld).ToString();
                            }
                            if (tempOldOID > -1)
                            {
                                oldOID = Convert.ToInt32(feature.get_Value(tempOldOID));
                            }
                            else
                            {
                                oldOID = feature.OID;
                            }

                            error = new CheckError();
                            error.Rule = this;
                            error.ErrorFeatureOID = oldOID;
                            error.ErrorOldOID = oldOID;
                            // The live feature is kept on the error; the non-recycling cursor
                            // gives each error its own feature object.
                            error.Tag = feature;
                            error.ExtendedAttribute = feature;
                            error.LayerName = checkClassName;
                            error.ErrorDescription = String.Format("图层[{0}]的图形{1}长度为{2},小于噪声检查设定值[{3}米]",
                                featClass.AliasName, oldOID, Value, noiseValue);

                            // When a BSM field exists, the description is replaced by one that
                            // names the BSM value and the unformatted geometry length. The BHPKBH
                            // variable holds that BSM value.
                            indexBSM = feature.Fields.FindField("BSM");
                            if (indexBSM >= 0)
                            {
                                BHPKBH = feature.get_Value(indexBSM).ToString();
                                error.ErrorDescription = String.Format("{0}({1})图层标识码(BSM)为{2}要素长度为{3}，小于设置的碎线值{4}", this.TranslateLayerName(checkClassName),checkClassName,
                                    BHPKBH, tolerence, noiseValue);
                                this.SetErrorBSMValue(feature, ref error);
                            }
                            //错误追加进结果集
                            results.Add(error);
                            error.ErrorLocateInfo = this.GetLoacation(feature);
                            this.SetErrorExtentKeyValue(ref error, feature);

                            // Progress is reported only for flagged features, so CurrentValue
                            // counts short lines against the filtered total.
                            progressEventArg.CurrentValue = parsedCount;
                            //通知外界进度更新
                            this.InvokeProgress(progressEventArg);
                        }
                    }

                    //获取下一个图形进行检查
                    feature = featureCursor.NextFeature();
                }

                ComReleaser.ReleaseCOMObject(featureCursor);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取线要素过滤条件
        /// </summary>
        /// <param name="featClass"></param>
        /// <param name="className"></param>
        /// <param name="indexValueFld"></param>
        /// <returns></returns>
        private string getWhereClause(IFeatureClass featClass, string className, ref int indexValueFld)
        {
            // This combines the length test and the rule clause. Example: a length field
            // SHAPE_Length with a clause Y gives "SHAPE_Length <0.01 and (Y)".
            string whereClause = GetWhereClause(this, className);
            string shapeValueWhereClause = "";
            indexValueFld = -1;
            if (featClass.LengthField != null)
            {
                // Example: length field SHAPE_Length, noiseValue 0.01, and a rule clause X give
                // "SHAPE_Length <0.01 and (X)". With no length field, only X is returned.
                shapeValueWhereClause = featClass.LengthField.Name + " <" + noiseValue;
                // The index points at the stored length so that messages can show it; it stays -1
                // when the class has no length field.
                indexValueFld = featClass.Fields.FindField(featClass.LengthField.Name);
            }

            if (whereClause.Trim() != "")
            {
                if (shapeValueWhereClause == "")
                {
                    shapeValueWhereClause = whereClause;
                }
                else
                {
                    shapeValueWhereClause = shapeValueWhereClause + " and (" + whereClause + ")";
                }
            }

            return shapeValueWhereClause;
        }

        /// <summary>
        /// 跟据当前任务中的区县代码获取碎线长度下限
        /// 备注：此方法从数据库中读取相应的设计参数并进行初始化
        /// </summary>
        private void InitNoiseValue()
        {
            // Reads the project configuration for RegionCode from Tasks.mdb and selects the
            // threshold from the ProjectBLC text. If that text contains both scales, the 1:50000
            // value wins, because it is checked second. Missing configuration or a failed read
            // leaves noiseValue unchanged.
            IDBHelper dbHelper = new AccessDBHelper();
            dbHelper.DBPath = Application.StartupPath + "\\Template\\Tasks.mdb";
            //设置数据库连接密码
            dbHelper.DBPwd = "<db-password>";
            try
            {
                dbHelper.connect();
                ProjectConfig projectConfig = ProjectConfig.SelectInfo(dbHelper, this.RegionCode);
                if (projectConfig == null)
                {
                    this.AddLogMessage("没有配置空间参考。");
                    return;
                }
                if (projectConfig.ProjectBLC.IndexOf("1:10000") >= 0)
                {
                    noiseValue = noiseValue1W;
                }

                if (projectConfig.ProjectBLC.IndexOf("1:50000") >= 0)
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
                //关闭数据库连接
                if (dbHelper.IsConnected())
                {
                    // The connection is closed in finally, so it is closed whether the lookup
                    // succeeds, returns early or throws.
                    dbHelper.DisConnect();
                }
            }
        }

        /// <summary>
        /// 根据当前任务的比例尺设置碎线长度下限
        /// </summary>
        private void InitNoiseValueEx()
        {
            try
            {
                // A scale that matches neither case leaves noiseValue at its previous value. Any
                // exception, such as a missing current task, is logged and also leaves the value
                // unchanged.
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Scale == Valralia.ADF.GIS.Utility.enumMapScale.Scale1W)
                {
                    noiseValue = noiseValue1W;
                }

                if (ApplicationUtility.CurrentRuntime.CurrentTask.Scale == Valralia.ADF.GIS.Utility.enumMapScale.Scale5W)
                {
                    noiseValue = noiseValue5W;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Builds an HTML table of every check class, numbered from 1, with the type column always
        /// set to the line label. It returns an empty string when there are no classes.
        /// </summary>
        public override string GetHtmlContent()
        {
            if(checkFD==null ||checkFD.CheckClassList==null || checkFD.CheckClassList.Count==0)
            {
                return string.Empty;
            }
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            System.Data.DataTable dt = new System.Data.DataTable();
            System.Data.DataRow dr = null;
            dt.Columns.Add("序号", System.Type.GetType("System.String"));
            dt.Columns.Add("图层名称", System.Type.GetType("System.String"));            
            dt.Columns.Add("图层代码", System.Type.GetType("System.String"));            
            dt.Columns.Add("图层类型", System.Type.GetType("System.String"));
            for (int i = 0; i < checkFD.CheckClassList.Count; i++)
            {
                dr = dt.NewRow();
                dr["序号"] = i + 1;
                dr["图层名称"] = checkFD.CheckClassList[i].AliasName;
                dr["图层代码"] = checkFD.CheckClassList[i].Name;
                dr["图层类型"] = "线状";
                dt.Rows.Add(dr);
            }
            html.Append(DataTableToHtmlTable(dt));
            return html.ToString();
        }
    }
}
