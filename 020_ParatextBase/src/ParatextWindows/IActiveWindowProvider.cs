using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.Repository;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;

namespace Paratext.Base.ParatextWindows
{
	/// <summary>
	/// Provides the currently active window and its verse control
	/// </summary>
	public interface IActiveWindowProvider
	{
		/// <summary>
		/// Currently active window
		/// </summary>
		ParatextWindow ActiveWindow { get; }

		/// <summary>
		/// Verse control of currently active window
		/// </summary>
		VerseControl VerseControl { get; }

		/// <summary>
		/// Go back in the reference history
		/// </summary>
		void ReferenceHistoryBackward();

		/// <summary>
		/// Go forward in the reference history
		/// </summary>
		void ReferenceHistoryForward();
	}
}
