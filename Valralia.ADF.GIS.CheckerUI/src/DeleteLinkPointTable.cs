/*
 * Toolbar command that calls Clear on the shared RasterAdjustHelper instance and redraws the focus
 * map. OnCreate must store the hook first, because OnClick reads FocusMap through it.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Carto;

namespace Valralia.ADF.GIS.CheckerUI
{
	/// <summary>
	/// 删除控制点
	/// </summary>
	public class DeleteLinkPointTable : BaseCommand
	{
		private IHookHelper m_HookHelper = new HookHelperClass();

		public DeleteLinkPointTable()
		{
			m_caption = "删除控制点";
			m_toolTip = " 删除控制点";
			m_name = "DeleteLinkPointTable";
			m_category = "配准";
		}

		public override void OnClick()
		{
			RasterAdjustHelper.m_RasterAdjustHelper.Clear();
			(m_HookHelper.FocusMap as IActiveView).Refresh();
		}

		public override void OnCreate(object hook)
		{
			m_HookHelper.Hook = hook;
		}

		public override bool Enabled
		{
			get
			{
				// The null check runs first, so PointCount is read only when a helper exists. With
				// zero source points, the command stays disabled.
				return (RasterAdjustHelper.m_RasterAdjustHelper != null && RasterAdjustHelper.m_RasterAdjustHelper.m_SourcePointColn.PointCount>0);
			}
		}
	}
}
