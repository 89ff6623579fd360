using System;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Adaptor;
using Paratext.Data;
using Paratext.ProjectMenu;
using quavitra;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Shows the table an HtmlProvider gives (a row per row label, a column per column id) in an HTML editor; a
	/// click on a link in it goes to the provider.
	/// </summary>
	public class HtmlTableControl : UserControl
	{
		private readonly HtmlEditorAdaptorWithoutWsPreWrap editor;
		private HtmlProvider provider;

		/// <summary>The HTML editor was made (its events and zoom may be set up).</summary>
		public event Action EditorCreated;

		public HtmlTableControl()
		{
			editor = new HtmlEditorAdaptorWithoutWsPreWrap(new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false })
			{
				Dock = DockStyle.Fill
			};
			editor.BeforeNavigate += (sender, e) =>
			{
				e.Cancel = true;
				provider?.HandleLinkClicked(HttpUtility.UrlDecode(e.Target), FindForm(), null);
			};
			Controls.Add(editor);
			HandleCreated += (sender, e) => EditorCreated?.Invoke();
		}

		public IHtmlEditorAdaptor HtmlEditor => editor;

		/// <summary>The page last shown.</summary>
		public string HTML { get; private set; } = "";

		/// <summary>Shows the provider's table (again when it says its data or a cell changed: a changed cell changes
		/// the counts of its row and column too).</summary>
		public void Initialize(ScrText scrText, HtmlProvider newProvider)
		{
			provider = newProvider;
			provider.Reload += Reload;
			provider.ValueChanged += (row, column) => Reload();
			Reload();
		}

		/// <summary>Builds the page from the provider again and shows it.</summary>
		public void Reload()
		{
			if (provider == null)
				return;
			provider.RedrawStarted();
			var html = new StringBuilder("<table class='" + provider.TableClassList(false) + "'>");
			// The provider gives the whole class attribute (" class='...'" or nothing) of headings and cells
			if (provider.ShowHeader)
			{
				html.Append("<thead><tr><th>" + provider.HeadingSpanText + "</th>");
				foreach (string column in provider.GetColumnIds(true))
					html.Append("<th" + provider.GetHeadingClass(column) + ">" + provider.GetColumnHeading(column) + "</th>");
				html.Append("</tr></thead>");
			}
			html.Append("<tbody>");
			for (int i = 0; i < provider.RowLabels.Count; i++)
			{
				string row = provider.RowLabels[i];
				html.Append("<tr class='" + provider.GetRowClass(row) + "'><th>" + provider.GetRowHeader(row) + "</th>");
				foreach (string column in provider.GetColumnIds(true))
				{
					html.Append("<td id='" + provider.GetCellId(i, row, column) + "'" + provider.GetCellClass(row, column) + ">" +
						provider.GetCellContents(row, column) + "</td>");
				}
				html.Append("</tr>");
			}
			html.Append("</tbody></table>").Append(provider.GetPostTableContent());
			HTML = html.ToString();
			editor.LoadDocument("<html><head><meta charset='utf-8'/><style>" + provider.CSS + "</style><script>" + provider.JavaScript +
				"</script></head><body>" + HTML + "</body></html>");
		}
	}
}
