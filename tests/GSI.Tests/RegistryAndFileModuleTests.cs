/*
 * Runs single GSI modules against registry values and files planted through TestInput, then checks
 * the report entries they produce. Each test sets up its input inside a using block and calls
 * GsiRun.Modules with a module name. It then reads the returned entries by their report-relative
 * path, a folder plus a file name such as one ending in .reg.txt. RegistryModuleTests covers
 * registry exports, product and plugin listings, browser settings and IWinRegistry reads.
 * FileModuleTests covers browser profile files, cached base versions and the junction collector.
 * Some report names carry Environment.MachineName, so they are built at run time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SyviTec;
using SyviTec.Model.CommonUtilites.WinRegistry;
using Xunit;

namespace GSI.Tests
{
    public class RegistryModuleTests
    {
        /// <summary>
        /// Prefix of the values these tests write; the export theory appends each report file name
        /// to it, so every file's expected content is unique.
        /// </summary>
        private const string TestValue = "gsi-test-t2-value";

        /// <summary>
        /// Each row names a module, the report folder it writes to, and one or more file=key pairs.
        /// The part before '=' is the report file name without .reg.txt; the part after it is the
        /// registry key that file must hold.
        /// </summary>
        [Theory]
        [InlineData("ControlRegistryPathExtractor", "Registry", @"HKLM_System_CurrentControlSet_Control=HKLM\System\CurrentControlSet\Control")]
        [InlineData("InstalledDotNetFrameworksInfoExtractor", "Registry", @"HCR_Net_Frameworks=HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP")]
        [InlineData("InstalledSoftwareInformationExtractor", "Registry", @"HCR_Installer_Products=HKCR\Installer\Products",
            @"HKLM_Software_Wow6432Node_Uninstall=HKLM\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
            @"HKLM_Software_Uninstall=HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"HKLM_Software_CurrentUser_Uninstall=HKCU\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall")]
        [InlineData("ProductRegistryPathExtraction", "Registry", @"HKLM_Software_DaldarioLab=HKLM\Software\DaldarioLab",
            @"HKLM_Software_Wow6432Node_DaldarioLab=HKLM\Software\Wow6432Node\DaldarioLab",
            @"HKCU_Software_DaldarioLab=HKCU\Software\DaldarioLab",
            @"HKCU_Software_Wow6432Node_DaldarioLab=HKCU\Software\Wow6432Node\DaldarioLab",
            @"HKLM_Software_Daldario_Lab=HKLM\Software\Daldario Lab",
            @"HKLM_Software_Wow6432Node_Daldario_Lab=HKLM\Software\Wow6432Node\Daldario Lab",
            @"HKCU_Software_Daldario_Lab=HKCU\Software\Daldario Lab",
            @"HKCU_Software_Wow6432Node_Daldario_Lab=HKCU\Software\Wow6432Node\Daldario Lab")]
        [InlineData("ServicesRegistryPathExtractor", "Registry", @"HKLM_System_CurrentControlSet_Services=HKLM\System\CurrentControlSet\Services")]
        [InlineData("MSIERegistryPathExtractor", "Microsoft Internet Explorer/Extensions (registry images)",
            @"HKLM_IE_Toolbar=HKLM\Software\Microsoft\Internet Explorer\Toolbar",
            @"HKCU_IE_Toolbar=HKCU\Software\Microsoft\Internet Explorer\Toolbar",
            @"HKLM_IE_Explorer_Bars=HKLM\Software\Microsoft\Internet Explorer\Explorer Bars",
            @"HKCU_IE_Explorer_Bars=HKCU\Software\Microsoft\Internet Explorer\Explorer Bars",
            @"HKLM_IE_MenuExt=HKLM\Software\Microsoft\Internet Explorer\MenuExt",
            @"HKCU_IE_MenuExt=HKCU\Software\Microsoft\Internet Explorer\MenuExt",
            @"HKLM_IE_Extensions=HKLM\Software\Microsoft\Internet Explorer\Extensions")]
        [InlineData("MSIESearchScopes", "Microsoft Internet Explorer/Search Scopes", @"SearchScopes=HKCU\Software\Microsoft\Internet Explorer\SearchScopes")]
        public void RegistryExportModuleWritesEachKeyIntoItsRegFile(string module, string folder, params string[] filesAndKeys)
        {
            using (var input = new TestInput())
            {
                foreach (var fileAndKey in filesAndKeys)
                {
                    // Example: for the Services row the value Name goes under
                    // HKLM\System\CurrentControlSet\Services\GsiTestT2 with data
                    // gsi-test-t2-valueHKLM_System_CurrentControlSet_Services, which must then
                    // appear in Registry/HKLM_System_CurrentControlSet_Services.reg.txt.
                    input.SetValue(fileAndKey.Split('=')[1] + @"\GsiTestT2", "Name", TestValue + fileAndKey.Split('=')[0]);
                }
                var entries = GsiRun.Modules(module);
                foreach (var file in filesAndKeys.Select(fileAndKey => fileAndKey.Split('=')[0]))
                {
                    // The expected line is in .reg form, with a quoted value name, '=' and quoted
                    // string data. A value written into the wrong file would carry another suffix
                    // and fail here.
                    Assert.Contains($"\"Name\"=\"{TestValue}{file}\"", entries[$"{folder}/{file}.reg.txt"]);
                }
            }
        }

        [Fact]
        public void RegistryExportSkipsAMissingKeyAndExportsTheRest()
        {
            using (var input = new TestInput())
            {
                // Only one of the eight keys this module exports gets a value in this test.
                input.SetValue(@"HKCU\Software\Wow6432Node\Daldario Lab\GsiTestT2", "Name", TestValue);
                var entries = GsiRun.Modules("ProductRegistryPathExtraction");
                Assert.Contains(TestValue, entries["Registry/HKCU_Software_Wow6432Node_Daldario_Lab.reg.txt"]);
                // A key the module cannot find yields no .reg.txt entry at all.
                Assert.False(entries.ContainsKey("Registry/HKCU_Software_Daldario_Lab.reg.txt"));
            }
        }

        [Fact]
        public void ProductInfoCollectorListsTheEnvironmentValuesOfEachProduct()
        {
            using (var input = new TestInput())
            {
                // Two products under different hives. A product's values are listed together as
                // Name:value lines in the order shown, and each product's block ends with a line
                // of 100 dashes.
                input.SetValue(@"HKLM\Software\DaldarioLab\GsiTestT2Machine\environment", "ProductName", "GSI T2 machine product");
                input.SetValue(@"HKLM\Software\DaldarioLab\GsiTestT2Machine\environment", "ProductHotfix", "HF-T2-1");
                input.SetValue(@"HKCU\Software\DaldarioLab\GsiTestT2User\environment", "ProductVersion", "7.7.7");
                // The report name carries the machine name, so the lookup key is built the same
                // way here.
                var text = GsiRun.Modules("ProductInfoCollector")[$"KL_Version_Hotfix_{Environment.MachineName}.txt"];
                Assert.Contains("ProductName:GSI T2 machine product\nProductHotfix:HF-T2-1\n" + new string('-', 100), text);
                Assert.Contains("ProductVersion:7.7.7\n" + new string('-', 100), text);
            }
        }

        [Fact]
        public void ProductInfoCollectorTakesTheHotfixFromDataWhenEnvironmentHasNone()
        {
            using (var input = new TestInput())
            {
                // The environment subkey has no ProductHotfix, so the hotfix must come from the
                // sibling Data subkey and still print right after the product name.
                input.SetValue(@"HKLM\Software\DaldarioLab\GsiTestT2Data\environment", "ProductName", "GSI T2 data product");
                input.SetValue(@"HKLM\Software\DaldarioLab\GsiTestT2Data\Data", "ProductHotfix", "HF-T2-DATA");
                var text = GsiRun.Modules("ProductInfoCollector")[$"KL_Version_Hotfix_{Environment.MachineName}.txt"];
                Assert.Contains("ProductName:GSI T2 data product\nProductHotfix:HF-T2-DATA\n", text);
            }
        }

        [Fact]
        public void RegistryReadsOfAMissingKeyGiveTheDefaultNullOrNoSubkeys()
        {
            var registry = GsiRun.CreateResolver().Resolve<IWinRegistry>();
            const string missing = @"HKCU\Software\GsiTestT2Missing";

            // Reads of a key that does not exist fall back instead of throwing. GetValue returns
            // the given default, or null when none is given, and GetSubKeys returns an empty
            // sequence.
            Assert.Equal("default", registry.GetValue(missing, "Name", "default"));
            Assert.Null(registry.GetValue(missing, "Name"));
            Assert.Empty(registry.GetSubKeys(missing));
        }

        [Fact]
        public void RegistryKeyPathsOfEachCallHoldOnlyThatKeyAndItsSubkeys()
        {
            using (var input = new TestInput())
            {
                input.SetValue(@"HKCU\Software\GsiTestT2Tree\Sub", "Name", TestValue);
                input.SetValue(@"HKCU\Software\GsiTestT2Other", "Name", TestValue);

                // Tree yields two paths, the key itself and its Sub child. The following call on
                // Other yields only its own path, so nothing from the first call's result carries
                // into the second.
                Assert.Equal(2, WinRegistry.GetAllRegistryKeyPaths(@"HKCU\Software\GsiTestT2Tree").Count());
                Assert.Single(WinRegistry.GetAllRegistryKeyPaths(@"HKCU\Software\GsiTestT2Other"));
            }
        }

        /// <summary>
        /// The trailing backslash lets a GUID be appended to form each plugin's subkey path.
        /// </summary>
        private const string PluginsKey = @"HKLM\SOFTWARE\DaldarioLab\Components\28\Plugins\";
        private const string PluginGuid = "{0C0FFEE0-7E57-4A2B-9C3D-00000000C0DE}";

        [Fact]
        public void SCPluginsCollectorWritesThePluginVersionFromItsUninstallKey()
        {
            using (var input = new TestInput())
            {
                // The plugin key supplies the display name and the uninstall string. The version
                // is read from the Windows Uninstall key named by the same GUID.
                input.SetValue(PluginsKey + PluginGuid, "DisplayName", "GSI T2 plugin");
                input.SetValue(PluginsKey + PluginGuid, "UninstallString", $"msiexec.exe /x{PluginGuid} /qb");
                input.SetValue(@"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + PluginGuid, "DisplayVersion", "9.8.7.6");
                var text = GsiRun.Modules("SCPluginsCollector")[$"KSC plugins versions/SC_Plugin_Versions__{Environment.MachineName}.txt"];
                // The expected line joins the display name, the DisplayVersion from the Uninstall
                // key and the quoted uninstall string, exactly as the module writes them.
                Assert.Contains($"GSI T2 plugin -> version: 9.8.7.6 unistall string: \"msiexec.exe /x{PluginGuid} /qb\"", text);
            }
        }

        [Fact]
        public void SCPluginsCollectorReportsAPluginWithoutUninstallKey()
        {
            using (var input = new TestInput())
            {
                // No Uninstall key is created for this GUID, so the module must write an error
                // line naming the plugin and the GUID in place of a version; the comparison
                // ignores case.
                input.SetValue(PluginsKey + PluginGuid, "DisplayName", "GSI T2 orphan plugin");
                input.SetValue(PluginsKey + PluginGuid, "UninstallString", $"msiexec.exe /x{PluginGuid} /qb");
                var text = GsiRun.Modules("SCPluginsCollector")[$"KSC plugins versions/SC_Plugin_Versions__{Environment.MachineName}.txt"];
                Assert.Contains($"ERROR: For plugin GSI T2 orphan plugin with GUID: {PluginGuid} was not found unistall Windows registry key", text, StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void IEFeaturesExtractorWritesStartPagesAndSettingsThatDifferFromDefaults()
        {
            using (var input = new TestInput())
            {
                // Secondary Start Pages is a multi-string value. StartPage.txt prints each of its
                // entries on its own line, after the primary page and a blank line.
                input.SetValue(@"HKCU\Software\Microsoft\Internet Explorer\Main", "Start Page", "http://gsi-t2.example/start");
                input.SetValue(@"HKCU\Software\Microsoft\Internet Explorer\Main", "Secondary Start Pages", new[] { "http://gsi-t2.example/a", "http://gsi-t2.example/b" });
                input.SetValue(@"HKLM\Software\Microsoft\Internet Explorer\Main", "Search Page", "http://gsi-t2.example/search");
                var entries = GsiRun.Modules("IEFeaturesExtractor");
                Assert.Equal("Primary start page:\nhttp://gsi-t2.example/start\n\nSecondary start pages:\nhttp://gsi-t2.example/a\nhttp://gsi-t2.example/b\n",
                    entries["Microsoft Internet Explorer/StartPage.txt"]);
                // Settings that differ from the module's defaults are written per hive in the
                // upper-cased difference format, with the compared value in parentheses. The HKLM
                // search page and the HKCU start page each land in their hive's file.
                Assert.Contains("[CHANGE] \"SEARCH PAGE\"=\"HTTP://GSI-T2.EXAMPLE/SEARCH\" (HTTP://GO.MICROSOFT.COM/FWLINK/?LINKID=54896)",
                    entries["Microsoft Internet Explorer/MsIe_HKLM_SettingDifference.txt"]);
                Assert.Contains("[CHANGE] \"START PAGE\"=\"HTTP://GSI-T2.EXAMPLE/START\" (HTTP://GO.MICROSOFT.COM/FWLINK/?LINKID=69157)",
                    entries["Microsoft Internet Explorer/MsIe_HKCU_SettingDifference.txt"]);
            }
        }
    }

    public class FileModuleTests
    {
        [Fact]
        public void ChromeFeatureExtractorWritesHomePageSearchProviderAndExtensions()
        {
            using (var input = new TestInput())
            {
                // Writes a Preferences JSON for the default profile under local application data.
                // The extension whose settings object is empty has no manifest name and must be
                // left out of Plugins.txt.
                input.WriteFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "User Data", "Default", "Preferences"),
                    "{\"homepage\":\"http://gsi-t2.example/chrome\",\"homepage_is_newtabpage\":false," +
                    "\"default_search_provider_data\":{\"template_url_data\":{\"keyword\":\"gsi-t2-search\"}}," +
                    "\"extensions\":{\"settings\":{\"gsit2ext\":{\"manifest\":{\"name\":\"GSI T2 extension\"}},\"nameless\":{}}}}");
                var entries = GsiRun.Modules("ChromeFeatureExtractor");
                // The JSON false is written as "False", the .NET text for a bool.
                Assert.Equal("homepage:\"http://gsi-t2.example/chrome\"\nhomepage_is_newtabpage:\"False\"\n", entries["Google Chrome/StartPage.txt"]);
                // The space after the colon shows the search provider data is re-formatted and not
                // copied byte for byte.
                Assert.Contains("\"keyword\": \"gsi-t2-search\"", entries["Google Chrome/SearchOptions.txt"]);
                Assert.Equal("GSI T2 extension\n", entries["Google Chrome/Plugins.txt"]);
            }
        }

        [Fact]
        public void FirefoxFeatureExtractorWritesHomePageAndSearchEngineOfEachProfile()
        {
            using (var input = new TestInput())
            {
                var prefs = MakeFirefoxProfile(input);
                var entries = GsiRun.Modules("FirefoxFeatureExtractor");
                // Each value line names the prefs.js it came from, so the full path returned by
                // MakeFirefoxProfile is part of the expected text.
                Assert.Contains($"browser.startup.homepage:\"http://gsi-t2.example/firefox\" was extracted from this file: \"{prefs}\"", entries["Mozilla Firefox/StartPage.txt"]);
                Assert.Contains("browser.search.selectedEngine:\"GsiT2Engine\"", entries["Mozilla Firefox/SearchOptions.txt"]);
            }
        }

        [Fact]
        public void FirefoxFilesCollectorCopiesEachProfilesPreferenceFiles()
        {
            using (var input = new TestInput())
            {
                MakeFirefoxProfile(input);
                var entries = GsiRun.Modules("FirefoxFilesCollector");
                // Copied files go under the profile folder's name with .txt appended, and both
                // user.js and prefs.js must be there.
                Assert.Contains("http://gsi-t2.example/firefox", entries["Mozilla Firefox/gsit2.default/prefs.js.txt"]);
                Assert.Contains("gsi.t2", entries["Mozilla Firefox/gsit2.default/user.js.txt"]);
            }
        }

        /// <summary>
        /// Creates one profile folder, gsit2.default, under roaming application data. It holds a
        /// user.js and a prefs.js with a home page and a search engine, and the method returns the
        /// prefs.js path that WriteFile gives back.
        /// </summary>
        private static string MakeFirefoxProfile(TestInput input)
        {
            var profile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox", "Profiles", "gsit2.default");
            input.WriteFile(Path.Combine(profile, "user.js"), "user_pref(\"gsi.t2\", \"user\");\n");
            return input.WriteFile(Path.Combine(profile, "prefs.js"),
                "user_pref(\"browser.startup.homepage\", \"http://gsi-t2.example/firefox\");\nuser_pref(\"browser.search.selectedEngine\", \"GsiT2Engine\");\n");
        }

        [Fact]
        public void KlBasesVersExtractorListsCachedBasesWithTheirVersions()
        {
            using (var input = new TestInput())
            {
                // The GSI assembly is used because it is a file with a real version resource.
                var gsi = typeof(AppArguments).Assembly.Location;
                // One cached base sits directly in the common data cache and the other in a
                // subfolder of the user cache, so both locations and the nested search are
                // covered. The numeric suffixes after .dll and .kdl stay part of the names.
                var common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daldario Lab", "GsiTestT2", "Bases", "Cache", "gsit2.dll.123");
                var user = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Daldario Lab", "GsiTestT2", "Bases", "Cache", "sub", "gsit2.kdl.456");
                // File.Copy needs the folders to exist already, so WriteFile creates each path
                // through TestInput first; the copy then overwrites it with the assembly.
                input.WriteFile(common, "");
                input.WriteFile(user, "");
                File.Copy(gsi, common, true);
                File.Copy(gsi, user, true);
                var text = GsiRun.Modules("KlBasesVersExtractor")[$"KL_Bases_Versions_{Environment.MachineName}.txt"];
                var version = FileVersionInfo.GetVersionInfo(gsi).FileVersion;
                // Each line is the full path, " -> version: ", and the FileVersion the system
                // reports for the assembly.
                Assert.Contains($"{common} -> version: {version}\n", text);
                Assert.Contains($"{user} -> version: {version}\n", text);
            }
        }

        [Fact]
        public void ApplicationDataJunctionPointsCollectorWritesNothingOffNtfs()
        {
            // Runs without TestInput, and only checks that no entry starts with
            // Junction_ProgramData_.
            var entries = GsiRun.Modules("ApplicationDataJunctionPointsCollector");
            Assert.DoesNotContain(entries.Keys, name => name.StartsWith("Junction_ProgramData_"));
        }
    }
}
