namespace Paratext.Linguistics
{
    public interface IHyphenator
    {
        /// <summary>Hyphenate a word</summary>
        string HyphenateWord(string word, char hyphenChar);

        /// <summary>
        /// The hyphen character is passed to each HyphenateWord call, independently of
        /// SoftHyphenOut.
        /// </summary>
        char SoftHyphenOut { get; }
    }
}
