using Paratext.Data;
using SIL.Scripture;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>The window listing the renderings of the terms at a reference (it follows the lexical data window)</summary>
	public interface IBiblicalTermsRenderingsWindow : IParatextWindow
	{
		/// <summary>Shows the term of the lemma at the reference (its target word links, if given)</summary>
		void FocusOnTerm(string lemma, VerseRef reference, string targetLinks, bool userGeneratedUpdate);
	}
}
