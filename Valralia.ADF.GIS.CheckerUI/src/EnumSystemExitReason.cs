/*
 * Int-backed exit reasons: Unknown is zero, so it is the default value.
 */
using System;

namespace Valralia.ADF.GIS.CheckerUI
{
	public enum EnumSystemExitReason : int
	{
		Unknown,
		UserClose,
		UserRestart,
		SystemException
	}
}
