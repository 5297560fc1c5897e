// Stand-in for Windows PowerShell (System.Management.Automation), used when running GSI under Mono on
// Linux: the streams beside the output. The stand-in writes only to Error.
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public sealed class PSDataStreams
    {
        public Collection<string> Verbose { get; } = new Collection<string>();

        public Collection<string> Warning { get; } = new Collection<string>();

        public Collection<string> Debug { get; } = new Collection<string>();

        public Collection<ErrorRecord> Error { get; } = new Collection<ErrorRecord>();
    }
}
