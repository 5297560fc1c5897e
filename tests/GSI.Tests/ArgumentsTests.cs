/*
 * Tests command-line parsing in AppArguments, report path normalising in
 * CommonUtilites.NormalizeReportFileName, and module enabling in ModulesConfigurator. Every test
 * builds its own objects. The only shared state is the Desktop folder, which is read once and used
 * to expand "<desktop>" in expected paths.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using SyviTec;
using SyviTec.Model;
using Xunit;

namespace GSI.Tests
{
    public class ArgumentsTests
    {
        private static readonly string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        /// <summary>
        /// Splits on single spaces and drops empty entries, so a value that contains a space cannot
        /// be written here. An empty line gives an empty array, which the first theory row uses for
        /// the case with no switches.
        /// </summary>
        private static AppArguments Parse(string line)
        {
            return AppArguments.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void EachSwitchIsReadCaseInsensitivelyWithItsValue()
        {
            // The mixed-case switch names show that case is ignored. /fw40 is expected to give "4"
            // and /fw20 to give "2".
            var args = Parse("/SILENT /Output /tmp/Out.zip /cpath /tmp/Launcher /fw40 /eulalang ru-RU");

            Assert.True(args.Silent);
            Assert.Equal("/tmp/Out.zip", args.OutputPath);
            Assert.Equal("/tmp/Launcher", args.LauncherDirectoryPath);
            Assert.Equal("4", args.AppDotNetVersion);
            Assert.Equal("ru-RU", args.EulaLanguageTag);
            Assert.Equal("2", Parse("/fw20").AppDotNetVersion);
        }

        /// <summary>
        /// Each row gives the expected results of RestrictedAvzLogsCollecting and
        /// RestrictedWinEvtLogsCollecting. With no switches, only the AVZ call gives true. /b2b
        /// alone gives true only for event logs. Adding /silent or /ravz to /b2b makes both true,
        /// and /rwel alone makes both true.
        /// </summary>
        [Theory]
        [InlineData("", true, false)]
        [InlineData("/silent", true, true)]
        [InlineData("/b2b", false, true)]
        [InlineData("/b2b /silent", true, true)]
        [InlineData("/b2b /ravz", true, true)]
        [InlineData("/rwel", true, true)]
        public void B2bSilentAndRestrictionSwitchesDecideAvzAndEventLogCollection(string line, bool avz, bool eventLogs)
        {
            var args = Parse(line);

            Assert.Equal(avz, args.RestrictedAvzLogsCollecting());
            Assert.Equal(eventLogs, args.RestrictedWinEvtLogsCollecting());
        }

        /// <summary>
        /// A value switch is rejected when it comes last or is followed by another switch: in
        /// "/eulalang /silent", /silent is not taken as the value. An unknown switch is rejected as
        /// well. The message names the offending switch.
        /// </summary>
        [Theory]
        [InlineData("/silent /output", "/output")]
        [InlineData("/cpath", "/cpath")]
        [InlineData("/eulalang /silent", "/eulalang")]
        [InlineData("/silent /nonsense", "/nonsense")]
        public void MissingValueOrUnknownSwitchIsRejected(string line, string culprit)
        {
            // Assert.Throws<Exception> passes only for exactly Exception, not for a subclass.
            var error = Assert.Throws<Exception>(() => Parse(line));
            Assert.Equal($"Invalid command line arguments: \"{culprit}\".", error.Message);
        }

        [Fact]
        public void QuotesInPathValuesBecomeDirectorySeparators()
        {
            // Each double quote in a path value becomes a directory separator, so "tmp"gsi"r.zip
            // turns into <sep>tmp<sep>gsi<sep>r.zip. The expectation is built from
            // Path.DirectorySeparatorChar, so it holds on any platform.
            var args = Parse("/output \"tmp\"gsi\"r.zip /cpath \"opt\"launcher");

            var sep = Path.DirectorySeparatorChar;
            Assert.Equal($"{sep}tmp{sep}gsi{sep}r.zip", args.OutputPath);
            Assert.Equal($"{sep}opt{sep}launcher", args.LauncherDirectoryPath);
        }

        /// <summary>
        /// A bare name with no base goes to the Desktop. A relative path is joined to the base, and
        /// a rooted path ignores the base. ".zip" is appended to another extension rather than
        /// replacing it, so r.txt becomes r.txt.zip. The expected strings use '/', so these rows
        /// assume a Unix-style separator.
        /// </summary>
        [Theory]
        [InlineData("report", null, "<desktop>/report.zip")]
        [InlineData("sub/r.zip", "/base", "/base/sub/r.zip")]
        [InlineData("/tmp/r.txt", null, "/tmp/r.txt.zip")]
        [InlineData("/tmp/r.zip", "/base", "/tmp/r.zip")]
        [InlineData("/r.zip", null, "/r.zip")]
        public void ReportPathIsRootedAndGetsZipExtension(string output, string baseDirectory, string expected)
        {
            Assert.Equal(expected.Replace("<desktop>", Desktop), CommonUtilites.NormalizeReportFileName(output, baseDirectory));
        }

        /// <summary>
        /// Unlike the bare name "report", an empty output or a relative path with a folder and no
        /// base gives a generated name on the Desktop. The regex checks only the GSI6_ prefix, the
        /// .zip end and the absence of '/', '\' and ':'.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("sub/r.zip")]
        public void EmptyOrUnbasedRelativeReportPathGivesTimestampedDesktopZip(string output)
        {
            var path = CommonUtilites.NormalizeReportFileName(output, null);

            Assert.Equal(Desktop, Path.GetDirectoryName(path));
            Assert.Matches(new Regex(@"^GSI6_[^/\\:]+\.zip$"), Path.GetFileName(path));
        }

        [Fact]
        public void WithoutSettingsFileEveryModuleIsEnabled()
        {
            // A configurator that has read no settings treats any module name as enabled, in both
            // IsModuleEnabled and the settings object.
            var configurator = new ModulesConfigurator();

            Assert.True(configurator.IsModuleEnabled("AnyModule"));
            Assert.True(configurator.GetModuleSettings("AnyModule").Enabled);
        }

        [Theory]
        [InlineData("<value>True</value>", true)]
        [InlineData("<value>False</value>", false)]
        [InlineData("<value>yes</value>", false)]
        [InlineData("", false)]
        public void SettingsFileEnablesOnlyListedModulesWithTrueValue(string value, bool enabled)
        {
            var document = new XmlDocument();
            // Besides the "Listed" row, the document has a setting with no name attribute and
            // value True. Only the exact text True enables a module; "yes" and empty content do
            // not. Once a document is read, unlisted names are disabled, the opposite of the
            // default above.
            document.LoadXml("<configuration><userSettings><EnabledModules>"
                + $"<setting name=\"Listed\">{value}</setting><setting><value>True</value></setting>"
                + "</EnabledModules></userSettings></configuration>");
            var configurator = new ModulesConfigurator();
            configurator.ReadModulesSettings(document.DocumentElement);

            Assert.Equal(enabled, configurator.IsModuleEnabled("Listed"));
            Assert.False(configurator.IsModuleEnabled("Unlisted"));
            Assert.False(configurator.GetModuleSettings("Unlisted").Enabled);
        }

        [Fact]
        public void ChangedModuleSettingsAreKeptByTheConfigurator()
        {
            var configurator = new ModulesConfigurator();
            configurator.GetModuleSettings("AvzLogsCollector").Enabled = false;

            Assert.False(configurator.IsModuleEnabled("AvzLogsCollector"));
            // GetModuleSettings gives the same instance for a name on every call, so setting
            // Enabled to false on it is seen by IsModuleEnabled.
            Assert.Same(configurator.GetModuleSettings("AvzLogsCollector"), configurator.GetModuleSettings("AvzLogsCollector"));
        }
    }
}
