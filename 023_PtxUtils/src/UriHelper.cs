using System;
using System.IO;

namespace PtxUtils
{
    public static class UriHelper
    {
        /// <summary>
        /// Create a Relative URI.
        /// </summary>
        /// <param name="relativePath">The path to be used.</param>
        /// <returns>URI pointing to the path provided.</returns>
        /// <remarks>WebBrowser BeforeNavigate callback passes relative paths with a preceding backslash. This produces
        /// a relative URI. The CefSharp callback passes a different style URI. This method allows us to create the same
        /// style relative URI as WebBrowser, so that we can reuse existing code, such as we have.</remarks>
        public static Uri CreateRelativeUri(string relativePath)
        {
            return new Uri(@"file:///" + relativePath);
        }

        public static Uri CreateAbsoluteUri(string absolutePath)
        {
            // Only two slashes are added; the rooted path itself must supply what follows the
            // scheme.
            return new Uri(@"file://" + absolutePath);
        }

        public static Uri CreateUri(string path)
        {
            // Rooted paths include ones beginning with a separator, such as "\\x", which therefore
            // take the absolute form.
            return Path.IsPathRooted(path) ? CreateAbsoluteUri(path) : CreateRelativeUri(path);
        }

    }
}
