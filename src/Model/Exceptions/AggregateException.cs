/*
 * Exception carrying a list of inner exceptions, whose ToString output includes every inner
 * exception's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyviTec.Model.Exceptions
{
    public class AggregateException : Exception
    {
        public AggregateException(string message)
            : this(message, new List<Exception>())
        {
        }
        /// <summary>
        /// Field initializers run before constructor bodies, so the list exists when AddRange
        /// copies the given sequence into it.
        /// </summary>
        private readonly List<Exception> _exceptions = new List<Exception>();
        public AggregateException(string message, IEnumerable<Exception> innerExceptions)
            : base(message)
        {
            _exceptions.AddRange(innerExceptions);
        }

        /// <summary>
        /// Inner exception texts are joined with ";" and a newline. Source and StackTrace are null
        /// until the exception has been thrown.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Aggregate exception {0}. Inner exceptions:{1} at {2} at {3}",
                Message, string.Join(";" + Environment.NewLine, _exceptions.Select(ex => ex.ToString()).ToArray()), Source, StackTrace);
        }
    }
}
