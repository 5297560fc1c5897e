// Stand-in for Windows PowerShell (System.Management.Automation), used when running GSI under Mono on
// Linux: one record of the Error stream; like PowerShell's, it prints as its exception's message.
namespace System.Management.Automation
{
    public sealed class ErrorRecord
    {
        private readonly Exception _exception;

        public ErrorRecord(Exception exception)
        {
            _exception = exception;
        }

        public override string ToString()
        {
            return _exception.Message;
        }
    }
}
