/*
 * Defines two internal enums: tree kinds, and file validation outcomes from Exist through
 * SpatilRefNotMatch.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	internal enum EnumTreeType
	{
		checkData,
		extendDataSHP,
		extendDataPGDB
	}

	internal enum EnumVailidFileType
	{
		Exist,
		More,
		Miss,
		FileNameError,
		FloderNameError,
		LayerNameError,
		Unknown,
		Match,
		NotMatch,
		SpatilRefNotMatch
	}
}
