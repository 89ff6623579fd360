using System;
using System.Collections.Generic;
using System.ComponentModel;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Terms
{
	/// <summary>
	/// The window that adds a term to a biblical terms list or edits one (see BiblicalTermsAccess.CreateTermEditWindow).
	/// </summary>
	public interface ITermEditWindow : IDisposable
	{
		/// <summary>The verses the term occurs in</summary>
		IEnumerable<VerseRef> References { get; set; }

		AlertResult ShowModalWindow(IComponent owningControl = null);
	}
}
