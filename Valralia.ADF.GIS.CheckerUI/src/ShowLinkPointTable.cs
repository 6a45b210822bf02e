/*
 * Toolbar command for control-point information. Its Enabled getter returns true only when the
 * shared helper has an operator layer. In either false case it calls Reset on its table page.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesRaster;

namespace Valralia.ADF.GIS.CheckerUI
{
	/// <summary>
	/// 显示连接点格式
	/// </summary>
	public class ShowLinkPointTable : BaseCommand
	{
		private RasterAdjustPointsTablePage Adjust = new RasterAdjustPointsTablePage();
		private IHookHelper m_HookHelper = new HookHelperClass();
		private IRasterGeometryProc m_RGProc = new RasterGeometryProcClass();

		public ShowLinkPointTable()
		{
			// Init is skipped when an instance already exists, so later command constructions do
			// not call it again.
			if (RasterAdjustHelper.m_RasterAdjustHelper == null)
				RasterAdjustHelper.Init();
			// If the resource is missing, the stream is null and m_bitmap stays unset, so no
			// Bitmap is built from null.
			var bmp = GetType().Assembly.GetManifestResourceStream("PlugManage.Raster.LinkPointsTable.bmp");
			if (bmp != null) m_bitmap = new System.Drawing.Bitmap(bmp);
			m_caption = "控制点信息";
			m_toolTip = "控制点信息";
			m_name = "ShowLinkPointTable";
			m_category = "配准";
		}

		public override void OnClick()
		{
			
		}

		public override void OnCreate(object hook)
		{
			m_HookHelper.Hook = hook;
		}

		public override bool Enabled
		{
			get
			{
				if (RasterAdjustHelper.m_RasterAdjustHelper == null)
				{
					Adjust.Reset();
					return false;
				}
				if (RasterAdjustHelper.m_RasterAdjustHelper.m_OperatorLayer != null)
					return true;
				else
				{
					Adjust.Reset();
					return false;
				}
			}
		}
	}
}
