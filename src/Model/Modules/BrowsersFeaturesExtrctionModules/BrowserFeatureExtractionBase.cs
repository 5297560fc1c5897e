/*
 * Base for the browser modules: ExtractData runs four steps in a fixed order (home page, search
 * options, non-default settings, installed extensions), and each step is wrapped so that an
 * exception is recorded instead of stopping the remaining steps. After all four have run, any
 * recorded exceptions are thrown together as one Model.Exceptions.AggregateException. Subclasses
 * implement the steps and use the Write helpers, which append non-empty text to named files under
 * LogFileBasePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.Exceptions;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules
{
	public abstract class BrowserFeatureExtractionBase : Module
	{
		public BrowserFeatureExtractionBase(ILogger logger)
			: base(logger)
		{
			Priority = ModulePriority.Low;
		}

		protected override void ExtractData(Action<int> setProgressValue)
		{
			InnerExtractData();
			ThrowIfAnyExceptionsOccured();
		}

		/// <summary>
		/// SafeExecute adds to this list and ThrowIfAnyExceptionsOccured reads it; when no step
		/// fails it stays empty and nothing is thrown.
		/// </summary>
		private readonly List<Exception> _innerExceptions = new List<Exception>();

		private void InnerExtractData()
		{
			SafeExecute(ExtractHomePage);
			SafeExecute(ExtactSearchOptions);
			SafeExecute(ExtractNonDefaultSettings);
			SafeExecute(ExtractInstalledExtensions);
		}

		private void SafeExecute(Action method)
		{
			try
			{
				method();
			}
			catch (Exception ex)
			{
				_innerExceptions.Add(ex);
			}
		}

		private void ThrowIfAnyExceptionsOccured()
		{
			if(_innerExceptions.Any())
				throw new Model.Exceptions.AggregateException("Aggregate exception.", _innerExceptions);
		}

		protected abstract void ExtractHomePage();

		protected void WriteTextToHomepageFile(string text)
		{
            WriteIfTextIsNotEmpty("StartPage.txt", text);
		}

        protected void WriteTextToPluginsFile(string text)
	    {
	        WriteIfTextIsNotEmpty("Plugins.txt", text);
	    }

	    protected void WriteTextToSearchOptionsFile(string text)
	    {
	        WriteIfTextIsNotEmpty("SearchOptions.txt", text);
	    }

	    /// <summary>
	    /// Null or empty text writes nothing and creates no file. Otherwise the text plus a newline
	    /// is appended, so repeated calls within one run build up in the same file.
	    /// </summary>
	    private void WriteIfTextIsNotEmpty(string fileName, string text)
	    {
            var filePath = Path.Combine(LogFileBasePath, fileName);
            if (!String.IsNullOrEmpty(text))
            {
                File.AppendAllText(filePath, text + Environment.NewLine);
            }
	    }

		protected abstract void ExtactSearchOptions();

		protected abstract void ExtractNonDefaultSettings();

		protected abstract void ExtractInstalledExtensions();
	}
}
