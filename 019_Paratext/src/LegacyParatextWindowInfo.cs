using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Xml.Serialization;
using Paratext.Data;
using PtxUtils;
using Paratext.Base.ParatextWindows;
using SIL.Scripture;

namespace Paratext
{
	/// <summary>
	/// Helps making certain legacy window positions operations backwards compatible,
	/// even though the Paratext window in question is no longer a ParatextWindow instance
	/// </summary>
	public class LegacyParatextWindowInfo
	{
		/// <summary>
		/// The X-position of the top-left corner of this window.
		/// </summary>
		public readonly int X;

		/// <summary>
		/// The Y-position of the top-left corner of this window.
		/// </summary>
		public readonly int Y;

		/// <summary>
		/// An instance of the window.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "window",
			Justification = "Parameter names must match the names of associated readonly members for code contracts.")]
		public readonly ParatextWindow Window;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="window">An instance of the window.</param>
		/// <param name="x">The X-position of the window.</param>
		/// <param name="y">The Y-position of the window.</param>
		public LegacyParatextWindowInfo(ParatextWindow window, int x, int y)
		{
			// Stores the window reference as given, with no null check and no copy; X and Y hold
			// the position separately from the window's own location.
			Window = window;
			X = x;
			Y = y;
		}
	}
}
