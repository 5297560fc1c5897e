/*
 * Runs PowerShell script text and returns its results as strings.
 */
using System.Collections.Generic;

namespace SyviTec.Model.CommonUtilites
{
	internal interface IPowerShellExecutor
	{
		IEnumerable<string> ExecutePsScriptGetPsScriptResult(string script);
	}
}
