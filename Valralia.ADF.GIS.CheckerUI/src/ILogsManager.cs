/*
 * Exposes a log record list and export operations, each returning a bool success flag.
 */
using System.Collections.Generic;
using System.Data;

namespace Valralia.ADF.GIS.CheckerUI
{
	public interface ILogsManager
	{
		List<ILogRecord> LogRecords
		{
			get;
		}

		bool ExportToXML(string xmlPath);

		bool ExportToText(string textFilePath);

		bool ExportToDataTable(out DataTable table);

		bool WriteLogToSystem(int SubSysID);

	}
}
