/*
 * Logging contract with severity-specific writers that take params arguments, a separator writer,
 * the active severity level and the backing file path.
 */
namespace SyviTec.Model.CommonUtilites.Logging
{
	public interface ILogger
	{
		LogSeverity LogSeverity { get; }

		void WriteLine(string message, params object[] arguments);

		void WriteDebug(string message, params object[] arguments);

		void WriteLog(string message, params object[] arguments);

		void WriteError(string message, params object[] arguments);

		void WriteWarning(string message);

		void WriteSeparator();

		string FilePath { get; }
	}
}
