using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using SyviTec.Annotations;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.CommonUtilites
{
    /// <summary>
    /// Runs helper programs with redirected output or an expected output file, always bounded by a
    /// timeout after which the process is killed.
    /// </summary>
    internal class ProcessRunUtils : IProcessRunUtils
    {
        private readonly ILogger _logger;

        public ProcessRunUtils(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Создаёт Process, запускает его и возвращает вывод, 
        /// проверяет наличие ошибок, 
        /// в случае ошибки пишет её в лог/файл
        /// </summary>
        public string GetProgramOutput(ProcessStartSettings processStartSettings, [NotNull] Encoding outputEncoding)
        {
            // A null arguments or working directory becomes an empty string, so the process starts
            // with no arguments in the current directory.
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

            var outputConverter = EncodingToString(outputEncoding);
            var programRunString = CombineProgramAndArgs(procStartInfo);
            _logger.WriteLog($"Run program '{programRunString}', output encoding: {outputConverter}");
            // Disposing the Process releases its handles; it does not stop a process that is still
            // running.
            using (Process proc = new Process { StartInfo = procStartInfo })
            {
                try
                {
                    // Start failures are wrapped so the message names the full command line that
                    // could not be launched.
                    proc.Start();
                }
                catch (Exception ex)
                {
                    throw new Exception($"Can't start process '{programRunString}'. err: '{ex.Message}'", ex);
                }

                // Stdout is read to the end before the wait, so the timeout only starts once the
                // program has closed its output.
                var output = proc.StandardOutput.ReadToEnd();
                // Stderr is read only after stdout ends, so a program that fills the stderr pipe
                // first can block both sides before the timeout applies.
                var stderr = proc.StandardError.ReadToEnd();

                // TotalMilliseconds is cast to int, so the timeout must stay under about 24.8
                // days; for example, 1 minute gives 60000.
                if (!proc.WaitForExit((int)processStartSettings.waitTimeout.TotalMilliseconds))
                {
                    proc.Kill();
                    throw new TimeoutException($"WaitForExit timeout has ran out. Process '{programRunString}' was killed.");
                }

                // Error output alone does not fail the call; it is logged as a warning and the
                // stdout text is still returned.
                if (!string.IsNullOrEmpty(stderr))
                {
                    _logger.WriteWarning($"Error output for '{programRunString}': {stderr}");
                }

                // A non-zero exit code fails the call only when the settings ask for the check.
                if (processStartSettings.checkZeroExitCode && proc.ExitCode != 0)
                    throw new Exception($"Process '{programRunString}' exit code: {proc.ExitCode}");

                return output;
            }
        }

        /// <summary>
        /// Runs a program that writes its result to a file, then returns that file as text and
        /// deletes it when done.
        /// </summary>
        public string GetProgramOutputFileContent(ProcessStartSettings processStartSettings, string tempOutputFile, Encoding outputEncoding)
        {
            var procStartInfo = new ProcessStartInfo(processStartSettings.programPath, processStartSettings.arguments ?? string.Empty)
            {
                UseShellExecute = false,
                ErrorDialog = false,
                CreateNoWindow = true,
                WorkingDirectory = processStartSettings.workingDirectory ?? string.Empty
            };

            // The temporary file is deleted on dispose whether the run succeeds or throws.
            using (var expectedOutputFile = new CleanableFile(tempOutputFile))
            {
                RunProcessForOutputFile(procStartInfo,
                                        processStartSettings.checkZeroExitCode,
                                        expectedOutputFile,
                                        processStartSettings.waitTimeout);
                try
                {
                    // With no encoding, ReadAllText detects the encoding from a byte order mark
                    // and falls back to UTF-8.
                    if (outputEncoding == null)
                    {
                        return File.ReadAllText(tempOutputFile);
                    }

                    return File.ReadAllText(tempOutputFile, outputEncoding);
                }
                catch (Exception e)
                {
                    var programRunString = CombineProgramAndArgs(procStartInfo);
                    throw new Exception(
                        $"After run program '{programRunString}', can not read output file content: '{tempOutputFile}'. err: '{e.Message}'", e);
                }
            }
        }

        /// <summary>
        /// Keeps the program's output file, either where it was written or moved to resultFile.
        /// </summary>
        public void SaveProgramOutputFile(ProcessStartSettings processStartSettings, string outputFile, string resultFile = null)
        {
            var procStartInfo = new ProcessStartInfo(processStartSettings.programPath, processStartSettings.arguments ?? string.Empty)
            {
                UseShellExecute = false,
                ErrorDialog = false,
                CreateNoWindow = true,
                WorkingDirectory = processStartSettings.workingDirectory ?? string.Empty
            };

            using (var expectedOutputFile = new CleanableFile(outputFile))
            {
                RunProcessForOutputFile(procStartInfo,
                                        processStartSettings.checkZeroExitCode,
                                        expectedOutputFile,
                                        processStartSettings.waitTimeout);

                // With no separate destination the file stays in place, so deletion on dispose is
                // switched off.
                if (string.IsNullOrEmpty(resultFile) || resultFile == outputFile)
                    expectedOutputFile.DisableClean(); // Nothh need to copy, just disable clean
                else
                    try
                    {
                        // File.Move throws if resultFile already exists; the original file is then
                        // deleted on dispose.
                        expectedOutputFile.PersistTo(resultFile);
                    }
                    catch (Exception e)
                    {
                        var programRunString = CombineProgramAndArgs(procStartInfo);
                        throw new Exception(
                            $"After run program '{programRunString}', can not moved output file: '{outputFile}' to '{resultFile}'. err: '{e.Message}'", e);
                    }
            }
        }

        /// <summary>
        /// Waits for the process and checks the exit code, but a missing output file only logs a
        /// warning and callers find out when they read it.
        /// </summary>
        private void RunProcessForOutputFile(ProcessStartInfo processStartInfo, bool checkZeroExitCode, CleanableFile expectedOutptut, TimeSpan waitTimeout)
        {
            var programRunString = CombineProgramAndArgs(processStartInfo);
            _logger.WriteLog($"Run program '{programRunString}' for output file.");
            using (Process proc = new Process { StartInfo = processStartInfo })
            {
                try
                {
                    proc.Start();
                }
                catch (Exception e)
                {
                    throw new Exception($"Can't start process '{programRunString}'. err: '{e.Message}'", e);
                }

                if (!proc.WaitForExit((int)waitTimeout.TotalMilliseconds))
                {
                    proc.Kill();
                    throw new TimeoutException(
                        $"WaitForExit timeout has ran out. Process '{programRunString}' was killed.");
                }

                if (checkZeroExitCode && proc.ExitCode != 0)
                    throw new Exception($"Process '{programRunString}' exit code: {proc.ExitCode}");
            }

            // This check runs after the process has been disposed and looks only at the file
            // system.
            if (!expectedOutptut.Exists())
            {
                _logger.WriteWarning("After run program output file is not found.");
            }
        }

        private string EncodingToString(Encoding outputEncoding)
        {
            return outputEncoding == null ? "null" : $"{outputEncoding.CodePage} '{outputEncoding.EncodingName}'";
        }

        private string CombineProgramAndArgs(ProcessStartInfo procStartInfo)
        {
            return string.IsNullOrEmpty(procStartInfo.Arguments) ? procStartInfo.FileName : procStartInfo.FileName + " " + procStartInfo.Arguments;
        }

        /// <summary>
        /// Holds a file path and deletes that file on dispose unless cleaning was disabled.
        /// </summary>
        private class CleanableFile : IDisposable
        {
            public CleanableFile(string file)
            {
                Name = file;
                CleanEnabled = true;
            }
            public string Name { get; }
            public bool CleanEnabled { get; private set; }

            public override string ToString()
            {
                return Name;
            }

            public void Dispose()
            {
                // After a successful PersistTo, Name no longer exists, so nothing is deleted.
                if (CleanEnabled && File.Exists(Name))
                    File.Delete(Name);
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

            public void PersistTo(string destFileName)
            {
                File.Move(Name, destFileName);
            }
        }

        public byte[] GetProgramOutputFileBinaryContent(ProcessStartSettings processStartSettings, string tempOutputFile)
        {
            var procStartInfo = new ProcessStartInfo(processStartSettings.programPath, processStartSettings.arguments ?? string.Empty)
            {
                UseShellExecute = false,
                ErrorDialog = false,
                CreateNoWindow = true,
                WorkingDirectory = processStartSettings.workingDirectory ?? string.Empty
            };

            using (var expectedOutputFile = new CleanableFile(tempOutputFile))
            {
                try
                {
                    // The run itself sits inside the try, so timeout and exit-code errors are also
                    // reported as read failures.
                    RunProcessForOutputFile(procStartInfo,
                                            processStartSettings.checkZeroExitCode,
                                            expectedOutputFile,
                                            processStartSettings.waitTimeout);

                    return File.ReadAllBytes(tempOutputFile);
                }
                catch (Exception e)
                {
                    var programRunString = CombineProgramAndArgs(procStartInfo);
                    throw new Exception(
                        $"After run program '{programRunString}', can not read output file content: '{tempOutputFile}'. err: '{e.Message}'", e);
                }
            }
        }

        /// <summary>
        /// Applies the default ProcessStartInfo settings and ignores whether the wait succeeded.
        /// </summary>
        public void StartProcessAndWaitForExit(string programPath, string arguments, TimeSpan waitTimeout)
        {
            var processStartInfo = new ProcessStartInfo(programPath, arguments);
            StartProcessAndWaitForExit(processStartInfo, () => false, waitTimeout);
        }

        /// <summary>
        /// Polls every 2 seconds until exit, the time limit or cancellation, and returns true only
        /// if the process exited.
        /// </summary>
        public bool StartProcessAndWaitForExit(ProcessStartInfo processStartInfo, Func<bool> cancelWaitProvider, TimeSpan timeLimit)
        {
            var startTime = DateTime.Now;
            Func<bool> isTimeOut = () =>
            {
                var spendedTime = DateTime.Now - startTime;
                // The cancel callback is checked on each poll, so a cancellation takes effect
                // within about 2 seconds.
                return spendedTime > timeLimit || cancelWaitProvider.Invoke();
            };

            var sleepInterval = TimeSpan.FromSeconds(2);
            // Process.Start can return null when no new process is started, so this is treated as
            // a failure.
            using (var process = Process.Start(processStartInfo))
            {
                if (process == null)
                {
                    _logger.WriteError($"Unable to start {Path.GetFileName(processStartInfo.FileName)}, process is null");
                    return false;
                }

                while (!process.HasExited)
                {
                    // Sleeps before the first check, so even a process that exits at once takes
                    // about 2 seconds.
                    System.Threading.Thread.Sleep(sleepInterval);
                    if (isTimeOut.Invoke())
                    {
                        break;
                    }
                }

                // The process may exit between the timeout check and this line; it then counts as
                // a success.
                if (process.HasExited)
                {                   
                    return true;
                }

                _logger.WriteWarning($"waiting for the process {Path.GetFileName(processStartInfo.FileName)} to complete has been canceled.");
                // After a timeout or cancellation the process is killed and awaited so it is gone
                // before returning.
                process.Kill();
                process.WaitForExit();
                return false;
            }
        }
    }
}
