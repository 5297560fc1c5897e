/*
 * Pluggable collector with a name, priority and settable log base path. It is started with a
 * cancel provider and reports progress and completion through events.
 */
namespace SyviTec.Model.CommonInterfaces
{
	public interface IModule
	{
		string LogFileBasePath { get; set; }

		string ModuleName { get; }

		ModulePriority Priority { get; }

		event DataExtractionProgressChangedDelegate DataExtractionCompleted;

		event DataExtractionProgressChangedDelegate DataExtractionProgressChanged;

		void StartDataExtraction(ICancelProvider cancelProvider);
	}
}
