/*
 * Tests the parsing in AvpComHelper (the profile list from an avp.com command),
 * FirefoxPreferencesJsParser (prefs.js user_pref lines) and AvzCommandLineParameters (its argument
 * line and Priority range). Temporary files and folders get GUID names and are removed in finally
 * blocks, even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.AvpCom;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.Modules.AVZ;
using SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MozillaFirefox;
using Xunit;

namespace GSI.Tests
{
    public class ParserTests
    {
        private static AvpComHelper CreateAvpComHelper()
        {
            var resolver = GsiRun.CreateResolver();
            // Builds the helper from the logger, process runner and file-system utilities that
            // Program's resolver provides.
            return new AvpComHelper(resolver.Resolve<ILogger>(), resolver.Resolve<IProcessRunUtils>(), resolver.Resolve<IFileSystemUtils>());
        }

        private static void WithTempFile(string text, Action<string> test)
        {
            var path = Path.Combine(Path.GetTempPath(), "gsi-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(path, text);
            try
            {
                test(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AvpComProfilesAreTheLinesAfterTheAvailableProfilesMark()
        {
            // The installed avp.com is copied into a fresh folder, and avp_settings.ini is written
            // beside the copy. The expected profiles match that ini: the GsiTestTask section with
            // its state after a tab, then GsiTestUpdater, which has no state.
            var folder = Path.Combine(Path.GetTempPath(), "gsi-avp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var avpCom = Path.Combine(folder, "avp.com");
                File.Copy(Path.Combine(CommonConstants.ProgramFiles, "Daldario Anti-Virus", "avp.com"), avpCom);
                File.WriteAllText(Path.Combine(folder, "avp_settings.ini"), "product=GsiTest\n[GsiTestTask]\nstate=Stopped\n[GsiTestUpdater]\n");

                var profiles = CreateAvpComHelper().GetAvailableProfilesForAvpCommand(avpCom, "EXPORT", out var supported);

                Assert.True(supported);
                Assert.Equal(new[] { "GsiTestTask\tStopped", "GsiTestUpdater" }, profiles);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("Usage: EXPORT <filename>")]
        [InlineData("Usage: EXPORT [/options] <filename>")]
        public void AvpComUsageWithoutProfileMeansProfilesAreNotSupported(string usage)
        {
            // The script prints usage text that names no profile, and the helper is expected to
            // report profiles as unsupported with an empty list. chmod runs to completion first so
            // the script is executable when the helper starts it.
            WithTempFile("#!/bin/sh\necho 'Avp stand-in'\necho '" + usage + "'\n", script =>
            {
                System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();

                var profiles = CreateAvpComHelper().GetAvailableProfilesForAvpCommand(script, "EXPORT", out var supported);

                Assert.False(supported);
                Assert.Empty(profiles);
            });
        }

        [Fact]
        public void AvpComThatCannotRunFailsTheProfileRequest()
        {
            // The GUID folder is never created, so the run cannot start. The helper is expected to
            // throw exactly Exception with "Failed run AvpCom" in its message.
            var missing = Path.Combine(Path.GetTempPath(), "gsi-missing-" + Guid.NewGuid().ToString("N"), "avp.com");

            var error = Assert.Throws<Exception>(() => CreateAvpComHelper().GetAvailableProfilesForAvpCommand(missing, "EXPORT", out _));
            Assert.Contains("Failed run AvpCom", error.Message);
        }

        [Fact]
        public void FirefoxPrefsGiveQuotedValuesAndSkipOtherLines()
        {
            // Only the unindented user_pref line with two quoted arguments should be kept. The
            // comment, the one-argument user_pref, the indented line and the pref() line are all
            // dropped, which Assert.Single checks.
            WithTempFile("// comment\n"
                + "user_pref(\"browser.startup.homepage\", \"http://gsi-test.example/\");\n"
                + "user_pref(\"gsi.test.novalue\");\n"
                + "  user_pref(\"gsi.test.indented\", \"x\");\n"
                + "pref(\"gsi.test.other\", \"y\");\n", path =>
            {
                var prefs = new FirefoxPreferencesJsParser(path).UserPref;

                Assert.Equal("http://gsi-test.example/", prefs["browser.startup.homepage"]);
                Assert.Single(prefs);
            });
        }

        [Fact]
        public void FirefoxPrefsParserRejectsMissingFile()
        {
            // The constructor itself is expected to throw for a missing file, before UserPref is
            // read.
            Assert.Throws<FileNotFoundException>(() => new FirefoxPreferencesJsParser("/nonexistent/gsi-test/prefs.js"));
        }

        [Fact]
        public void AvzArgumentsLineHasSetPropertiesAsQuotedPairs()
        {
            // Hidden mode is expected to appear as "3". Each set property becomes Name="value"
            // followed by a space, including a trailing space after the last one, and a value with
            // a space stays inside its quotes.
            var parameters = new AvzCommandLineParameters
            {
                HiddenMode = AvzCommandLineParameters.AvzHiddenMode.Hidden,
                Priority = -1,
                NQ = AvzCommandLineParameters.AvzYN.Y,
                SpoolLog = "/tmp/gsi test/avz.log",
                TempFolder = "/tmp/gsi-avz",
            };

            Assert.Equal("HiddenMode=\"3\" Priority=\"-1\" NQ=\"Y\" SpoolLog=\"/tmp/gsi test/avz.log\" TempFolder=\"/tmp/gsi-avz\" ",
                parameters.GetArgumentsLine());
        }

        [Theory]
        [InlineData(-1, true)]
        [InlineData(1, true)]
        [InlineData(null, true)]
        [InlineData(2, false)]
        [InlineData(-2, false)]
        public void AvzPriorityAcceptsOnlyMinusOneToOne(int? priority, bool accepted)
        {
            var parameters = new AvzCommandLineParameters();
            // Record.Exception gives null when the setter does not throw. So -1, 1 and null are
            // expected to be accepted, and 2 and -2 rejected.
            var error = Record.Exception(() => parameters.Priority = priority);

            Assert.Equal(accepted, error == null);
        }
    }
}
