using System;
using System.IO;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.EventsSystem.EventArgs;

namespace SyviTec.Model.CommonInterfaces
{
	/// <summary>
	/// Base of every data collection module. The host sets LogFileBasePath to the run's folder;
	/// the module itself works in that folder plus its BaseDirectory, which is created before
	/// ExtractData runs.
	/// </summary>
	public abstract class Module : IModule
	{
		protected readonly ILogger _logger;

		private string _runFolderPath;
		private ICancelProvider _cancelProvider;

		protected Module(ILogger logger)
		{
			_logger = logger;
		}

		public event DataExtractionProgressChangedDelegate DataExtractionCompleted;

		public event DataExtractionProgressChangedDelegate DataExtractionProgressChanged;

		public virtual string ModuleName => GetType().Name;

		public ModulePriority Priority { get; protected set; } = ModulePriority.Medium;

		/// <summary>
		/// Set to the run's folder; read back as the module's own folder (run folder plus
		/// BaseDirectory).
		/// </summary>
		public string LogFileBasePath
		{
			get { return Path.Combine(_runFolderPath, BaseDirectory); }
			set { _runFolderPath = value; }
		}

		/// <summary>
		/// Folder of the module below the run's folder; empty means the run's folder itself.
		/// </summary>
		protected virtual string BaseDirectory => string.Empty;

		/// <summary>
		/// May be a bare name or a full path; a full path is used as it is by LogFilePath.
		/// </summary>
		public virtual string LogFileName => GetType().Name + ".txt";

		public string LogFilePath => Path.Combine(LogFileBasePath, LogFileName);

		protected virtual bool Enabled { get; set; } = true;

		/// <summary>
		/// False when no cancel provider was given (silent mode passes none).
		/// </summary>
		protected bool IsCancelRequested => _cancelProvider != null && _cancelProvider.IsCancelRequested;

		protected abstract void ExtractData(Action<int> setProgressValue);

		public void StartDataExtraction(ICancelProvider cancelProvider)
		{
			_cancelProvider = cancelProvider;

			if (!Enabled)
			{
				_logger.WriteLog("Module \"{0}\" is disabled and skipped.", ModuleName);
				return;
			}

			Directory.CreateDirectory(LogFileBasePath);
			ExtractData(RaiseProgressChanged);
			DataExtractionCompleted?.Invoke(this, new DataExtractionProgressChangedEventArgs(100));
		}

		private void RaiseProgressChanged(int progress)
		{
			DataExtractionProgressChanged?.Invoke(this, new DataExtractionProgressChangedEventArgs(progress));
		}
	}
}
