/*
 * Win32 generic access-right bits; Flags lets them combine, e.g. GenericRead | GenericWrite.
 */
using System;

namespace SyviTec.Model.CommonUtilites.WinApi.Enums
{
	[Flags]
	public enum EFileAccess : uint
	{
		GenericRead = 0x80000000,
		GenericWrite = 0x40000000,
		GenericExecute = 0x20000000,
		GenericAll = 0x10000000
	}
}
