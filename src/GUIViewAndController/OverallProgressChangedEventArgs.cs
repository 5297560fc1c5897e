/*
 * Progress of the whole run (0-100) and the name of the module running at that moment.
 */
using System;

namespace SyviTec.GUIViewAndController
{
    public class OverallProgressChangedEventArgs : EventArgs
    {
        public OverallProgressChangedEventArgs(int progress, string moduleName)
        {
            Progress = progress;
            ModuleName = moduleName;
        }

        public int Progress { get; private set; }

        public string ModuleName { get; private set; }
    }
}
