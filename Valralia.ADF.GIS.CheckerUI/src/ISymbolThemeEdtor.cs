/*
 * Applies a current symbol theme; Map is write-only, and Apply returns a bool.
 */
using ESRI.ArcGIS.Carto;

namespace Valralia.ADF.GIS.CheckerUI
{
	public interface ISymbolThemeEdtor
	{
		bool Apply();

		SymbolThemeBase CurrentSymbolTheme
		{
			get;
			set;
		}

		IMap Map
		{
			set;
		}

	}
}
