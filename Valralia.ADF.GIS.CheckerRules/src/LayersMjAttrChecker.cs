/*
 * Compares area figures between a basic-farmland polygon layer and its responsibility table, and
 * reports each block whose figures differ by more than the tolerance. Execute checks that both
 * sources have the needed fields, copies them into temp.mdb in the application folder, and runs
 * Access SQL against the copies through an IDBHelper connection. It first rejects duplicate BHPKBH
 * values in the polygon copy. It then compares each polygon's JBNTMJ and GDMJ with the summed
 * ZJBNTMJ and ZGDMJ of its table rows, and lists table BHPKBH values that have no polygon. Each
 * finding becomes a CheckError in results, located on the polygon found again by BSM.
 * CheckParaValid must run first, because it fills in the default attribute table.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田保护片块（JBNTBHPK）和基本农田保护片块责任扩展表（JBNTBHPKZR）间面积一致性检查。
    /// 基本农田保护片块（JBNTBHPK）与基本农田保护片块责任表（JBNTBHPKZR）间面积一致性检查：分片块类别按基本农田保护片块编号相连，基本农田保护片块（JBNTBHPK）中基本农田面积
    /// （JBNTMJ）是否等于（基本农田保护片块责任表JBNTBHPKZR）中组基本农田面积（ZJBNTMJ）（两者差值≤0.01）；基本农田保护片块（JBNTBHPK）中耕地面积（GDMJ）是否等于（基本农田
    /// 保护片块责任表JBNTBHPKZR）中组耕地面积（ZGDMJ）（两者差值≤0.01）。
    /// </summary>
    [Serializable]
    public class LayersMjAttrChecker : RuleBase
    {
        #region 常量定义
        /// <summary>
        /// These field names are used both to check the schema and to build the SQL, so each one
        /// must exist in the copied tables under the same name.
        /// </summary>
        private const string CONST_JBNTMJ = "JBNTMJ";
        private const string CONST_GDMJ = "GDMJ";
        private const string CONST_ZJBNTMJ = "ZJBNTMJ";
        private const string CONST_ZGDMJ = "ZGDMJ";
        /// <summary>
        /// BHPKBH is the join key between the polygon copy and the table copy, and it is also the
        /// key for the uniqueness check.
        /// </summary>
        private const string CONST_BHPKBH = "BHPKBH";
        /// <summary>
        /// BSM is carried through the GROUP BY so that each reported row can be traced back to its
        /// polygon by GetFeatureByWhere.
        /// </summary>
        private const string CONST_BSM = "BSM";        
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public LayersMjAttrChecker()
        {
            // Rule identity and the help text shown to users; base-class members that this
            // constructor only assigns.
            name = "LayersMjAttrChecker";
            category = "空间属性数据标准符合性检查";
            aliasName = "面积一致性检查";
            helpString = "此规则用以检查： JBNTBHPKZR中基本农田面积是否和与对应基本农田保护片（块）的基本农田面积一致；JBNTBHPKZR中组耕地面积是否和与对应基本农田保护片（块）的基本农田面积一致";
        }

        #region 参数
        /// <summary>
        /// “面图层”参数，用来输入需要检查的面矢量图层。
        /// </summary>
        private CheckClass _PolygonLayer;
        /// <summary>
        /// “面图层”参数，用来输入需要检查的面矢量图层。
        /// </summary>
        [DescriptionAttribute("面图层"), CategoryAttribute("参数"), DisplayNameAttribute("面图层")]
        public CheckClass PolygonLayer
        {
            get { return _PolygonLayer; }
            set { _PolygonLayer = value; }
        }

        /// <summary>
        /// “属性图层”参数，用来输入需要检查的属性图层。
        /// </summary>
        private CheckTable _AttributeTable;
        /// <summary>
        /// “属性图层”参数，用来输入需要检查的属性表。
        /// </summary>
        [DescriptionAttribute("属性表"), CategoryAttribute("参数"), DisplayNameAttribute("属性表")]
        private CheckTable AttributeTable
        {
            get { return _AttributeTable; }
            set { _AttributeTable = value; }
        }

        /// <summary>
        /// “容差”参数，用以输入检查容差值。
        /// </summary>
        protected double _tolerence = 0.01;

        /// <summary>
        /// “容差”参数，用以输入检查容差值。
        /// </summary>
        [CategoryAttribute("参数"),
        DisplayNameAttribute("容差"), DescriptionAttribute("容差")]
        public double Tolerence
        {
            // The tolerance is formatted straight into both HAVING clauses, and the test there is
            // strictly greater-than. For example, JBNTMJ 50 against row sums of 20 + 29.5 = 49.5
            // differs by 0.5, which is more than 0.01, so that block is reported.
            get { return _tolerence; }
            set { _tolerence = value; }
        }
        #endregion

        /// <summary>
        /// 检查参数的有效性
        /// </summary>
        /// <returns>bool</returns>
        public override bool CheckParaValid()
        {
            // Base validation runs first; if it fails, none of the defaults below are applied.
            if (!base.CheckParaValid())
            {
                return false;
            }

            //如果属性图层参数为空，则去查找同名属性层
            if (_AttributeTable == null)
            {
                //任务点包含属性层
                _AttributeTable = new CheckTable();
                // When no table has been set, the default points at the JBNTBHPKZR table in the
                // workspace of the current check object's DLG data source. This needs a current
                // runtime task to be present.
                _AttributeTable.Workspace = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                _AttributeTable.Name = "JBNTBHPKZR";
            }

            // The polygon layer has no default, so if it is missing the rule is skipped with a log
            // message instead of failing.
            if (_PolygonLayer == null)
            {
                this.AddLogMessage("检查数据中不存在基本农田保护片块图层，将跳过此项检查");
                return false;
            }

            //判断图层是否存在
            if (this._AttributeTable == null)
            {
                this.AddLogMessage("检查数据中不存在扩展表基本农田保护片块责任表，将跳过此项检查");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查方法
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            try
            {
                // ClearTempMDB runs at the start, on the duplicate-key exit and on the normal
                // exit, around the fixed-name temp tables used below.
                ClearTempMDB();
                base.Execute();

                //获得面图层
                IFeatureClass pPolygonFeatureClass = _PolygonLayer.GetSourceFeatureClass();
                if (pPolygonFeatureClass == null)
                {
                    this.AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _PolygonLayer.Name));
                    return false;
                }
                // Each missing field ends the check with a log message and false; no CheckError is
                // produced for a schema problem.
                if (pPolygonFeatureClass.Fields.FindField(CONST_BHPKBH) < 0)
                {
                    this.AddLogMessage(string.Format("图层{0}不存在字段{1},将跳过此项检查", _PolygonLayer.Name, CONST_BHPKBH));
                    return false;
                }
                if (pPolygonFeatureClass.Fields.FindField(CONST_JBNTMJ) < 0)
                {
                    this.AddLogMessage(string.Format("图层{0}不存在字段{1},将跳过此项检查", _PolygonLayer.Name, CONST_JBNTMJ));
                    return false;
                }
                if (pPolygonFeatureClass.Fields.FindField(CONST_GDMJ) < 0)
                {
                    this.AddLogMessage(string.Format("图层{0}不存在字段{1},将跳过此项检查", _PolygonLayer.Name, CONST_GDMJ));
                    return false;
                }

                //获得属性表
                ITable pTableClass = _AttributeTable.GetSourceTableClass();
                // The table is validated the same way as the layer: it must exist and must contain
                // BHPKBH, ZJBNTMJ and ZGDMJ.
                if (pTableClass == null)
                {
                    this.AddLogMessage("扩展表基本农田保护片块责任表不存在");
                    return false;
                }
                if (pTableClass.Fields.FindField(CONST_BHPKBH) < 0)
                {
                    this.AddLogMessage(string.Format("扩展表基本农田保护片块责任表{0}不存在字段{1},将跳过此项检查", _AttributeTable.Name, CONST_BHPKBH));
                    return false;
                }
                if (pTableClass.Fields.FindField(CONST_ZJBNTMJ) < 0)
                {
                    this.AddLogMessage(string.Format("扩展表基本农田保护片块责任表{0}不存在字段{1},将跳过此项检查", _AttributeTable.Name, CONST_ZJBNTMJ));
                    return false;
                }
                if (pTableClass.Fields.FindField(CONST_ZGDMJ) < 0)
                {
                    this.AddLogMessage(string.Format("扩展表基本农田保护片块责任表{0}不存在字段{1},将跳过此项检查", _AttributeTable.Name, CONST_ZGDMJ));
                    return false;
                }

                #region 检查主表和属性表中的面积是否一致

                //将图层和属性表导入临时库
                const string Table1Name = "JBNTBHPK_Temp";
                // These fixed names are the only names the SQL below refers to, so the copies must
                // be created under exactly these names.
                const string Table2Name = "JBHTBHKPZR_Temp";
                // One temp.mdb path serves both as the personal geodatabase that receives the
                // copies and as the Access database that the SQL queries.
                string path = Application.StartupPath + "\\temp.mdb";
                IWorkspace pWorkspace = WorkspaceUtil.OpenPGDB(path);

                // The layer and the table are copied into the temp workspace so that both can be
                // joined with a single Access query.
                GPHelper.GPFeatureClassToFeatureClass(pPolygonFeatureClass, "", pWorkspace, Table1Name);
                GPHelper.GPTableToTable(pTableClass, "", pWorkspace, Table2Name);

                IDBHelper dbHelper = new AccessDBHelper();
                dbHelper.DBPath = path;
                dbHelper.connect();

                //保护片块编号必须唯一
                string sql = "Select " + CONST_BHPKBH + " from " + Table1Name + " group by " + CONST_BHPKBH + " having count(0)>1";
                // The sums below group by BSM and BHPKBH, so two polygons sharing a BHPKBH would
                // each be compared against the full table sum. Any duplicate therefore ends the
                // whole rule with a single log message. Several polygons with a null BHPKBH also
                // form one group and trigger this exit.
                DataTable resultTable = dbHelper.DoQueryEx(sql);
                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                    dbHelper.DisConnect();
                    ClearTempMDB();
                    this.AddLogMessage("基本农田保护片块（JBNTBHPK）图层字段保护片块编号（BHPKBH）取值不符合标准");
                    return false;
                }

                //基本农田面积与组基本农田面积之和比较
                sql = string.Format("Select a.{0},a.{1},a.{2},sum(iif(isnull(b.{3}),0,b.{3})) as {3} from {4} as a left join {5} as b on a.{1}=b.{1} group by a.{0},a.{1},a.{2} having ABS(a.{2}-sum(iif(isnull(b.{3}),0,b.{3})))>{6}",
                    CONST_BSM, CONST_BHPKBH, CONST_JBNTMJ, CONST_ZJBNTMJ, Table1Name, Table2Name, _tolerence);
                // The left join keeps polygons that have no table rows, and iif(isnull(...),0,...)
                // turns their sum into 0. A polygon with JBNTMJ 50 and no rows thus shows a
                // difference of 50. A polygon with a null JBNTMJ makes ABS(...) null, so it is
                // never reported.
                resultTable = dbHelper.DoQueryEx(sql);
                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    DataRow row = resultTable.Rows[i];
                    // Both values come back as text and are parsed as decimals, so the difference
                    // in the message is exact decimal arithmetic on the displayed values.
                    decimal groupArea = decimal.Parse(row[CONST_ZJBNTMJ].ToString());
                    decimal blockArea = decimal.Parse(row[CONST_JBNTMJ].ToString());
                    string description = string.Format("基本农田保护片(块)属性(保护责任)扩展表中，保护片块编号(BHPKBH)为{0}片块组基本农田面积(ZJBNTMJ)为{1}，对应的基本农田保护片块中基本农田面积(JBNTMJ)为{2}，二者相差{3}，不一致。",
                        row[CONST_BHPKBH].ToString(), groupArea, blockArea, Math.Abs(groupArea - blockArea));

                    // The polygon may not be found again, in which case the error keeps its BSM
                    // and description but has no OID, location, extent or error level.
                    IFeature pFeature = GetFeatureByWhere(pPolygonFeatureClass, row[CONST_BSM].ToString());
                    CheckError error = new CheckError();
                    error.ErrorFeatureBSM = row[CONST_BSM].ToString();
                    error.ErrorDescription = description;
                    if (pFeature != null)
                    {
                        error.ErrorFeatureOID = pFeature.OID;
                        error.ErrorOldOID = pFeature.OID;
                    }
                    // Both the layer name and the related layer name are set to the polygon class,
                    // even though the table supplied half of the comparison.
                    error.LayerName = ((IDataset)pPolygonFeatureClass).Name;
                    error.RelatedLayerName = ((IDataset)pPolygonFeatureClass).Name;
                    error.Rule = this;
                    if (pFeature != null)
                    {
                        error.ErrorLocateInfo = this.GetLoacation(pFeature);
                        this.SetErrorExtentKeyValue(ref error, pFeature);
                        this.ProcessErrorLevel(this._PolygonLayer, pFeature, ref error);
                    }
                    results.Add(error);
                }

                //耕地面积与组耕地面积之和比较
                sql = string.Format("Select a.{0},a.{1},a.{2},sum(iif(isnull(b.{3}),0,b.{3})) as {3} from {4} as a left join {5} as b on a.{1}=b.{1} group by a.{0},a.{1},a.{2} having ABS(a.{2}-sum(iif(isnull(b.{3}),0,b.{3})))>{6}",
                    CONST_BSM, CONST_BHPKBH, CONST_GDMJ, CONST_ZGDMJ, Table1Name, Table2Name, _tolerence);
                // This repeats the previous step with GDMJ against the summed ZGDMJ, under the
                // same join, null handling and tolerance.
                resultTable = dbHelper.DoQueryEx(sql);
                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    DataRow row = resultTable.Rows[i];
                    decimal groupArea = decimal.Parse(row[CONST_ZGDMJ].ToString());
                    decimal blockArea = decimal.Parse(row[CONST_GDMJ].ToString());
                    string description = string.Format("基本农田保护片(块)属性(保护责任)扩展表中，保护片块编号(BHPKBH)为{0}片块组耕地面积(ZGDMJ)为{1}，对应的基本农田保护片块中耕地面积(GDMJ)为{2}，二者相差{3}，不一致。",
                        row[CONST_BHPKBH].ToString(), groupArea, blockArea, Math.Abs(groupArea - blockArea));

                    IFeature pFeature = GetFeatureByWhere(pPolygonFeatureClass, row[CONST_BSM].ToString());
                    CheckError error = new CheckError();
                    error.ErrorFeatureBSM = row[CONST_BSM].ToString();
                    error.ErrorDescription = description;
                    if (pFeature != null)
                    {
                        error.ErrorFeatureOID = pFeature.OID;
                        error.ErrorOldOID = pFeature.OID;
                    }
                    error.LayerName = ((IDataset)pPolygonFeatureClass).Name;
                    error.RelatedLayerName = ((IDataset)pPolygonFeatureClass).Name;
                    error.Rule = this;
                    if (pFeature != null)
                    {
                        error.ErrorLocateInfo = this.GetLoacation(pFeature);
                        this.SetErrorExtentKeyValue(ref error, pFeature);
                        this.ProcessErrorLevel(this._PolygonLayer, pFeature, ref error);
                    }
                    results.Add(error);
                }

                #endregion

                #region 检查属性表中的多余
                // Table rows whose BHPKBH matches no polygon are listed once per distinct value.
                // The subquery leaves out null polygon keys, because a null inside NOT IN would
                // make the test unknown for every row.
                sql = string.Format("select distinct b.{0} as {0} from {1} b where b.{0} not in (select a.{0} from {2} a where a.{0} is not null) ", CONST_BHPKBH, Table2Name, Table1Name);
                resultTable = dbHelper.DoQueryEx(sql);
                for (int i = 0; i < resultTable.Rows.Count; i++)
                {
                    string description = string.Format("基本农田保护片块责任扩展表(JBNTBHPKZR)中的保护片块编号(BHPKBH){0}在基本农田保护片块(JBNTBHPK)中不存在", resultTable.Rows[i][CONST_BHPKBH] is DBNull ? "" : resultTable.Rows[i][CONST_BHPKBH].ToString());
                    // These errors carry only a description and layer names; there is no feature
                    // to attach an OID or location to.
                    CheckError error = new CheckError();
                    error.ErrorDescription = description;
                    error.LayerName = ((IDataset)pPolygonFeatureClass).Name;
                    error.RelatedLayerName = ((IDataset)pPolygonFeatureClass).Name;
                    error.Rule = this;
                    results.Add(error);
                }
                #endregion

                // The COM objects are released and the temp database is disconnected and cleared
                // only on this success path.
                ComReleaser.ReleaseCOMObject(pPolygonFeatureClass);
                ComReleaser.ReleaseCOMObject(pTableClass);
                dbHelper.DisConnect();
                ClearTempMDB();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and returns false, and errors already added to results
                // remain there.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 按照给定的图斑编号获取要素
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="bsm"></param>
        /// <returns></returns>
        private IFeature GetFeatureByWhere(IFeatureClass featureClass, string bsm)
        {
            try
            {
                string where = string.Format("\"{0}\"={1}", CONST_BSM, bsm);
                // The type of the BSM field decides the quoting: a string value is quoted and its
                // apostrophes doubled (O'K becomes 'O''K'), while a numeric value is inserted as
                // it is. If BSM is absent or the query fails, the exception is logged and null is
                // returned.
                IField field = featureClass.Fields.get_Field(featureClass.FindField(CONST_BSM));
                if (field.Type == esriFieldType.esriFieldTypeString)
                {
                    where = string.Format("\"{0}\"='{1}'", CONST_BSM, bsm == null ? bsm : bsm.Replace("'", "''"));
                }
                else
                {
                    where = string.Format("\"{0}\"={1}", CONST_BSM, bsm);
                }
                IQueryFilter filter = new QueryFilterClass();
                filter.WhereClause = where;
                // A non-recycling cursor returns a separate feature object, so the feature stays
                // usable after the cursor is released.
                IFeatureCursor pFeatureCursor = featureClass.Search(filter, false);
                // Only the first match is returned; any further features with the same BSM are
                // ignored.
                IFeature pFeature = pFeatureCursor.NextFeature();
                ComReleaser.ReleaseCOMObject(pFeatureCursor);

                return pFeature;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }
    }
}
