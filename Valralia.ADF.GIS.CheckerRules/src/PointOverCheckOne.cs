/*
 * Reports coincident points within each point layer of the dataset under check, as a topology
 * check rule. CheckParaValid rejects the configuration unless every check class is a point layer.
 * Execute then stores each class and its source feature class in fields and calls PointOverCheck
 * on the class's copy in the task's topology workspace. PointOverCheck runs the geoprocessing
 * Intersect tool twice to pair points lying within the topology tolerance. Each new, unfiltered
 * pair whose check-field values match becomes a CheckError in results. The temporary intersect
 * outputs and the topology dataset are deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;

using System.ComponentModel;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
	/// <summary>
	/// Serializable so the rule's settings, such as CheckFields, can be serialized; the run-time
	/// fields below are marked NonSerialized.
	/// </summary>
	[Serializable()]
	public class PointOverCheckOne : SingleLayerTopologyRuleBase
	{
		public PointOverCheckOne()
			: base()
		{
			this.Name = "PointOverCheckOne";
			this.AliasName = "点要素重叠检查";
			this.helpString = "单一图层中不存在点重叠。例如，界址点不存在重叠现象，若发生重叠则两点要素均为点重叠错误。";
		}

		// 检查字段
		[DisplayName("检查字段")]
		[Description("设置可判断点是否重复的字段")]
		[Category("基本设置")]
		public CheckFields CheckFields
		{
			get { return _checkFields; }
			set { _checkFields = value; }
		}

        /// <summary>
        /// Set by Execute for the class being processed and read by PointOverCheck, so
        /// PointOverCheck relies on Execute setting it first.
        /// </summary>
        private CheckClass _curCheckClass;
        /// <summary>
        /// Per-layer fields that must also be equal for two coincident points to count as an error;
        /// when null, every coincident pair is reported.
        /// </summary>
        protected CheckFields _checkFields;

		/// <summary>
		/// 过滤的数据
		/// </summary>
		[NonSerialized()]
		private List<int> _filterOids;
		/// <summary>
		/// Source feature class of the current check class, not its topology-workspace copy; field
		/// values for the comparison are read from it.
		/// </summary>
		[NonSerialized()]
		private IFeatureClass _curFeatureClass;
		/// <summary>
		/// Name of the class last intersected; DeleteTempLayer uses it to find that class's
		/// temporary outputs.
		/// </summary>
		[NonSerialized()]
		private string _curTopoClassName;

		/// <summary>
		/// 参数检查
		/// </summary>
		/// <returns></returns>
		public override bool CheckParaValid()
		{
			// Counts point layers and collects non-point layer names, e.g. "A,B", for the log
			// message.
			int pointCount = 0;
			string notPointClassNames = "";

			foreach (CheckClass checkClass in checkFD.CheckClassList)
			{
				if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
				{
					if (notPointClassNames == "")
					{
						notPointClassNames = checkClass.Name;
					}
					else
					{
						notPointClassNames += "," + checkClass.Name;
					}
				}
				else
				{
					pointCount++;
				}
			}

			// Fails when no layer is a point layer, and also when any single layer is not, so a
			// mixed dataset is rejected as a whole; base validation runs only after both tests
			// pass.
			if (pointCount == 0)
			{
				this.AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是点图层，将不会进行检查！");
				return false;
			}
			if (notPointClassNames != "")
			{
				this.AddLogMessage("待检数据集中参加拓扑的图层：" + notPointClassNames + "不是点图层，将不会进行检查！");
				return false;
			}

			if (!base.CheckParaValid()) { return false; }
			return true;
		}
		#region IRule 成员
		public override bool Execute()
		{
			try
			{
				// Base execution must succeed before any layer is processed.
				if (!base.Execute())
				{
					return false;
				}
				foreach (CheckClass checkClass in checkFD.CheckClassList)
				{
					_curCheckClass = checkClass;
					_curFeatureClass = checkClass.GetSourceFeatureClass();
					IFeatureClass proClass = checkClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
					// Layers whose topology-workspace copy is missing or is not a point class are
					// skipped without error.
					if (proClass != null && proClass.ShapeType == esriGeometryType.esriGeometryPoint)
					{
						PointOverCheck(proClass);
					}

				}
				// Deletion runs here so its failure is reported, and again in finally so it also
				// happens after an exception.
				if (!DeleteTopoDataset())
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error.Append(ex);
				return false;
			}
			finally
			{
				DeleteTopoDataset();
			}
			return true;
		}

		/// <summary>
		/// 检查逻辑
		/// </summary>
		/// <param name="featClass"></param>
		private void PointOverCheck(IFeatureClass featClass)
		{
			string featureClassName = (featClass as IDataset).Name;
			_curTopoClassName = featureClassName;
			IWorkspace pWS = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
			ESRI.ArcGIS.Geoprocessor.Geoprocessor GP = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
			GP.OverwriteOutput = true;
			// Unqualified input and output names resolve against the topology workspace.
			GP.SetEnvironmentValue("workspace", pWS.PathName);
			ESRI.ArcGIS.AnalysisTools.Intersect pInt = new ESRI.ArcGIS.AnalysisTools.Intersect();
			// Points within this tolerance of each other are treated as coincident by Intersect.
			pInt.cluster_tolerance = topologyTolerance;
			string inputClass = featureClassName;
			string interClass = featureClassName + "_1";
			pInt.in_features = inputClass;
			pInt.out_feature_class = "dataset\\" + interClass;
			// The first pass intersects the class with itself into <name>_1, keeping all
			// attributes and producing point output.
			pInt.join_attributes = "ALL";
			pInt.output_type = "INPUT";
			GP.Execute(pInt, null);
			string msg = "";
			bool hasError = false;
			// Any message containing "ERROR" in any letter case counts as failure, and the layer
			// is then not read.
			for (int i = 0; i < GP.MessageCount; i++)
			{
				msg = GP.GetMessage(i);
				if (msg.ToUpper().IndexOf("ERROR") >= 0)
				{
					hasError = true;
					break;
				}
			}
			if (!hasError)
			{
				// The second pass intersects the original class with the first output into
				// <name>_1_1, whose rows pair a point's FID with a second FID; the pairs are read
				// from that class.
				pInt.in_features = inputClass + ";" + interClass;
				pInt.out_feature_class = "dataset\\" + interClass + "_1";
				pInt.join_attributes = "ALL";
				pInt.output_type = "INPUT";
				pInt.cluster_tolerance = topologyTolerance;
				GP.Execute(pInt, null);
				hasError = false;
				for (int i = 0; i < GP.MessageCount; i++)
				{
					msg = GP.GetMessage(i);
					if (msg.ToUpper().IndexOf("ERROR") >= 0)
					{
						hasError = true;
						break;
					}
				}
			}
			if (!hasError)
			{
                //此处增加对点重叠错误结果的去重，采用无序不可重复的数据对象保证去重的功能
                ErrOIDMatchContainer matchContainer = new ErrOIDMatchContainer();
                // With reverse matches disallowed, and both Contains and ContainsRevertMatch
                // tested below, A–B and B–A count as the same pair.
                matchContainer.AllowRevertMatch = false;
                //获得过滤数据
                _filterOids = GetFilterFeatureOIDs(_curCheckClass);
				try
				{
					IFeatureClass pFcls = (pWS as IFeatureWorkspace).OpenFeatureClass(interClass + "_1");
					int firstFldIndex = pFcls.Fields.FindField("FID_" + inputClass);
					// The second FID field depends on the last character of the class name: for
					// "JZD1" the digit 1 gives suffix "2" and field FID_JZD12; for "JZD" the
					// suffix "_12" gives FID_JZD_12.
					string nextNum = inputClass.Substring(inputClass.Length - 1);
					string LastFldName = string.Empty;
					if (CheckerCore.ValueValidationUtility.IsInt32(nextNum))
					{
						LastFldName = Convert.ToString(Convert.ToInt32(nextNum) + 1);
					}
					else
						LastFldName = "_12";

					int secondFldIndex = pFcls.Fields.FindField("FID_" + inputClass + LastFldName);
					int BSMFldIndex = pFcls.Fields.FindField("BSM");
					IQueryFilter query = new QueryFilterClass();

					// Rows whose two FIDs are equal pair a point with itself and are excluded.
					query.WhereClause = "FID_" + inputClass + "<>" + "FID_" + inputClass + LastFldName;
					IFeatureCursor cursor = pFcls.Search(query, false);
					IFeature pFeature = cursor.NextFeature();
					while (pFeature != null)
					{
                        int fstOid = Convert.ToInt32(pFeature.get_Value(firstFldIndex));
                        int secondOid = Convert.ToInt32(pFeature.get_Value(secondFldIndex));
                        int fstBSM = Convert.ToInt32(pFeature.get_Value(BSMFldIndex));
                        // The partner's BSM is looked up from its own row in the same output, and
                        // is -1 when not found.
                        int secondBSM = GetOldSecondOID(inputClass, pFcls, secondOid);
                        //检测是否已经在结果集
                        if (matchContainer.Contains(fstBSM, secondBSM) || matchContainer.ContainsRevertMatch(fstBSM, secondBSM))
                        {
                            pFeature = cursor.NextFeature();
                            continue;
                        }
                       
                        // An empty filter list disables filtering; otherwise only pairs whose
                        // first BSM is in the list are kept.
                        if (_filterOids.Count>0 && !_filterOids.Contains(fstBSM))
						{
							pFeature = cursor.NextFeature();
							continue;
						}

                        //需要判断点要素字段是否一致
                        if (!CheckPointFldValEqual(_curFeatureClass, fstBSM, secondBSM))
                        {
                            pFeature = cursor.NextFeature();
                            continue;
                        }

                        CheckError pError = new CheckError();
                        // Both the error feature ID and the old ID hold the first point's BSM; the
                        // partner's BSM goes into RelatedFeatures.
                        pError.ErrorFeatureOID = fstBSM;
                        pError.ErrorOldOID = fstBSM;
                        //此处是用到了要素数据，需要通过SetErrorBSMValue进行传递赋值
                        this.SetErrorBSMValue(pFeature, ref pError);
                        pError.ErrorDescription = string.Format("{0}({1})图层内，标识码(BSM)为{2}的要素和标识码(BSM)为{3}的要素重叠", TranslateLayerName(featureClassName), featureClassName, fstBSM.ToString(), secondBSM.ToString());
                        pError.LayerName = featureClassName;
                        pError.Rule = this;
                        pError.RelatedFeatures = secondBSM.ToString();
                        pError.ErrorLocateInfo = GetLoacation(pFeature);
                        SetErrorExtentKeyValue(ref pError, fstBSM, _curFeatureClass);
                        ProcessErrorLevel(_curCheckClass, pFeature, ref pError);
                        results.Add(pError);
                        //记录结果到无序结果集中
                        matchContainer.Add(fstBSM, secondBSM);
                        pFeature = cursor.NextFeature();
					}
					// The cursor is released after the loop; pFeature is null here because the
					// loop ends on it.
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeature);
					
				}
				catch (Exception ex)
				{
					// Read errors are logged without rethrowing, so the cleanup below still runs
					// and the errors already found stay in results.
					LogHelper.Error.Append(ex);
				}
			}
			try
			{
				// Cleanup runs whether or not Intersect succeeded, in its own try so that a delete
				// failure is only logged.
				DeleteTempLayer();
			}
			catch (Exception ex)
			{
				LogHelper.Error.Append(ex);
			}
		}
		/// <summary>
		/// 删除临时要素类
		/// </summary>
		private void DeleteTempLayer()
		{
			//根据后缀将要素类删除
			IWorkspace pWs = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
			// Every feature class name in the topology workspace is compared with the two
			// temporary names.
			List<string> allFCNames = VectorDataOperator.GetFCsName(pWs);
			foreach (string layerName in allFCNames)
			{
				// Only the "_1" and "_1_1" intersect outputs of the current class are removed.
				if (_curTopoClassName != null && (string.Equals(layerName, _curTopoClassName + "_1", StringComparison.OrdinalIgnoreCase) || string.Equals(layerName, _curTopoClassName + "_1_1", StringComparison.OrdinalIgnoreCase)))
				{
					if (DataTransferManger.IsExistOfFeatureClass(pWs as IFeatureWorkspace, layerName))
					{
						if (!DataTransferManger.DeleteFeatureClass(pWs as IFeatureWorkspace, layerName))
						{
							this.AddLogMessage("删除临时要素类失败！");
						}
					}

				}
			}
		}
		/// <summary>
		/// 得到重合判断的第二个点对象的BSM值
		/// </summary>
		/// <param name="strLayer"></param>
		/// <param name="pFcls"></param>
		/// <param name="secId"></param>
		/// <returns></returns>
		private int GetOldSecondOID(string strLayer, IFeatureClass pFcls, int secId)
		{
			// Returns the BSM of the first row whose first FID equals secId; -1 when no row
			// matches or the class has no BSM field.
			int retOID = -1;
			IQueryFilter query = new QueryFilterClass();
			query.WhereClause = "FID_" + strLayer + "=" + secId;
			IFeatureCursor cursor = pFcls.Search(query, true);
			IFeature pFeature = cursor.NextFeature();
			while (pFeature != null)
			{
				int bsmIndex = pFeature.Fields.FindField("BSM");
				if (bsmIndex == -1)
					break;
				retOID = Convert.ToInt32(pFeature.get_Value(bsmIndex));
				break;
			
			}
			ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(cursor);
			ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeature);
			return retOID;
		}
		/// <summary>
		/// 判断：重合点是否出现在点位需要判断的字段中
		/// </summary>
		/// <param name="pFeatureClass"></param>
		/// <param name="firstId"></param>
		/// <param name="secondId"></param>
		/// <returns> true:判断点位字段相同</returns>
        private bool CheckPointFldValEqual(IFeatureClass pFeatureClass, int firstId, int secondId)
        {
            // Without a class or configured fields the points are treated as equal, so the pair is
            // reported.
            if (pFeatureClass == null || _checkFields == null)
            {
                return true;
            }
            try
            {
                IDataset pds = pFeatureClass as IDataset;

                // Only the fields configured for this layer's name are compared.
                List<string> pfields = GetLayerCheckFields(_checkFields, pds.Name);

                // Both features are fetched from the source class, with the passed values used as
                // object IDs.
                IFeature firstFeature = pFeatureClass.GetFeature(firstId);
                IFeature secFeature = pFeatureClass.GetFeature(secondId);
                foreach (string fldName in pfields)
                {
                    int findex = pFeatureClass.FindField(fldName);

                    string firVal = firstFeature.get_Value(findex).ToString();
                    string secVal = secFeature.get_Value(findex).ToString();
                    // Values are compared as trimmed strings, so " 12" and "12" match; the first
                    // field that differs makes the pair not an error.
                    if (firVal.Trim() != secVal.Trim())
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                // On any failure the pair is treated as equal and is therefore reported.
                return true;
            }
        }


		/// <summary>
		/// 得到过滤图层的OID集合
		/// </summary>
		private List<int> GetFilterFeatureOIDs(CheckClass checkClass)
		{
			List<int> oids = new List<int>();
			try
			{
				// The where clause configured for this rule and class name selects the features to
				// check; an empty clause returns an empty list, which disables filtering.
				string strFilter = GetWhereClause(this, checkClass.Name);
				if (!string.IsNullOrEmpty(strFilter))
				{
					IFeatureCursor fCursor = null;
					IQueryFilter queryFilter = new QueryFilterClass();
					queryFilter.WhereClause = strFilter;
					fCursor = checkClass.GetSourceFeatureClass().Search(queryFilter, true);
					IFeature pF = fCursor.NextFeature();
					while (pF != null)
					{
						oids.Add(pF.OID);
						pF = fCursor.NextFeature();
					}
					ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(fCursor);
				}
				else return oids;
			}
			catch (Exception ex)
			{
			}
			// After an exception, the OIDs gathered up to that point are returned.
			return oids;
		}
		#endregion

		public override string GetHtmlContent()
		{
			// Without check classes there is nothing to describe, so an empty string is returned.
			if (checkFD == null || checkFD.CheckClassList == null || checkFD.CheckClassList.Count == 0)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			System.Data.DataTable dtStandard = new System.Data.DataTable();
			System.Data.DataRow dr = null;
			dtStandard.Columns.Add("序号", System.Type.GetType("System.String"));
			dtStandard.Columns.Add("图层名称", System.Type.GetType("System.String"));
			dtStandard.Columns.Add("图层代码", System.Type.GetType("System.String"));
			dtStandard.Columns.Add("图层类型", System.Type.GetType("System.String"));
			for (int i = 0; i < checkFD.CheckClassList.Count; i++)
			{
				dr = dtStandard.NewRow();
				// Rows are numbered from 1, and every layer is listed as a point layer.
				dr["序号"] = (i + 1);
				dr["图层名称"] = checkFD.CheckClassList[i].AliasName;
				dr["图层代码"] = checkFD.CheckClassList[i].Name;
				dr["图层类型"] = "点状";
				dtStandard.Rows.Add(dr);
			}
			sb.Append(this.DataTableToHtmlTable(dtStandard));
			return sb.ToString();
		}
	}
	 
}
