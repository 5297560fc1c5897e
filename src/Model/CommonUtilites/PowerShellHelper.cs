/*
 * Runs script text in a fresh PowerShell instance for each call and returns the output objects as
 * strings. The script is logged before it runs, and afterwards the verbose and warning streams are
 * always logged. If the error stream holds anything, the debug and error streams are logged too,
 * the output is discarded and a generic exception is thrown.
 */
namespace SyviTec.Model.CommonUtilites
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using CommonUtilites.Logging;

    internal class PowerShellHelper : IPowerShellExecutor
    {
        private readonly ILogger _logger;

        public PowerShellHelper(ILogger logger)
        {
            _logger = logger;
        }

        public IEnumerable<string> ExecutePsScriptGetPsScriptResult(string script)
        {
            return ExecutePsScriptGetPsScriptResult<string>(script);
        }

        private IEnumerable<T> ExecutePsScriptGetPsScriptResult<T>(string script)
        {
            using (var ps = PowerShell.Create())
            {
                LogPowerShellScriptText(script);
                ps.AddScript(script);
                var results = ps.Invoke();

                LogPsOutputStream("Verbose", ps.Streams.Verbose);
                LogPsOutputStream("Warning", ps.Streams.Warning);

                if (ps.Streams.Error.Any())
                {
                    _logger.WriteError("An error occurred while PowerShell execute script \"{0}\"", script);
                    LogPsOutputStream("Debug", ps.Streams.Debug);
                    LogPsOutputStream("Error", ps.Streams.Error);
                    throw new Exception("PowerShell error occurred. See log for detail.");
                }

                // Select is deferred, so the cast from BaseObject runs when the caller enumerates.
                // A result that is not of type T throws InvalidCastException there, not inside
                // this method.
                return results.Select(p => (T) p.BaseObject);
            }
        }

        private void LogPowerShellScriptText(string script)
        {
            _logger.WriteSeparator();
            _logger.WriteLog("The PowerShell script that will be executed:");
            _logger.WriteSeparator();
            _logger.WriteLine(script);
            _logger.WriteSeparator();
        }

        private void LogPsOutputStream<T>(string name, IEnumerable<T> stream)
        {
            _logger.WriteSeparator();
            _logger.WriteLog("PS {0}:", name);
            foreach (var record in stream)
            {
                _logger.WriteError("ErrorDetails.Message:{0}", record);
            }
            _logger.WriteSeparator();
        }

        public IEnumerable<string> GetInstalledWindowsHotfixes()
        {
            throw new NotSupportedException();
        }
    }
}
