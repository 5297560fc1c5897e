/*
 * Log levels ordered from Error (0) to Debug (3), most to least severe.
 */
namespace SyviTec.Model.CommonUtilites.Logging
{
	public enum LogSeverity
	{
		Error = 0,
		Warning = 1,
		Info = 2,
		Debug = 3
	}
}
