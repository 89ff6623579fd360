/*
 * Lets the user pick the server for a live session and saves the pick. On load it broadcasts a
 * search for a default server and for alternate servers, drops this computer from the alternates,
 * adds one radio button per remaining alternate while growing the dialog, and then checks the
 * button that matches the saved setting. Each button sets Choice. The "other" button and the name
 * box clear Choice instead, so OK builds a choice from the typed text and shows any error beside
 * the box. OK stores Choice.SettingsId in settings and sets DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Paratext.Data;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Base.ParatextWindows;
using Paratext.Properties;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.UI;

namespace Paratext.PTLive
{
	// ReSharper disable once InconsistentNaming
	[ParatextWMClass]
	public partial class SelectServerForm : Form
	{
		/// <summary>
		/// Stays null unless the broadcast reply starts with DefaultServerString.
		/// </summary>
		private string defaultServerName;
		private readonly string currentServerDisplayName;
		/// <summary>
		/// This list and alternateServerNames run in parallel: the same index names and addresses
		/// one server, so entries are always removed from both at once.
		/// </summary>
		private List<string> alternateServerAddresses = new List<string>();
		private List<string> alternateServerNames = new List<string>();
		/// <summary>
		/// Filled in the same order as alternateServerNames, so an index into this list finds the
		/// matching name and address.
		/// </summary>
		private readonly List<RadioButton> alternateServerButtons = new List<RadioButton>() ;
		private bool alreadySelfServing;
		
		private SelectServerForm()
		{
			InitializeComponent();

			ParatextLocalizer.Ctrl(this);
			// The designer size is captured before registration. AutoSize is turned off while that
			// size is written back, then turned on again.
			var restoreSize = Size;
			DialogRestorer.Register(this);
			AutoSize = false;
			Size = restoreSize;
			AutoSize = true;
		}
		
		public SelectServerForm(string currentServerDisplayName) : this()
		{
			this.currentServerDisplayName = currentServerDisplayName;
		}
		
		public ServerChoice Choice { get; private set; }

		private void SelectServerForm_Load(object sender, EventArgs e)
		{
			// CollectServerInfo must run first, because the next step reads its lists.
			// CheckDefault needs the alternate buttons that InjectServerInfoIntoForm creates.
			CollectServerInfo();
			InjectServerInfoIntoForm();
			
			CheckDefault();
		}

		private void CollectServerInfo()
		{
			PTLiveServiceAdvertiser advertiser = new PTLiveServiceAdvertiser(null);
			advertiser.Broadcast(PTLiveServiceAdvertiser.SearchDefaultServerString, out string _, out defaultServerName, out string responseMessage);
			if (responseMessage == null || !responseMessage.StartsWith(PTLiveServiceAdvertiser.DefaultServerString, StringComparison.Ordinal))
				defaultServerName = null;	// Apparently not a legitimate default server

			advertiser.Broadcast(PTLiveServiceAdvertiser.SearchAlternateServerString, out alternateServerAddresses, out alternateServerNames, out List<string> _);
			// This computer is already offered by uiSelfButton, so it is removed from the
			// alternates, and its presence is recorded for that button's label.
			int thisComputerIx = alternateServerNames.IndexOf(Dns.GetHostName());
			if (thisComputerIx >= 0)
			{
				alternateServerNames.RemoveAt(thisComputerIx);
				alternateServerAddresses.RemoveAt(thisComputerIx);
				alreadySelfServing = true;
			}
			else
				alreadySelfServing = false;
		}

		private void InjectServerInfoIntoForm()
		{
			if (InternetAccess.Status == InternetUse.Disabled)
			{
				uiInternetButton.Text = Localizer.Str("SelectServerForm_1", "Internet (currently disabled)");
				uiInternetButton.Enabled = false;
			}
			if (defaultServerName != null)
				uiDefaultButton.Text += string.Format(Localizer.Str("SelectServerForm_2", " (currently {0})"), defaultServerName);
			else
				uiDefaultButton.Text += Localizer.Str("SelectServerForm_3", " (currently none)");
			uiSelfButton.Text += " (" + Dns.GetHostName() + ", " + (alreadySelfServing ? Localizer.Str("SelectServerForm_4", "already serving") : Localizer.Str("SelectServerForm_5", "not yet serving")) + ")";
			if (alternateServerNames.Count > 0)
			{
				// With the designer layout this is 191 - 149 = 42 pixels per row, so two
				// alternates add 84 pixels.
				int yOffsetPerAlternateServer = uiOtherButton.Location.Y - uiSelfButton.Location.Y;
				int increaseSize = alternateServerNames.Count * yOffsetPerAlternateServer;
				
				GrowHeight(this, increaseSize);
				GrowHeight(uiGroup, increaseSize);
				
				// Self, Other and the name box move down. Internet and Default stay put. With two
				// alternates the new buttons land at y 149 and 191, and Self moves from 149 to
				// 233.
				MoveDown(uiOtherButton, increaseSize);
				MoveDown(uiOtherName, increaseSize);
				MoveDown(uiSelfButton, increaseSize);
				int y = uiDefaultButton.Location.Y;
				foreach (var radioText in alternateServerNames)
				{
					y += yOffsetPerAlternateServer;
					var radio = new RadioButton
						{
							Size = uiDefaultButton.Size,
							Location = new Point(uiDefaultButton.Location.X, y),
							Text = radioText
						} ;
					radio.Click += ButtonClick;
					uiGroup.Controls.Add(radio);
					alternateServerButtons.Add(radio);
				}
				
			}
			
			// Locks the dialog at its grown size.
			MinimumSize = Size;
			MaximumSize = Size;
		}

		private void CheckDefault()
		{
			string defaultServer = Settings.Default.DefaultPTLiveServer;
			// Choice starts from the saved setting, so OK without any click saves that same choice
			// again.
			Choice = ServerChoiceFactory.CreateServerChoice(defaultServer);
			if (Choice.UsesInternet)
			{
				// A saved Internet choice falls back to the default server while Internet use is
				// disabled.
				if (InternetAccess.Status == InternetUse.Disabled)
					Choice = new DefaultServerChoice();
				else
				{
					uiInternetButton.Checked = Choice.IsInternetAMQP;
					uiInternetWCFButton.Checked = Choice.IsInternetWCF;
					return;
				}
			}
			if (Choice.IsDefault)
				uiDefaultButton.Checked = true;
			else if (Choice.IsSelf)
				uiSelfButton.Checked = true;
			else {
				// A saved name matching a found alternate checks that alternate's button. Any
				// other name goes into the text box.
				int ix = alternateServerNames.IndexOf(defaultServer);
				if (ix >= 0)
					alternateServerButtons[ix].Checked = true;
				else {
					uiOtherButton.Checked = true;
					// Setting non-empty text raises TextChanged, which sets Choice to null, so OK
					// parses this text again.
					uiOtherName.Text = defaultServer;
					uiOtherName.Select();
				}
			}
		}

		private static void MoveDown(Control control, int offset)
		{
			// Point is a struct, so the offset copy has to be assigned back. GrowHeight does the
			// same with Rectangle.
			Point p = control.Location;
			p.Offset(0, offset);
			control.Location = p;
		}

		private static void GrowHeight(Control control, int offset)
		{
			Rectangle r = control.Bounds;
			r.Height += offset;
			control.Bounds = r;
		}

		private void ButtonClick(object sender, EventArgs e)
		{
			// The clicked button's index picks the name and address from the parallel lists.
			var ix = alternateServerButtons.IndexOf(sender as RadioButton);
			Choice = new LocalServerChoice(alternateServerNames[ix], alternateServerAddresses[ix]);
		}

		/// <summary>
		/// Also wired to the box's Enter event. Text in the box selects Other and defers parsing to
		/// OK. An empty box changes nothing.
		/// </summary>
		private void uiOtherName_TextChanged(object sender, EventArgs e)
		{
			if (uiOtherName.Text != "")
			{
				uiOtherButton.Checked = true;
				Choice = null;
				uiError.SetError(uiOtherName, null);
			}
		}

		/// <summary>
		/// Convert a name to an IP address.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="errorMessage">The message to put up in an alert, or null if no message</param>
		/// <returns></returns>
		public static string ConvertNameToAddress(string name, out string errorMessage)
		{
			errorMessage = null;
			if (IsIPAddress(name))
				return name;

			// The empty check comes before name[0], so indexing is never reached on "". Names such
			// as "10abc" or "my.host" are rejected here.
			if (StringUtils.Contains(name, '.') || name == "" || name[0] >= '0' && name[0] <= '9')	// The host named as a decimal or hex address 
			{
				errorMessage = string.Format(Localizer.Str("SelectServerForm_6", "{0} is neither a computer name nor an IPv4 address.  (\"192.168.100.100\" is an IPv4 address, for example .)"), name);
				return "";
			}
				
			try
			{
				// Only results that IsIPAddress accepts count, so addresses that are not dotted
				// quads are skipped.
				return Dns.GetHostAddresses(name).Select(a => a.ToString()).FirstOrDefault(IsIPAddress);
			}
			catch (Exception ex)
			{
				// A lookup failure is logged and falls through to the "could not be found"
				// message.
				ErrorUtils.LogException(ex);
			}
			errorMessage = string.Format(Localizer.Str("SelectServerForm_7", "A computer named {0} could not be found."), name);
			return "";
		}

		private void uiOK_Click(object sender, EventArgs e)
		{
			// A null Choice means Other is selected. On an error the dialog stays open and the
			// error icon marks the box.
			if (Choice == null)
			{
				Choice = ServerChoiceFactory.CreateServerChoice(uiOtherName.Text);
				if (Choice.HasError)
				{
					uiError.SetError(uiOtherName, Choice.Error);
					Choice = null;
					return;
				}
			}

			Settings.Default.DefaultPTLiveServer = Choice.SettingsId;
			Settings.Default.SafeSave();
			Trace.TraceInformation("~~~ Selected PTLive server: {0}", Choice.SettingsId);
			DialogResult = DialogResult.OK;
		}

		private static bool IsIPAddress(string s)
		{
			Regex r = new Regex(@"^(\d{1,3}\.){3}\d{1,3}$");
			if (!r.IsMatch(s))
				return false;

			// The trailing dot lets each of the four groups end at a dot. After the fourth group,
			// s is empty.
			s += ".";
			for (int i = 0; i < 4; ++i)
			{
				int ix = s.IndexOf(".", StringComparison.Ordinal);
				var vpart = Convert.ToInt16(s.Substring(0, ix));
				if (vpart > 255)
					return false;
				if (i == 0 && vpart == 0)
					return false;
				s = s.Substring(ix + 1);
			}
			return s == "";
		}

		private void uiInternetButton_Click(object sender, EventArgs e)
		{
			Choice = new InternetServerChoice();
		}

		private void uiInternetWCFButton_CheckedChanged(object sender, EventArgs e)
		{
			// This handler is wired to CheckedChanged, not Click, so it also runs when
			// CheckDefault checks this button.
			Choice = new InternetWCFServerChoice();
		}

		private void uiDefaultButton_Click(object sender, EventArgs e)
		{
			Choice = new DefaultServerChoice();
		}

		private void uiSelfButton_Click(object sender, EventArgs e)
		{
			Choice = new SelfServerChoice();
		}

		private void uiOtherButton_Click(object sender, EventArgs e)
		{
			// Leaves parsing of the name box to uiOK_Click.
			Choice = null;
		}
	}
}
