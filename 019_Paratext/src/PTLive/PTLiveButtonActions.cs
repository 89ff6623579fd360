using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Properties;
using ParatextBase;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.PTLive
{
	/// <summary>
	/// The main window's Paratext Live button: its drop down starts a session for the active window's project
	/// (on the chosen server) and ends running ones; its tool tip shows the combined status.
	/// </summary>
	public class PTLiveButtonActions
	{
		public static PTLiveButtonActions Default;

		private readonly ToolStripItem button;

		public PTLiveButtonActions(ToolStripItem button)
		{
			this.button = button;
			if (button is ToolStripDropDownItem dropDown)
			{
				dropDown.DropDownItems.Add(new ToolStripSeparator());	// lets the drop down open; filled on opening
				dropDown.DropDownOpening += OnDropDownOpening;
			}
			if (button is ToolStripSplitButton split)
				split.ButtonClick += OnButtonClick;
			PTLiveControlCentre.Default.StatusChanged += OnStatusChanged;
			OnStatusChanged(null, EventArgs.Empty);
		}

		private void OnButtonClick(object sender, EventArgs e) => ((ToolStripSplitButton)button).ShowDropDown();

		private void OnStatusChanged(object sender, EventArgs e)
		{
			ProgressUtils.InvokeLaterOnUIThread(() => button.ToolTipText = string.Format(
				Localizer.Str("PTLiveButtonActions_1", "Paratext Live: {0}"), PTLiveControlCentre.Default.StatusValue));
		}

		/// <summary>Fills the drop down from PTLiveControlCentre.GetDropDownXML.</summary>
		private void OnDropDownOpening(object sender, EventArgs e)
		{
			var dropDown = (ToolStripDropDownItem)button;
			dropDown.DropDownItems.Clear();
			ScrText active = MainWindow.BaseWindows?.GlobalActiveWindow?.ScriptureText;
			XElement projects = XElement.Parse(PTLiveControlCentre.Default.GetDropDownXML(active));
			foreach (XElement item in projects.Elements("Project").Elements())
			{
				ScrText scrText = ScrTextCollection.FindById(HexId.FromStr(Uri.UnescapeDataString((string)item.Attribute("Href"))));
				if (scrText == null)
					continue;
				string text;
				EventHandler click;
				switch (item.Name.LocalName)
				{
					case "New":
						text = string.Format(Localizer.Str("PTLiveButtonActions_2", "Start a Paratext Live session for {0} ({1})"),
							scrText.Name, (string)item.Attribute("Server"));
						click = (s, a) => StartLiveSession(scrText);
						break;
					case "Select":
						text = string.Format(Localizer.Str("PTLiveButtonActions_3", "Start a Paratext Live session for {0} on another server..."),
							scrText.Name);
						click = (s, a) => StartLiveSessionOnChosenServer(scrText);
						break;
					default:
						text = string.Format(Localizer.Str("PTLiveButtonActions_4", "End the Paratext Live session for {0} ({1})"),
							scrText.Name, (string)item.Attribute("Status"));
						click = (s, a) => PTLiveControlCentre.Default.GetManager(scrText)?.EndSession();
						break;
				}
				dropDown.DropDownItems.Add(text, null, click);
			}
			if (dropDown.DropDownItems.Count == 0)
				dropDown.DropDownItems.Add(Localizer.Str("PTLiveButtonActions_5", "No project here can start a Paratext Live session")).Enabled = false;
		}

		/// <summary>Starts a session for the project on the default server choice.</summary>
		public void StartLiveSession(ScrText scrText)
		{
			// the first start on this computer (no server chosen yet: FirstTime in the drop down) asks for the server
			if (Settings.Default.DefaultPTLiveServer == "")
			{
				StartLiveSessionOnChosenServer(scrText);
				return;
			}
			Initiate(scrText, null);
		}

		/// <summary>Starts the session on the server choice (null: the default); tells the user when it could not be started</summary>
		/// <returns>true when the session started</returns>
		private bool Initiate(ScrText scrText, ServerChoice choice)
		{
			PTLiveControlCentre.Default.Initiate(scrText, choice);
			if (PTLiveControlCentre.Default.GetManager(scrText) != null)
				return true;
			Alert.Show(string.Format(Localizer.Str("PTLiveButtonActions_6", "The Paratext Live session for {0} could not be started."),
				scrText.Name), Localizer.Str("PTLiveButtonActions_7", "Paratext Live"));
			return false;
		}

		private void StartLiveSessionOnChosenServer(ScrText scrText)
		{
			string chosenBefore = Settings.Default.DefaultPTLiveServer;
			using (var form = new SelectServerForm(ServerChoiceFactory.CreateServerChoice(chosenBefore).ReadableName))
			{
				if (form.ShowDialog() != DialogResult.OK || form.Choice == null)
					return;
				// the chooser keeps its choice; it stays chosen only once a session started on it, so a failed start asks again
				if (!Initiate(scrText, form.Choice))
					Settings.Default.DefaultPTLiveServer = chosenBefore;
			}
		}

		/// <summary>Lets go of the button (when the main window closes).</summary>
		public void Terminate()
		{
			PTLiveControlCentre.Default.StatusChanged -= OnStatusChanged;
			if (button is ToolStripDropDownItem dropDown)
				dropDown.DropDownOpening -= OnDropDownOpening;
			if (button is ToolStripSplitButton split)
				split.ButtonClick -= OnButtonClick;
		}
	}
}
