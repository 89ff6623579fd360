using System.Diagnostics;
using System.Windows.Forms;
using Paratext.Data;

namespace Paratext.Base.Archiving
{
	/// <summary>Link labels of the archiving windows: each keeps its address in its Tag.</summary>
	public static class LinkServices
	{
		/// <summary>Gives the link its address (shown as its tool tip unless another text is given); a link
		/// without an address is disabled.</summary>
		public static void SetLinkTagAndToolTip(LinkLabel link, string url, ToolTip toolTip, string toolTipText)
		{
			link.Tag = url;
			link.Enabled = !string.IsNullOrEmpty(url);
			toolTip.SetToolTip(link, toolTipText ?? url);
		}

		/// <summary>Opens the link's address in the system's browser, when the internet settings allow it.</summary>
		public static void OpenLinkInBrowser(LinkLabel link)
		{
			string url = link?.Tag as string;
			if (!string.IsNullOrEmpty(url) && InternetAccess.IsLinkSafe(url))
				ProcessExtensions.OpenLinkInSystemBrowser(url);
		}
	}
}
