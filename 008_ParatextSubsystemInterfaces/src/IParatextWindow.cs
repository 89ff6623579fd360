using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>
	/// A window of the main program that shows a project (or none) at a reference and follows a scrolling group.
	/// </summary>
	public interface IParatextWindow
	{
		/// <summary>The project the window shows (null for none)</summary>
		ScrText ScriptureText { get; }

		/// <summary>The reference the window shows</summary>
		VerseRef Reference { get; }

		/// <summary>The group of windows whose reference this window follows</summary>
		Enum<ScrollGroup> ScrollingGroup { get; set; }

		bool IsDisposed { get; }

		/// <summary>Brings the window to the front and activates it</summary>
		void MakeActive();
	}
}
