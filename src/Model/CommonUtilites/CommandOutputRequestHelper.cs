/*
 * Runs one external command, takes its output from standard output or from a file the command
 * writes, and appends that text, with optional decorations, to a log file. MakeRequest fills
 * Content and Exception, and AppendOutputToFile reads them, so appending has to wait until the
 * request has finished. StartRequestInThread and Join run a request on its own thread.
 * ExtractByRequestsToFile uses that pair to start every request at once, wait for each one, and
 * then append each result to one shared file in array order, reporting progress from 0 to 100.
 */
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinApi.Libs;
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SyviTec.Model.CommonUtilites
{
    public class CommandOutputRequestHelper
    {
        public string Command { get; }
        public string Arguments { get; }
        /// <summary>
        /// Arguments is never null after construction, so with no arguments this is just Command,
        /// with no trailing space.
        /// </summary>
        public string CommandWithArguments => string.IsNullOrEmpty(Arguments) ? Command : Command + " " + Arguments;
        public string WorkingDirectory { get; }
        public Encoding Encoding { get; }
        public string ContentFile { get; }

        public string OutputFile { get; set; }
        public string Header { get; set; }
        /// <summary>
        /// Set only by MakeRequest and null until then. AppendOutputToFile writes an "output is
        /// empty" line in place of a null or empty value.
        /// </summary>
        public string Content { get; private set; }
        /// <summary>
        /// Holds only the message of the exception caught in MakeRequest. The full exception text
        /// goes to the logger.
        /// </summary>
        public string Exception { get; private set; }

        /// <summary>
        /// Assigned by StartRequestInThread. Join uses it, so Join must follow
        /// StartRequestInThread; a second start replaces it, and Join then waits only for the
        /// latest thread.
        /// </summary>
        private Thread _thread;
        private readonly ILogger _logger;
        private readonly IProcessRunUtils _processRunUtils;

        /// <summary>
        /// Encoding for the system OEM code page reported by GetOEMCP, resolved once when the class
        /// is first used.
        /// </summary>
        public static readonly Encoding OemEncoding =
            Encoding.GetEncoding(Convert.ToInt32(Kernel32.GetOEMCP()));

        /// <summary>
        /// Encoding for the system ANSI code page reported by GetACP, resolved once like
        /// OemEncoding.
        /// </summary>
        public static readonly Encoding AnsiEncoding =
            Encoding.GetEncoding(Convert.ToInt32(Kernel32.GetACP()));

        public CommandOutputRequestHelper(ILogger logger
            , IProcessRunUtils processRunUtils
            , string command, string arguments = null, string workingDirectory = null, Encoding encoding = null, string contentFile = null
            , string outputFile = null
            , string header = null)
        {
            _logger = logger;
            _processRunUtils = processRunUtils;

            Header = header;
            Command = command;
            // A null argument string becomes empty, so ProcessStartSettings and
            // CommandWithArguments never receive null.
            Arguments = arguments ?? String.Empty;
            WorkingDirectory = workingDirectory;
            // May stay null; it is passed unchanged to the process utilities.
            Encoding = encoding;
            ContentFile = contentFile;
            OutputFile = outputFile;
        }

        public void MakeRequest(TimeSpan? commandExcecutionTimeout = null)
        {
            if (!commandExcecutionTimeout.HasValue)
            {
                // With no timeout given, the command is allowed 60 seconds.
                commandExcecutionTimeout = TimeSpan.FromSeconds(60);
            }

            try
            {
                var processStartSettings = new ProcessStartSettings(Command, Arguments, WorkingDirectory, commandExcecutionTimeout.Value);
                
                // With a content file, the output is read from that file after the run instead of
                // from standard output.
                if (ContentFile == null)
                {
                    Content = _processRunUtils.GetProgramOutput(processStartSettings, Encoding);
                }
                else
                {
                    Content = _processRunUtils.GetProgramOutputFileContent(processStartSettings, ContentFile, Encoding);
                }
                if (!String.IsNullOrEmpty(Content))
                {
                    _logger.WriteLog("Output content for command: '" + CommandWithArguments + "' successfully obtained.");
                }
            }
            catch (System.Exception e)
            {
                // The exception is not rethrown. Callers see a failure only through Exception and
                // an empty Content.
                Exception = e.Message;
                _logger.WriteError($"An exception occurred.\n{e}");
            }

            // Runs after the catch as well, so a failed run logs both the exception and the
            // empty-output error.
            if (String.IsNullOrEmpty(Content))
            {
                _logger.WriteError("Command '" + CommandWithArguments + "' output is empty.");
            }
        }
        public void StartRequestInThread(TimeSpan? commandExcecutionTimeout = null)
        {
            _thread = new Thread(() =>
            {
                MakeRequest(commandExcecutionTimeout);
            });

            _thread.Start();
        }

        public void Join()
        {
            _thread.Join();
        }

        public void AppendOutputToFile(string file = null
            , bool addSeparationLine = false, bool addHeader = false, bool addCommand = false, bool addException = false
            , Encoding encoding = null, bool ifContentExistOnly= false)
        {
            // An explicit file argument overrides OutputFile. If both are null or empty, nothing
            // is written.
            var fileForLog = file ?? OutputFile;

            if (String.IsNullOrEmpty(fileForLog))
            {
                _logger.WriteError("Is not defined output file for command: '" + CommandWithArguments + "'");
                return;
            }
            else if (ifContentExistOnly && String.IsNullOrEmpty(Content))
            {
                _logger.WriteError("Not append output to file: '" + fileForLog + "' because command '"
                    + CommandWithArguments + "' output is empty.");
                return;
            }

            try
            {
                // Each part is empty unless its flag is set and its value is non-empty, so
                // addHeader with a null Header adds nothing.
                String separationLine = addSeparationLine ? new String('-', 100) + "\r\n" : String.Empty;
                String headerText = addHeader && !String.IsNullOrEmpty(Header) ? Header + "\r\n" : String.Empty;
                String commandText = addCommand && !String.IsNullOrEmpty(Command) ? "Command: " + CommandWithArguments + "\r\n" : String.Empty;
                String exceptionText = addException && !String.IsNullOrEmpty(Exception) ? "Exception: " + Exception + "\r\n" : String.Empty;
                String contentText = String.IsNullOrEmpty(Content) ? "Command '" + CommandWithArguments + "' output is empty." : Content;

                // The parts are always written in the order separator, header, command, exception,
                // content, followed by CRLF. The file is created if missing, and UTF-8 is used
                // when no encoding is given.
                File.AppendAllText(fileForLog, separationLine + headerText + commandText + exceptionText  +  contentText + "\r\n", encoding ?? Encoding.UTF8);
                _logger.WriteLog("Save output for command: '" + CommandWithArguments + "' to file: '" + fileForLog + "'");
            }
            catch (System.Exception e)
            {
                _logger.WriteError($"An exception occurred while append output to file: '{fileForLog}' for command '{CommandWithArguments}':\nException: {e}");
            }
        }

        /// <summary>
        /// Extract command result for file
        /// </summary>
        /// <param name="requests"></param>
        /// <param name="file"></param>
        /// <param name="setProgressValue"></param>
        public static void ExtractByRequestsToFile(CommandOutputRequestHelper[] requests, String file
            , Action<int> setProgressValue)
        {
            try
            {
                // Progress bands are 0-15 while starting, 15-80 while joining, 80-95 while
                // appending, then 100. Integer division with 4 requests gives 3, 7, 11, 15, then
                // 31, 47, 63, 80, then 83, 87, 91, 95.
                setProgressValue(0);
                var requestCount = requests.Length;

                var index = 1;
                foreach (CommandOutputRequestHelper outputRequest in requests)
                {
                    outputRequest.StartRequestInThread();
                    //first 15 %
                    setProgressValue(15*index/requestCount);
                    index++;
                }

                index = 1;
                foreach (CommandOutputRequestHelper outputRequest in requests)
                {
                    // All requests already run concurrently, so joining in array order waits
                    // roughly as long as the slowest one.
                    outputRequest.Join();
                    setProgressValue(15 + 65*index/requestCount);
                    index++;
                }

                index = 1;
                foreach (CommandOutputRequestHelper outputRequest in requests)
                {
                    // Every flag is on, so each block carries a separator, header, command line
                    // and any exception message, in UTF-8.
                    outputRequest.AppendOutputToFile(file, true, true, true, true);
                    setProgressValue(80 + 15*index/requestCount);
                    index++;
                }
            }
            finally
            {
                // Progress reaches 100 even if an exception escapes. An empty array skips every
                // loop body, so no division by zero occurs.
                setProgressValue(100);
            }
        }
    }
}
