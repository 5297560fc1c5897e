using System.IO;
using Xunit;

namespace GSI.Tests
{
    public class SilentRunTests
    {
        [Fact]
        public void OldGsiWrapperPutsTheMachineReportIntoTheZip()
        {
            var entries = GsiRun.Modules("OldGsiWrapper");
            Assert.Contains(entries.Keys, name => name.StartsWith("GetSystemInfo_"));
        }
    }
}
