/*
 * Describes one raster's properties as plain settable values: identity and format, band count and
 * cell sizes, extent edges, spatial reference parameters held as strings, and statistics held as
 * doubles, plus an XML export that takes no path and returns nothing.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public interface IRasterProperty
	{
		string Raster { get; set; }

		string DataType { get; set; }

		/// <summary>
		/// Columns and Rows are strings, unlike the int band count, so any numeric use needs
		/// parsing.
		/// </summary>
		string Columns { get; set; }

		string Rows { get; set; }

		int Number_of_Bands { get; set; }

		double Cellsize_X { get; set; }

		double Cellsize_Y { get; set; }

		double Uncompressed_Size { get; set; }

		string Format { get; set; }

		string Source_Type { get; set; }

		string Pixel_Type { get; set; }

		string Pixel_Depth { get; set; }

		string NoData_Value { get; set; }

		string Colormap { get; set; }

		string Pyramids { get; set; }

		string Compression { get; set; }

		double Top { get; set; }

		double Left { get; set; }

		double Right { get; set; }

		double Bottom { get; set; }

		string SpatialReference { get; set; }

		string Linear_Unit { get; set; }

		string Angular_Unit { get; set; }

		string Datum { get; set; }

		string False_Easting { get; set; }

		string False_Northing { get; set; }

		string Central_Meridian { get; set; }

		string Scale_Factor { get; set; }

		string Latitude_Of_Origin { get; set; }

		string Build_Parameters { get; set; }

		double Min { get; set; }

		double Max { get; set; }

		double Mean { get; set; }

		double Std_dev { get; set; }

		double Classes { get; set; }

		void ExportToXML();
	}
}
