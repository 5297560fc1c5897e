using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace SyviTec.Model.CommonUtilites.Logging
{
	/// <summary>
	/// Appends lines to a log file in the temp folder; safe to call from several threads. Each
	/// line carries the time, the thread id and a severity prefix; WriteLine writes the text only.
	/// </summary>
	public class Logger : ILogger
	{
		private static readonly object SyncRoot = new object();

		public Logger()
		{
			var tempFolder = Environment.GetEnvironmentVariable("TEMP");
			var fileName = string.Format("GSI_{0:yyyyMMdd_HHmmss}_{1}.log", DateTime.Now, Process.GetCurrentProcess().Id);
			FilePath = Path.GetFullPath(Path.Combine(tempFolder, fileName));
		}

		public LogSeverity LogSeverity { get; } = LogSeverity.Debug;

		public string FilePath { get; }

		public void WriteLine(string message, params object[] arguments)
		{
			Write(LogSeverity.Info, null, Format(message, arguments));
		}

		public void WriteDebug(string message, params object[] arguments)
		{
			Write(LogSeverity.Debug, "DEBUG", Format(message, arguments));
		}

		public void WriteLog(string message, params object[] arguments)
		{
			Write(LogSeverity.Info, "INFO", Format(message, arguments));
		}

		public void WriteError(string message, params object[] arguments)
		{
			Write(LogSeverity.Error, "ERROR", Format(message, arguments));
		}

		public void WriteWarning(string message)
		{
			Write(LogSeverity.Warning, "WARNING", message);
		}

		public void WriteSeparator()
		{
			Append(CommonConstants.LogSeparator);
		}

		/// <summary>
		/// Messages without arguments are written as they are, so braces in them (exception texts,
		/// JSON) do not break formatting.
		/// </summary>
		private static string Format(string message, object[] arguments)
		{
			if (arguments == null || arguments.Length == 0)
			{
				return message;
			}
			return string.Format(message, arguments);
		}

		private void Write(LogSeverity severity, string prefix, string text)
		{
			if (severity > LogSeverity)
			{
				return;
			}

			var line = prefix == null
				? text
				: string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, prefix, text);
			Append(line + Environment.NewLine);
		}

		private void Append(string text)
		{
			lock (SyncRoot)
			{
				File.AppendAllText(FilePath, text, Encoding.UTF8);
			}
		}
	}
}
