/*
 * Mirrors the Win32 CreateFile creation-disposition values, typed as uint for interop.
 */
namespace SyviTec.Model.CommonUtilites.WinApi.Enums
{
	public enum ECreationDisposition : uint
	{
		New = 1,
		CreateAlways = 2,
		OpenExisting = 3,
		OpenAlways = 4,
		TruncateExisting = 5
	}
}
