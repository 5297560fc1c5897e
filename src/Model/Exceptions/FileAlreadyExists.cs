/*
 * Exception type that only forwards a message and an optional inner exception to Exception.
 */
using System;

namespace SyviTec.Model.Exceptions
{
    public class FileAlreadyExists : Exception
    {
        public FileAlreadyExists(string message) : base(message)
        {
        }
        public FileAlreadyExists(string message, Exception innerException) : base(message, innerException)
        {
        }

    }
}
