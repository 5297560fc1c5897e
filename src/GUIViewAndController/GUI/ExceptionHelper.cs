using System;
using System.Windows.Forms;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Properties;

namespace SyviTec.GUIViewAndController.GUI
{
	/// <summary>
	/// Reports an exception nobody caught: to the log, to the console, then in a message box that
	/// names the log file. The console comes before the box, so the error is seen even where no
	/// box can be shown.
	/// </summary>
	public class ExceptionHelper : IExceptionHelper
	{
		private readonly bool _launchedInDebugMode;
		private readonly ILogger _logger;

		public ExceptionHelper(bool launchedInDebugMode, ILogger logger)
		{
			_launchedInDebugMode = launchedInDebugMode;
			_logger = logger;
		}

		public void ShowUnhandledError(Exception exception)
		{
			_logger.WriteError("Unhandled exception: {0}", exception);
			Console.Error.WriteLine(exception);

			// In debug mode the box also shows the exception's message.
			var message = Resources.Program_Global_Exception_Message__ + Environment.NewLine
				+ (_launchedInDebugMode ? exception.Message + Environment.NewLine : string.Empty)
				+ Environment.NewLine
				+ Resources.Program_Run_Error_Message_ContactSupport__ + _logger.FilePath;

			MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
