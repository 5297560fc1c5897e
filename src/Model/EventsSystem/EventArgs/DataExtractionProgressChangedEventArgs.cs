/*
 * Carries an overall progress percentage for progress-changed events. The constructor throws
 * InvalidDataException for values outside 0 to 100 inclusive, so any instance that was created
 * holds a value in that range.
 */
using System;
using System.IO;

namespace SyviTec.Model.EventsSystem.EventArgs
{
    public class DataExtractionProgressChangedEventArgs : System.EventArgs
    {
        public DataExtractionProgressChangedEventArgs(int progress)
        {
            Progress = progress;
        }

        private int _progress;

        public int Progress
        {
            get { return _progress; }
            private set
            {
                if(value >= 0 && value <= 100)
                {
                    _progress = value;
                } 
                else
                {
                    throw new InvalidDataException("Progress value may be between 0 and 100.");
                }
            }
        }
    }
}
