/*
 * Bundles the options for starting an external process into a value that cannot change after
 * construction. Every field is readonly and set only by the constructor, where the exit-code check
 * and credential-retry flags default to false. A default instance has null strings and a zero
 * timeout.
 */
namespace SyviTec.Model.CommonUtilites
{
    using System;

    public struct ProcessStartSettings
    {
        public readonly string programPath;
        public readonly string arguments;
        public readonly TimeSpan waitTimeout;
        public readonly string workingDirectory;
        public readonly bool checkZeroExitCode;
        public readonly bool allowTryInputCreds;

        public ProcessStartSettings(string executableFileName, string arguments, string workingDirectory, TimeSpan waitTimeout, bool checkZeroExitCode = false, bool allowTryInputCreds = false)
        {
            programPath = executableFileName;
            this.arguments = arguments;
            this.workingDirectory = workingDirectory;
            this.waitTimeout = waitTimeout;
            this.checkZeroExitCode = checkZeroExitCode;
            this.allowTryInputCreds = allowTryInputCreds;
        }
    }
}
