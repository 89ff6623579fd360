// ReSharper disable once CheckNamespace (Matches other namespace formats in ScriptureBurrito)
namespace Paratext.ScriptureBurrito.Metadata
{
    /// <summary>
    /// Schema for Copyright information, 
    /// completed January 17, 2020
    /// </summary>
    public sealed class Copyright
    {
        /// <summary>
        /// Legal licensing and distribution information for individual file ingredients. 
        /// Not required unless PublicDomain is set to false.
        /// </summary>
        public License[] Licenses { get; set; }
        /// <summary>
        /// Simple usage/redistribution terms.
        /// </summary>
        public bool PublicDomain { get; set; }
        /// <summary>
        /// Translation-specific copyright/usage notices in multiple formats.
        /// </summary>
        /// <remarks>
        /// This is likely to be a more "raw" version of the copyright text 
        /// as displayable text, a copyright statement, or the path of a file 
        /// that contains this text or data. Complex copyright alternatives 
        /// can be nested in arrays in an HTML or other container.
        /// If there is no copyright statement, do not include this object or assign it to null.</remarks>
        public StatementInfo[] ShortStatements { get; set; }

        /// <summary>
        /// Parameterless constructor leaves every member at its default, with PublicDomain false
        /// and both arrays null.
        /// </summary>
        public Copyright() { }

        /// <summary>
        /// Simple constructor for just setting the copyright text.
        /// </summary>
        /// <param name="copyrightText"></param>
        public Copyright(string copyrightText)
        {
            // Builds a one-element array with no language or MIME type set, so Licenses stays null
            // and PublicDomain stays false.
            ShortStatements = new StatementInfo[] { new StatementInfo(copyrightText) };
        }
    }

    /// <summary>
    /// Side information on copyright elements.
    /// </summary>
    public sealed class StatementInfo
    {
        /// <summary>
        /// Text statement of copyright that may contain basic formatting.
        /// </summary>
        public string Statement { get; set; }
        
        /// <summary>
        /// Language tag for the language of this copyright statement.
        /// </summary>
        public LanguageCode Lang { get; set; }

        /// <summary>
        /// Only include this for copyright statements (not titles or short copyright statements), if more rich formatting is truly needed, otherwise just include a string for the Statement element.
        /// </summary>
        /// <remarks>
        /// Simplify for where just displayed inline in a page, with possibly some direct representation like a link for URL, otherwise ignore most formatting for the mimetype of type "text/plain", lit the text would be ideal, or at least basic formatting from the like the text>/<b&gt" in an "text/html" container, where not specified just assume "text/plain"
        /// </remarks>
        public string MimeType { get; set; }

        /// <summary>
        /// Empty constructor keeps Statement, Lang and MimeType null until they are assigned.
        /// </summary>
        public StatementInfo() { }

        /// <summary>
        /// Simple constructor for just setting the statement text.
        /// </summary>
        /// <param name="statementText"></param>
        public StatementInfo(string statementText)
        {
            // Only the text is set; Lang and MimeType are left null for statements that need
            // neither.
            Statement = statementText;
        }
    }

    /// <summary>
    /// Legal licensing and distribution information for individual file ingredients.
    /// Schema for Copyright information, 
    /// completed January 17, 2020
    /// </summary>
    public sealed class License
    {
        /// <summary>
        /// Copyright or distribution license URL if it is available. If not available, include its contents in the ShortStatements section at the top level.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Path to the individual file or resource to which this license refers.
        /// </summary>
        public string Ingredient { get; set; }
    }
}
