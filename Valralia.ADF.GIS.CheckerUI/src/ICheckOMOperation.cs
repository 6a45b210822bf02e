/*
 * Contract of six parameterless void operations, so callers get no success or failure value back.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
	public interface ICheckOMOperation
	{
		void Open();

		void Create();

		void Save();

		void SaveAsDefault();

		void SaveAs();

		void Del();

	}
}
