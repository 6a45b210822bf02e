/*
 * For each basic farmland protection patch, compares the patch's JBNTMJ area with the sum of
 * JBNTMJ over the protection parcels whose JBNTTBBH begins with the patch's BHPKBH. It reports
 * each patch where the difference reaches the tolerance. Execute copies both feature classes into
 * temp.mdb in the application startup folder, connects to that file through an Access helper and
 * does the matching in SQL. ClearTempMDB is called before the copy and after the comparison. For
 * each mismatch, GetFeatureByWhere finds the patch feature by BSM, and AddError records it with
 * the parcel layer as the related layer.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田图斑图层中基本农田面积与对应的基本农田保护片块中基本农田面积一致性检查
    /// </summary>
    [Serializable]
    public class LayersJbntmjAttrChecker : RuleBase
    {
        public LayersJbntmjAttrChecker()
            : base()
        {
            //默认赋值，名称，分类，别名，提示等等
            name = "LayersJbntmjAttrChecker";
            category = "空间属性数据标准符合性检查";
            aliasName = "基本农田面积一致性检查";
            helpString = "此规则用以检查基本农田保护图斑中基本农田面积是否和对应的基本农田保护片块中基本农田面积一致";
        }

        private const string CONST_BSM = "BSM";//图层标识码字段
        private const string CONST_BHPKBH = "BHPKBH";//保护片块编号字段
        private const string CONST_JBNTMJ = "JBNTMJ";//基本农田面积字段
        private const string CONST_JBNTTBBH = "JBNTTBBH";//基本农田图斑编号

        protected CheckClass _srcCheckLayer;    //待检基本农田片块数据集
        /// <summary>
        /// 待检片块图层
        /// </summary>
        [Category("参数"), Description("基本农田片块"), DisplayName("基本农田片块")]
        public CheckClass SrcCheckLayer
        {
            get { return _srcCheckLayer; }
            set { _srcCheckLayer = value; }
        }

        protected CheckClass _trgCheckLayer;    //待检基本农田图斑数据集
        /// <summary>
        /// 待检图斑图层
        /// </summary>
        [Category("参数"), Description("基本农田图斑"), DisplayName("基本农田图斑")]
        public CheckClass TrgCheckLayer
        {
            get { return _trgCheckLayer; }
            set { _trgCheckLayer = value; }
        }

        protected double _tolerence = 0.01;    //容差--相差面积阈值(平方米)
        /// <summary>
        /// 容差
        /// </summary>
        [Category("参数"), Description("容差"), DisplayName("容差")]
        public double Tolerence
        {
            get { return _tolerence; }
            set { _tolerence = value; }
        }

        /// <summary>
        /// 检查参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            //先调用基类的方法检查。
            if (!base.CheckParaValid())
                return false;
            // If either the patch layer or the parcel layer is unset, validation fails; the log
            // message presents this as skipping the check.
            if (_srcCheckLayer == null)
            {
                AddLogMessage("检查数据中不存在JBNTBHPK图层，将跳过此项检查");
                return false;//如果为空，跳过此项检查
            }
            if (_trgCheckLayer == null)
            {
                AddLogMessage("检查数据中不存在JBNTBHTB图层，将跳过此项检查");
                return false;//如果为空，跳过此项检查
            }
            return true;
        }

        public override bool Execute()
        {
            try
            {
                ClearTempMDB();
                // A layer can be set and still have no source feature class, so each one is
                // checked again here.
                IFeatureClass pSrcFeatureClass = _srcCheckLayer.GetSourceFeatureClass();//基本农田保护片块
                if (pSrcFeatureClass == null)
                {
                    AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _srcCheckLayer.Name));
                    return false;
                }
                IFeatureClass pTrgFeatureClass = _trgCheckLayer.GetSourceFeatureClass();//基本农田保护图斑
                if (pTrgFeatureClass == null)
                {
                    AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _trgCheckLayer.Name));
                    return false;
                }

                ProgressEventArgs args = new ProgressEventArgs();

                // These names must match the table names written into the SQL below.
                string trgTable = "JBNTBHTB_Temp";
                string srcTable = "JBNTBHPK_Temp";

                int k = 0;

                #region 2个矢量图层导入Access数据库直接进行Sql查询，以获取待检查信息
                string tempMDB = Application.StartupPath + "\\temp.mdb";
                IWorkspace accessWorkspace = WorkspaceUtil.OpenPGDB(tempMDB);

                GPHelper.GPFeatureClassToFeatureClass(pTrgFeatureClass, "", accessWorkspace, trgTable);
                GPHelper.GPFeatureClassToFeatureClass(pSrcFeatureClass, "", accessWorkspace, srcTable);

                //conn to database
                IDBHelper dbHelper = new AccessDBHelper();
                dbHelper.DBPath = tempMDB;
                dbHelper.connect();


                // The join treats the first 16 characters of JBNTTBBH as the patch number, so a
                // single parcel number shorter than 16 characters stops the check. The connection
                // is closed before false is returned.
                string sql = "Select count(0) from JBNTBHTB_Temp where len(JBNTTBBH)<16";
                object objCount = dbHelper.QueryScalar(sql);
                int count = 0;
                int.TryParse(objCount.ToString(), out count);
                if (count > 0)
                {
                    base.AddLogMessage("基本农田保护图斑(JBNTHBTB)的基本农田图斑编号(JBNTTBBH)字段取值不符合标准");
                    dbHelper.DisConnect();
                    return false;
                }

                // The left join keeps patches that have no matching parcels, for which SUM yields
                // NULL; grouping by BSM and JBNTMJ gives one row per patch when BSM values are
                // distinct.
                sql = @"Select a.BSM,a.JBNTMJ,sum(b.JBNTMJ) as TBMJ from JBNTBHPK_Temp as a left join JBNTBHTB_Temp as b on a.BHPKBH=left(b.JBNTTBBH,16) group by a.BSM,a.JBNTMJ";
                DataTable dt = dbHelper.DoQueryEx(sql);

                foreach (DataRow row in dt.Rows)
                {
                    decimal pkMJ = new decimal(0);
                    decimal tbMJ = new decimal(0);
                    string bsm;
                    // A value that cannot be parsed leaves the patch area at 0.
                    if (row[CONST_JBNTMJ] != null)//保护片块的JBNTMJ
                    {
                        decimal.TryParse(row[CONST_JBNTMJ].ToString(), out pkMJ);
                    }

                    // A NULL sum arrives as DBNull, which passes this check; its ToString is
                    // empty, TryParse fails and tbMJ stays 0. Example: a patch of area 50 with no
                    // parcels gives diff 50.
                    if (row["TBMJ"] != null)//保护图斑的JBNTMJ合计值
                    {
                        decimal.TryParse(row["TBMJ"].ToString(), out tbMJ);
                    }

                    decimal diff = Math.Abs(pkMJ - tbMJ);
                    // A difference equal to the tolerance is reported. Example with tolerance
                    // 0.01: 100.00 against 99.995 differs by 0.005 and passes; against 99.99 the
                    // difference of 0.01 is reported.
                    if (diff >= decimal.Parse(_tolerence.ToString()))
                    {
                        bsm = string.Format("基本农田保护片块(JBNTBHPK)中标识码(BSM)为{0}的要素基本农田面积(JBNTMJ)与该保护片块范围内基本农田保护图斑(JBNTBHTB)的基本农田面积(JBNTMJ)之和不一致,前者为{1}，后者为{2}，两者相差{3}", row[CONST_BSM].ToString(), pkMJ, tbMJ, diff);

                        //在基本农田片块图层添加检查出错的要素
                        IFeature pSrcFeature = GetFeatureByWhere(pSrcFeatureClass, row[CONST_BSM].ToString());
                        // The error is added even when no feature is found, in which case its OIDs
                        // are -1.
                        AddError(pSrcFeatureClass, pTrgFeatureClass, pSrcFeature, row[CONST_BSM].ToString(), bsm);
                       
                    }
                    // k counts every processed patch row, matched or not, and sets the progress
                    // value.
                    k++;
                    args.CurrentValue = k;
                    base.InvokeProgress(args);
                }

                
                //断开和access数据库的连接
                dbHelper.DisConnect();

                ClearTempMDB();
                #endregion
            }
            catch (Exception e)
            {
                // Any exception is logged as text and the method returns false.
                LogHelper.Error.Append(e.ToString());
                return false;
            }
            //成功运行RUN到这里

            return true;
        }

        /// <summary>
        /// 获取指定要素类中满足where条件的要素
        ///  where条件，对字符型，BSM = '335121ff04964a4cb0d4fd30c0bda';
        ///  where条件，对数值型，BSM =  335121ff04964a4cb0d4fd30c0bda;
        /// </summary>
        /// <param name="featureClass"></param>
        /// <returns></returns>
        private IFeature GetFeatureByWhere(IFeatureClass featureClass, string bsm)
        {
            try
            {
                string whereCaluse = string.Format("\"{0}\"={1}", CONST_BSM, bsm);

                IField Field = featureClass.Fields.get_Field(featureClass.FindField(CONST_BSM));
                // A string BSM is quoted, with embedded single quotes doubled; any other field
                // type takes the value as is. The field name is wrapped in double quotes. Example:
                // O'K gives "BSM"='O''K'.
                if (Field.Type == esriFieldType.esriFieldTypeString)
                {
                    whereCaluse = string.Format("\"{0}\"='{1}'", CONST_BSM, bsm == null ? bsm : bsm.Replace("'", "''"));
                }
                else
                {
                    whereCaluse = string.Format("\"{0}\"={1}", CONST_BSM, bsm);
                }

                IQueryFilter queryfilter = new QueryFilterClass();
                queryfilter.WhereClause = whereCaluse;


                IFeatureCursor cursor = featureClass.Search(queryfilter, false);
                // Only the first match is used; the result is null when nothing matches.
                IFeature copyFeature = cursor.NextFeature();
                ComReleaser.ReleaseCOMObject(cursor);
                return copyFeature;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                // On an exception null is returned, and AddError accepts a null feature.
                return null;
            }
        }

        private void AddError(IFeatureClass srcFeatureClass, IFeatureClass trgFeatureClass, IFeature srcFeature, string value_bsm, string errorMessage)
        {
            CheckError error = new CheckError();
            error.ErrorFeatureBSM = value_bsm;
            error.ErrorDescription = errorMessage;
            // A null feature gives -1 for both OIDs.
            error.ErrorFeatureOID = srcFeature == null ? -1 : srcFeature.OID;
            error.ErrorOldOID = srcFeature == null ? -1 : srcFeature.OID;
            error.LayerName = ((IDataset)srcFeatureClass).Name;
            //添加关联图层信息
            error.RelatedLayerName = ((IDataset)trgFeatureClass).Name;

            //在拓扑错误要素里写入要素范围和要素图形
            //先写入要素范围，再写入要素图形
            error.Rule = this;
            // The location, extent and shape steps all receive srcFeature, which may be null.
            error.ErrorLocateInfo = GetLoacation(srcFeature);
            SetErrorExtentKeyValue(ref error, srcFeature);//设置要素的范围
            //根据参数设定，设置要素的图形
            ProcessErrorLevel(_srcCheckLayer, srcFeature, ref error);
            results.Add(error);
        }
    }
}
