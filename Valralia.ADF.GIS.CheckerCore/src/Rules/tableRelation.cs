/*
 * Checks whether each row of a source table has the configured one-to-one or one-to-many match in
 * a destination table. For each source row, getSqlString turns the source field value into a where
 * clause on the destination field, and the destination rows it selects are counted. A count
 * outside the expected range adds a CheckError that carries the row. When no plain table is
 * returned, the feature class is used as a table, and progress is reported after every source row.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.DB;
using ESRI.ArcGIS.esriSystem;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 字段关系检查（一对一、一对多、多对多）
    /// </summary>
    [Serializable]
    public class tableRelation : RuleBase
    {
        public tableRelation()
        {
            this.name = "tableRelationCheck";
            this.aliasName = "表关系检查";
            this.category = "关联关系检查";
            this.checkItemCategory = "表关系检查";
        }
        /// <summary>
        /// Source side of the relation; its Name is looked up in the source table, and its
        /// CheckTableName labels each error.
        /// </summary>
        private CheckField checkOriField;
        /// <summary>
        /// 检查源表字段
        /// </summary>
        [System.ComponentModel.Category("参数"), System.ComponentModel.Description("设置检查源表字段内容"), System.ComponentModel.DisplayName("检查源表字段")]
        public CheckField CheckOriField
        {
            get { return checkOriField; }
            set { checkOriField = value; }
        }
        /// <summary>
        /// Destination side; its Name and FieldType shape the where clause run against the
        /// destination table.
        /// </summary>
        private CheckField checkDesField;
        /// <summary>
        /// 检查目标表字段
        /// </summary>
        [System.ComponentModel.Category("参数"), System.ComponentModel.DisplayName("检查目标表字段"), System.ComponentModel.Description("设置检查目标表字段内容")]
        public CheckField CheckDesField
        {
            get { return checkDesField; }
            set { checkDesField = value; }
        }        
        /// <summary>
        /// Selects which check Execute runs.
        /// </summary>
        private EnumTableRelation enumTableRel;
        /// <summary>
        /// 表对应关系
        /// </summary>
        [System.ComponentModel.DisplayName("表对应关系"), System.ComponentModel.Category("参数"), System.ComponentModel.Description("设置表对应关系")]
        public EnumTableRelation EnumTableRel
        {
            get { return enumTableRel; }
            set { enumTableRel = value; }
        }        

        /// <summary>
        /// Both fields must be set before Execute runs, since the check methods dereference them
        /// without further tests.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (base.CheckParaValid() == false)
            {
                return false;
            }

            if (this.checkOriField == null)
            {
                this.AddLogMessage("未设置检查源字段！");
                return false;
            }
            if (this.checkDesField == null)
            {
                this.AddLogMessage("未设置检查目标字段！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true after a one-to-one or one-to-many check, however many errors it found; a
        /// relation value that no branch below handles returns false.
        /// </summary>
        public override bool Execute()
        {
            if (base.Execute() == false)
            {
                return false;
            }

            //一对一
            if (this.enumTableRel == EnumTableRelation.OneToOne)
            {
                this.CheckOneToOne();
                return true;
            }
            else if (this.enumTableRel == EnumTableRelation.OneToMany)
            {
                this.CheckOneToMany();
                return true;
            }
            else if (this.enumTableRel == EnumTableRelation.ManyToMany)
            {
                return true;
            }

            return false;
        }

        //检查一对一
        private int CheckOneToOne()
        {
            // Requires exactly one matching destination row per source row and returns the number
            // of errors added, which Execute does not use.
            int ret = 0;

            int sourceRowCount = 0;//循环计数
            int checkedRowCount = 0;//循环计数

            // A null table means the field belongs to a feature class, which is then used through
            // its ITable interface.
            ITable sourceTable = this.checkOriField.GetSourceTable();
            if (sourceTable == null)
            {
                IFeatureClass sourceFeatureClass = this.checkOriField.GetSourceFeatureClass();
                sourceTable = sourceFeatureClass as ITable;
            }

            ITable destTable = this.checkDesField.GetSourceTable();
            if (destTable == null)
            {
                IFeatureClass destFeatureClass = this.checkDesField.GetSourceFeatureClass();
                destTable = destFeatureClass as ITable;
            }
            IField m_mainfield = this.checkDesField.GetSourceField();

            int check_fieldindex = sourceTable.Fields.FindField(this.checkOriField.Name);
            ProgressEventArgs progress = new ProgressEventArgs();
            // The total is taken once up front, so each progress event can report the current row
            // against the total.
            sourceRowCount = sourceTable.RowCount(null);
            progress.Count = sourceRowCount;

            ICursor cursor = sourceTable.Search(null, true);
            IRow row = cursor.NextRow();
            while (row != null)
            {
                IQueryFilter query2 = new QueryFilterClass();
                // The value is passed as text, so a long 42 checked against destination field F
                // gives the clause "F = 42".
                string strWhere = this.getSqlString(this.checkDesField.FieldType, this.checkDesField.Name, row.get_Value(check_fieldindex).ToString());
                // For field types getSqlString does not handle, the where clause stays unset and
                // RowCount counts every destination row.
                if (!string.IsNullOrEmpty(strWhere))
                {
                    query2.WhereClause = strWhere;
                }
  
                // A null source value counts as zero matches without querying, so it is always
                // reported as an error.
                int m_numRow = row.get_Value(check_fieldindex) is DBNull ? 0 : destTable.RowCount(query2);
                if (m_numRow != 1)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = this.checkOriField.CheckTableName;
                    error.ErrorDescription = "[" + this.checkOriField.Name + "]字段与字段[" + this.checkDesField.Name + "]不存在一一对应关系！";
                    error.FieldName = this.checkOriField.Name;
                    error.ErrorFeatureOID = row.OID;
                    error.ErrorOldOID = row.OID;
                    // The row itself is attached to the error through Tag.
                    error.Tag = row;
                    this.results.Add(error);
                    ret++;
                } 
                row = cursor.NextRow();
                checkedRowCount++;

                progress.CurrentValue = checkedRowCount;
                progress.Count = sourceRowCount;
                InvokeProgress(progress);
            }
            
            return ret;
        }

        //检查一对多
        private int CheckOneToMany()
        {
            // Same steps as CheckOneToOne, but requires more than one matching destination row: 0
            // or 1 match is an error, while 3 matches pass.
            int ret = 0;

            int sourceRowCount = 0;//循环计数
            int checkedRowCount = 0;//循环计数

            ITable sourceTable = this.checkOriField.GetSourceTable();
            if (sourceTable == null)
            {
                IFeatureClass sourceFeatureClass = this.checkOriField.GetSourceFeatureClass();
                sourceTable = sourceFeatureClass as ITable;
            }

            ITable destTable = this.checkDesField.GetSourceTable();
            if (destTable == null)
            {
                IFeatureClass destFeatureClass = this.checkDesField.GetSourceFeatureClass();
                destTable = destFeatureClass as ITable;
            }
            IField m_mainfield = this.checkDesField.GetSourceField();

            int check_fieldindex = sourceTable.Fields.FindField(this.checkOriField.Name);
            ProgressEventArgs progress = new ProgressEventArgs();
            sourceRowCount = sourceTable.RowCount(null);
            progress.Count = sourceRowCount;

            ICursor cursor = sourceTable.Search(null, true);
            IRow row = cursor.NextRow();
            while (row != null)
            {
                IQueryFilter query2 = new QueryFilterClass();
                string strWhere = this.getSqlString(this.checkDesField.FieldType, this.checkDesField.Name, row.get_Value(check_fieldindex).ToString());
                if (!string.IsNullOrEmpty(strWhere))
                {
                    query2.WhereClause = strWhere;
                }

                int m_numRow = row.get_Value(check_fieldindex) is DBNull ? 0 : destTable.RowCount(query2);
                //需要报错
                if (m_numRow <= 1)
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = this.checkOriField.CheckTableName;
                    error.ErrorDescription = "[" + this.checkOriField.Name + "]字段与字段[" + this.checkDesField.Name + "]不存在一对多关系！";
                    error.FieldName = this.checkOriField.Name;
                    error.ErrorFeatureOID = row.OID;
                    error.ErrorOldOID = row.OID;
                    error.Tag = row;
                    this.results.Add(error);
                    ret++;
                }

                row = cursor.NextRow();
                checkedRowCount++;

                progress.CurrentValue = checkedRowCount;
                progress.Count = sourceRowCount;
                InvokeProgress(progress);
            }

            return ret;
        }
        
        /// <summary>
        /// Builds an equality condition for the given field type. Short, long, float and double
        /// values are inserted as given. String and date values are wrapped in single quotes with
        /// embedded quotes doubled, so a'b becomes 'a''b'. Dates go through to_date with a
        /// year-month-day, 24-hour pattern. The remaining types return an empty string.
        /// </summary>
        private string getSqlString(enumFieldType enumFieldType, string fieldName, string value)
        {
            string retsql = "";
            string quotedValue = value == null ? null : value.Replace("'", "''");
            switch (enumFieldType)
            {
                case enumFieldType.FieldTypeShort:
                    {
                        retsql = fieldName + " = " + value;
                        break;
                    }
                case enumFieldType.FieldTypeFloat:
                    {
                        retsql = fieldName + " = " + value;
                        break;
                    }
                case enumFieldType.FieldTypeString:
                    {
                        retsql = fieldName + " = " + "'" + quotedValue + "'";
                        break;
                    }
                case enumFieldType.FieldTDateTime:
                    {
                        retsql = fieldName + "= to_date('" + quotedValue + "','yyyy-mm-dd HH24:MI:SS')";
                        break;
                    }
                case enumFieldType.FieldTypeLong:
                    {
                        retsql = fieldName + " = " + value;
                        break;
                    }
                case enumFieldType.FieldTypeDouble:
                    {
                        retsql = fieldName + " = " + value;
                        break;
                    }
                case enumFieldType.FieldTypeUnknown:
                    { break; }
                case enumFieldType.FieldTypeOID:
                    { break; }
                case enumFieldType.FieldTypeGeometry:
                    { break; }
                case enumFieldType.FieldTypeBlob:
                    { break; }
                default:
                    break;
            }

            return retsql;
        }
    } 
}
