/*
 * Checks that each vector layer in the configured dataset declares a projected coordinate system
 * consistent with its data. For projected references on one particular spheroid, Execute compares
 * the digit count of the data's x coordinates with the false easting. It then requires a
 * Gauss-Kruger projection and looks up a name;false-easting;central-meridian key in a template
 * file through CheckFalseEasting. Projected references on other spheroids pass without further
 * checks. Progress is reported once per opened layer, against the count of all configured layers.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.IocServices.Interface;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF;
using System.Windows.Forms;
using Valralia.ADF.GIS.Utility;
using System.IO;
using System.Data;
using System.Text;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// Adds one layer-level error, with OID -1, per layer whose projection fails. Layers with a
    /// null or "Unknown" reference produce an error only when HasCheckUnknown is true.
    /// </summary>
    [Serializable]
    public class VectorCoordinateSystemConsistency : VectorMathBaseRuleBase
    {
        /// <summary>
        /// 待检数学基础
        /// </summary>
        [NonSerialized]
        protected VectorSpatialReference layerMathBase;
        /// <summary>
        /// Defaults to false, so layers without a spatial reference are skipped unless the option
        /// is enabled.
        /// </summary>
        private bool _hasCheckUnknown = false;

        public VectorCoordinateSystemConsistency()
        {
            Name = "VectorCoordinateSystemConsistency";
            AliasName = "矢量空间参考检查";
            HelpString = "检查坐标系统是否符合要求";
        }

        /// <summary>
        /// 待检数学基础
        /// </summary>
        [System.ComponentModel.Description("图层的空间参考")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("空间参考")]
        protected VectorSpatialReference LayerMathBase
        {
            get { return layerMathBase; }
            set { layerMathBase = value; }
        }

        /// <summary>
        /// 是否检查未知坐标系统
        /// </summary>
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.DisplayName("空间参考未知是否检查")]
        [System.ComponentModel.Description("空间参考未知是否检查,True参与检查False不参与检查")]
        public bool HasCheckUnknown
        {
            get { return _hasCheckUnknown; }
            set { _hasCheckUnknown = value; }
        }

        /// <summary>
        ///当前的区划编码
        /// </summary>
        protected string RegionCode
        {
            // Derives the code from the current task name only when that name has at least six
            // characters; shorter names give an empty string.
            get
            {
                string regionCode = string.Empty;
                if (ApplicationUtility.CurrentRuntime.CurrentTask.Name.Length >= 6)
                {
                    regionCode = CommonUtil.Get_XJ_XZQDM_From_FloderName(ApplicationUtility.CurrentRuntime.CurrentTask.Name);
                }
                return regionCode;
            }
        }
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Results are reset at the start so a rerun does not keep errors from an earlier run. Any
        /// exception ends the run with false after logging a message about the spatial reference;
        /// errors already added remain in results.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                if (results == null)
                {
                    results = new List<CheckError>();
                }
                else
                {
                    results.Clear();
                }

                #region 预加入统计数量
                //用于临时保存为要素类的图层
                int allCount = checkFCs.CheckClassList.Count;
                int currentCount = 0;
                // The count includes every configured layer, including those that fail to open in
                // the next step.
                ProgressEventArgs progressArgs = new ProgressEventArgs();
                progressArgs.Count = allCount;
                this.TotalCount = allCount;
                #endregion

                #region 从检查集合中提取矢量图层的集合
                List<CheckClass> checkClassList = new List<CheckClass>();
                IFeatureClass tmpFeatCalss;
                foreach (CheckClass checkClass in checkFCs.CheckClassList)
                {
                    // Only layers whose feature class opens from the original data are checked. If
                    // none open, the rule returns false with no errors.
                    tmpFeatCalss = checkClass.GetSrcFeatureClassFromOriginalData();
                    if (tmpFeatCalss != null)
                    {
                        checkClassList.Add(checkClass);
                    }
                }
                if (checkClassList.Count == 0)
                {
                    return false;
                }
                #endregion

                foreach (CheckClass checkClass in checkClassList)
                {

                    #region 检查执行前的预处理
                    currentCount++;
                    string errorInfo = string.Empty;
                    tmpFeatCalss = checkClass.GetSrcFeatureClassFromOriginalData();
                    #endregion

                    #region 判断空间参考是否相同
                    IGeoDataset geoData = (IGeoDataset)tmpFeatCalss;
                    ISpatialReference sf = geoData.SpatialReference;
                    // The comparison ignores case, so "UNKNOWN" and "unknown" both count as an
                    // undefined reference.
                    if (sf != null && sf.Name.ToUpper() != "Unknown".ToUpper())
                    {
                        // A geographic or other non-projected reference fails this cast and is
                        // reported as having no projection.
                        IProjectedCoordinateSystem pcsf = sf as IProjectedCoordinateSystem;
                        if (pcsf != null)
                        {
                            IProjection projection = pcsf.Projection;

                            #region 经纬度范围检查与3度带
                            //有些地市的数据不严格要求是3度带，3度带和6度带不试用数据范围来判定
                            IGeographicCoordinateSystem geograhpy = pcsf.GeographicCoordinateSystem;
                            // Both axes are truncated to integers before comparing, so any
                            // fractional part of the spheroid definition does not affect the
                            // match.
                            int semiMajoraxis = (int)geograhpy.Datum.Spheroid.SemiMajorAxis;
                            int semiMinorAxis = (int)geograhpy.Datum.Spheroid.SemiMinorAxis;
                            // Only references on this spheroid get the range and projection
                            // checks. A projected reference on any other spheroid produces no
                            // error.
                            if ((semiMajoraxis == 6378140 && semiMinorAxis == 6356755))
                            {
                                //检查坐标范围                                      
                                double falseEasting = pcsf.FalseEasting;
                                // The feature class is opened again from the original data for the
                                // range test.
                                IFeatureClass rangeFeatClass = checkClass.GetSrcFeatureClassFromOriginalData();
                                // A range mismatch is reported on its own and skips the
                                // projection-name and meridian tests.
                                if (!CheckRangeRight(rangeFeatClass, falseEasting))
                                {
                                    errorInfo = string.Format("{0}({1})图层空间投影参考信息与图层实际数据不一致", checkClass.AliasName, checkClass.Name);
                                }
                                else if (projection.Name.ToUpper().Contains("GAUSS") || projection.Name.ToUpper().Contains("KRUGER"))
                                {
                                    //检查中央经线
                                    string centra = "";
                                    string spatialName = "";
                                    try
                                    {
                                        string wksSpatial = SpatialReferenceUtil.GetSpatialReferenceWkt(sf);
                                        // Cuts the WKT from "Central_Meridian" onward, then takes
                                        // the text between the first comma and the first "]". For
                                        // example, PARAMETER["Central_Meridian",117.0] yields
                                        // "117.0". With false easting 39500000 and name N, the key
                                        // becomes "N;39500000;117".
                                        string central2 = wksSpatial.Substring(wksSpatial.IndexOf("Central_Meridian"), wksSpatial.Length - wksSpatial.IndexOf("Central_Meridian") - 1);
                                        int indexStart = central2.IndexOf(",");
                                        int indexEnd = central2.IndexOf("]");
                                        centra = central2.Substring(indexStart + 1, indexEnd - indexStart - 1);
                                        // Both numbers pass through ToString and int.Parse. A
                                        // value with a fraction, such as a meridian of 117.5,
                                        // throws here and leaves spatialName empty.
                                        spatialName = pcsf.Name + ";" + int.Parse(falseEasting.ToString()).ToString() + ";" +
                                                      int.Parse(double.Parse(centra).ToString());
                                    }
                                    catch
                                    {
                                    }

                                    //从mlgb中读取空间参考的wks字符串，必须为空间参考名称完全相同，并且既不能是3度带编码也不能是6度带编码
                                    if (string.IsNullOrEmpty(centra) || !CheckFalseEasting(spatialName))
                                    {
                                        // Reached when the meridian could not be read or the key
                                        // is not a line of the template file.
                                        errorInfo = string.Format("{0}({1})投影信息定义错误，空间参考名称或中央经度取值错误", checkClass.AliasName, checkClass.Name);
                                    }
                                }
                                else
                                {
                                    // A projection name containing neither GAUSS nor KRUGER is
                                    // reported with its actual name, or with "空" when the name is
                                    // blank.
                                    errorInfo = string.Format("{0}({1})图层应该是高斯投影，实际是{2}", checkClass.AliasName, checkClass.Name, string.IsNullOrEmpty(projection.Name) ? "空" : projection.Name);
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            errorInfo = string.Format("图层{0}({1})投影信息为空", checkClass.AliasName, checkClass.Name);
                        }
                    }
                    else if (HasCheckUnknown)
                    {
                        errorInfo = string.Format("图层{0}({1})投影信息为空", checkClass.AliasName, checkClass.Name);
                    }
                    #endregion

                    #region 空间参考不同，认定为一个错误
                    // At most one error is recorded per layer, and Tag holds the layer's feature
                    // class.
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        CheckError checkError = new CheckError();
                        checkError.Rule = this;
                        checkError.Tag = tmpFeatCalss;
                        checkError.LayerName = checkClass.Name;
                        checkError.ErrorOldOID = -1;
                        checkError.ErrorFeatureOID = -1;
                        checkError.ErrorDescription = errorInfo;
                        //处理错误等级
                        ProcessErrorLevel(enumFeatureLevel.Important);
                        results.Add(checkError);
                    }
                    #endregion

                    //提交进度
                    progressArgs.CurrentValue = currentCount;
                    progressArgs.Message = "正在检查" + checkClass.Name;
                    base.InvokeProgress(progressArgs);
                }

                return true;
            }
            catch (Exception)
            {
                AddLogMessage("未设置空间参考，导致检查失败");
                return false;
            }
        }
        /// <summary>
        /// 获得Html版本的检查实现
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            // The HTML report lists every configured layer through the base helper.
            return GetCheckListLayerHtmlTable(CheckFCs.CheckClassList);
        }
        /// <summary>
        /// 实际坐标范围验证
        /// </summary>
        /// <param name="pFeatClass"></param>
        /// <param name="falseEasting"></param>
        /// <returns></returns>
        private bool CheckRangeRight(IFeatureClass pFeatClass, double falseEasting)
        {
            // Compares the digit count of the truncated XMin of the first feature's extent with
            // that of the false easting. For example, false easting 39500000 has 8 digits; XMin
            // 39512345.6 truncates to 39512345, also 8 digits, and passes, while XMin 512345.6
            // gives 6 digits and fails. An empty class passes, and any exception fails the test.
            try
            {
                int Count = pFeatClass.FeatureCount(null);
                if (Count == 0)
                {
                    return true;
                }
                // Only the first feature is read; its extent stands for the whole layer.
                IFeatureCursor pCursor = pFeatClass.Search(null, false);
                IFeature pFeat = pCursor.NextFeature();
                if (pFeat.Extent == null)
                {
                    return false;
                }
                int XMin = (int)pFeat.Extent.XMin;
                int FalseEasting = (int)falseEasting;
                if (XMin.ToString().Length != FalseEasting.ToString().Length)//当取整之后的数量不同的情况下，则认为范围检查不合格
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        ///  //检查当前的范围是否属于6度带或者三度带
        /// </summary>
        /// <param name="strSpatial"></param>
        /// <returns></returns>
        private bool CheckFalseEasting(string strSpatial)
        {
            // Returns true only when some line of the template file under the startup folder
            // equals the key exactly, with case and spaces significant. A missing file, no match
            // or a read error all give false.
            try
            {
                //XX;X;XX.XXXX
                string strMlgb = Application.StartupPath + "\\Template\\spatialRef.mlgb";
                if (!File.Exists(strMlgb))
                {
                    return false;
                }
                // The file is read as UTF-8, so reference names in it are compared after that
                // decoding.
                using (StreamReader sr = new StreamReader(strMlgb, Encoding.UTF8))
                {
                    string tmp = "";
                    while ((tmp = sr.ReadLine()) != null)
                    {
                        if (tmp.Equals(strSpatial))
                        {
                            sr.Close();
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return false;
        }
    }
}
