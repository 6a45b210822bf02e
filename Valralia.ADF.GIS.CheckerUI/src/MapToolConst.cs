/*
 * Seventeen map tool values, enumAddData at zero through enumSelElement at sixteen; enumDefault is
 * fourteen, not zero.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public enum MapToolConst
	{
		enumAddData,
		enumZoomIn,
		enumZoomOut,
		enumZoomFixIn,
		enumZoomFixOut,
		enumZoomAuto,
		enumZoomPan,
		enumZoomFull,
		enumIdentify,
		enumMeasureLength,
		enumMeasureArea,
		enumClearSel,
		enumPreView,
		enumNextView,
		enumDefault,
		enumRefresh,
		enumSelElement
	}


}
