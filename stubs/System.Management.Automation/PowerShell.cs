// Stand-in for Windows PowerShell (System.Management.Automation), used when running GSI under Mono on
// Linux. It runs only the few pipelines GSI sends (see ScriptRunner) against WMI data kept in files
// under the stand-in Windows folder (see WmiRepository); any other script ends in the Error stream.
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private string _script = string.Empty;

        private PowerShell()
        {
        }

        public PSDataStreams Streams { get; } = new PSDataStreams();

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public PowerShell AddScript(string script)
        {
            _script = script;
            return this;
        }

        /// <summary>
        /// Runs the script; a failure that stops it (unknown command, unsupported form, unreadable
        /// data) becomes a record in Streams.Error, as a statement-terminating error does in PowerShell.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            var results = new Collection<PSObject>();
            var runner = new ScriptRunner(new WmiRepository(Environment.GetEnvironmentVariable("SystemRoot")), Streams.Error);
            try
            {
                foreach (var item in runner.Run(_script))
                {
                    results.Add(new PSObject(item));
                }
            }
            catch (Exception e)
            {
                Streams.Error.Add(new ErrorRecord(e));
            }
            return results;
        }

        public void Dispose()
        {
        }
    }
}
