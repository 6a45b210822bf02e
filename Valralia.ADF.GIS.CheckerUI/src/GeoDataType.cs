/*
 * Enumerates geodata source kinds, with unknown last so it holds the value four.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public enum GeoDataType
	{
		Access,
		sde,
		gdb,
		shape,
		unknown
	}
}
