/*
 * Flags rows whose numeric field value breaks a set of range conditions. Execute requires a
 * non-empty condition list from RangeDomainExp and a double, float, long or short field.
 * CheckByField then scans the field's feature class or table under the configured where clause and
 * calls CheckRange on every non-null value. Each failure adds a CheckError holding the row and the
 * formatted conditions. CheckRange treats the list as an AND of comparisons.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using System.Data ;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
	/// <summary>
	/// 图层字段赋值编码范围检查
	/// </summary>
	[Serializable]
	public class RangeDomainEx : SingleLayerFieldRuleBase
	{
		#region 变量

		/// <summary>
		/// Supplies LstCondition, the list of ItemInfoCur comparisons that Execute reads; when it
		/// is null the run stops with a log message.
		/// </summary>
		private RangeDomainExp rangeDomainExp;
	
		#endregion

		#region 构造函数
		public RangeDomainEx()
		{
			name = "RangeDomainEx";
			aliasName = "范围值域检查扩展";
		}

		#endregion

		#region 属性选择

		[Description("设置值域表达式")]
		[DisplayName("值域表达式")]
		[Category("参数")]
		public RangeDomainExp RangeDomainExp
		{
			get
			{
				return rangeDomainExp;
			}
			set
			{
				rangeDomainExp = value;
			}
		}
		#endregion

		#region 逻辑实现

		public override bool CheckParaValid()
		{
			if (!base.CheckParaValid())
			{
				return false;
			}
			return true;
		}

		public  override bool Execute()
		{
			if (!base.Execute())
			{
				return false;
			}

			//根据构造的字典编码表达式检查
			ArrayList lstDigiValueInfos = rangeDomainExp == null ? null : rangeDomainExp.LstCondition;

			if(lstDigiValueInfos==null||lstDigiValueInfos.Count==0)
			{
				AddLogMessage("未设置值域范围！");
				return false;
			}

			// Only these four numeric types go on, because every value is converted to double for
			// comparison.
			if (checkField.FieldType != enumFieldType.FieldTypeDouble &&
				checkField.FieldType != enumFieldType.FieldTypeFloat &&
				checkField.FieldType != enumFieldType.FieldTypeLong &&
				checkField.FieldType != enumFieldType.FieldTypeShort)
			{
				this.AddLogMessage("该字段类型不支持范围域检查！");
				return false;
			}

			CheckByField( checkField , lstDigiValueInfos);
			return true;
		}


		private bool CheckByField(CheckField checkField,ArrayList  lstDigiValueInfos)
		{
			string wheretest = getCodeRangeString(lstDigiValueInfos);

			IQueryFilter pQueryFilter = new QueryFilterClass();
			// The where clause is looked up by the layer name, or by the table name when the field
			// has no layer; a blank clause means no filter.
			string filter = this.GetWhereClause(this,checkField.CheckClass != null ? checkField.CheckClass.Name : checkField.CheckTable.Name);
			if (filter.Trim() == "")
			{
				pQueryFilter.WhereClause = null;
			}
			else
			{
				pQueryFilter.WhereClause = filter;
			}

			IFeatureClass pSourceFeatureClass=checkField.GetSourceFeatureClass ();
			ITable pTable=null;
			if(pSourceFeatureClass==null)
			{
				pTable =checkField.GetSourceTable ();
			}
			else
			{
				// A feature class is searched as an ITable, so layers and plain tables share one
				// row loop.
				pTable =pSourceFeatureClass as ITable ;
			}
			

			// The total and the cursor use the same filter, so progress ends at TotalCount.
			TotalCount = pTable.RowCount(pQueryFilter);
			ProgressEventArgs args = new ProgressEventArgs();
			args.Count = TotalCount;

			ICursor pCur = pTable.Search(pQueryFilter, false);
			IRow pRow = pCur.NextRow();
			CheckError checkerr = null;
			int currentIndex = 0;
			while (pRow != null)
			{
				currentIndex++;
				//获取字段值
				object fieldValue = pRow.get_Value(pRow.Fields.FindField(checkField.Name));
				// Null and DBNull values are skipped without being compared or reported.
				bool hasValue = fieldValue != null && !(fieldValue is DBNull);
				double numericValue = hasValue ? System.Convert.ToDouble(fieldValue) : 0;
				if (hasValue && !this.CheckRange(numericValue, lstDigiValueInfos))
				{
					checkerr = new CheckError();
					checkerr.Rule = this;
					if (checkField.CheckClass!=null)
					{
						checkerr.LayerName = checkField.CheckClass.Name;
					}
					else
					{
						checkerr.LayerName = checkField.CheckTable.Name;
					}
					checkerr.ErrorDescription = "[" + checkField.ToString() + "]的值为:" + numericValue + ",设定的值域范围为:" + wheretest ;
					checkerr.FieldName = checkField.Name;
					checkerr.ErrorFeatureOID =pRow.OID ;
					checkerr.ErrorOldOID =pRow.OID ;
					checkerr.Tag = pRow;
					checkerr.ExtendedAttribute = pRow;
					results.Add(checkerr);
				}
				pRow = pCur.NextRow();
				args.CurrentValue = currentIndex;
				InvokeProgress(args);


			}
			
			ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCur);
			return true;
		}


		/// <summary>
		/// Takes its conditions from checkField.DigiValueInfos and its where clause from the
		/// current check item. It reads feature classes only, converts each value directly and
		/// reports no progress.
		/// </summary>
		private bool CheckByField(CheckField checkField)
		{
			string wheretest = getCodeRangeString(checkField.DigiValueInfos);
			IQueryFilter pQueryFilter = new QueryFilterClass();

			string filter = "";
			if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
			{
				filter = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this,checkField.CheckClass.Name);
			}

			if (filter.Trim() == "")
			{
				pQueryFilter.WhereClause = null;
			}
			else
			{
				pQueryFilter.WhereClause = filter;
			}

			IFeatureClass pFeatClass = checkField.GetSourceFeatureClass();
			IFeatureCursor pCur = pFeatClass.Search(pQueryFilter, false);
			IFeature pFeature = pCur.NextFeature();
			CheckError checkerr = null;
			while (pFeature != null)
			{
				//获取字段值
				double numericValue = System.Convert.ToDouble( pFeature.get_Value( pFeature.Fields.FindField( checkField.Name  )));
				if (!this.CheckRange(numericValue, checkField.DigiValueInfos))
				{
					checkerr = new CheckError();
					checkerr.Rule = this;
					checkerr.LayerName = checkField.CheckClass.Name;
					checkerr.ErrorDescription = "[" + checkField.ToString() + "]的值为:" + numericValue + ",设定的值域范围为:" + wheretest ;
					checkerr.FieldName = checkField.Name;
					checkerr.ErrorFeatureOID = pFeature.OID;
					checkerr.ErrorOldOID = pFeature.OID;
					checkerr.Tag = pFeature;
					checkerr.ExtendedAttribute = pFeature;
					results.Add(checkerr);
				}
				pFeature = pCur.NextFeature();
			}
			
			ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCur);
			return true;
		}

		//生成编码表达式
		private string getCodeRangeString(ArrayList arrayList)
		{
			// Builds the text used in error descriptions: the items are wrapped in parentheses,
			// and each is followed by a comma when the list has more than one item.
			string ds = "(";
			foreach (ItemInfoCur item in arrayList)
			{
				ds += item.ToString();
				if (arrayList.Count > 1)
				{
					ds += ",";
				}
			}
			ds+=")";
			return ds;
		}

		/// <summary>
		/// Counts every feature of the field's source feature class, with no filter.
		/// </summary>
		private int getAllCount(CheckField checkField)
		{
			int count = 0;
			IFeatureClass pFeatClass = checkField.GetSourceFeatureClass();
			count += pFeatClass.FeatureCount(null);
			return count;
		}

		/// <summary>
		/// Returns true only when the value satisfies every condition. Conditions with a blank
		/// value are skipped, and an operator other than &gt;, &gt;=, !=, &lt; or &lt;= matches no
		/// branch and is passed over. Example: the conditions "&gt;= 0" and "&lt; 100" accept 50,
		/// while 150 fails the second and returns false.
		/// </summary>
		private bool CheckRange(double value,ArrayList lstCondition)
		{
			try
			{

			
				if (lstCondition != null)
				{
					double minJudgeValue ;
					foreach(ItemInfoCur pItemInfo in lstCondition)
					{
						if(pItemInfo.Objectvalue .ToString ().Trim ()=="")
						{
							continue;
						}
						minJudgeValue=System.Convert.ToDouble(pItemInfo .Objectvalue .ToString());
						if (pItemInfo.Rendervalue.ToString() == ">")
						{
							if (value > minJudgeValue)
							{
								continue ;
							}
							return false ;
						}
						if (pItemInfo.Rendervalue.ToString() == ">=")
						{
							if (value>= minJudgeValue  )
							{
								continue ;
							}
							return false ;
						}
						if (pItemInfo.Rendervalue.ToString() == "!=")
						{
							
							if (value != minJudgeValue)
							{
								continue ;
							}
							return false;
						}
						if (pItemInfo.Rendervalue.ToString() == "<")
						{
							if ( value<minJudgeValue   )
							{
								continue ;
							}
							return false ;
						}
						if (pItemInfo.Rendervalue.ToString() == "<=")
						{
							if (value<=minJudgeValue )
							{
								continue ;
							}
							return false ;
						}
				   }
				}
			    return true ;
	
			}
			catch (Exception err)
			{
				// If a condition value cannot be converted, the message is logged and false is
				// returned, so the row is reported as out of range.
				this.AddLogMessage (err.Message);
				return false;
			}
			
		}	
		#endregion
		
	}
}
