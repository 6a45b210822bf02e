/*
 * A check rule whose only parameter is a dictionary file chosen through OpenDlg. It sets its name,
 * alias, category and help text in the constructor, while validation and execution defer entirely
 * to RuleBase. The two constants name the configuration tables for the database and field
 * dictionaries.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using System.ComponentModel;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
	/// <summary>
	/// 结构完整性检查
	/// </summary>
	[Serializable()]
	public class StructComplete:RuleBase
	{
		#region 配置数据库中的表定义

		public const string CON_DB_TBNAME = "TBPRO_DIC_DB_HJK";
		public const string CON_FIELDS_TBNANE = "TBPRO_DIC_FIELDS_HJK";
		#endregion
		/// <summary>
		/// 属性检查
		/// </summary>
		public StructComplete()
		{
			name = "StructComplete";
			aliasName = "结构完整性检查(根据字典配置)";
			category = "属性检查规则";
			helpString = "根据字典配置检查数据字段完整性（如字段长度、类型是否正确）。";
		}

		#region 基本参数配置

		/// <summary>
		/// Null until assigned through OpenDlg, which the attributes place in the parameter group
		/// of a property grid.
		/// </summary>
		private OpenFileDlg openDlg;
		/// <summary>
		/// 基本参数：配置结构完整性的字典
		/// </summary>
		[Category("参数")]
		[DisplayName("字典")]
		[Description("设置数据结构完整性检查字典路径")]
		public OpenFileDlg OpenDlg
		{
			get { return openDlg; }
			set { openDlg = value; }
		}
		#endregion

		#region 公共方法

		public override bool CheckParaValid()
		{
			return base.CheckParaValid();
		}
		
		public override bool Execute()
		{
			return base.Execute();
		}
		
		#endregion
	}

}
