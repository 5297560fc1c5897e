/*
 * Mirrors the Win32 EVT_EXPORTLOG_FLAGS values that tell EvtExportLog what its path names.
 */
using System;

namespace SyviTec.Model.CommonUtilites.WinApi.Enums
{
	[Flags]
	public enum EventExportLogFlags : uint
	{
		ChannelPath = 1
	}
}
