using SIL.Scripture;

namespace Paratext.Linguistics
{
    public interface IHyphenator
    {
        /// <summary>Hyphenate a word</summary>
        string HyphenateWord(string word, char hyphenChar);

        /// <summary>Hyphenate the words of the text of USFM (of the book of the reference)</summary>
        string HyphenateUsfm(string usfm, VerseRef vref, char hyphenChar);

        /// <summary>
        /// The hyphen character is passed to each HyphenateWord call, independently of
        /// SoftHyphenOut.
        /// </summary>
        char SoftHyphenOut { get; }
    }
}
