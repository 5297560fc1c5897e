/*
 * Declares one operation for showing an exception that no caller caught.
 */
using System;

namespace SyviTec.GUIViewAndController.GUI
{
	public interface IExceptionHelper
	{
		void ShowUnhandledError(Exception exception);
	}
}
