/*
 * Runs external programs and returns what they produce: their standard output, the content of a
 * file they write, or just whether they finished in time. GetProgramOutput reads the redirected
 * streams directly. The file-based methods share RunProcessForOutputFile, which collects stdout
 * and stderr only for log messages, enforces the time limit and checks the exit code.
 * CleanableFile wraps the expected output file so it is deleted when the using block ends, unless
 * it was kept or moved. StartProcessAndWaitForExit polls a started process and kills it once a
 * time limit passes or the caller asks to cancel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Annotations;

namespace SyviTec.Model.CommonUtilites
{
    /// <summary>
    /// Apart from the logger there is no state; each call builds and disposes its own Process, so
    /// calls share no data.
    /// </summary>
    class ProcessRunUtils : IProcessRunUtils
    {
        private readonly ILogger _logger;

        public ProcessRunUtils(ILogger logger)
        {
            _logger = logger;
        }
        
        /// <summary>
        /// Returns program's std output.
        /// Result depends on:
        /// - programPath
        /// - arguments
        /// - outputEncoding - depends on the requested version of WinApi OemCP, i,e:
        /// 1. 866 for DOS like programs. Eg "cmd.exe /c ipconfig /all"
        /// 2. 65001 for UTF-8
        /// 3. 0 or null for the Operation System default encoding
        /// </summary>
        public string GetProgramOutput(ProcessStartSettings processStartSettings, [NotNull] Encoding outputEncoding)
        {
            // Null arguments and a null working directory become empty strings, and an empty
            // WorkingDirectory makes the child start in the current directory.
            var procStartInfo = new ProcessStartInfo(processStartSettings.programPath, processStartSettings.arguments ?? string.Empty)
            {
                UseShellExecute = false,
                ErrorDialog = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = outputEncoding,
                StandardErrorEncoding = outputEncoding,
                WorkingDirectory = processStartSettings.workingDirectory ?? string.Empty
            };
            // Handles null as well and otherwise gives the code page followed by the encoding's
            // name, e.g. 65001 and the UTF-8 name.
            string encodingStr = EncodingToString(outputEncoding);
            string procAndArgs = CombineProgramAndArgs(procStartInfo);
            _logger.WriteLog("Run program '{0}', output encoding: {1}", procAndArgs, encodingStr);

            var process = new Process { StartInfo = procStartInfo };
            using (process)
            {
                try
                {
                    process.Start();
                }
                catch (Exception ex)
                {
                    // A start failure is rethrown with the command line in the message and the
                    // original exception kept as the inner exception.
                    throw new Exception("Can't start process '" + procAndArgs + @"'. err: '" + ex.Message + @"'", ex);
                }

                // Stderr is read on its own task while stdout is read, so a child that fills the
                // stderr pipe cannot block before closing stdout. The timeout below starts
                // counting only once both streams have ended.
                var errorReader = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                string error = errorReader.Result;

                // The limit is passed as whole milliseconds, e.g. 30 seconds becomes 30000.
                if (!process.WaitForExit((int)processStartSettings.waitTimeout.TotalMilliseconds))
                {
                    // Output that was already read is discarded, and the caller only gets the
                    // TimeoutException.
                    process.Kill();
                    throw new TimeoutException("WaitForExit timeout has ran out. Process '" + procAndArgs + @"' was killed.");
                }

                // Anything written to stderr is logged as a warning but does not fail the call.
                if (!string.IsNullOrEmpty(error))
                {
                    _logger.WriteWarning("Error output for '" + procAndArgs + "': " + error);
                }

                // A non-zero exit code fails the call only when checkZeroExitCode is set;
                // otherwise stdout is returned regardless of the code.
                if (processStartSettings.checkZeroExitCode && process.ExitCode != 0)
                {
                    throw new Exception(String.Format("Process '{0}' exit code: {1}", procAndArgs, process.ExitCode));
                }

                return output;
            }
        }
        
        /// <summary>
        /// Returns program's Output file content.
        /// To read output file, the file encoding must be known in advance.
        /// If outputEncoding param is not defined - default UTF8 encoding is used to read output file
        /// Operation System check is performed over the waitTimeout.
        /// Result depends on:
        /// - programPath
        /// - arguments
        /// - tempOutputFile
        /// - outputEncoding - can be NULL
        /// </summary>
        public string GetProgramOutputFileContent(ProcessStartSettings processStartSettings, string tempOutputFile, Encoding outputEncoding)
        {
            // The program is expected to write tempOutputFile itself; its stdout and stderr are
            // only used for log messages.
            var procStartInfo = new ProcessStartInfo(processStartSettings.programPath, processStartSettings.arguments ?? string.Empty)
            {
                WorkingDirectory = processStartSettings.workingDirectory ?? string.Empty
            };

            
            // The temp file is deleted when the block ends, after the return value has been read,
            // and also when the run or the read throws.
            using (new CleanableFile(tempOutputFile))
            {
                // Timeout and exit-code exceptions from this call pass through unwrapped; only
                // read failures below are wrapped.
                RunProcessForOutputFile(procStartInfo, processStartSettings.checkZeroExitCode, processStartSettings.waitTimeout, processStartSettings.allowTryInputCreds);

                try
                {
                    // Without an encoding, ReadAllText honours UTF-8 or Unicode byte order marks
                    // and otherwise reads the file as UTF-8.
                    return outputEncoding == null ? File.ReadAllText(tempOutputFile) : File.ReadAllText(tempOutputFile, outputEncoding);
                }
                catch (Exception ex)
                {
                    string procAndArgs = CombineProgramAndArgs(procStartInfo);
                    throw new Exception("After run program '" + procAndArgs + @"', can not read output file content: '" + tempOutputFile + @"'. err: '" + ex.Message + @"'", ex);
                }
            }
        }     
    
        /// <summary>
        /// Check is Operation System check is performed over the waitTimeout.
        /// if resultFile == string.Empty output file is saved in the directory. Result depends on:
        /// - programPath
        /// - arguments
        /// - outputFile
        /// - resultFile - can be NULL
        /// </summary>
        public void SaveProgramOutputFile(ProcessStartSettings processStartSettings, string outputFile, string resultFile = null)
        {
            // Runs the program and keeps the file it writes, either where it was written or moved
            // to resultFile.
            var procStartInfo = new ProcessStartInfo(processStartSettings.programPath, processStartSettings.arguments ?? string.Empty)
            {
                WorkingDirectory = processStartSettings.workingDirectory ?? string.Empty
            };
                
            using (var cleanableFile = new CleanableFile(outputFile))
            {
                RunProcessForOutputFile(procStartInfo, processStartSettings.checkZeroExitCode, processStartSettings.waitTimeout, processStartSettings.allowTryInputCreds);

                // Null, empty or the same string as outputFile keeps the file in place. The
                // comparison is exact, so a differently written path to the same file takes the
                // move branch.
                if (string.IsNullOrEmpty(resultFile) || resultFile == outputFile)
                {
                    cleanableFile.DisableClean();
                }
                else
                {
                    // In the move branch a missing output file is an error; the keep branch does
                    // not check whether the file exists.
                    if (!cleanableFile.Exists())
                    {
                        string procAndArgs = CombineProgramAndArgs(procStartInfo);
                        throw new Exception("After run '" + procAndArgs + @"' output file does not exists: " + outputFile);
                    }

                    try
                    {
                        // After a successful move nothing exists at Name, so Dispose deletes
                        // nothing. If the move fails, e.g. because resultFile already exists,
                        // Dispose deletes outputFile.
                        cleanableFile.PersistTo(resultFile);
                    }
                    catch (Exception ex)
                    {
                        string procAndArgs = CombineProgramAndArgs(procStartInfo);
                        throw new Exception("After run '" + procAndArgs + @"', output file can not be moved: '" + outputFile + @"' to '" + resultFile + @"'. err: '" + ex.Message + @"'", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Changes the given ProcessStartInfo in place to hide the window and redirect the streams,
        /// then runs the process until it exits or the timeout passes.
        /// </summary>
        private void RunProcessForOutputFile(ProcessStartInfo processStartInfo, bool checkZeroExitCode, TimeSpan waitTimeout, bool allowTryInputCreds)
        {
            string procAndArgs = CombineProgramAndArgs(processStartInfo);

            processStartInfo.UseShellExecute = false;
            processStartInfo.ErrorDialog = false;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.RedirectStandardError = true;
            // Stdin is redirected only when lines may be typed to the program; otherwise
            // StandardInput is not used.
            processStartInfo.RedirectStandardInput = allowTryInputCreds;

            _logger.WriteLog("Run program '{0}' for output file.", procAndArgs);

            var process = new Process { StartInfo = processStartInfo };
            using (process)
            {
                // The handlers are attached before Start, but BeginCollectOutput has to come after
                // Start, because asynchronous reading needs a running process.
                var processOutputReader = new ProcessOutputReader(process);

                process.Start();

                processOutputReader.BeginCollectOutput();

                if (allowTryInputCreds)
                {
                    // In some cases this may happen:
                    // "Invalid credentials entered. 3 attempt(s) remaining. Username: Password: "
                    // so we try a couple of times.
                    process.StandardInput.WriteLine("GSI");
                    process.StandardInput.WriteLine("GSI");
                }

                // On timeout the process is killed, and at most 512 characters of each stream are
                // logged before the exception is thrown.
                if (!process.WaitForExit((int)waitTimeout.TotalMilliseconds))
                {
                    process.Kill();
                    _logger.WriteWarning("Process '" + procAndArgs + "' was killed. " + processOutputReader.FormatOutput());

                    throw new TimeoutException("WaitForExit timeout has ran out.");
                }
                // The timed wait does not wait for the output events; this one returns once both
                // streams have ended, so the collected output is complete.
                process.WaitForExit();

                // A zero exit code logs none of the output. A non-zero one either throws or logs a
                // warning with the trimmed output, depending on checkZeroExitCode.
                if (process.ExitCode != 0)
                {
                    if (checkZeroExitCode)
                    {
                        throw new Exception(String.Format("Process '{0}' exit code: {1}", procAndArgs, process.ExitCode));
                    }
                    _logger.WriteWarning(String.Format("process exit code: {0}; ", process.ExitCode) + processOutputReader.FormatOutput());
                }
            }
        }

        private string EncodingToString(Encoding outputEncoding)
        {
            return outputEncoding == null
                       ? "null"
                       : string.Format("{0} '{1}'", outputEncoding.CodePage, outputEncoding.EncodingName);
        }

        /// <summary>
        /// E.g. "regedit.exe" with "/e a.reg HKLM" gives "regedit.exe /e a.reg HKLM"; with no
        /// arguments only the file name is returned.
        /// </summary>
        private string CombineProgramAndArgs(ProcessStartInfo procStartInfo)
        {
            return string.IsNullOrEmpty(procStartInfo.Arguments)
                       ? procStartInfo.FileName
                       : procStartInfo.FileName + " " + procStartInfo.Arguments;
        }

        /// <summary>
        /// Returns program's Output file content without know the encoding.
        /// Operation System check is performed over the waitTimeout.
        /// Result depends on:
        /// - programPath
        /// - arguments
        /// - tempOutputFile
        /// </summary>
        public byte[] GetProgramOutputFileBinaryContent(ProcessStartSettings processStartSettings, string tempOutputFile)
        {
            // Follows the same flow as GetProgramOutputFileContent but returns raw bytes, so no
            // encoding is involved.
            var procStartInfo = new ProcessStartInfo(processStartSettings.programPath, processStartSettings.arguments ?? string.Empty)
            {
                WorkingDirectory = processStartSettings.workingDirectory ?? string.Empty
            };

            using (new CleanableFile(tempOutputFile))
            {
                try
                {
                    // Unlike the text variant, run failures here are also caught below, so a
                    // timeout arrives as a plain Exception with the TimeoutException inside.
                    RunProcessForOutputFile(procStartInfo, processStartSettings.checkZeroExitCode, processStartSettings.waitTimeout, processStartSettings.allowTryInputCreds);

                    return File.ReadAllBytes(tempOutputFile);
                }
                catch (Exception ex)
                {
                    string procAndArgs = CombineProgramAndArgs(procStartInfo);
                    throw new Exception("After run program '" + procAndArgs + @"', can not read output file content: '" + tempOutputFile + @"'. err: '" + ex.Message + @"'", ex);
                }
            }
        }


        /// <summary>
        /// Starts the program and waits with no cancellation; whether it finished in time is not
        /// reported to the caller.
        /// </summary>
        public void StartProcessAndWaitForExit(string programPath, string arguments, TimeSpan waitTimeout)
        {
            var procStartInfo = new ProcessStartInfo(programPath, arguments);
            StartProcessAndWaitForExit(procStartInfo, () => false, waitTimeout);
        }

        /// <summary>
        /// Returns true if the process exited. Returns false if it could not be started, or if it
        /// was killed after the limit passed or a cancel was requested.
        /// </summary>
        public bool StartProcessAndWaitForExit(ProcessStartInfo processStartInfo, Func<bool> cancelWaitProvider, TimeSpan timeLimit)
        {
            // The time limit counts from this moment, before the process is started.
            var startTime = DateTime.Now;

            Func<bool> stopFunc = () =>
                {
                    TimeSpan workTime = DateTime.Now - startTime;
                    return workTime > timeLimit || cancelWaitProvider();
                };

            // Exit is checked every two seconds, so the wait overshoots the limit by up to one
            // interval: with a 5-second limit, checks at about 2, 4 and 6 seconds stop at the
            // third.
            var checkInterval = TimeSpan.FromSeconds(2);

            using (var process = Process.Start(processStartInfo))
            {
                // Process.Start returns null when no new process is started.
                if (process == null)
                {
                    _logger.WriteError("Unable to start {0}, process is null", Path.GetFileName(processStartInfo.FileName));
                    return false;
                }

                while (!process.HasExited)
                {
                    System.Threading.Thread.Sleep(checkInterval);

                    if (stopFunc())
                    {
                        break;
                    }
                }

                // A process that exits between the last check and the break still counts as
                // finished.
                if (process.HasExited)
                {
                    return true;
                }

                _logger.WriteWarning("waiting for the process " + Path.GetFileName(processStartInfo.FileName) + " to complete has been canceled.");

                // Waiting after Kill makes sure the process is gone before it is disposed.
                process.Kill();
                process.WaitForExit();

                return false;
            }
        }

        /// <summary>
        /// Gathers the redirected stdout and stderr lines through the Process events so they can be
        /// added to log messages.
        /// </summary>
        private class ProcessOutputReader
        {
            private StringBuilder _processOutput;
            private StringBuilder _processError;
            private readonly Process _process;

            /// <summary>
            /// Allows to limit output length, 'cause sometimes some may produce a lot of lines 
            /// (i.e. when memory dump written into an output - generate TripleFault, for example)
            /// </summary>
            private const int _maxLength = 512;                


            /// <summary>
            /// E.g. stdout "ok" with empty stderr gives a newline plus "\t Process out: ok"; when
            /// both are empty the result is empty.
            /// </summary>
            public string FormatOutput()
            {
                string outStr = ProcessOutput;
                string errStr = ProcessError;

                string formatted = string.IsNullOrEmpty(outStr) ? string.Empty : Environment.NewLine + "\t Process out: " + outStr;

                if (!string.IsNullOrEmpty(errStr))
                {
                    formatted += Environment.NewLine + "\t Process err: " + errStr;
                }

                return formatted;
            }

            private string ProcessError { get { return TrimExtraLength(_processError.ToString()); } }

            private string ProcessOutput { get { return TrimExtraLength(_processOutput.ToString()); } }

            public ProcessOutputReader(Process process)
            {
                _process = process;
                _processOutput = new StringBuilder();
                _processError = new StringBuilder();

                _process.OutputDataReceived += Process_OutputDataReceived;
                _process.ErrorDataReceived += Process_ErrorDataReceived;
            }

            public void BeginCollectOutput()
            {
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            /// <summary>
            /// At end of stream Data is null, and AppendLine then adds only a line break, which the
            /// later trim removes.
            /// </summary>
            private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
            {
                _processOutput.AppendLine(e.Data);
            }

            private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
            {
                _processError.AppendLine(e.Data);
            }

            /// <summary>
            /// Trimming comes before the cut, so a 600-character output loses its leading and
            /// trailing whitespace first and then keeps its first 512 characters.
            /// </summary>
            private string TrimExtraLength(string str)
            {
                str = str.Trim();

                return str.Length > _maxLength ?  str.Substring(0, _maxLength) : str;
            }
        }

        /// <summary>
        /// Deletes the named file on Dispose unless DisableClean was called; a file that is already
        /// missing is ignored.
        /// </summary>
        private class CleanableFile : IDisposable
        {
            public string Name { get; private set; }
            public bool CleanEnabled { get; private set; }

            public CleanableFile(string file)
            {
                Name = file;
                CleanEnabled = true;
            }

            public override string ToString()
            {
                return Name;
            }

            public void Dispose()
            {
                if (CleanEnabled && File.Exists(Name))
                {
                    File.Delete(Name);
                }
            }

            public void EnableClean()
            {
                CleanEnabled = true;
            }

            public void DisableClean()
            {
                CleanEnabled = false;
            }

            public bool Exists()
            {
                return File.Exists(Name);
            }

            /// <summary>
            /// Moves the file away, after which Dispose finds nothing to delete.
            /// </summary>
            public void PersistTo(string destFileName)
            {
                File.Move(Name, destFileName);
            }
        }
    }
}
