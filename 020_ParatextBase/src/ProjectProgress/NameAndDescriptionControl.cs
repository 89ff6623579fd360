/*
 * A WinForms user control for editing a project-progress item's name and Markdown description, one
 * language at a time. Per-language text lives in two dictionaries keyed by language id, which
 * Setup shares from the caller. UpdateDetails picks the current language and fills the boxes. When
 * the combo box changes language, the control may first open LocalizeNameAndDescriptionForm. The
 * control does not write typed text into the dictionaries itself: it reports it through
 * ValidateName and DescriptionChanged, and it raises LocalizationsChanged when it replaces or
 * reverts entries. A 500 ms timer paces updates to an optional live Markdown preview window.
 */
using Paratext.Base.CommonForms;
using Paratext.Data.Themes;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Paratext.Base.Themes;
using Paratext.Data.ProjectProgress;

namespace Paratext.Base.ProjectProgress
{
	public class NameAndDescriptionControl : UserControl
	{
		/// <summary>
		/// The handler gets the current name text, and the string it returns is shown as the error
		/// on the name box. With no subscriber, the null-conditional call gives null.
		/// </summary>
		public event Func<string, string> ValidateName;
		/// <summary>
		/// Raised on every description edit, including those made by UpdateDetails, with carriage
		/// returns stripped so the handler sees bare "\n" line breaks.
		/// </summary>
		public event Action<string> DescriptionChanged;
		/// <summary>
		/// Raised at the end of a language switch with CurrentLanguageId. If the localize dialog
		/// was cancelled, that is still the old id.
		/// </summary>
		public event Action<string> LanguageChanged;
		/// <summary>
		/// Raised after Cancel reverts an entry or after the localize dialog returns OK. The
		/// dictionaries passed may then be new instances taken from the dialog.
		/// </summary>
		public event Action<SerializableStringDictionary, SerializableStringDictionary> LocalizationsChanged;

		readonly string hintText = Localizer.Str("NameAndDescriptionControl_1", "Click here to enter a description" + "\r\n" + "\r\n" +
			"Click “?” below to see formatting options" + "\r\n" + "\r\n" +
			"Click “Preview” to see a live preview of formatted text");

		/// <summary>
		/// Set false from the first description keystroke until the timer ticks. Later keystrokes
		/// in that window do not restart the timer, so the preview refreshes at most once per 500
		/// ms interval, counted from the first change.
		/// </summary>
		bool allowPreviewUpdate = true;

		/// <summary>
		/// Snapshots taken during a language switch. Cancel compares the live dictionary values
		/// with them and writes them back if they differ; null means there is nothing to restore.
		/// </summary>
		string previousNameLocalization;
		string previousDescriptionLocalization;

		string previewTitle;

		/// <summary>
		/// Null means the item's name is not editable (see Setup). Setup and an OK result from the
		/// localize dialog replace these references.
		/// </summary>
		SerializableStringDictionary localizedNames = new SerializableStringDictionary();
		SerializableStringDictionary localizedDescriptions = new SerializableStringDictionary();

		// Localized strings for the Markdown help
		string numberedText1 = Localizer.Str("NameAndDescriptionControl_2", "First numbered list item");
		string numberedText2 = Localizer.Str("NameAndDescriptionControl_3", "Second numbered item");
		string subNumberText1 = Localizer.Str("NameAndDescriptionControl_4", "First numbered sub-item");
		string subNumberText2 = Localizer.Str("NameAndDescriptionControl_5", "Second numbered sub-item");
		string numberedText3 = Localizer.Str("NameAndDescriptionControl_6", "Third numbered item");
		string bulletedText1 = Localizer.Str("NameAndDescriptionControl_7", "A bulleted list item");
		string bulletedText2 = Localizer.Str("NameAndDescriptionControl_8", "Another bullet item");
		string bulletedText3 = Localizer.Str("NameAndDescriptionControl_9", "Yet another bullet item");
		string subbulletText1 = Localizer.Str("NameAndDescriptionControl_10", "Sub-bullet");
		string subbulletText2 = Localizer.Str("NameAndDescriptionControl_11", "Another sub-bullet");

		/// <summary>
		/// Fills cmbLanguage and highlights the languages that have a name or a description.
		/// </summary>
		LocLanguageSelectionAdapter languageSelectionAdapter;

		/// ------------------------------------------------------------------------------------
		public NameAndDescriptionControl()
		{
			// Must run first, because cmbLanguage and txtDescription are created here and used
			// just below.
			InitializeComponent();

			// The lambda reads the fields each time it is called, so a highlight refresh sees
			// dictionaries that were replaced later.
			languageSelectionAdapter = new LocLanguageSelectionAdapter(cmbLanguage, null, () =>
				GetHighlightLanguages(localizedNames, localizedDescriptions));
			languageSelectionAdapter.SelectedLanguageChanged += LanguageSelectionAdapter_SelectedLanguageChanged;

			PromptHelper.CreatePrompt(txtDescription, hintText, Theme.Current.GetColor("text_dimmed"),
				Color.Transparent, ContentAlignment.TopLeft, true, true, false);

			// Make controls handle RTL/LTR text entry.
			AutoDirectionAdapter.Adapt(new Control[] { txtName, txtDescription });
		}

		/// ------------------------------------------------------------------------------------
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CurrentLanguageId { get; set; }

		/// ------------------------------------------------------------------------------------
		/// <summary>Allows the Description Preview title to be customized</summary>
		/// <remarks>If it is empty or null, the default is used</remarks>
		/// ------------------------------------------------------------------------------------
		public string PreviewTitle
		{
			get
			{
				// A null or empty title falls back to the localized default. Example: PreviewTitle
				// = "" reads back as "Description Preview".
				return !string.IsNullOrEmpty(previewTitle) ? previewTitle :
					Localizer.Str("NameAndDescriptionControl_12", "Description Preview");
			}
			set
			{
				previewTitle = value;

				// An already open preview window is retitled right away and restored if it was
				// minimized.
				if (descriptionWindow != null)
				{
					descriptionWindow.Text = previewTitle;
					descriptionWindow.WindowState = FormWindowState.Normal;
				}
			}
		}

		/// ------------------------------------------------------------------------------------
		public void Setup(SerializableStringDictionary names, SerializableStringDictionary descriptions,
			bool amAdministrator)
		{
			// The references are stored, not copied, so Cancel's reverts change the caller's
			// dictionaries directly.
			localizedNames = names;
			localizedDescriptions = descriptions;

			// If names are null, this is a child project and Name and Description are not editable.
			cmbLanguage.Enabled = (localizedNames != null) && amAdministrator;
			txtName.Enabled = (localizedNames != null) && amAdministrator;
			txtDescription.Enabled = (localizedDescriptions != null) && amAdministrator;

			if (localizedNames == null)
				txtName.Text = txtDescription.Text = "";

			// Refresh the highlights before UpdateDetails, which may choose a new
			// CurrentLanguageId from the names' keys.
			languageSelectionAdapter.RefreshHighlightLanguages();
			UpdateDetails();
		}

		/// ------------------------------------------------------------------------------------
		public void UpdateLanguageList()
		{
			languageSelectionAdapter.RefreshHighlightLanguages();
		}

		/// ------------------------------------------------------------------------------------
		public void Cancel()
		{
			// Nothing is reverted unless the current language has a name entry, even when only its
			// description changed.
			if (CurrentLanguageId == null || localizedNames == null)
				return;

			string localization;
			if (!localizedNames.TryGetValue(CurrentLanguageId, out localization))
				return;

			// Example: previousNameLocalization "Draft" and a stored "Draft 2" means revert to
			// "Draft". The description test then reuses the same out variable for the stored
			// description.
			var revertNameChanges = (previousNameLocalization != null) &&
				(localization != previousNameLocalization);
			var revertDescriptionChanges = (previousDescriptionLocalization != null) &&
				localizedDescriptions.TryGetValue(CurrentLanguageId, out localization) &&
				(localization != previousDescriptionLocalization);

			if (revertNameChanges)
				localizedNames[CurrentLanguageId] = previousNameLocalization;
			if (revertDescriptionChanges)
				localizedDescriptions[CurrentLanguageId] = previousDescriptionLocalization;

			// Highlights and listeners are refreshed only when an entry was actually written back.
			if (revertNameChanges || revertDescriptionChanges)
			{
				languageSelectionAdapter.RefreshHighlightLanguages();
				LocalizationsChanged?.Invoke(localizedNames, localizedDescriptions);
			}
		}

		/// ------------------------------------------------------------------------------------
		void txtName_TextChanged(object sender, EventArgs e)
		{
			// The icon side is re-chosen on each change, so it follows the current right-to-left
			// setting of the UI.
			errorProvider.SetIconAlignment(txtName,
				Localizer.RightToLeft ? ErrorIconAlignment.MiddleRight : ErrorIconAlignment.MiddleLeft);
			errorProvider.SetError(txtName, ValidateName?.Invoke(txtName.Text));
		}

		/// ------------------------------------------------------------------------------------
		void txtName_Validating(object sender, CancelEventArgs e)
		{
			// Collapse any multiple spaces in the name to a single one.
			var name = StringUtils.NormalizeSpaces(txtName.Text);
			// Assigning only when the text differs avoids a needless TextChanged. The explicit
			// call below re-runs validation in either case.
			if (name != txtName.Text)
				txtName.Text = name;
			txtName_TextChanged(sender, EventArgs.Empty);
		}

		/// ------------------------------------------------------------------------------------
		void txtDescription_TextChanged(object sender, EventArgs e)
		{
			DescriptionChanged?.Invoke(txtDescription.Text.Replace("\r", ""));

			// Timer work is only queued while a preview window is open. Stop then Start restarts
			// the full 500 ms interval.
			if (descriptionWindow != null && allowPreviewUpdate)
			{
				allowPreviewUpdate = false;
				previewTimer.Stop();
				previewTimer.Start();
			}

			// The Preview link is usable only when there is description text.
			lblPreview.Enabled = !string.IsNullOrEmpty(txtDescription.Text);
		}

		/// ------------------------------------------------------------------------------------
		void previewTimer_Tick(object sender, EventArgs e)
		{
			// Delay the update by half a second so it doesn't slow down the user's typing.
			previewTimer.Stop();
			// The window may have been closed while the timer ran, hence the null check.
			descriptionWindow?.UpdateContents(txtDescription.Text);

			// Set focus back on the typed description so the user doesn't have to click back in it.
			ProgressUtils.InvokeLaterOnUIThread(new ThreadStart(() => txtDescription.Select()));

			allowPreviewUpdate = true;
		}

		/// <summary>
		/// Non-null only while the preview form is open; its FormClosed handler clears the field,
		/// so the next click creates a new window.
		/// </summary>
		MarkdownInfoForm descriptionWindow;

		/// ------------------------------------------------------------------------------------
		void lblPreview_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (descriptionWindow == null)
			{
				// The window starts with the current text, and later edits reach it through
				// previewTimer_Tick. Showing it with FindForm() as owner ties it to the hosting
				// form.
				descriptionWindow = new MarkdownInfoForm(txtDescription.Text, PreviewTitle);
				descriptionWindow.FormClosed += delegate { descriptionWindow = null; };
				descriptionWindow.Show(FindForm());
			}
			else
			{
				descriptionWindow.WindowState = FormWindowState.Normal;
				descriptionWindow.BringToFront();
			}
		}

		/// <summary>
		/// Same open-window tracking as descriptionWindow, for the Markdown help form.
		/// </summary>
		MarkdownInfoForm markdownInfoWindow;

		/// ------------------------------------------------------------------------------------
		void btnHelpMarkdown_Click(object sender, EventArgs e)
		{
			// The help text is rebuilt on every click but is used only when no help window is
			// open. In the rendered help, the "xmpl:numbers" and "xmpl:bullets" links are routed
			// to the copy methods below, not treated as web addresses.
			string commonMarkUrlMarkup = $"[CommonMark](https://commonmark.org/)";

			// A trailing backslash is a CommonMark hard line break. The &#160; entities indent the
			// sample lines without starting an indented code block.
			var body = "\n\n" + string.Format(Localizer.Str("NameAndDescriptionControl_13",
				"Paratext follows the {0} specification."), commonMarkUrlMarkup) + "\n\n\n\n" +
				Localizer.Str("NameAndDescriptionControl_14", "Here are some examples of Markdown that you " +
				"can use to apply styling to the text in your task descriptions:") + "\n\n\n\n" +
				"`*" + Localizer.Str("NameAndDescriptionControl_15", "Emphasis") + "*` = *" + Localizer.Str("NameAndDescriptionControl_15", "Emphasis") + "*" + "\n\n" +

				"`**" + Localizer.Str("NameAndDescriptionControl_16", "Strong emphasis") + "**` = **" + Localizer.Str("NameAndDescriptionControl_16", "Strong emphasis") + "**" + "\n\n" +

				"`[" + Localizer.Str("NameAndDescriptionControl_17", "Paratext web site") + "]" + "(https://paratext.org/)` = [" + Localizer.Str("NameAndDescriptionControl_17", "Paratext web site") + "]" + "(https://paratext.org/)" + "\n\n" +
				"`***` = " + Localizer.Str("NameAndDescriptionControl_18", "Horizontal rule line") + "\n***\n\n" +

				"*" + Localizer.Str("NameAndDescriptionControl_19", "Use this Markdown:") + "*" + "\n\n" +

				"`# " + Localizer.Str("NameAndDescriptionControl_22", "Heading 1") + "`" + " \\" + "\n" +
				"`## " + Localizer.Str("NameAndDescriptionControl_23", "Heading 2") + "`" + " \\" + "\n" +
				"`### " + Localizer.Str("NameAndDescriptionControl_24", "Heading 3") + "` " + "\n\n" +


				"*" + Localizer.Str("NameAndDescriptionControl_21", "To produce this:") + "*" + "\n" +
				"# " + Localizer.Str("NameAndDescriptionControl_22", "Heading 1") + "\n" +
				"## " + Localizer.Str("NameAndDescriptionControl_23", "Heading 2") + "\n" +
				"### " + Localizer.Str("NameAndDescriptionControl_24", "Heading 3") + "\n" +
				"***" + "\n\n" +

				"*[" + Localizer.Str("NameAndDescriptionControl_20", "Click here to copy this Markdown:") + "](xmpl:numbers)*" + "\n\n" +
				"`1. " + numberedText1 + "      ` " + "*" + Localizer.Str("NameAndDescriptionControl_25", "(the number “1” must be followed by a full-stop and a space)") + "*" + " \\" + "\n" +
				"`1. " + numberedText2 + "`" + " \\" + "\n" +
				"&#160;&#160;&#160;&#160;&#160;&#160;`1. " + subNumberText1 + "      ` *" + Localizer.Str("NameAndDescriptionControl_26", "(the number “1” must have 3 preceding spaces)") + "*" + " \\" + "\n" +
				"&#160;&#160;&#160;&#160;&#160;&#160;`1. " + subNumberText2 + "`" + " \\" + "\n" +
				"`1. " + numberedText3 + "` " + "\n\n" +

				"*" + Localizer.Str("NameAndDescriptionControl_21", "To produce this:") + "*" + "\n" +
				"1. " + numberedText1 + "\n" +
				"1. " + numberedText2 + "\n" +
				"   1. " + subNumberText1 + "\n" +
				"   1. " + subNumberText2 + "\n" +
				"1. " + numberedText3 + "\n" +
				"***" + "\n\n" +

				"*[" + Localizer.Str("NameAndDescriptionControl_20", "Click here to copy this Markdown:") + "](xmpl:bullets)*" + "\n\n" +
				"`* " + bulletedText1 +  "      ` " + "*" + Localizer.Str("NameAndDescriptionControl_27", "(the asterisk must be followed by a space)") + "*" + " \\" + "\n" +
				"`* " + bulletedText2 + "`" + " \\" + "\n" +
				"&#160;&#160;&#160;&#160;&#160;&#160;`- " + subbulletText1 + "      ` *" + Localizer.Str("NameAndDescriptionControl_28", "(the hyphen must have 3 preceding spaces and be followed by a space)") + "*" + " \\" + "\n" +
				"&#160;&#160;&#160;&#160;&#160;&#160;`- " + subbulletText2 + "`" + " \\" + "\n" +
				"`* " + bulletedText3 + "` " + "\n\n" +

				"*" + Localizer.Str("NameAndDescriptionControl_21", "To produce this:") + "*" + "\n" +
				"* " + bulletedText1 +  "\n" +
				"* " + bulletedText2 + "\n" +
				"   - " + subbulletText1 + "\n" +
				"   - " + subbulletText2 + "\n" +
				"* " + bulletedText3 + "\n" +
				"**";

			// When the help window is already open, the click does nothing; unlike the preview
			// link, it does not bring the window forward.
			if (markdownInfoWindow == null)
			{
				markdownInfoWindow = new MarkdownInfoForm(body, Localizer.Str("NameAndDescriptionControl_29", "Markdown Help"));
				markdownInfoWindow.FormClosed += delegate { markdownInfoWindow = null; };
				markdownInfoWindow.AddLinkHandler("xmpl:numbers", CopyNumbersExample);
				markdownInfoWindow.AddLinkHandler("xmpl:bullets", CopyBulletsExample);
				markdownInfoWindow.Show(this);
			}
		}

		/// ------------------------------------------------------------------------------------
		void LanguageSelectionAdapter_SelectedLanguageChanged(object sender, EventArgs e)
		{
			var lang = languageSelectionAdapter?.SelectedLanguage;
			var newLanguageId = lang?.Id;

			// Nothing happens before a language has been set, while either dictionary is null, or
			// when the same language is chosen again.
			if (CurrentLanguageId == null || newLanguageId == null || localizedNames == null ||
				localizedDescriptions == null || CurrentLanguageId == newLanguageId)
			{
				return;
			}

			// Record the new language's name before any dialog edits it, so Cancel can restore it.
			// TryGetValue leaves null when there is no entry.
			localizedNames.TryGetValue(newLanguageId, out previousNameLocalization);

			// Example: "en" has name "Draft" and "fr" has none, so choosing "fr" opens the dialog.
			// Cancelling it keeps "en" as CurrentLanguageId.
			CurrentLanguageId = (ShouldEditNameAndDescription(newLanguageId) ?
				EditNameAndDescription(newLanguageId) : newLanguageId);

			// Taken for whichever language is now current, after any dialog edits.
			localizedDescriptions.TryGetValue(CurrentLanguageId, out previousDescriptionLocalization);

			LocalizeNameAndDescriptionForm.SetLanguageDirection(txtName, txtDescription, CurrentLanguageId);

			// Refill the boxes first, then tell listeners, so handlers see the new language's
			// text.
			UpdateDetails();
			LanguageChanged?.Invoke(CurrentLanguageId);
		}

		/// <summary>
		/// Static so the adapter's lambda can pass in whatever the fields hold at call time. Null
		/// dictionaries count as empty. Example: names {en, fr} and descriptions {fr, de} give en,
		/// fr, de.
		/// </summary>
		private static IList GetHighlightLanguages(SerializableStringDictionary names, SerializableStringDictionary descriptions)
		{
			if (names == null)
				names = new SerializableStringDictionary();

			if (descriptions == null)
				descriptions = new SerializableStringDictionary();

			return names.Keys.Union(descriptions.Keys).ToList();
		}

		void CopyNumbersExample()
		{
			// Same lines as the help sample, with CRLF endings for pasting into the text box. The
			// three leading spaces make the sub-items nest under CommonMark rules.
			string numbers = "1. " + numberedText1 + "\r\n" +
				"1. " + numberedText2 + "\r\n" +
				"   1. " + subNumberText1 + "\r\n" +
				"   1. " + subNumberText2 + "\r\n" +
				"1. " + numberedText3 + "\r\n";
			ClipboardEx.SetText(numbers, TextDataFormat.UnicodeText);
		}

		void CopyBulletsExample()
		{
			string bullets = "* " + bulletedText1 + "\r\n" +
				"* " + bulletedText2 + "\r\n" +
				"   - " + subbulletText1 + "\r\n" +
				"   - " + subbulletText2 + "\r\n" +
				"* " + bulletedText3 + "\r\n";
			ClipboardEx.SetText(bullets, TextDataFormat.UnicodeText);
		}

		/// ------------------------------------------------------------------------------------
		bool ShouldEditNameAndDescription(string newLanguageId)
		{
			// Using empty string as default value suppresses any warning,
			// and will only be used if there are no name/description writing systems in effect,
			// in which case this function isn't used.
			string name;
			// A missing entry and an empty value are treated alike, because every comparison below
			// uses IsNullOrEmpty.
			string currentName = localizedNames.TryGetValue(CurrentLanguageId, out name) ? name : "";
			string currentDescription = localizedDescriptions.TryGetValue(CurrentLanguageId, out name) ? name : "";
			string newName = localizedNames.TryGetValue(newLanguageId, out name) ? name : "";
			string newDescription = localizedDescriptions.TryGetValue(newLanguageId, out name) ? name : "";

			// True when switching would move from a language with text to one without it, for
			// either the name or the description. Example: current description "Check verses" and
			// new description "" gives true.
			return ((!string.IsNullOrEmpty(currentName) && string.IsNullOrEmpty(newName)) ||
				(!string.IsNullOrEmpty(currentDescription) && string.IsNullOrEmpty(newDescription)));
		}

		private string EditNameAndDescription(string newLanguageId)
		{
			// The dialog is disposed by the using block whether it returns OK or not.
			using (var dlg = new LocalizeNameAndDescriptionForm(CurrentLanguageId, newLanguageId,
				localizedNames, localizedDescriptions, null, null))
			{
				var dlgResult = dlg.ShowDialog(this);
				if (dlgResult == DialogResult.OK)
				{
					// Descriptions are always taken from the dialog. Names are taken only if they
					// now contain the new language; otherwise the existing names dictionary is
					// kept.
					localizedDescriptions = dlg.Descriptions;
					if (dlg.Names.ContainsKey(newLanguageId))
						localizedNames = dlg.Names;

					// Some languages may have been added or removed by using the Add/Remove Language dialog.
					languageSelectionAdapter.RefreshHighlightLanguages();
					LocalizationsChanged?.Invoke(localizedNames, localizedDescriptions);

					// On OK the switch goes ahead to the new language, whatever the dialog did to
					// other entries.
					return newLanguageId;
				}
			}

			// User canceled out of the dialog.
			return CurrentLanguageId;
		}

		/// ------------------------------------------------------------------------------------
		void UpdateDetails()
		{
			theme.SetThemeForeColor(txtDescription, "text_normal");
			
			// An unset or unknown CurrentLanguageId is replaced by
			// ProjectProgressUtils.GetBestLanguage's choice among the languages that have a name.
			if (localizedNames is object)
			{
				if (CurrentLanguageId == null || !localizedNames.ContainsKey(CurrentLanguageId))
					CurrentLanguageId = ProjectProgressUtils.GetBestLanguage(localizedNames.Keys);
			}

			string name;
			if (localizedNames != null)
				txtName.Text = (localizedNames.TryGetValue(CurrentLanguageId, out name) ? name : "");

			else
				txtName.Text = "";

			// When descriptions are null, the box is emptied, not left showing old text.
			var descr = "";
			if (localizedDescriptions != null)
			{
				descr = (localizedDescriptions.TryGetValue(CurrentLanguageId, out name) ? name : "");
				// Strip CRs, then collapse three or more line breaks into one blank line. Example:
				// "a\r\n\r\n\r\nb" becomes "a\n\n\nb", then "a\n\nb". The ?. and ?? handle a
				// stored null value.
				descr = Regex.Replace(descr?.Replace("\r", "") ?? "", @"\n{3,}", "\n\n");
			}

			// Assigning Lines sets Text, so txtDescription_TextChanged runs and DescriptionChanged
			// fires with the loaded text.
			txtDescription.Lines = descr.Split('\n');
		}

		/// ------------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			// The components container owns the preview timer, the error provider and the tooltip
			// created in InitializeComponent, so disposing it disposes them too.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private IContainer components;
		private ThemeExtender theme;
		private Label lblName;
		private TextBox txtName;
		private LanguageComboBox cmbLanguage;
		private TableLayoutPanel tblBasicLayout;
		private Label lblDescription;
		private TextBox txtDescription;
		private Button btnMarkdownHelp;
		private LinkLabel lblPreview;
		private System.Windows.Forms.Timer previewTimer;
		private ErrorProvider errorProvider;
		private ToolTip toolTip1;

		/// <summary>
		/// Designer-built layout: a five-column table holding the name box (limited to 60
		/// characters), the language combo spanning two columns, a description box spanning three
		/// columns, and the Preview link and help button on the last row. It also wires every event
		/// handler above and sets the preview timer to 500 ms.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.cmbLanguage = new NetLoc.LanguageComboBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.btnMarkdownHelp = new System.Windows.Forms.Button();
			this.lblPreview = new System.Windows.Forms.LinkLabel();
			this.tblBasicLayout = new System.Windows.Forms.TableLayoutPanel();
			this.previewTimer = new System.Windows.Forms.Timer(this.components);
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.tblBasicLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblName.Location = new System.Drawing.Point(0, 0);
			this.lblName.Margin = new System.Windows.Forms.Padding(0);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(60, 27);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.theme.SetThemeForeColor(this.lblName, "text_normal");
			// 
			// txtName
			// 
			this.txtName.BackColor = System.Drawing.Color.FromArgb(252, 252, 252);
			this.txtName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtName.Location = new System.Drawing.Point(73, 3);
			this.txtName.MaxLength = 60;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(133, 20);
			this.txtName.TabIndex = 2;
			this.theme.SetThemeBackColor(this.txtName, "background_window");
			this.theme.SetThemeForeColor(this.txtName, "text_normal");
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			this.txtName.Validating += new System.ComponentModel.CancelEventHandler(this.txtName_Validating);
			// 
			// cmbLanguage
			// 
			this.tblBasicLayout.SetColumnSpan(this.cmbLanguage, 2);
			this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLanguage.DropDownWidth = 230;
			this.cmbLanguage.FormattingEnabled = true;
			this.cmbLanguage.Location = new System.Drawing.Point(212, 3);
			this.cmbLanguage.Name = "cmbLanguage";
			this.cmbLanguage.Size = new System.Drawing.Size(150, 21);
			this.cmbLanguage.TabIndex = 3;
			this.theme.SetThemeForeColor(this.cmbLanguage, "text_normal");
			// 
			// lblDescription
			// 
			this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblDescription.AutoSize = true;
			this.lblDescription.Location = new System.Drawing.Point(0, 32);
			this.lblDescription.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(60, 13);
			this.lblDescription.TabIndex = 4;
			this.lblDescription.Text = "Description";
			this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.theme.SetThemeForeColor(this.lblDescription, "text_normal");
			// 
			// txtDescription
			// 
			this.txtDescription.BackColor = System.Drawing.Color.FromArgb(252, 252, 252);
			this.tblBasicLayout.SetColumnSpan(this.txtDescription, 3);
			this.txtDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtDescription.HideSelection = false;
			this.txtDescription.Location = new System.Drawing.Point(73, 30);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDescription.Size = new System.Drawing.Size(289, 122);
			this.txtDescription.TabIndex = 5;
			this.theme.SetThemeBackColor(this.txtDescription, "background_window");
			this.theme.SetThemeForeColor(this.txtDescription, "text_normal");
			this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
			// 
			// btnMarkdownHelp
			// 
			this.btnMarkdownHelp.AutoSize = true;
			this.btnMarkdownHelp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnMarkdownHelp.FlatAppearance.BorderSize = 0;
			this.btnMarkdownHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnMarkdownHelp.Location = new System.Drawing.Point(345, 157);
			this.btnMarkdownHelp.Margin = new System.Windows.Forms.Padding(2);
			this.btnMarkdownHelp.Name = "btnMarkdownHelp";
			this.btnMarkdownHelp.Size = new System.Drawing.Size(17, 18);
			this.btnMarkdownHelp.TabIndex = 13;
			this.theme.SetThemeForeColor(this.btnMarkdownHelp, "text_normal");
			this.theme.SetThemeImage(this.btnMarkdownHelp, "help");
			this.toolTip1.SetToolTip(this.btnMarkdownHelp, "Markdown help");
			this.btnMarkdownHelp.UseVisualStyleBackColor = false;
			this.btnMarkdownHelp.Click += new System.EventHandler(this.btnHelpMarkdown_Click);
			// 
			// lblPreview
			// 
			this.lblPreview.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.lblPreview.AutoSize = true;
			this.lblPreview.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.lblPreview.Location = new System.Drawing.Point(296, 159);
			this.lblPreview.Margin = new System.Windows.Forms.Padding(2);
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Size = new System.Drawing.Size(45, 13);
			this.lblPreview.TabIndex = 12;
			this.lblPreview.TabStop = true;
			this.lblPreview.Text = "Preview";
			this.theme.SetThemeForeColor(this.lblPreview, "text_normal");
			this.lblPreview.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblPreview_LinkClicked);
			// 
			// tblBasicLayout
			// 
			this.tblBasicLayout.ColumnCount = 5;
			this.tblBasicLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tblBasicLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
			this.tblBasicLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tblBasicLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tblBasicLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
			this.tblBasicLayout.Controls.Add(this.lblName, 0, 0);
			this.tblBasicLayout.Controls.Add(this.txtName, 2, 0);
			this.tblBasicLayout.Controls.Add(this.cmbLanguage, 3, 0);
			this.tblBasicLayout.Controls.Add(this.lblDescription, 0, 1);
			this.tblBasicLayout.Controls.Add(this.txtDescription, 2, 1);
			this.tblBasicLayout.Controls.Add(this.btnMarkdownHelp, 4, 2);
			this.tblBasicLayout.Controls.Add(this.lblPreview, 3, 2);
			this.tblBasicLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tblBasicLayout.Location = new System.Drawing.Point(0, 0);
			this.tblBasicLayout.Name = "tblBasicLayout";
			this.tblBasicLayout.RowCount = 3;
			this.tblBasicLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblBasicLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tblBasicLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tblBasicLayout.Size = new System.Drawing.Size(365, 177);
			this.tblBasicLayout.TabIndex = 1;
			this.theme.SetThemeForeColor(this.tblBasicLayout, "text_normal");
			// 
			// previewTimer
			// 
			this.previewTimer.Interval = 500;
			this.previewTimer.Tick += new System.EventHandler(this.previewTimer_Tick);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			this.theme.SetThemeForeColor(this.errorProvider, "text_normal");
			// 
			// NameAndDescriptionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tblBasicLayout);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "NameAndDescriptionControl";
			this.Size = new System.Drawing.Size(365, 177);
			this.tblBasicLayout.ResumeLayout(false);
			this.tblBasicLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
