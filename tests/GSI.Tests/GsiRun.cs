/*
 * CreateResolver, ConfigureOnly and CreateApplication each build one piece, and Modules chains
 * them for a run in a temporary zip, which it reads and deletes. ParserTests and GuiStartTests
 * reuse CreateResolver alone, to get the same services Program wires up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml;
using SyviTec;
using SyviTec.Model;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace GSI.Tests
{
    /// <summary>
    /// Runs modules the way Program does: its dependency resolver, a ModulesConfigurator read from
    /// an EnabledModules settings document, DataCollectionModulesProvider and MGsiApplication,
    /// which packs the report zip. Gives the zip's entries (path -> text).
    /// </summary>
    internal static class GsiRun
    {
        public static IDependencyResolver CreateResolver()
        {
            // ConfigureDependencyResolver is non-public and static, so it is found by reflection
            // and invoked with no target and no arguments. If it were renamed, GetMethod would
            // give null and the Invoke call would throw.
            var configure = typeof(AppArguments).Assembly.GetType("SyviTec.Program")
                .GetMethod("ConfigureDependencyResolver", BindingFlags.NonPublic | BindingFlags.Static);
            return (IDependencyResolver)configure.Invoke(null, null);
        }

        public static ModulesConfigurator ConfigureOnly(params string[] moduleClassNames)
        {
            // Each name becomes a setting with the value True. Because a read document disables
            // every unlisted module, only the named modules run.
            var settings = string.Concat(moduleClassNames.Select(name =>
                $"<setting name=\"{name}\" serializeAs=\"String\"><value>True</value></setting>"));
            var document = new XmlDocument();
            document.LoadXml($"<configuration><userSettings><EnabledModules>{settings}</EnabledModules></userSettings></configuration>");
            var configurator = new ModulesConfigurator();
            configurator.ReadModulesSettings(document.DocumentElement);
            return configurator;
        }

        public static MGsiApplication CreateApplication(IDependencyResolver resolver, IModulesConfiguration configuration, string reportPath)
        {
            var application = new MGsiApplication(new DataCollectionModulesProvider(configuration, resolver),
                resolver.Resolve<IMgsiEnvironment>(), resolver.Resolve<IGsiReportPacker>(), resolver.Resolve<ILogger>());
            application.DestinationArchivePath = reportPath;
            return application;
        }

        /// <summary>
        /// Runs only the named modules into a new report and returns its entries; a module's
        /// exception fails the call.
        /// </summary>
        public static Dictionary<string, string> Modules(params string[] moduleClassNames)
        {
            // The GUID part gives each call its own zip path, so runs do not overwrite each
            // other's reports.
            var reportPath = Path.Combine(Path.GetTempPath(), "gsi-test-" + Guid.NewGuid().ToString("N") + ".zip");
            var application = CreateApplication(CreateResolver(), ConfigureOnly(moduleClassNames), reportPath);
            application.RunDataExtraction(null);
            // A recorded module failure is rethrown before the try block is entered, so the
            // finally does not run and no delete is attempted on that path.
            if (application.OccurredException != null)
                throw application.OccurredException;
            try
            {
                return ReadZip(reportPath);
            }
            finally
            {
                File.Delete(reportPath);
            }
        }

        public static Dictionary<string, string> ReadZip(string zipPath)
        {
            using (var zip = ZipFile.OpenRead(zipPath))
            {
                // Entries with an empty Name are folder entries and are skipped. Backslashes in
                // FullName become '/' so keys look the same whatever separator the packer wrote;
                // two entries that then coincide would make ToDictionary throw. ToDictionary reads
                // eagerly, so every stream is read while the archive is still open.
                return zip.Entries.Where(entry => entry.Name.Length > 0).ToDictionary(
                    entry => entry.FullName.Replace('\\', '/'),
                    entry => new StreamReader(entry.Open()).ReadToEnd());
            }
        }
    }
}
