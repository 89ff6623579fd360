using System.Windows.Forms;
using NetLoc;

namespace PtxUtils.Extensions
{
	/// <summary>
	/// Extensions for Windows Forms controls.
	/// </summary>
	public static class ControlExtensions
	{
		/// <summary>
		/// Localizes the control (and its children) with the installed localizer.
		/// </summary>
		public static void Ctrl(this Control ctrl)
		{
			Localizer.Ctrl(ctrl);
		}
	}
}
