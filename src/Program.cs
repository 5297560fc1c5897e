/*
 * Starts the application and chooses between an interactive mode and a silent mode. Main builds
 * the dependency container, resolves the logger, parses the command line and logs a startup
 * summary. Run then loads optional XML module settings and narrows them with command-line
 * switches. It builds the application object from the collector provider and the resolved
 * services. In GUI mode a EULA dialog is shown before the main form; in silent mode it goes
 * straight to data extraction. Failures after the logger exists go to the exception helper;
 * anything earlier is swallowed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using SyviTec.GUIViewAndController;
using SyviTec.GUIViewAndController.GUI;
using SyviTec.GUIViewAndController.GUI.Forms;
using SyviTec.Model;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinRegistry;
using SyviTec.SilentController;

namespace SyviTec
{
    static class Program
    {
        /// <summary>
        /// Application entrypoint.
        /// Check input for console mode arguments and start GUI or console mode.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // This outer block covers failures that happen before the exception helper exists,
            // such as building the container or resolving the logger. Those failures end the
            // process without any report.
            try
            {
                var dependencyResolver = ConfigureDependencyResolver();
                var logger = dependencyResolver.Resolve<ILogger>();
                IExceptionHelper exceptionHelper = new ExceptionHelper(launchedInDebugMode: true, logger: logger);

                try
                {
                    // Parsing runs inside the inner try, so an unknown switch reaches the
                    // exception helper instead of escaping Main.
                    AppArguments appArgs = AppArguments.Parse(args);
                    WriteThisApplicationSummaryToLog(logger, appArgs.Silent);
                    Run(dependencyResolver, appArgs);
                }
                catch (Exception ex)
                {
                    exceptionHelper.ShowUnhandledError(ex);
                }
            }
            catch
            {
                /*under disableed tracing application cannot start*/
            }
        }

        private static void Run(IDependencyResolver dependencyResolver, AppArguments appArgs)
        {
            var logger = dependencyResolver.Resolve<ILogger>();

            logger.WriteDebug("Program.Run() is invoked, used .net Framework version: {0}", appArgs.AppDotNetVersion);

            var modulesConfig = new ModulesConfigurator();

            var environment = dependencyResolver.Resolve<IMgsiEnvironment>();

            // A missing settings file gives null, and the module configuration is then left as
            // constructed. A malformed file throws, and the exception ends up in Main's inner
            // catch.
            var appSettingsDom = LoadGsiAppConfigSettings(environment.GeneralSettingsFile);
            if (appSettingsDom != null)
            {
                modulesConfig.ReadModulesSettings(appSettingsDom);
            }

            // This runs after the file settings because it only AND-s into them. A switch can
            // therefore turn a collector off, but can never re-enable one that the file disabled.
            ApplyComandLineArguments(modulesConfig, appArgs);

            var collectorsProvider = new DataCollectionModulesProvider(modulesConfig, dependencyResolver);
            var GsiApplication = new MGsiApplication(collectorsProvider, environment, dependencyResolver.Resolve<IGsiReportPacker>(), logger);

            GsiApplication.LauncherDirectoryPath = appArgs.LauncherDirectoryPath;
            GsiApplication.DestinationArchivePath = appArgs.OutputPath;

            // This call comes before RunGui, which reads EffectiveEulaCultureInfo to choose the
            // localized EULA file.
            GsiApplication.ApplyEulaEffectiveLanguage(appArgs.EulaLanguageTag);

            logger.WriteDebug("MGsiApplication instance is created");
            logger.WriteDebug("Executing assembly dirrectory path is \"{0}\"", environment.CurrentExecutableAssemblyPath);

            if (appArgs.Silent)
            {
                RunSilent(GsiApplication, logger);
            }
            else
            {
                RunGui(GsiApplication, environment, logger);
            }
        }

        /// <summary>
        /// Maps each service interface to an implementation type. Every Resolve&lt;T&gt; call in
        /// this class depends on these registrations, so this runs before anything is resolved.
        /// </summary>
        private static IDependencyResolver ConfigureDependencyResolver()
        {
            var dependencyResolver = new DependencyResolver();
            dependencyResolver.Register<IWinRegistry, WinRegistry>();
            dependencyResolver.Register<ILogger, Logger>();
            dependencyResolver.Register<IMgsiEnvironment, MGsiEnvironment>();
            dependencyResolver.Register<IProcessRunUtils, ProcessRunUtils>();
            dependencyResolver.Register<IFileSystemUtils, FileSystemUtils>();
            dependencyResolver.Register<IOldGsiHelper, OldGsiHelper>();
            dependencyResolver.Register<IGsiReportPacker, GsiReportPacker>();
            dependencyResolver.Register<IPowerShellExecutor, PowerShellHelper>();
            dependencyResolver.Register<ITextFileWriter, TextFileWriter>();
            return dependencyResolver;
        }

        private static void RunGui(MGsiApplication GsiApplication, IMgsiEnvironment environment, ILogger logger)
        {
            logger.WriteDebug("Program.RunGui() is invoked");

            // Both calls come before any form is created. SetCompatibleTextRenderingDefault throws
            // once a window exists, so they also precede the EULA dialog.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var eulaFilePath = environment.GetLocalizedEulaFilePath(GsiApplication.EffectiveEulaCultureInfo);
            var eulaForm = new EulaForm(eulaFilePath);
            var applyEulaResult = eulaForm.ShowDialog();
            // Any result other than OK, such as closing or declining the dialog, returns before
            // the view model and main form are created.
            if (applyEulaResult != DialogResult.OK)
                return;
            
            var model = new ExecuteGsiViewModel(GsiApplication);

            Application.Run(new MainForm(model, logger));
        }

        private static void RunSilent(MGsiApplication GsiApplication, ILogger logger)
        {
            logger.WriteDebug("Program.RunSilent() is invoked");

            // Silent mode shows no EULA dialog and creates no form.
            var sc = new SilentController.SilentController(GsiApplication);
            sc.StartDataExtraction();
        }

        private static XmlElement LoadGsiAppConfigSettings(string filename)
        {
            if (!File.Exists(filename))
                return null;

            var xmlDoc = new XmlDocument();
            // With no resolver, external references inside the settings document are not fetched
            // while it loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filename);
            return xmlDoc.DocumentElement;
        }

        private static void ApplyComandLineArguments(IModulesConfiguration modulesConfig, AppArguments args)
        {
            var avz = modulesConfig.GetModuleSettings(CommonConstants.AvzLogCollectorName);
            // The collector stays enabled only when it was already enabled and the method returns
            // true.
            avz.Enabled &= args.RestrictedAvzLogsCollecting();

            var winEvt = modulesConfig.GetModuleSettings(CommonConstants.WindowsEventsCollectorName);
            // For example, an interactive run with no switches makes
            // RestrictedWinEvtLogsCollecting return false, so the Windows events collector is
            // disabled here.
            winEvt.Enabled &= args.RestrictedWinEvtLogsCollecting();
        }

        private static void WriteThisApplicationSummaryToLog(ILogger logger, bool silentMode)
        {
            // A failure while writing the summary is logged as an error and does not stop startup.
            try
            {
                logger.WriteSeparator();
                logger.WriteLine(Application.CompanyName);
                logger.WriteLine(Application.ProductName + " " + Application.ProductVersion);
                logger.WriteSeparator();
                logger.WriteLog("StartupPath: {0}", Application.StartupPath);
                logger.WriteLog("Current culture: {0}", Application.CurrentCulture);
                logger.WriteLog("SilentMode: {0}", silentMode);
                logger.WriteSeparator();
            }
            catch (Exception ex)
            {
                logger.WriteError(ex.ToString());
            }
        }
    }

    /// <summary>
    /// Holds the values parsed from the command line. Parse is the only code shown that sets the
    /// three private flags, and they are read back only through the two Restricted methods.
    /// </summary>
    public class AppArguments
    {
        private bool _b2b = false;
        private bool _restrictedWinEvtLogsCollecting = false;
        private bool _restrictedAvzLogsCollecting = false;

        public string OutputPath;
        public string LauncherDirectoryPath;
        public string AppDotNetVersion;
        public string EulaLanguageTag;
        public bool Silent = false;

        public bool RestrictedWinEvtLogsCollecting()
        {
            // Returns true when any of /silent, /b2b or /rwel was given. An interactive run with
            // none of them returns false.
            return (Silent || _b2b) || _restrictedWinEvtLogsCollecting;
        }

        public bool RestrictedAvzLogsCollecting()
        {
            // Returns false only for an interactive run that has /b2b and lacks /ravz. Every other
            // combination returns true, which leaves the collector's setting unchanged.
            return !(!Silent && _b2b) || _restrictedAvzLogsCollecting;
        }

        public static AppArguments Parse(string args)
        {
            // The string is split on single spaces. A path containing spaces becomes several
            // tokens, and a double space produces an empty token, which matches no switch and
            // throws.
            return Parse(args.Split(' '));
        }

        public static AppArguments Parse(string[] args)
        {
            AppArguments appArgs = new AppArguments();

            for (int i = 0; i < args.Length; ++i)
            {
                // The token is lowercased only for matching. Values read from args[i + 1] keep
                // their original case.
                string curArg = args[i].ToLower();

                if (curArg.Equals("/silent"))
                {
                    appArgs.Silent = true;
                    continue;
                }

                // A trailing /output with no following token fails this test and falls through to
                // the throw below. If a switch is repeated, the later value overwrites the earlier
                // one.
                if (curArg.Equals("/output") && (args.Length > (i + 1)))
                {
                    var outputPath = NormalyzePathArgument(args[i + 1]);

                    appArgs.OutputPath = outputPath;
                    ++i;
                    continue;
                }

                if (curArg.Equals("/cpath") && (args.Length > (i + 1)))
                {
                    var launcherDirectoryPath = NormalyzePathArgument(args[i + 1]);

                    appArgs.LauncherDirectoryPath = launcherDirectoryPath;
                    ++i;
                    continue;
                }

                if (curArg.Equals("/rwel"))
                {
                    appArgs._restrictedWinEvtLogsCollecting = true;
                    continue;
                }

                if (curArg.Equals("/ravz"))
                {
                    appArgs._restrictedAvzLogsCollecting = true;
                    continue;
                }

                if (curArg.Equals("/b2b"))
                {
                    appArgs._b2b = true;
                    continue;
                }

                if (curArg.Equals("/fw40"))
                {
                    appArgs.AppDotNetVersion = "4";
                    continue;
                }

                if (curArg.Equals("/fw20"))
                {
                    appArgs.AppDotNetVersion = "2";
                    continue;
                }

                // A following token that begins with "/" counts as no value. For example,
                // "/eulalang /silent" throws instead of taking "/silent" as the language tag.
                if (curArg.Equals("/eulalang") && (args.Length > (i + 1) && !args[i + 1].StartsWith("/")))
                {
                    appArgs.EulaLanguageTag = args[i + 1];
                    ++i;
                    continue;
                }

                // Any unrecognized token, including an empty one, aborts parsing. The message
                // shows the token in lowercase.
                throw new Exception($"Invalid command line arguments: \"{curArg}\".");
            }

            return appArgs;
        }

        private static string NormalyzePathArgument(string rawPathArgumentValue)
        {
            /* бага в старом лончере: он часто
             * использует в командной строке вместо слеша '\' знак 
             * кавычки, этот хак помогает произвести замену '"' на '\' 
             * в аргументах лончера */

            return rawPathArgumentValue.Replace('"', Path.DirectorySeparatorChar);
        }
    }
}
