/*
 * Shows one source-language dictionary in a dockable window: a slot of the shared
 * modSLT.VDictionary array holds its settings and current entry, and an SLTDictionary holds its
 * entries. ShowDictionary loads a dictionary into the slot and fills the alphabetical list.
 * Selecting an entry renders it as HTML through ShowEntry, and BeforeNavigate turns links in that
 * HTML into lookups, searches, verse jumps or toggles. Searches fill the filter tab, and the
 * languages picked in the View menu are kept per dictionary in a small settings file. When a
 * window is restored, SetState must claim a slot before LoadMemento can show anything, and closing
 * the window frees the slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Paratext.Base;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;

namespace Paratext.SourceLanguageTools
{
	public partial class SLTDictionaryForm : ParatextWindowWithMenus, IZoomable
	{
		/// <summary>
		/// Index of this window's slot in modSLT.VDictionary; -1 while the window holds none, and
		/// most members return early or fail to index in that case.
		/// </summary>
		private int _fDictionaryIndex = -1;
		private bool _fIsPopup;
		/// <summary>
		/// Entry index last rendered, which the full.php link renders again without a sense filter.
		/// </summary>
		private int _fCurrentPosition;
		/// <summary>
		/// Visited entries as strings of the form "name|entry||index", filled by
		/// lstDictionary_SelectedIndexChanged.
		/// </summary>
		private readonly List<string> fHistory;
		private int _fHistoryPosition;
		/// <summary>
		/// Set while the history itself drives a selection, so that the change is not added to the
		/// history again; the selection handler clears it.
		/// </summary>
		private bool fIsHistory;
		private SLTDictionary dictionary;
		/// <summary>
		/// True when the dictionary's key marker is \key; each list item then also shows the
		/// entry's \title text.
		/// </summary>
		private bool needsTitle;
		private double _fZoom = 1;
		/// <summary>
		/// Sense codes of the entry now shown; kept so that zoom and language changes can render it
		/// again in the same way.
		/// </summary>
		private string _fCurrentCodeString = "";
		/// <summary>
		/// Sense filter for the next selection only; lstDictionary_SelectedIndexChanged passes it
		/// to ShowEntry and then clears it.
		/// </summary>
		private string _fSelectString;
		private bool _fShowAllContextual;
		/// <summary>
		/// Reference texts that ref.php links point at by 1-based index.
		/// </summary>
		private List<string> fReferenceLists;
		private const string externalString = "external.php?";
		/// <summary>
		/// The eight View-menu language items, in menu order; MenuViewLanguage_Click uses it to
		/// keep at least one of them checked.
		/// </summary>
		private List<ToolStripMenuItem> _menuViewLanguageCollection = new List<ToolStripMenuItem>();

		private IContainer components;
		internal MenuStrip MenuStripDIC;
		internal ToolStripMenuItem gotoToolStripMenuItem;
		internal ToolStripMenuItem MenuGotoEntryFirst;
		internal ToolStripMenuItem MenuGotoEntryPrevious;
		internal ToolStripMenuItem MenuGotoEntryNext;
		internal ToolStripMenuItem MenuGotoEntryLast;
		internal ToolStripMenuItem MenuGotoListFirst;
		internal ToolStripMenuItem MenuGotoListPrevious;
		internal ToolStripMenuItem MenuGotoListNext;
		internal ToolStripMenuItem MenuGotoListLast;
		internal ToolStripSeparator ToolStripSeparator3;
		internal StatusStrip StatusStripDIC;
		internal SplitContainer SplitContainerDIC;
		internal ToolStripStatusLabel labelStatusStrip;
		internal ToolStripProgressBar ProgressBar;
		internal ListBox lstSelect;
		internal ToolStripMenuItem menuFile;
		internal MenuItemWithPill downloadThisResourceToolStripMenuItem;
		internal ToolStripMenuItem menuFileOpen;
		internal ToolStripMenuItem MenuReferences;
		internal ToolStripMenuItem MenuReferencesEntry;
		internal ToolStripMenuItem MenuReferencesSubentry;
		internal ToolStripMenuItem EditToolStripMenuItem;
		internal ToolStripMenuItem MenuEditFind;
		internal ToolStripMenuItem menuFileNew;
		internal ToolStripSeparator ToolStripSeparator1;
		internal ToolStripMenuItem menuFileExit;
		internal ToolStripMenuItem viewToolStripMenuItem;
		internal ToolStripMenuItem MenuViewLanguage01;
		internal ToolStripMenuItem MenuViewLanguage02;
		internal ToolStripMenuItem MenuViewLanguage03;
		internal ToolStripMenuItem MenuViewLanguage04;
		internal ToolStripMenuItem MenuViewLanguage05;
		internal ParatextTabControl TabControl1;
		internal TabPage tabAlphabetical;
		internal TableLayoutPanel TableLayoutPanel1;
		internal TabPage tabFilter;
		internal Panel Panel1;
		internal SplitContainer SplitContainerSKELETON;
		internal SplitContainer SplitContainerNOTES;
		internal Panel Panel4;
		internal quavitra.HtmlEditorAdaptor webSKELETON;
		internal Panel Panel2;
		internal Panel Panel3;
		internal quavitra.HtmlEditorAdaptor webNOTES;
		internal ListBox lstSubentries;
		internal ToolStripMenuItem MenuEditFindAdvanced;
		internal ToolStripSeparator MenuViewSeparator;
		internal ZoomMenuItem MenuViewZoom;
		internal quavitra.HtmlEditorAdaptor webDIC;
		internal ToolStrip toolstripAlphabetical;
		internal ToolStripButton buttonAlphaFirst;
		internal ToolStripButton buttonAlphaPrevious;
		internal ToolStripButton buttonAlphaNext;
		internal ToolStripButton buttonAlphaLast;
		internal ToolStripButton ToolStripButton1;
		internal ToolStripButton ToolStripButton2;
		internal ToolStripButton ToolStripButton3;
		internal ToolStripButton ToolStripButton4;
		internal TableLayoutPanel TableLayoutPanel2;
		internal ToolStrip toolstripFilter;
		internal ToolStripButton buttonFilterFirst;
		internal ToolStripButton buttonFilterPrevious;
		internal ToolStripButton buttonFilterNext;
		internal ToolStripButton buttonFilterLast;
		internal ToolStripMenuItem MenuGotoBack;
		internal ToolStripMenuItem MenuGotoForward;
		internal ToolStripSeparator ToolStripSeparator4;
		internal HtmlScrTextBox txtDictionary;
		internal ToolStripMenuItem MenuViewLanguage06;
		internal ToolStripMenuItem MenuViewLanguage07;
		internal ToolStripMenuItem MenuViewLanguage08;
		internal ListBox lstDictionary;
		internal ListBox lstFilter;
		internal ToolStripMenuItem CopyrightInformationToolStripMenuItem;
		private ThemeExtender theme;

		public SLTDictionaryForm() : base(true)
		{
			// Handlers are attached before InitializeComponent, so they are already in place when
			// the controls are created.
			Load += SLTDictionary_Load;
			this.KeyDown += frmDictionary_KeyDown;
			FormClosed += SLTDictionary_FormClosed;

			// This call is required by the Windows Forms Designer.
			InitializeComponent();

			DialogRestorer.Register(this);
			SearchModule.InitializeSourceTexts();
			SearchModule.LoadFontSettings();
			// The order here matches the order of the language menu items, from 01 to 08.
			_menuViewLanguageCollection.AddRange(new[]
			{
				MenuViewLanguage01,
				MenuViewLanguage02,
				MenuViewLanguage03,
				MenuViewLanguage04,
				MenuViewLanguage05,
				MenuViewLanguage06,
				MenuViewLanguage07,
				MenuViewLanguage08
			});
			ParatextLocalizer.Ctrl(this);
			webDIC.IsContextMenuEnabled = false;
			webNOTES.IsContextMenuEnabled = false;
			webSKELETON.IsContextMenuEnabled = false;
			// The history starts empty with no current position.
			fHistory = new List<string>();
			_fHistoryPosition = -1;
		}

		public int DictionaryIndex
		{
			get { return _fDictionaryIndex; }
			set { _fDictionaryIndex = value; }
		}

		public string DictionaryEntry
		{
			// Needs a claimed slot; with DictionaryIndex at -1 the array access fails.
			get { return dictionary.GetEntryAt(modSLT.VDictionary[_fDictionaryIndex].EntryIndex); }
		}

		public bool IsPopup
		{
			set { _fIsPopup = value; }
		}

		private string RepairMessage => "Since dictionaries are included in the Paratext installer, you need to repair your installation of Paratext. If necessary, contact your Paratext support person for help.".Loc();

		private string StandardCSS =>
		@"a.logos-link:before { padding-right: 16px; content:""""; background-repeat: no-repeat; background-image: url(""(image: logos_icon)"")}";

		public override WindowCategory WindowCategory
		{
			get { return WindowCategory.Dictionary; }
		}

		public override void UpdateMenuStatus()
		{
			base.UpdateMenuStatus();
			var resourceStatus = DependencyLookup.Get<IResourceStatus>();
			// The pill reads "1" only when an update of this dictionary is available, and the menu
			// item is visible only while the pill has text.
			downloadThisResourceToolStripMenuItem.PillText = resourceStatus != null && ScriptureText != null && resourceStatus.UpdateForResourceAvailable(ScriptureText)
				? "1"
				: "";
			downloadThisResourceToolStripMenuItem.Visible = !string.IsNullOrWhiteSpace(downloadThisResourceToolStripMenuItem.PillText);
		}

		protected override ParatextWindowMemento CreateMementoInternal()
		{
			// Name and entry default to empty, so a window with no slot or no entries restores as
			// blank.
			DictionaryFormMemento memento = new DictionaryFormMemento();
			memento.SaveLocation(this);
			memento.ScrollingGroup = ScrollingGroup;
			memento.DictionaryName = "";
			memento.DictionaryEntry = "";
			memento.IsPopup = _fIsPopup;
			memento.Zoom = _fZoom;
			if (_fDictionaryIndex >= 0)
			{
				if (!string.IsNullOrEmpty(modSLT.VDictionary[_fDictionaryIndex].Name))
				{
					memento.DictionaryName = modSLT.VDictionary[_fDictionaryIndex].Name;
					// The headword is saved only when the slot has a current entry and the loaded
					// dictionary has entries. The index is then checked again against the loaded
					// dictionary, because the slot's count may come from a different load.
					if ((modSLT.VDictionary[_fDictionaryIndex].EntryIndex >= 0) &&
						(modSLT.VDictionary[_fDictionaryIndex].EntryCount > 0) &&
						(dictionary != null) && (dictionary.EntryCount > 0))
					{
						var entryIndex = modSLT.VDictionary[_fDictionaryIndex].EntryIndex;
						var entryText = "";
						if ((entryIndex >= 0) && (entryIndex < dictionary.EntryCount))
						{
							entryText = dictionary.GetEntryAt(entryIndex);
						}

						memento.DictionaryEntry = entryText;
					}
				}
			}

			return memento;
		}

		public override ScrText ScriptureText {
			get
			{
				// The loaded dictionary's own name comes first; the slot's name is used only
				// before anything has been loaded.
				if (dictionary != null)
					return modSLT.FindDictionary(dictionary.DbInfo.Name);
				if (_fDictionaryIndex < 0)
					return null;
				return modSLT.FindDictionary(modSLT.VDictionary[_fDictionaryIndex].Name);
			}
		}

		public override bool DisplayStatusIcon
		{
			get { return true; }
		}

		public override IEnumerable<ScrText> ProjectsToShowInProjectList
			=> from d in modSLT.GetAvailableDictionaries() where !d.IsXmlResourceDictionary select d;

		public override void ChangeProject(ScrText scrText)
		{
			ShowDictionary(scrText.Name);
		}

		protected override void SetState(ParatextWindowMemento memento)
		{
			DictionaryFormMemento myMemento = (DictionaryFormMemento) memento;
			myMemento.RestoreLocation(this);
			string dictionaryName = myMemento.DictionaryName;
			// A saved name that no installed dictionary matches stops the restore with an error
			// that asks the user to repair the installation.
			if (!string.IsNullOrEmpty(dictionaryName) && modSLT.FindDictionary(dictionaryName) == null)
			{
				string txt = "Could not find Dictionary: {0}".Loc();
				throw new ArgumentException(string.Format(txt, dictionaryName) + "\n\n" + RepairMessage);
			}

			IsPopup = myMemento.IsPopup;
			_fZoom = myMemento.Zoom;
			// A saved zoom of 0 would render at zero size, so it is reset to 100%.
			if (_fZoom == 0)
			{
				_fZoom = 1;
			}

			if (!string.IsNullOrEmpty(dictionaryName))
			{
				// A free slot is claimed only when a dictionary name was saved; if every slot is
				// taken, the index stays at -1 and nothing is loaded.
				DictionaryIndex = GetEmptyDictionaryIndex();
			}

			if (DictionaryIndex > -1)
			{
				DatabaseInfo tDictionary = modSLT.VDictionary[DictionaryIndex];
				tDictionary.LoadSettings(dictionaryName,
					GetFirstSupportedLanguage);
			}
		}

		protected override void LoadMemento(ParatextWindowMemento memento)
		{
			DictionaryFormMemento myMemento = (DictionaryFormMemento) memento;

			// Load the dictionary
			if (DictionaryIndex > -1)
			{
				ShowDictionary(myMemento.DictionaryName, myMemento.DictionaryEntry);
			}
		}

		public override void UpdateWindowTitle()
		{
			string dictionaryText = _fDictionaryIndex >= 0 ? modSLT.VDictionary[_fDictionaryIndex].FullName : "";
			string windowTitle = "Dictionary".Loc();
			// The tab tooltip and the window caption get the same text.
			DockHandler.ToolTipText = Text = windowTitle + ": " + dictionaryText;
		}

		/// <summary>
		/// The window edits nothing, so there is nothing to save and closing is never blocked.
		/// </summary>
		public override void Save()
		{
		}
		public override bool PrepareToClose()
		{
			return true;
		}

		/// ------------------------------------------------------------------------------------
		public double Zoom
		{
			get { return _fZoom; }
			set
			{
				_fZoom = value;
				// Renders the current entry again at the new size; needs a claimed slot.
				ShowEntry(modSLT.VDictionary[_fDictionaryIndex].EntryIndex, _fCurrentCodeString);
			}
		}
		/// <summary>
		/// Shows a dictionary.
		/// </summary>
		/// <param name="tName"></param>
		/// <param name="tEntry"></param>
		/// <param name="tReference"></param>
		public void ShowDictionary(string tName, string tEntry = "", string tReference = "")
		{
			// The languages of the dictionary shown so far are saved before the slot is loaded
			// with another one.
			SaveDictionarySettings(_fDictionaryIndex);

			// Requires a claimed slot: with _fDictionaryIndex at -1 this indexing fails.
			DatabaseInfo dbInfo = modSLT.VDictionary[_fDictionaryIndex];
			// Entries and settings are reloaded only when nothing is loaded yet or another name is
			// asked for; the same name only moves to the entry.
			var dictionaryChanged = (dictionary == null) || (dbInfo.Name != tName);
			if (dictionaryChanged)
			{
				var loadSettings = dbInfo.LoadSettings(tName, GetFirstSupportedLanguage);
				if (!loadSettings)
				{
					var message = String.Format("Unable to load settings for dictionary {0}. This dictionary will not be available!".Loc(), tName) + "\n\n" + RepairMessage;
					Alert.ShowLater(message, "Load Dictionary".Loc(), AlertLevel.Warning);
					// On failure the slot is replaced by an empty DatabaseInfo and the lists are
					// left as they were.
					modSLT.VDictionary[_fDictionaryIndex] = new DatabaseInfo();
					return;
				}

				dictionary = SLTDictionary.Get(dbInfo);

				needsTitle = dbInfo.KeyMarker == @"\key";

				try
				{
					// Each dictionary gets its own temp folder named after it; if the folder
					// cannot be created, TempPath is null.
					dbInfo.TempPath = Path.Combine(Path.GetTempPath(), "TempSLT" + tName);
					Directory.CreateDirectory(dbInfo.TempPath);
				}
				catch
				{
					dbInfo.TempPath = null;
				}
			}

			// Only SDBH and LN have semantic domains, and these are loaded on every call, also
			// when the dictionary did not change.
			if ((dbInfo.Name == "SDBH") || (dbInfo.Name == "LN"))
			{
				dbInfo.LoadDomains();
			}

			dbInfo.EntryCount = dictionary.EntryCount;

			// List and text box work is queued to the UI thread, so this method returns before the
			// entry is shown.
			ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				ScrText dictionaryScrText = SLTUtils.GetDictionaryScrText(dbInfo.ScriptureText);
				if (dictionaryScrText != null)
					txtDictionary.ScrText = dictionaryScrText;

				lstDictionary.BeginUpdate();

				if (dictionaryChanged)
				{
					lstDictionary.Items.Clear();
					lstFilter.Items.Clear();
					txtDictionary.Clear();
					SetViewMenu();
					// Items are added in entry order, so Items.Count at each step equals the index
					// of the entry being added, which AddTitleText needs.
					foreach (string text in dictionary.Entries)
					{
						string displayText = text;
						if (needsTitle)
						{
							displayText = AddTitleText(text, lstDictionary.Items.Count);
						}

						lstDictionary.Items.Add(new RtlDisplayableListItem(displayText));
					}
				}

				DoFont();
				lstDictionary.RightToLeft = SLTUtils.IsKeyLanguageRTL(modSLT.VDictionary[_fDictionaryIndex].KeyLanguage);
				txtDictionary.RightToLeft = lstDictionary.RightToLeft;
				lstFilter.RightToLeft = lstDictionary.RightToLeft;

				// Selecting an index raises lstDictionary_SelectedIndexChanged, which renders the
				// entry and records it in the history.
				if (lstDictionary.Items.Count > 0)
				{
					TabControl1.SelectTab(0);
					if (!string.IsNullOrEmpty(tEntry))
					{
						FindEntry(tEntry, tReference, dbInfo.KeyLanguage);
					}
					else
					{
						_fSelectString = "";
						lstDictionary.SelectedIndex = 0;
					}
				}

				lstDictionary.EndUpdate();
				UpdateStatusStrip();
			});
		}

		private string AddTitleText(string entry, int index)
		{
			// The title is taken from the first line of the entry that starts with \title, in any
			// case.
			var titleText = dictionary.GetLinesForEntryIndex(index).FirstOrDefault(l => l.StartsWith(@"\title", StringComparison.OrdinalIgnoreCase));
			if (titleText != null)
				return entry += " " + titleText.Substring(6).Replace("|i*", "").Replace("|i", "").Trim();

			return entry;
		}

		/// <summary>
		/// Updates the status strip.
		/// </summary>
		private void UpdateStatusStrip()
		{
			// Without a slot the status and title are left as they were.
			if (_fDictionaryIndex <= -1)
			{
				return;
			}

			UpdateWindowTitle();

			string statusText;

			// SelectedIndex + 1 shows 0 when nothing is selected. The filter counts are shown only
			// when the alphabetical list has items.
			if (lstDictionary.Items.Count > 0)
			{
				statusText = "Entry: {0} of: {1}; Filter: {2} of {3}".Loc();
				labelStatusStrip.Text = string.Format(statusText, lstDictionary.SelectedIndex + 1, lstDictionary.Items.Count,
					lstFilter.SelectedIndex + 1, lstFilter.Items.Count);
			}
			else
			{
				statusText = "Entry: {0} of: {1}".Loc();
				labelStatusStrip.Text = string.Format(statusText, lstDictionary.SelectedIndex + 1, lstDictionary.Items.Count);
			}
		}
		/// <summary>
		/// Occurs when the SLT Dictionary Self is closed.
		/// </summary>
		/// <param name="sender">The <see cref="System.Object"/> instance containing the event data.</param>
		/// <param name="e">The <see cref="FormClosedEventArgs"/> instance containing the event data.</param>
		private void SLTDictionary_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (_fDictionaryIndex <= -1)
			{
				return;
			}

			// Emptying the name frees the slot, so GetEmptyDictionaryIndex can hand it to another
			// window.
			SaveDictionarySettings(_fDictionaryIndex);
			modSLT.VDictionary[_fDictionaryIndex].Name = "";
		}

		/// <summary>
		/// Handles the KeyDown event of the frmDictionary control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
		private void frmDictionary_KeyDown(object sender, KeyEventArgs e)
		{
			// The zoom shortcuts are checked first, and a key they consume goes no further.
			FormZoomer.KeyDown(e, ZoomLarger, ZoomSmaller, ZoomActual);
			if (e.Handled)
				return;

			switch (e.KeyCode)
			{
				case Keys.Escape:
					if (_fIsPopup)
					{
						WindowState = FormWindowState.Minimized;
					}

					// Escape is swallowed in every window, but only a popup minimizes.
					e.SuppressKeyPress = true;
					break;

				case Keys.Down:
					// Ctrl+Down and Ctrl+Up step through entries through the Go To menu items, so
					// both take the same path as the menu.
					if ((ControlExtensions.PortableModifierKeys & Keys.Control) != 0)
					{
						MenuGotoEntryNext.PerformClick();
						e.SuppressKeyPress = true;
					}

					break;

				case Keys.Up:
					if ((ControlExtensions.PortableModifierKeys & Keys.Control) != 0)
					{
						MenuGotoEntryPrevious.PerformClick();
						e.SuppressKeyPress = true;
					}

					break;
			}
		}

		/// <summary>
		/// Handles a hyperlink selection within the dictionary. It determines what the the URL is doing.
		/// </summary>
		/// <param name="s">The instance containing the event data.</param>
		/// <param name="e">The <see cref="BeforeNavigateEventArgs"/> instance containing the event data.</param>
		private void webDIC_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
		{
			// Every branch cancels the navigation, so the HTML view never leaves the rendered
			// entry, and a link that matches no branch does nothing.
			var urlstr = e.Target.Replace("%20", " ");
			if (urlstr.Contains("database.php?"))
			{
				GoEntryFromHyperlink(urlstr);
				e.Cancel = true;
				return;
			}

			if (urlstr.Contains("showallcontextual.php?"))
			{
				// Each click of this link flips between showing all contextual senses and not,
				// then renders the sub-entry again.
				_fShowAllContextual = !_fShowAllContextual;
				var nPos = urlstr.IndexOf("showallcontextual.php", StringComparison.Ordinal);
				// 22 skips "showallcontextual.php" and the following character; the rest is
				// "index|entryIndex".
				urlstr = urlstr.Substring(nPos + 22);
				var tArray = urlstr.Split('|');
				var index = int.Parse(tArray[0]);
				var entryIndexString = tArray[1];
				SDBHDisplaySubEntry(index, entryIndexString);
				e.Cancel = true;
				return;
			}

			if (urlstr.Contains("domain.php?"))
			{
				var nPos = urlstr.IndexOf("domain.php", StringComparison.Ordinal);
				// 11 skips "domain.php?". The first remaining character selects the search field,
				// and Substring(2) skips it and one separator to get the domain name.
				urlstr = urlstr.Substring(nPos + 11);
				var dname = urlstr.Substring(2);
				switch (urlstr.Substring(0, 1))
				{
					// 0 searches by the first domain argument of SearchDictionary and 1 by the
					// second. Any other digit searches nothing, but the navigation is still
					// cancelled.
					case "0":
						SearchDictionary(dname, "", "");
						break;

					case "1":
						SearchDictionary("", dname, "");
						break;
				}

				e.Cancel = true;
				return;
			}

			if (urlstr.Contains("scripture.php?"))
			{
				GoScriptureFromHyperlink(urlstr);
				e.Cancel = true;
				return;
			}

			if (urlstr.Contains("ref.php"))
			{
				var nPos = urlstr.IndexOf("ref.php", StringComparison.Ordinal);
				// 8 skips "ref.php" and one character, and the rest must be a whole number.
				urlstr = urlstr.Substring(nPos + 8);
				var index = int.Parse(urlstr);
				// The number is 1-based into fReferenceLists; numbers outside 1 to Count are
				// ignored.
				if ((index < 1) || (index > fReferenceLists.Count))
				{
					return;
				}

				var loctext = fReferenceLists[index - 1];
				loctext = SearchModule.RemoveBrackets(loctext, "{", "}");
				var sctext = modSLT.VDictionary[_fDictionaryIndex].ScriptureText;
				var tprj = modSLT.GetCanonFromScriptureText(sctext);
				OutputReferences(loctext, tprj);
				e.Cancel = true;
				return;
			}

			if (urlstr.Contains("full.php"))
			{
				// The empty code string renders the whole entry rather than the selected senses.
				var str = FormatEntry(_fDictionaryIndex, _fCurrentPosition, "");
				webDIC.IsActivationEnabled = false;
				webDIC.LoadDocument(str);
				e.Cancel = true;
				return;
			}

			if (urlstr.Contains("toggle.php?"))
			{
				var nPos = urlstr.IndexOf("toggle.php?", StringComparison.Ordinal);
				urlstr = urlstr.Substring(nPos + "toggle.php?".Length);
				// The text after "toggle.php?" is an element id. That element switches between
				// hidden and block display, and a missing id changes nothing.
				var el = webDIC.DocumentHTML.GetElementByID(urlstr);
				if (el != null)
				{
					var display = el.style.GetDisplay();
					el.style.SetDisplay(display == "none" ? "block" : "none");
				}

				e.Cancel = true;
				return;
			}

			if (urlstr.Contains(externalString))
			{
				var nPos = urlstr.IndexOf(externalString, StringComparison.Ordinal);
				urlstr = urlstr.Substring(nPos + externalString.Length);
				Uri externalUri;
				// Only absolute http or https addresses are opened in the system's default
				// handler; anything else is dropped.
				if (Uri.TryCreate(urlstr, UriKind.Absolute, out externalUri) &&
					(externalUri.Scheme == Uri.UriSchemeHttp || externalUri.Scheme == Uri.UriSchemeHttps))
				{
					var startInfo = new ProcessStartInfo(externalUri.AbsoluteUri);
					Process.Start(startInfo);
				}
				e.Cancel = true;
				return;
			}
			e.Cancel = true;
		}

		/// <summary>
		/// Goes to the first item in the selection list.
		/// </summary>
		private void MenuGotoListFirst_Click(object sender, EventArgs e)
		{
			if (lstFilter.Items.Count <= 0)
			{
				return;
			}

			_fSelectString = "";
			lstFilter.SelectedIndex = 0;
			TabControl1.SelectTab(1);
		}
		/// <summary>
		/// Goes to previous item in the selection list.
		/// </summary>
		private void MenuGotoListPrevious_Click(object sender, EventArgs e)
		{
			if (lstFilter.Items.Count <= 0)
			{
				return;
			}

			_fSelectString = "";
			// With nothing selected, Previous jumps to the last hit; at the first hit it stays
			// where it is.
			if (lstFilter.SelectedIndex == -1)
			{
				lstFilter.SelectedIndex = lstFilter.Items.Count - 1;
				TabControl1.SelectTab(1);
				return;
			}

			if (lstFilter.SelectedIndex > 0)
			{
				lstFilter.SelectedIndex--;
				TabControl1.SelectTab(1);
			}
		}
		/// <summary>
		/// Go to next item in the selection list.
		/// </summary>
		private void MenuGotoListNext_Click(object sender, EventArgs e)
		{
			if (lstFilter.Items.Count <= 0)
			{
				return;
			}

			_fSelectString = "";
			// With nothing selected, Next jumps to the first hit; at the last hit it stays where
			// it is.
			if (lstFilter.SelectedIndex == -1)
			{
				lstFilter.SelectedIndex = 0;
				TabControl1.SelectTab(1);
				return;
			}

			if (lstFilter.SelectedIndex < lstFilter.Items.Count - 1)
			{
				lstFilter.SelectedIndex++;
				TabControl1.SelectTab(1);
			}
		}
		/// <summary>
		/// Goes the last item in the selection list.
		/// </summary>
		private void MenuGotoListLast_Click(object sender, EventArgs e)
		{
			if (lstFilter.Items.Count <= 0)
			{
				return;
			}

			_fSelectString = "";
			lstFilter.SelectedIndex = lstFilter.Items.Count - 1;
			TabControl1.SelectTab(1);
		}

		/// <summary>
		/// Handles the Load event of the SLTDictionary control.
		/// </summary>
		private void SLTDictionary_Load(object sender, EventArgs e)
		{
			// Hides the main menu strip when the form loads.
			MainMenuStrip.Visible = false;
		}

		private void webDIC_HtmlEvent(object o, quavitra.HtmlEventArgs htmlEventArgs)
		{
			// Shift with right-click opens the help system's open-in-browser menu instead of the
			// disabled context menu.
			if (htmlEventArgs.Event.EventType == "contextmenu" && htmlEventArgs.Event.ShiftKey)
			{
				HelpSystemAccess.ShowOpenInBrowserMenu(webDIC);
			}
		}

		/// <summary>A slot of modSLT.VDictionary no window holds (empty name); -1 when all are taken</summary>
		public static int GetEmptyDictionaryIndex() => Array.FindIndex(modSLT.VDictionary, d => string.IsNullOrEmpty(d.Name));

		/// <summary>The interface language when the dictionary's entries come in it, else the first language they come in</summary>
		private static string GetFirstSupportedLanguage(string[] supportedLanguages)
		{
			// For example, with interface "fr" and languages ["", "en", "fr"] this gives "fr";
			// with "de" it gives "en", the first non-empty language; with only empty entries it
			// gives "en".
			string interfaceLanguage = Localizer.Default?.LanguageId ?? "en";
			return supportedLanguages.FirstOrDefault(l => l == interfaceLanguage) ??
				supportedLanguages.FirstOrDefault(l => !string.IsNullOrEmpty(l)) ?? "en";
		}

		/// <summary>The user's settings of a dictionary: lines "\marker value" in a file of its own in the projects folder</summary>
		private static string DictionarySettingsPath(string dictionaryName) =>
			Path.Combine(ScrTextCollection.SettingsDirectory ?? Path.GetTempPath(), "_Dictionaries", dictionaryName + ".sfm");

		/// <summary>The value the dictionary of the slot keeps under the marker ("" when none)</summary>
		private static string GetDictionarySettings(int dictionaryIndex, string marker)
		{
			if (dictionaryIndex < 0 || string.IsNullOrEmpty(modSLT.VDictionary[dictionaryIndex].Name))
				return "";
			string path = DictionarySettingsPath(modSLT.VDictionary[dictionaryIndex].Name);
			if (!File.Exists(path))
				return "";
			// The first line that parses and carries the marker wins; later duplicates are never
			// read.
			foreach (string line in File.ReadAllLines(path))
			{
				if (modSLT.ReadSFMLine(line, out string lineMarker, out string value) && lineMarker == marker)
					return value;
			}
			return "";
		}

		/// <summary>Keeps the languages chosen in the View menu for the dictionary of the slot</summary>
		private void SaveDictionarySettings(int dictionaryIndex)
		{
			if (dictionaryIndex < 0 || string.IsNullOrEmpty(modSLT.VDictionary[dictionaryIndex].Name))
				return;
			// The file is overwritten with one \viewlanguages line, and failures to write it are
			// ignored.
			ErrorUtils.IgnoreErrors("Dictionary settings are not critical", () =>
			{
				string path = DictionarySettingsPath(modSLT.VDictionary[dictionaryIndex].Name);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, "\\viewlanguages " + GetSelectedLanguages() + StringUtils.Crlf);
			});
		}

		/// <summary>
		/// Shows the entry: SDBH with its overview of senses and its notes, other dictionaries as one page. codeString
		/// holds the sense codes to show (empty for the whole entry).
		/// </summary>
		private void ShowEntry(int entryIndex, string codeString)
		{
			// Indexes outside the alphabetical list are ignored, which guards the callers that
			// pass the slot's stored EntryIndex.
			if (_fDictionaryIndex < 0 || dictionary == null || entryIndex < 0 || entryIndex >= lstDictionary.Items.Count)
				return;
			// The slot's EntryIndex is what Zoom, the View-menu languages, the references menu and
			// the memento read back as the current entry.
			modSLT.VDictionary[_fDictionaryIndex].EntryIndex = entryIndex;
			_fCurrentPosition = entryIndex;
			_fCurrentCodeString = codeString ?? "";
			if (modSLT.VDictionary[_fDictionaryIndex].Name == "SDBH")
			{
				SDBHDoEntryOverview(entryIndex, _fCurrentCodeString);
				return;
			}
			// Only SDBH uses the skeleton and notes panes; they are collapsed for every other
			// dictionary.
			SplitContainerSKELETON.Panel1Collapsed = true;
			SplitContainerNOTES.Panel2Collapsed = true;
			webDIC.IsActivationEnabled = false;
			webDIC.LoadDocument(FormatEntry(_fDictionaryIndex, entryIndex, _fCurrentCodeString));
		}

		/// <summary>
		/// Selects the entry of the headword (or the first one it begins, compared also without points and accents). A
		/// number as reference is the entry's index (from the history); a verse reference (BBBCCCVVV) shows only the
		/// senses that cite it.
		/// </summary>
		private void FindEntry(string tEntry, string tReference, string tKeyLanguage)
		{
			string selectString = "";
			// A reference counts as an entry index only when it is shorter than 9 characters, lies
			// within the list and points at exactly this headword. For example, the history string
			// "SDBH|word||42" with reference "42" selects entry 42 directly, even among duplicate
			// headwords.
			bool isEntryIndex = int.TryParse(tReference, out int index) && tReference.Length < 9 && index >= 0 &&
				index < lstDictionary.Items.Count && dictionary.GetEntryAt(index) == tEntry;
			if (!isEntryIndex)
			{
				// An exact match is tried first, then a prefix match on the simplified form.
				index = dictionary.FindMatchingEntryIndex(tEntry);
				if (index == -1)
					index = dictionary.FindFirstMatchingSimplifiedEntryIndex(SimplifyKey(tEntry, tKeyLanguage));
				if (index == -1)
				{
					labelStatusStrip.Text = string.Format(Localizer.Str("Entry not found: {0}"), tEntry);
					return;
				}
				// A 9-digit reference in BBBCCCVVV form limits the display to the senses of the
				// entry that cite that verse.
				if (!string.IsNullOrEmpty(tReference) && tReference.Length >= 9 && tReference.Substring(0, 9).All(char.IsDigit))
					selectString = dictionary.GetSubentryFromReference(index, tReference);
			}
			TabControl1.SelectTab(0);
			_fSelectString = selectString;
			// Setting the index a ListBox already has raises no SelectedIndexChanged, so the
			// handler is called directly; this way a new sense filter still takes effect.
			if (lstDictionary.SelectedIndex == index)
				lstDictionary_SelectedIndexChanged(lstDictionary, EventArgs.Empty);
			else
				lstDictionary.SelectedIndex = index;
		}

		/// <summary>The headword without points, accents and case, as the dictionary's simplified index holds it</summary>
		private static string SimplifyKey(string key, string keyLanguage)
		{
			// The language name is matched without regard to case; any other language is only
			// lower-cased.
			switch ((keyLanguage ?? "").ToLower())
			{
				case "hebrew":
					return Simplify.Hebrew(key);
				case "greek":
					return Simplify.Greek(key);
				case "syriac":
					return Simplify.Syriac(key);
				default:
					return key.ToLower();
			}
		}

		/// <summary>Lists in the filter tab the entries (and their senses) in the domains and/or holding the text in the field
		/// (any field when null), and shows the first.</summary>
		private void SearchDictionary(string tLEX, string tCON, string tSearchString, string tField = null)
		{
			lstFilter.BeginUpdate();
			lstFilter.Items.Clear();
			lstSubentries.Items.Clear();
			// lstFilter and lstSubentries are filled in step, so the same index in both belongs to
			// the same hit.
			foreach (SearchResult result in dictionary.SearchDictionary(tLEX, tCON, tSearchString, tField))
			{
				lstFilter.Items.Add(new RtlDisplayableListItem(result.Entry));
				lstSubentries.Items.Add(result.Subentry.Trim());
			}
			lstFilter.EndUpdate();
			if (lstFilter.Items.Count > 0)
			{
				TabControl1.SelectTab(1);
				// Selecting the first hit shows it straight away; with no hits, the tab and the
				// display stay as they were.
				lstFilter.SelectedIndex = 0;
			}
			UpdateStatusStrip();
		}

		/// <summary>The short analysis of a morphological tag in the dictionary's source text</summary>
		private string TagAnalysis(string tTag, string tSeparator)
		{
			string scriptureText = modSLT.VDictionary[_fDictionaryIndex].ScriptureText;
			if (string.IsNullOrEmpty(scriptureText))
				return tTag;
			return tagSLT.SearchModule.TagAnalysis(TextSourceEx.ToPrimarySource(scriptureText), tTag, tSeparator);
		}

		private readonly SLT tagSLT = new SLT();

		/// <summary>Each word of a part-of-speech field as its abbreviation, with the full name as its title</summary>
		private string ConvertPartsofSpeech(string tText) =>
			Regex.Replace(tText, @"[^\s,;:.()\[\]/+]+", m => GetAbbreviation(m.Value));

		/// <summary>
		/// Coded references (space-separated, as the dictionary's reference fields hold them) as links to their verses; after
		/// maxCount links (0: no limit) the rest is left out.
		/// </summary>
		private string ConvertCodeToReferencesHTML(string tScriptureText, string tCodes, bool tNumeric, int maxCount, int tFontSize)
		{
			var links = new List<string>();
			string[] codes = tCodes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string code in codes)
			{
				// Once maxCount links are made, the remaining codes are skipped.
				if (maxCount > 0 && links.Count == maxCount)
					break;
				int b = 0, c = 0, v = 0, subV = 0, w = 0, m = 0;
				try
				{
					// Numeric codes go through InterpreteNumeric unless they are 17 or 18
					// characters long; those, like every non-numeric code, go through
					// InterpreteCode against the source text.
					if (tNumeric && code.Length != 17 && code.Length != 18)
						modReferences.InterpreteNumeric(code, out b, out c, out v, out subV, out w, out m);
					else
						modReferences.InterpreteCode(tScriptureText, code, ref b, ref c, ref v, ref subV, ref w, ref m);
				}
				catch (Exception e) when (e is ArgumentException || e is FormatException)
				{
					// A code that fails to parse is shown as its raw text instead of a link.
					links.Add(code);
					continue;
				}
				links.Add(ReferenceLink(b, c, v, subV, w));
			}
			// The size is the font size times the zoom, cut to a whole number: 10pt at zoom 1.25
			// gives 12pt. The " ..." is added when there were more codes than maxCount.
			string more = maxCount > 0 && codes.Length > maxCount ? " ..." : "";
			return "<span class=\"reference\" style=\"font-size:" + (int)(tFontSize * _fZoom) + "pt\">" + string.Join("; ", links) + more + "</span>";
		}

		/// <summary>References written out ("GEN 1:1-3; 2:4") as links to each of their verses</summary>
		private string EncodeReferences2HTML(string tScriptureText, string tReferences, int tFontSize)
		{
			var links = new List<string>();
			foreach (string reference in modReferences.ParseReferenceString(tReferences))
			{
				// References are read in the Original versification; invalid ones are kept as
				// plain text.
				var verseRef = new VerseRef(reference, ScrVers.Original);
				links.Add(verseRef.Valid ? ReferenceLink(verseRef.BookNum, verseRef.ChapterNum, verseRef.VerseNum, 0, 0) : reference);
			}
			return "<span class=\"reference\" style=\"font-size:" + (int)(tFontSize * _fZoom) + "pt\">" + string.Join("; ", links) + "</span>";
		}

		/// <summary>A link that GoScriptureFromHyperlink follows: scripture.php?BBBCCCVVVSSWW</summary>
		private static string ReferenceLink(int book, int chapter, int verse, int subVerse, int word)
		{
			var reference = new SLTReference { Book = book, Chapter = chapter, Verse = verse, SubVerse = subVerse };
			// Each part is zero-padded, so book 1, chapter 2, verse 3 with no subverse or word
			// gives scripture.php?0010020030000, which is always 13 digits.
			return "<a href=\"scripture.php?" + book.ToString("000") + chapter.ToString("000") + verse.ToString("000") +
				subVerse.ToString("00") + word.ToString("00") + "\">" + reference.AsString() + "</a>";
		}

		private void lstDictionary_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = lstDictionary.SelectedIndex;
			if (index < 0 || _fDictionaryIndex < 0)
				return;
			ShowEntry(index, _fSelectString);
			// Navigation that comes from the history sets fIsHistory, so the entry is not added
			// twice; the flag and the sense filter are then cleared for the next selection.
			if (!fIsHistory)
				AddToHistory(modSLT.VDictionary[_fDictionaryIndex].Name + "|" + dictionary.GetEntryAt(index) + "||" + index);
			fIsHistory = false;
			_fSelectString = "";
			UpdateStatusStrip();
		}

		/// <summary>A right click selects the entry under the mouse as a left click does</summary>
		private void lstDictionary_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			// A click below the last item gives -1 and leaves the selection as it is.
			int index = lstDictionary.IndexFromPoint(e.Location);
			if (index >= 0)
				lstDictionary.SelectedIndex = index;
		}

		/// <summary>Typing a headword goes to the first entry it begins</summary>
		private void txtDictionary_TextChanged(object sender, EventArgs e)
		{
			string text = txtDictionary.Text.Trim();
			if (dictionary == null || string.IsNullOrEmpty(text))
				return;
			int index = dictionary.FindMatchingEntryIndex(text);
			if (index == -1)
				index = dictionary.FindFirstMatchingSimplifiedEntryIndex(SimplifyKey(text, modSLT.VDictionary[_fDictionaryIndex].KeyLanguage));
			// The selection changes only when a different entry matches, so typing within the same
			// entry's prefix does not render it again.
			if (index >= 0 && index != lstDictionary.SelectedIndex)
			{
				_fSelectString = "";
				lstDictionary.SelectedIndex = index;
			}
		}

		private void MenuEditFind_Click(object sender, EventArgs e)
		{
			TabControl1.SelectTab(0);
			txtDictionary.Focus();
		}

		private void MenuGotoEntryFirst_Click(object sender, EventArgs e) => GoToEntry(0);

		private void MenuGotoEntryPrevious_Click(object sender, EventArgs e) =>
			GoToEntry(lstDictionary.SelectedIndex == -1 ? lstDictionary.Items.Count - 1 : lstDictionary.SelectedIndex - 1);

		/// <summary>
		/// Going past either end gives an index that GoToEntry ignores, so Next on the last entry
		/// does nothing, and Next with nothing selected goes to entry 0.
		/// </summary>
		private void MenuGotoEntryNext_Click(object sender, EventArgs e) => GoToEntry(lstDictionary.SelectedIndex + 1);

		private void MenuGotoEntryLast_Click(object sender, EventArgs e) => GoToEntry(lstDictionary.Items.Count - 1);

		/// <summary>Selects the entry of the alphabetical list; an index past either end does nothing</summary>
		private void GoToEntry(int index)
		{
			if (index < 0 || index >= lstDictionary.Items.Count)
				return;
			_fSelectString = "";
			lstDictionary.SelectedIndex = index;
			TabControl1.SelectTab(0);
		}

		/// <summary>Shows the checked entry languages (one at least stays checked)</summary>
		private void MenuViewLanguage_Click(object sender, EventArgs e)
		{
			var item = (ToolStripMenuItem)sender;
			// Unchecking the only checked language is refused, so at least one language always
			// stays shown.
			if (item.Checked && _menuViewLanguageCollection.Count(l => l.Checked) == 1)
				return;
			item.Checked = !item.Checked;
			// The new choice is saved before the entry is rendered again in the chosen languages.
			SaveDictionarySettings(_fDictionaryIndex);
			ShowEntry(modSLT.VDictionary[_fDictionaryIndex].EntryIndex, _fCurrentCodeString);
		}

		/// <summary>Sends the verses the entry cites to the verse list</summary>
		private void MenuReferencesEntry_Click(object sender, EventArgs e)
		{
			if (dictionary == null || _fDictionaryIndex < 0)
				return;
			DatabaseInfo dbInfo = modSLT.VDictionary[_fDictionaryIndex];
			// The entry's reference field is sent with its {...} parts removed.
			string references = SearchModule.RemoveBrackets(dictionary.GetReferencesForEntryIndex(dbInfo.EntryIndex), "{", "}").Trim();
			OutputReferences(references, modSLT.GetCanonFromScriptureText(dbInfo.ScriptureText));
		}

		/// <summary>Installs the update of this dictionary and shows it again</summary>
		private void downloadThisResourceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ScrText scrText = ScriptureText;
			if (scrText == null)
				return;
			string name = scrText.Name;
			// The current headword is read before installing, because the reload replaces the
			// loaded dictionary.
			string entry = _fDictionaryIndex >= 0 && modSLT.VDictionary[_fDictionaryIndex].EntryIndex >= 0 ? DictionaryEntry : "";
			MainForm.Current.Windows.DoInstallResources(new List<ReferencedProject> { new ReferencedProject(scrText) }, false);
			// Clearing the loaded dictionary makes ShowDictionary treat it as changed and reload
			// its entries and settings.
			dictionary = null;
			ShowDictionary(name, entry);
		}

		/// <summary>Opens another dictionary in a new window</summary>
		private void menuFileNew_Click(object sender, EventArgs e)
		{
			// -1 is passed because this window's slot is not the one to be replaced.
			string name = GetDictionaryName(-1);
			if (!string.IsNullOrEmpty(name))
				modSLT.GoDictionary(name, "", null);
		}

		/// <summary>Shows another dictionary in this window</summary>
		private void menuFileOpen_Click(object sender, EventArgs e)
		{
			string name = GetDictionaryName(_fDictionaryIndex);
			if (!string.IsNullOrEmpty(name))
				ShowDictionary(name);
		}

		private void menuFileExit_Click(object sender, EventArgs e) => Close();
	}
}
