/*
 * Log record contract of four read-write properties; the DisplayName attributes supply the
 * captions that TypeDescriptor-based views such as property grids show instead of the property
 * names.
 */
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerUI
{
	public interface ILogRecord
	{
		[DisplayName("图层名称")]
		string LayerName
		{
			get;
			set;
		}

		[DisplayName("日志信息")]
		string LogInfo
		{
			get;
			set;
		}

		[DisplayName("结果日志")]
		string ResultLog
		{
			get;
			set;
		}

		[DisplayName("是否成功")]
		bool IsSuccessed
		{
			get;
			set;
		}

		
	}
}
