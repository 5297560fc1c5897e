/*
 * Drives a whole extraction run. Callers set the archive and launcher paths, subscribe to
 * progress, and call RunDataExtraction with a cancel provider. Afterwards they read progress, the
 * current action and any AggregateException.
 */
using System;
using SyviTec.Model.EventsSystem.EventArgs;
using AggregateException = SyviTec.Model.Exceptions.AggregateException;

namespace SyviTec.Model
{
	public interface IGsiExecutionStarter
	{
		string DestinationArchivePath { get; set; }

		string LauncherDirectoryPath { get; set; }

		IModulesConfiguration ModulesConfiguration { get; }

		event EventHandler<DataExtractionProgressChangedEventArgs> WorkingProcessChanded;

		int CommonDataExtractionProgress { get; }

		string CurrentActionName { get; }

		AggregateException OccurredException { get; }

		void RunDataExtraction(ICancelProvider cancelProvider);
	}
}
