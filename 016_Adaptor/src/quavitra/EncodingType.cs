using System.Text;

namespace quavitra
{
    /// <summary>
    /// The encoding of the document.
    /// </summary>
    public enum EncodingType
    {
        /// <summary>
        /// Unicode (UTF-7)
        /// </summary>
        UTF7,

        /// <summary>
        /// Unicode (UTF-8).
        /// </summary>
        UTF8,

        /// <summary>
        /// Unicode (UTF-16).
        /// </summary>
        Unicode,

        /// <summary>
        /// Latin (1252).
        /// </summary>
        ASCII,

        /// <summary>
        /// Windows Current. Should only be used when actually reading/writing an existing file.
        /// Encoding will depend on the system's current code page. 
        /// </summary>
        WindowsCurrent,

        /// <summary>
        /// Whatever encoding the actual reader detects or the user selects. This is normally an illegal state for the encoding.
        /// </summary>
        Auto,

        /// <summary>
        /// Encodings a document in the editor is marked with.
        /// </summary>
        Default,
        Undefined,
        Utf8,
        Utf16,
        Windows1252,
        xUTF16,
        xWindows1252,
        Xhtml,
        TTF_UNICODE
    }
}
