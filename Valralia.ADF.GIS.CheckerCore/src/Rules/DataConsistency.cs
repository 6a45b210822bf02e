/*
 * Checks submitted (handed) data against issued data. Execute converts the configured relation
 * table into a four-column lookup and loads every feature class from the first configured data
 * source (issued) and from the current task's DLG workspace (handed). It then pairs each issued
 * class with a handed class through that lookup. For each pair it compares row counts and field
 * definitions, and checks every issued feature spatially against the handed class using buffers of
 * the Tolerance width. Every mismatch is added to the inherited results list as a CheckError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.MIS.Core;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class DataConsistency:RuleBase
    {
        /// <summary>
        /// Filled on each Execute with all feature classes of DataSources[0]; not serialized
        /// because it holds live COM references.
        /// </summary>
        [NonSerialized]
        private List<IFeatureClass> issuedFeatClasses;
        /// <summary>
        /// Filled on each Execute with all feature classes of the current task's DLG workspace.
        /// </summary>
        [NonSerialized]
        private List<IFeatureClass> handedFeatClasses;
        /// <summary>
        /// Only the first data source in this container is used by Execute.
        /// </summary>
        private DataSourceContainer dsContainer;
        /// <summary>
        /// Its CigTable is read by column position in InitNewTable, not by column name.
        /// </summary>
        private CongigTable _cigTable;
        //默认精度
        private double _tolerance = 0.001;

        /// <summary>
        /// Column names of the lookup table built by InitTable. Execute filters on CONST_TarLayer
        /// and reads CONST_SrcLayer; the two field columns are filled but not read here.
        /// </summary>
        public const string CONST_SrcLayer = "F_SrcLayer";
        public const string CONST_SrcLayerField = "F_SrcLayerField";
        public const string CONST_TarLayer = "F_TarLayer";
        public const string CONST_TarLayerField = "F_TarLayerField";

        public DataConsistency()
        {
            name = "DataConsistency";
            aliasName = "下发数据一致性检查";
            helpString = "检查下发数据与上交数据是否一致。";
            category = "图形检查规则";
        }
        [DisplayName("下发数据源")]
        [Category("参数")]
        [Description("设置下发数据源")]
        public DataSourceContainer DsContainer
        {
            get { return dsContainer; }
            set { dsContainer = value; }
        }
        [DisplayName("关联关系配置表")]
        [Category("参数")]
        [Description("设置关联关系配置表内容")]
        public CongigTable CigTable
        {
            get { return _cigTable; }
            set { _cigTable = value; }
        }
        [Category("参数")]
        [DisplayName("相对容差设置")]
        [Description("设置相对地图单位的匹配容差,默认0.001米")]
        public double Tolerance
        {
            get { return _tolerance; }
            set
            {
                // A zero or negative value resets the tolerance to the default, so setting -5
                // leaves 0.001.
                if (value > 0)
                    _tolerance = value;
                else
                    _tolerance = 0.001;
            }
        }
        
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;
            // Execute reads DataSources[0] without checking again, so this guard keeps that index
            // valid.
            if (this.dsContainer.DataSources.Count == 0)
            {
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            try
            {
                if (!base.Execute()) return false;

                // Keeps rows from index 2 onward of the configured table as four string columns.
                DataTable dtLayerRelation = InitNewTable(this._cigTable.CigTable);
                IWorkspace wks = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
                this.issuedFeatClasses = new List<IFeatureClass>();
                this.handedFeatClasses = new List<IFeatureClass>();
                this.issuedFeatClasses = InitFeatClassFromWks(this.dsContainer.DataSources[0].Workspace);
                this.handedFeatClasses = InitFeatClassFromWks(wks);

                for (int i = 0; i < this.issuedFeatClasses.Count; i++)
                {
                    IFeatureClass srcFc = this.issuedFeatClasses[i];
                    // Drops any qualifier before the last dot so names match across workspaces,
                    // e.g. "DB.OWNER.ROAD" becomes "ROAD".
                    string fcName = ((IDataset)srcFc).Name;
                    if (fcName.Contains("."))
                    {
                        fcName = fcName.Substring(fcName.LastIndexOf('.') + 1);
                    }

                    // Single quotes are doubled for the DataTable.Select expression syntax, so a
                    // class named A'B yields F_TarLayer = 'A''B'.
                    string filter = CONST_TarLayer + " = '" + fcName.Replace("'", "''") + "'";
                    DataRow[] drs = dtLayerRelation.Select(filter);
                    // An issued class with no relation row is skipped without reporting anything.
                    if (drs == null || drs.Length <= 0) 
                        continue;
                    // If several relation rows match, only the first is used.
                    String pSrcFcName = drs[0][DataConsistency.CONST_SrcLayer].ToString();
                    // The handed class is found by its unqualified name; if none matches, this
                    // issued class is skipped.
                    IFeatureClass checkIssuedFC = FindFeatClassFromList(this.handedFeatClasses, pSrcFcName);                    
                    if (checkIssuedFC == null)
                        continue;
                    // A count mismatch is reported with OID -1, and the field and feature checks
                    // still run for this pair.
                    if ((srcFc as ITable).RowCount(null) != (checkIssuedFC as ITable).RowCount(null))
                    {
                        CheckError checkError = new CheckError();
                        checkError.ErrorDescription = string.Format("要素类{0}与下发要素类中要素数量不相等。", srcFc.AliasName);
                        checkError.ErrorFeatureOID = -1;
                        checkError.ErrorOldOID = -1;
                        checkError.LayerName = fcName; 
                        checkError.Rule = this;
                        this.results.Add(checkError);
                    }

                    CheckIfAllFieldsMatch(srcFc, checkIssuedFC);
                    // A recycling cursor reuses one feature object on each NextFeature, so
                    // CheckFeatureRight must not keep a reference to it after it returns.
                    IFeatureCursor searchFC = srcFc.Search(null, true);
                    IFeature feature = searchFC.NextFeature();
                    while (feature!=null)
                    {
                        CheckFeatureRight(feature, checkIssuedFC, fcName);
                        feature = searchFC.NextFeature();
                    }
                    ComReleaser.ReleaseCOMObject(searchFC);           
                }
    
                return true;
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining classes. Errors already added stay in results,
                // but the rule reports failure.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs a two-way containment test. First it looks for a handed feature inside the buffered
        /// issued shape. Then it checks that the buffered handed feature contains some feature of
        /// the issued class.
        /// </summary>
        private void CheckFeatureRight(IFeature srcFeat, IFeatureClass descFc, string layerName)
        {
            // Features without geometry are skipped and produce no error.
            if (srcFeat.Shape == null) return;
            ITopologicalOperator topo = srcFeat.Shape as ITopologicalOperator;
            // Grows the shape by the tolerance on every side, e.g. by 0.001 units at the default,
            // to absorb small coordinate differences.
            IGeometry geometry = topo.Buffer(this._tolerance);
            ISpatialFilter sf = new SpatialFilterClass();
            sf.Geometry = geometry;
            // With Contains, a handed feature matches only if it lies wholly inside the buffered
            // issued shape.
            sf.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;

            IFeatureCursor cursor = descFc.Search(sf, false);
            IFeature nextFeature = cursor.NextFeature();
            // No handed feature fits inside the buffer, so the issued feature's OID is reported
            // under the issued layer name.
            if (nextFeature == null)
            {
                CheckError checkError = new CheckError();
                checkError.ErrorDescription = string.Format("要素类{0}中要素ID为{1}的要素与下发数据空间位置不匹配。", layerName, srcFeat.OID);
                checkError.ErrorFeatureOID = srcFeat.OID;
                checkError.ErrorOldOID = srcFeat.OID;
                checkError.LayerName = layerName;
                checkError.Rule = this;
                this.results.Add(checkError);
            }
            else if (nextFeature.Shape != null)
            {
                // Only the first handed feature returned is used for the reverse test; any other
                // contained features are ignored.
                ITopologicalOperator topo1 = nextFeature.Shape as ITopologicalOperator;
                IGeometry geometry1 = topo1.Buffer(this._tolerance);
                //以图形套图形,可以解决复杂点的空间精度差异
                CheckFeature((IFeatureClass)srcFeat.Class, geometry1, nextFeature.OID);
            }
                   
            // Releases the cursor only after the reverse test, because the reverse search runs
            // while this cursor is still open.
            ComReleaser.ReleaseCOMObject(cursor);
        }
        //以图形套图形,可以解决复杂点的空间精度差异
        private void CheckFeature(IFeatureClass fc,IGeometry geo, int featureOID)
        {
            // Searches the class for any feature that lies wholly inside geo. When nothing is
            // found, it reports featureOID (the handed feature's OID passed by CheckFeatureRight)
            // under this class's unqualified name.
            try
            {
                string fcName = ((IDataset)fc).Name;
                if (fcName.Contains("."))
                {
                    fcName = fcName.Substring(fcName.LastIndexOf('.') + 1);
                }

                ISpatialFilter sf = new SpatialFilterClass();
                sf.Geometry = geo;
                sf.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;

                IFeatureCursor cursor = fc.Search(sf, false);
                IFeature nextFeature = cursor.NextFeature();
                if (nextFeature == null)
                {
                    CheckError checkError = new CheckError();
                    checkError.ErrorDescription = string.Format("要素类{0}中要素ID为{1}的要素与下发数据空间位置不匹配。", fcName, featureOID);
                    checkError.ErrorFeatureOID = featureOID;
                    checkError.ErrorOldOID = featureOID;
                    checkError.LayerName = fcName;
                    checkError.Rule = this;
                    this.results.Add(checkError);
                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(cursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(cursor);                
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so one failing feature does not stop the
                // loop in Execute.
                LogHelper.Error.Append(e);
            }
        }
        /// <summary>
        /// Linear search comparing unqualified names with case-sensitive equality. The first match
        /// wins, and null is returned when nothing matches.
        /// </summary>
        private IFeatureClass FindFeatClassFromList(List<IFeatureClass> featClasses, string featClassName)
        {
            for (int i = 0; i < featClasses.Count; i++)
            {
                IFeatureClass featureClass = featClasses[i];
                string name = ((IDataset)featureClass).Name;
                if (name.Contains("."))
                {
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }
                if (name == featClassName)
                {
                    return featureClass;
                }
            }
            return null;
        }
        /// <summary>
        /// True when any class in the list has the same unqualified name as featClass. Case matters
        /// in the comparison.
        /// </summary>
        private bool IsExist(IFeatureClass featClass, List<IFeatureClass> featClassList)
        {
            for (int i = 0; i < featClassList.Count; i++)
            {
                IFeatureClass featureClass = featClassList[i];
                string featClsName = ((IDataset)featureClass).Name;
                if (featClsName.Contains("."))
                {
                    featClsName = featClsName.Substring(featClsName.LastIndexOf('.') + 1);
                }
                string name = ((IDataset)featClass).Name;
                if (name.Contains("."))
                {
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }
                if (featClsName == name)
                {
                    return true;
                }
            }
            return false;
        }
        private List<IFeatureClass> InitFeatClassFromWks(IWorkspace wks)
        {
            List<IFeatureClass> fcs = new List<IFeatureClass>();
            // Classes nested inside feature datasets are collected first, through each dataset's
            // Subsets.
            IEnumDataset enumDataset = wks.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            IDataset dataset = enumDataset.Next();
            while (dataset != null)
            {
                IEnumDataset fcEnumDataset = dataset.Subsets;
                IDataset dataset2 = fcEnumDataset.Next();
                while (dataset2 != null)
                {
                    // Subsets can contain datasets other than feature classes, so only those
                    // implementing IFeatureClass are kept.
                    if (dataset2 is IFeatureClass)
                    {
                        fcs.Add(dataset2 as IFeatureClass);
                    }
                    dataset2 = fcEnumDataset.Next();
                }
                dataset = enumDataset.Next();
            }

            // Then the feature classes stored directly in the workspace are appended.
            IEnumDataset fcsDataset = wks.get_Datasets(esriDatasetType.esriDTFeatureClass);
            IDataset fcDataset = fcsDataset.Next();
            while (fcDataset != null)
            {
                if (fcDataset is IFeatureClass)
                {
                    fcs.Add(fcDataset as IFeatureClass);
                }
                fcDataset = fcsDataset.Next();
            }
            return fcs;
        }
        //初始化那个关联关系表
        private void InitTable(ref DataTable dtInfos)
        {

            // Replaces the caller's variable with a fresh table of four string columns, named
            // after the CONST_ values.
            dtInfos = new DataTable();
            DataColumn column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.Caption = "源图层";
            column.ColumnName = CONST_SrcLayer;
            dtInfos.Columns.Add(column);

            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.Caption = "源图层字段";
            column.ColumnName = CONST_SrcLayerField;
            dtInfos.Columns.Add(column);

            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.Caption = "目标图层";
            column.ColumnName = CONST_TarLayer;
            dtInfos.Columns.Add(column);

            column = new DataColumn();
            column.DataType = Type.GetType("System.String");
            column.Caption = "目标字段";
            column.ColumnName = CONST_TarLayerField;
            dtInfos.Columns.Add(column);

        }
        private DataTable InitNewTable(DataTable impTable)
        {
            //调用上面的InitTable方法来初始化一个Dtatable
            DataTable inforTable = null;
            InitTable(ref inforTable);
            DataRow newRow = null;

            // Rows 0 and 1 of the source are skipped. From row 2 on, source columns 3, 4, 6 and 7
            // are copied positionally, so the source must have at least eight columns.
            for (int i = 0; i < impTable.Rows.Count; i++)
            {
                if (i >= 2)
                {
                    newRow = inforTable.NewRow();
                    newRow[CONST_SrcLayer] = impTable.Rows[i][3];
                    newRow[CONST_SrcLayerField] = impTable.Rows[i][4];
                    newRow[CONST_TarLayer] = impTable.Rows[i][6];
                    newRow[CONST_TarLayerField] = impTable.Rows[i][7];
                    inforTable.Rows.Add(newRow);
                }
            }
            return inforTable;
        }
        private void CheckIfAllFieldsMatch(IFeatureClass srcFC, IFeatureClass targetFC)
        {
            // When the counts differ, a single error is added and the per-field comparison is
            // skipped entirely.
            if ((srcFC.Fields.FieldCount != targetFC.Fields.FieldCount))
            {
                CheckError checkError = new CheckError();
                checkError.ErrorDescription = string.Format("检测要素类{0}和下发要素类{1}字段数不相等。", targetFC.AliasName, srcFC.AliasName);
                checkError.ErrorFeatureOID = -1;
                checkError.ErrorOldOID = -1;
                checkError.LayerName = targetFC.AliasName;
                checkError.Rule = this;
                this.results.Add(checkError);
                return;
            }

            for (int i = 0; i < srcFC.Fields.FieldCount; i++)
            {
                // FindField returns -1 when the name is absent from the target class.
                int j = targetFC.Fields.FindField(srcFC.Fields.get_Field(i).Name);
                if (j <= -1)
                {
                    CheckError checkError = new CheckError();
                    checkError.ErrorDescription = string.Format("检测要素类{0}缺失字段{1}。", targetFC.AliasName, srcFC.Fields.get_Field(i).Name);
                    checkError.ErrorFeatureOID = -1;
                    checkError.ErrorOldOID = -1;
                    checkError.LayerName = targetFC.AliasName;
                    checkError.Rule = this;
                    this.results.Add(checkError);
                }
                else
                {
                    IField tfield = targetFC.Fields.get_Field(j);
                    IField sfield = srcFC.Fields.get_Field(i);
                    // Length is compared only when the types agree, so each field yields at most
                    // one type-or-length error.
                    if (tfield.Type != sfield.Type)
                    {
                        CheckError checkError = new CheckError();
                        checkError.ErrorDescription = string.Format("检测要素类{0}字段{1}的字段类型与下发要素类不一致。", targetFC.AliasName, sfield.Name);
                        checkError.ErrorFeatureOID = -1;
                        checkError.ErrorOldOID = -1;
                        checkError.LayerName = targetFC.AliasName;
                        checkError.Rule = this;
                        this.results.Add(checkError);
                    }
                    else if (tfield.Length != sfield.Length)
                    {
                        CheckError checkError = new CheckError();
                        checkError.ErrorDescription = string.Format("检测要素类{0}字段{1}的字段长度与下发要素类不一致。", targetFC.AliasName, sfield.Name);
                        checkError.ErrorFeatureOID = -1;
                        checkError.ErrorOldOID = -1;
                        checkError.LayerName = targetFC.AliasName;
                        checkError.Rule = this;
                        this.results.Add(checkError);
                    }
                }
            }

            // Reverse pass for fields present only in the target. With equal counts, source
            // {A,B,C} against target {A,B,D} reports C as missing and D as added.
            for (int i = 0; i < targetFC.Fields.FieldCount; i++)
            {
                int j = srcFC.Fields.FindField(targetFC.Fields.get_Field(i).Name);
                if (j <= -1)
                {
                    CheckError checkError = new CheckError();
                    checkError.ErrorDescription = string.Format("检测要素类{0}增加字段{1}。", targetFC.AliasName, targetFC.Fields.get_Field(i).Name);
                    checkError.ErrorFeatureOID = -1;
                    checkError.ErrorOldOID = -1;
                    checkError.LayerName = targetFC.AliasName;
                    checkError.Rule = this;
                    this.results.Add(checkError);
                }
            }
        }
    }
}
