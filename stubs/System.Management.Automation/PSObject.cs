// Stand-in for Windows PowerShell (System.Management.Automation), used when running GSI under Mono on
// Linux: wraps one object of a pipeline's output.
namespace System.Management.Automation
{
    public sealed class PSObject
    {
        public PSObject(object obj)
        {
            BaseObject = obj;
        }

        public object BaseObject { get; }

        public override string ToString()
        {
            return BaseObject?.ToString() ?? string.Empty;
        }
    }
}
