using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SIL.IO;

namespace PtxUtils.UI.Winforms
{
	public class SystemTools
	{
		#region Public methods

		/// <summary>
		/// The file name appends ".html" to a name from GetTempFileName, so the browser treats it
		/// as HTML. Deletion waits until application exit, because the browser may still be reading
		/// the file.
		/// </summary>
		public static void OpenInSystemBrowser(string html)
		{
			string tmp = Path.GetTempFileName() + ".html";
			try
			{
				// The deletion handler is added in the finally block, so the file is still cleaned
				// up when writing or launching throws.
				RobustFile.WriteAllText(tmp, html, Encoding.UTF8);
				ProcessExtensions.OpenLinkInSystemBrowser(Path.GetFullPath(tmp));
			}
			finally
			{
				// This event fires when the application exits, even if the browser is still open,
				// and we want to keep the temp file until then so the view will still be accurate.
				Application.ApplicationExit += (sender, args) =>
				{
					try
					{
						RobustFile.Delete(tmp);
					}
					// ReSharper disable once EmptyGeneralCatchClause
					catch
					{
						// This means that we created the temp file but we never deleted it and
						// some OS-specific process needs to clean it up for us, but that is
						// okay since it does get deleted.  Just like any other temp file.
					}
				};
			}
		}

		#endregion
	}
}
