using HelpSystem;
using NetLoc;
using Json = Newtonsoft.Json.Linq;
using Paratext.Archiving;		// Resources...
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using PtxUtils;
using PtxUtils.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Dialog that loads the agencies from GBC and lets the user choose one of them.
	/// </summary>
	public partial class ChooseGBCAgencyForm : Form
	{
		readonly string baseUri = InternetAccess.GBCServer;
		private readonly RESTClient restClient;
		IEnumerable<GBCAgency> gbcAgencies;				// null if can't read Agencies.  
		bool forceClose = false;					// set true when there is nothing for user to do
		readonly string initialGbcAgencyIdToSelect;	// if unspecified, empty string
		private GBCAgency selectedGbcAgency = null;	// The one that has been selected
		private List<GBCAgency> filteredAgencies;	// Current list of filtered agencies
		private readonly DBLUser user;

		/// <summary>
		/// Constructor Initializes the form and loads the Agencies from GBC.
		/// </summary>
		/// <param name="user"></param>
		/// <param name="gbcAgencyIdToSelect">id of the agency to select initially, if any</param>
		/// <param name="searchFilter">initial search filter, if any</param>
		public ChooseGBCAgencyForm(DBLUser user, string gbcAgencyIdToSelect, string searchFilter)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);

			this.user = user;

			// Set the CSS style for listing sites
			SetupCss();

			// An empty id is treated as "nothing to preselect" by the selection loop.
			initialGbcAgencyIdToSelect = gbcAgencyIdToSelect ?? string.Empty;

			if (!string.IsNullOrEmpty(searchFilter) && !string.IsNullOrEmpty(searchFilter.Trim()))
			{
				uiSearch.Text = searchFilter;
			}

			restClient = new RESTClient(baseUri, Paratext.Data.RegistryServerAccess.ApplicationProduct.DefaultVersion);
			// Loading happens before the form is shown. Failures are only recorded in forceClose,
			// and the Shown handler acts on them.
			UILoadAgenciesCancelable();
		}

		private void SetupCss()
		{
			var sb = new StringBuilder();
			sb.AppendLine(@"td { vertical-align: top; }");
			sb.AppendLine(@"tr.unselected td.odd { background-color: #E0E0E0; }");
			sb.AppendLine(@"tr.unselected td.even { background-color: #F0F0F0; }");
			uiAgencies.Css = sb.ToString();
			uiAgencies.Reload();
		}

		/// <summary>
		/// Allow presses on the Select button if something has been selected in the list, else
		/// disable the Select button.
		/// </summary>
		private void EnableUiSelect()
		{
			// Both must hold. A list index without a matching agency, or the reverse, leaves
			// Select disabled.
			uiSelect.Enabled = uiAgencies.SelectedIndex >= 0 && selectedGbcAgency != null;
		}

		/// <summary>
		/// Get the agencies from GBC. This is cancellable, and assumes nothing has been loaded yet.
		/// </summary>
		private void UILoadAgenciesCancelable()
		{
			try
			{
				ProgressUtils.Execute(Localizer.Str("ChooseGBCAgencyForm_1", "Querying GBC Agencies"),
					CancelModes.OnSingle, () => gbcAgencies = LoadAgenciesFromGBC(), false);
			}
			catch (ProgressCancelledException)
			{
				forceClose = true;
			}
			catch (CannotConnectException)
			{
				forceClose = true;
				ShowMessage(Localizer.Str("ChooseGBCAgencyForm_2", "Unable to connect to GBC."), AlertLevel.Warning);
			}
			catch (ConnectionLostException)
			{
				// A lost connection or a server error leaves the dialog open. gbcAgencies stays
				// null, so the list shows empty.
				ShowMessage(Localizer.Str("ChooseGBCAgencyForm_3", "Connection lost to GBC."), AlertLevel.Warning);
			}
			catch (HttpException ex)
			{
				// parse the html body to provide a more specific message
				var messageLines = ex.Message.Split('\n');
				var message = Localizer.Str("ChooseGBCAgencyForm_4", "GBC Server error") + ": ";
				if (messageLines.Length > 1)
				{
					// For "A\nB\nC\n" the split gives A, B, C and "", so this picks "C": the last
					// line when the message ends in a newline.
					message += messageLines[messageLines.Length - 2];
				}
				
				ShowMessage(message, AlertLevel.Warning);
			}
		}

		private static void ShowMessage(string message, AlertLevel level)
		{
			Alert.Show(message, Localizer.Str("ChooseGBCAgencyForm_5", "Paratext"), AlertButtons.OK, level);
		}

		/// <summary>
		/// Load agencies, using REST Protocol to GBC. This is cancellable.
		/// To make this cancellable, it must be a separate thread, and cannot directly alter the UI.
		/// </summary>
		private IEnumerable<GBCAgency> LoadAgenciesFromGBC()
		{
			// Fire off the request
			var entries = new List<string> { };
			string unsafeTraceField = null;
			// Without full credentials the read-only key is used. The password is checked but
			// never sent.
			if (user == null || string.IsNullOrEmpty(user.Username) || string.IsNullOrEmpty(user.Password) ||
				string.IsNullOrEmpty(user.DBLKey))
			{
				entries.AddRange(new[] { "key", ChooseGBCAgencyFormResources.GBCKeyReadOnly });
				unsafeTraceField = "key";
			}
			else
			{
				entries.AddRange(new[] { "dbl_email", user.Username, "dbl_key", user.DBLKey });
				unsafeTraceField = "dbl_key";
			}

			var callOptions = new RESTClient.CgiCallOptions { UnsafeTraceField = unsafeTraceField };
			var response = restClient.Get(callOptions, "agencies", entries.ToArray());
			// The JSON is parsed here, but Select is lazy. GBCAgency objects are built again each
			// time the list is rebuilt.
			return Json.JArray.Parse(response).Select(j => new GBCAgency((Json.JObject) j));
		}

		/// <summary>
		/// When form is shown, if we didnt work out to load the Agencies from GBC, close this.
		/// otherwise, recreate the filtered list.
		/// </summary>
		private void ChooseGBCAgencyForm_Shown(object sender, EventArgs e)
		{
			if (forceClose)
			{
				Close();
			}

			RecreateGBCAgenciesList();
		}

		/// <summary>
		/// Based on the Filter (if any), discard non-matching Agencies.  (In either case, get rid of
		/// Agnecies that have been disabled by GBC).  Then, alphabetically order the items.
		/// Finally, recreate the highlight item in the list, containing the text from the search filter.
		/// </summary>
		private void RecreateGBCAgenciesList()
		{
			// Matching is a case-insensitive substring test on the summary's inner text. A blank
			// filter keeps every non-deleted agency.
			var filterText = uiSearch.SearchText.Trim().ToLower();
			filteredAgencies = new List<GBCAgency>();

			// If there's no work to do, don't bother doing it
			if (gbcAgencies != null)
			{
				foreach (var agency in gbcAgencies)
				{
					var summary = agency.SummaryHtmlInnerText();
					if (summary.Length == 0) continue; // blanks are entries that GBC has deleted
					if (filterText.Trim() == "" || summary.ToLower().Contains(filterText))
					{
						filteredAgencies.Add(agency);
					}
				}
			}

			// Sorting uses the same inner text that was matched against.
			filteredAgencies = filteredAgencies.OrderBy(agency => agency.SummaryHtmlInnerText()).ToList();

			uiAgencies.ItemCount = filteredAgencies.Count;

			//Set the selected index
			var idToCheck = initialGbcAgencyIdToSelect;
			// The user's current choice wins over the initial id, so a selection survives
			// filtering while it stays visible. If it is filtered out, it is cleared.
			if (selectedGbcAgency != null)
			{
				idToCheck = selectedGbcAgency.Id;
			}

			uiAgencies.SelectedIndex = -1;
			selectedGbcAgency = null;
			for (int i = 0; i < filteredAgencies.Count; i++)
			{
				if (filteredAgencies[i].Id == idToCheck && idToCheck != string.Empty)
				{
					uiAgencies.SelectedIndex = i;
					selectedGbcAgency = filteredAgencies[i];
					// This keeps up to three rows visible above the selection. For example, index
					// 10 puts row 7 at the top, and index 2 puts row 0 there.
					uiAgencies.ScrollItemToTop(i - 3 >= 0 ? i - 3 : 0);
					break;
				}
			}

			EnableUiSelect();
		}

		private void uiAgencies_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
		{
			GBCAgency agency = filteredAgencies[e.Index];

			// Create the painting string for this agency
			var sb = new StringBuilder();

			// Paint odd and even in different colors, like a spreadsheet
			string oddEven = e.Index % 2 == 0 ? "even" : "odd";

			// Now, draw the agency row
			// The summary contains HTML which must not be escaped
			string summary = agency.SummaryHtmlString();
			// The class "even" is used for index 0 and matches the td rules set in SetupCss.
			sb.Append(@"<td class=""" + oddEven + @""">" + summary + @"</td>");
			e.Html = sb.ToString();
		}

		private void uiSearch_TextChanged(object sender, EventArgs e)
		{
			RecreateGBCAgenciesList();
		}

		private void uiAgencies_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Deselecting does not clear selectedGbcAgency. EnableUiSelect still disables Select
			// because of the index test.
			if(uiAgencies.SelectedIndex != -1)
				selectedGbcAgency = filteredAgencies[uiAgencies.SelectedIndex];

			EnableUiSelect();	// Set state of the Select button.
		}

		/// <summary>
		/// Clear any current selection, since the user just clicked cancel.
		/// </summary>
		private void uiCancel_Click(object sender, EventArgs e)
		{
			// After Cancel, SelectedGbcAgency reads null even if a row was highlighted.
			selectedGbcAgency = null;
		}

		/// <summary>
		/// Return the currently selected agency by the user (or null if none selected).
		/// </summary>
		public GBCAgency SelectedGbcAgency
		{
			get
			{
				return selectedGbcAgency;
			}
		}
	}
}
