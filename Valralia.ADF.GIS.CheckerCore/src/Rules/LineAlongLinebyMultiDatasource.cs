/*
 * Checks that each line in a source layer runs along some line in an external reference layer
 * within a buffer tolerance, and that matched pairs agree on chosen attributes. Execute validates
 * parameters and counts source features under the configured clause into TotalCount. It then
 * passes each feature to HasLineGeometryErr. That method does a buffer-intersect search in the
 * reference class, then a containment test for each candidate, and calls CompareTwoFeatureAttr on
 * the first candidate that contains the line. Cursors and the external workspace are released in
 * finally when the run ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.General;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    //线要沿着指定要素分布规则
    [Serializable]
    public class LineAlongLinebyMultiDatasource : RuleBase
    {
        [NonSerialized]
        private IFeatureClass _tarlineFeatureClass;
        [NonSerialized]
        private IFeatureClass _srcFeatureClass;
        private CheckClass _soureCheckClass;
        private CheckForeignDataSouce _foreignDataSouce;
        /// <summary>
        /// Serves as the buffer distance for both the source and the target shapes, in the units of
        /// their coordinate system.
        /// </summary>
        private double _bufferDist;

        private CheckFields _checkSrcLineFields;
        private string _lineField;

        public LineAlongLinebyMultiDatasource()
        {
            category = "图形检查规则";
            name = "PointInLinebyMultiDatasource";
            aliasName = "多数据源参照检查";
            helpString = "线必须沿着线分布，支持参照图层为外部数据源";
        }

        //线系统参与检查图层类别
        [DisplayName("源线图层")]
        [Category("参数")]
        [Description("待检查的线图层")]
        public CheckClass SoureCheckClass
        {
            get { return _soureCheckClass; }
            set { _soureCheckClass = value; }
        }

        [Description("参照检查的外部线图层")]
        [DisplayName("参照线图层")]
        [Category("参数")]
        public CheckForeignDataSouce ForeignDataSouce
        {
            get { return _foreignDataSouce; }
            set { _foreignDataSouce = value; }
        }

        [DisplayName("容差")]
        [Category("参数")]
        [Description("允许的容差")]
        public double BufferDist
        {
            get { return _bufferDist; }
            set { _bufferDist = value; }
        }

        //线要匹配要素属性检查
        [DisplayName("源线图层比较字段")]
        [Category("参数")]
        [Description("参与属性比较的字段")]
        public CheckFields CheckSrcLineFields
        {
            get { return _checkSrcLineFields; }
            set { _checkSrcLineFields = value; }
        }

        [DisplayName("目标线图层比较字段")]
        [Category("参数")]
        [Description("参与属性比较的字段,多个字段之间必须用分号(;)隔开")]
        public string LineField
        {
            // Names pair by position with CheckSrcLineFields, and full-width semicolons are
            // accepted as separators.
            get { return _lineField; }
            set { _lineField = value; }
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (_soureCheckClass == null)
            {
                AddLogMessage("源线图层不能为空");
                return false;
            }

            if (_soureCheckClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                AddLogMessage("源线图层不是线图层,无法参与检查");
                return false;
            }

            if (_foreignDataSouce == null)
            {
                AddLogMessage("参照外部线图层不能为空");
                return false;
            }
            _srcFeatureClass = _soureCheckClass.GetSourceFeatureClass();
            _tarlineFeatureClass = _foreignDataSouce.GetSouceFeatureClass();

            if (_tarlineFeatureClass==null)
            {
                AddLogMessage("参照外部线图层无法打开，请检查该图层是否有效");
                return false;
            }

            if (_tarlineFeatureClass.ShapeType != esriGeometryType.esriGeometryPolyline)
            {
                AddLogMessage("参照外部线图层不是线图层，无法检查");
                return false;
            }

            IGeoDataset srcDataSet = _srcFeatureClass as IGeoDataset;
            IGeoDataset tarDataSet = _tarlineFeatureClass as IGeoDataset;
            // Only the spatial reference names are compared, so two references with the same name
            // are accepted without checking their parameters.
            if (!srcDataSet.SpatialReference.Name.Equals(tarDataSet.SpatialReference.Name))
            {
                AddLogMessage("源图层与参照图层空间参考不一样，无法检查");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            // The two feature classes are NonSerialized and opened in CheckParaValid, so calling
            // it here opens them before each run.
            if (!CheckParaValid()) return false;

            IFeatureCursor checkCursor = null;
            IFeatureCursor srcLineCursor = null;
            try
            {
                IQueryFilter checkFilter = new QueryFilterClass();
                checkFilter.WhereClause = GetWhereClause(this, _soureCheckClass.Name);
                int count = _srcFeatureClass.FeatureCount(checkFilter);
                TotalCount = count;

                int iIndex = 0;
                // With no features in scope the method returns false before opening a cursor;
                // finally still releases the external workspace.
                if (count <= 0) return false;

                ProgressEventArgs err = new ProgressEventArgs();
                err.Count = count;

                // The recycling cursor reuses one feature object. Only the OID is copied into the
                // error, so nothing holds the object past the next NextFeature call.
                checkCursor = _srcFeatureClass.Search(checkFilter, true);

                IFeature feat = checkCursor.NextFeature();
                while (feat != null)
                {
                    string errDesc = string.Empty;
                    if (HasLineGeometryErr(feat, _tarlineFeatureClass, ref errDesc))
                    {
                        CheckError error = new CheckError();
                        error.ErrorFeatureOID = feat.OID;
                        error.ErrorOldOID = feat.OID;
                        error.ErrorDescription = errDesc;
                        error.LayerName = _soureCheckClass.Name;
                        error.Rule = this;
                        this.results.Add(error);
                    }

                    ++iIndex;

                    feat = checkCursor.NextFeature();

                    err.CurrentValue = iIndex;
                }
            }
            catch (Exception exp)
            {
                // An exception stops the scan; errors found so far stay in results and the method
                // still returns true.
                LogHelper.Error.Append(exp);
            }
            finally
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(srcLineCursor);
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(checkCursor);
                _foreignDataSouce.ReleaseWorkspace();
            }

            return true;
        }


        /// <summary>
        /// 检查源图层要素是否满足要求
        /// </summary>
        /// <param name="srcFeat"></param>
        /// <param name="tarFc"></param>
        /// <param name="errDesc"></param>
        /// <returns></returns>
        private bool HasLineGeometryErr(IFeature srcFeat,IFeatureClass tarFc, ref string errDesc)
        {
            IFeatureCursor tarCursor = null;
            //先假定有错误
            bool bErr = true;
            // Starting at true means a source line with no containing candidate, or an exception
            // before any match, is reported as an error.
            try
            {
                //下面的算法，第一阶段先进行范围查询
                IGeometry oldGeo = srcFeat.Shape;
                //先对指定几何对象进行缓冲
                ITopologicalOperator2 TopoOp = oldGeo as ITopologicalOperator2;
                // Stage one: buffering the source line and searching for reference lines that
                // intersect the buffer narrows the candidates through the spatial index.
                IGeometry tempBuffer = TopoOp.Buffer(_bufferDist);
                //设立搜索参数
                ISpatialFilter search = new SpatialFilterClass();
                search.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                search.Geometry = tempBuffer;
                search.GeometryField = tarFc.ShapeFieldName;

                tarCursor = tarFc.Search(search, true);
                IFeature tarFeat = tarCursor.NextFeature();
                while (tarFeat != null)
                {
                    //满足搜索条件后继续判断，是否该线上的顶点能否落在原始线的容限范围内，进行第二阶段筛选
                    ITopologicalOperator topop = tarFeat.Shape as ITopologicalOperator;
                    // Stage two: the whole source line must lie within the candidate's buffer; a
                    // line that only touches or crosses the buffer is not a match.
                    IGeometry geo = topop.Buffer(_bufferDist);
                    //线1在线2的容差范围内空间关系判断
                    IRelationalOperator rel = (IRelationalOperator)srcFeat.Shape;
                    //源线在目标图层的buffer内部,确认错误不存在
                    if (rel.Within(geo))
                    {
                        // Example: with tolerance 2, a source line offset 1.5 from a reference
                        // line of equal extent lies within that line's buffer and matches. A
                        // source line that runs 3 past the reference line's end does not match.
                        bErr = false;

                        //同时源线和目标线在容差范围内,进一步比较源线和目标线的属性,判断是否有错误
                        if (!CompareTwoFeatureAttr(srcFeat,tarFeat))
                        {
                            errDesc = string.Format("图层{0}的要素：{1}线在容差范围[{2}]内，但是属性不匹配。", _soureCheckClass.Name, srcFeat.OID, _bufferDist);
                            bErr = true;
                        }
                        // The first containing candidate decides the result, even if its
                        // attributes differ and a later candidate would match both shape and
                        // attributes.
                        return bErr; 
                    }
                        
                    tarFeat = tarCursor.NextFeature();
                }
                if (bErr)
                {
                    // Reached only when no candidate contained the source line.
                    errDesc = string.Format("图层{0}的要素：{1}找不到匹配要素", _soureCheckClass.Name, srcFeat.OID);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the current bErr is returned. If the failure comes
                // before any match, the feature is reported as an error with an empty description.
                LogHelper.Error.Append(ex);
            }
            finally
            {
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(tarCursor);
            }

            return bErr;
            
        }

        /// <summary>
        /// 检查线属性
        /// </summary>
        /// <param name="orgFeature"></param>
        /// <param name="targetFeature"></param>
        /// <returns></returns>
        private bool CompareTwoFeatureAttr(IFeature orgFeature, IFeature targetFeature)
        {
            string strLineField = _lineField;
            // Example: "NAME；CODE;" becomes "NAME;CODE" and splits into NAME and CODE.
            strLineField = strLineField.Replace('；', ';');
            strLineField = strLineField.TrimEnd(new char[] { ';' });

            string[] arCkLineField;
            arCkLineField = strLineField.Split(new char[] { ';' });

            int num;
            List<string> orgCkFieldNames = GetLayerCheckFields(_checkSrcLineFields, _soureCheckClass.Name);
            // Only as many pairs as the shorter list holds are compared. With source fields A, B,
            // C and target names NAME, CODE, A is compared with NAME, B with CODE, and C is
            // ignored.
            num = orgCkFieldNames.Count < arCkLineField.Length ? orgCkFieldNames.Count : arCkLineField.Length;

            int orgIndex, tarIndex;
            orgIndex = -1;
            tarIndex = -1;
            for (int i = 0; i < num; i++)
            {
                orgIndex = orgFeature.Fields.FindField(orgCkFieldNames[i]);
                tarIndex = targetFeature.Fields.FindField(arCkLineField[i]);
                // A field missing on either side is skipped rather than failing the match. Values
                // are compared as trimmed strings, so " 5" and "5" agree, and a DBNull and an
                // empty string both render as empty text and count as equal.
                if (orgIndex != -1 && tarIndex != -1 && !(orgFeature.get_Value(orgIndex).ToString().Trim() == targetFeature.get_Value(tarIndex).ToString().Trim()))
                {
                    return false;
                }
            }

            // Returns true when no compared pair differs, so an empty source field list lets every
            // contained line pass the attribute test.
            return true;
        }
    }
}
