/*
 * Declares two serializable exception types that carry only a message: one derives from
 * IOException and can wrap an inner exception, the other derives from Exception.
 */
using System;
using System.IO;

namespace Paratext.Checks.References
{
    [Serializable]
    public class InvalidXRefFileException : IOException
    {
        public InvalidXRefFileException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class MissingReferenceSettingsException : Exception
    {
        public MissingReferenceSettingsException(string message) : base(message)
        {
        }
    }
}
