using System.Collections.Generic;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace Paratext.Terms
{
	/// <summary>
	/// The window that adds a term to a biblical terms list or edits one (see BiblicalTermsAccess.CreateTermEditWindow).
	/// </summary>
	public interface ITermEditWindow : IModalWindow
	{
		/// <summary>The verses the term occurs in</summary>
		IEnumerable<VerseRef> References { get; set; }
	}
}
