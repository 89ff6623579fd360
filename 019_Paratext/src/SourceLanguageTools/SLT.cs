using Paratext.Data;
using PtxUtils;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// A source-language text shown by the source language tools, with the lemma and tag search over it.
	/// </summary>
	public class SLT
	{
		public SLT()
		{
			SearchModule = new SearchModule(this);
		}

		public SearchModule SearchModule { get; }

		/// <summary>The installed project holding the source's text and its lemma/tag files (null when not installed)</summary>
		public ScrText GetTextForSource(Enum<TextSource> source) => SLTUtils.GetDictionaryScrText(source.InternalValue);
	}
}
