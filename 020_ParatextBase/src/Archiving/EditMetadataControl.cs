/*
 * Provides an abstract WinForms control for editing a DBL metadata XML document. It offers a grid
 * of labelled fields, a read-only raw XML tab and an error list. The constructor loads the
 * metadata key definitions and rewrites each XPath into absolute form. LoadData then lets the
 * subclass build fields through CreateControls, and each field is registered as an XmlControl with
 * its XPath and save action. An edited value is turned into a JObject and merged into a rebuilt
 * document, which is saved through the workspace manager when one was given. LoadData must run
 * before SaveData or a tab switch, because xmlControls is null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Newtonsoft.Json.Linq;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.DBLServices;
using PtxUtils;
using PtxUtils.Extensions;
using static Paratext.Data.DBLServices.DBLMetadataKeyServices;
using Control = System.Windows.Forms.Control;

namespace Paratext.Base.Archiving
{
	public abstract class EditMetadataControl : UserControl
	{
		/// <summary>
		/// Optional; when null, merged metadata is kept only in the metadata field and not
		/// persisted.
		/// </summary>
		private readonly ProjectWorkspaceManager workspaceManager;

		protected const string labelAffixRequired = " (*)";
		protected XmlDocument metadata;
		private List<XmlControl> xmlControls;
		/// <summary>
		/// Built once per instance; lookups by Key use First, so an unknown key throws
		/// InvalidOperationException.
		/// </summary>
		protected readonly HashSet<DBLMetadataKey> metadataKeys;

		private IContainer components;
		private TextBox uiRawXml;
		private ParatextTabControl uiTabControl;
		private TabPage uiEditTab;
		private TabPage uiRawTab;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel uiEditPanel;
		private ErrorProvider uiErrorProvider;
		private GroupBox groupBox1;
		private ListBox uiErrorList;
		private ThemeExtender theme;

		protected EditMetadataControl(ProjectWorkspaceManager workspaceManager = null)
		{
			InitializeComponent();
			this.workspaceManager = workspaceManager;
			var mdData = MetadataKeysCsvProviderFactory.Create(DBLSchemaSelections.Paratext);
			// Each key is copied with its XPath rewritten, so the paths can be evaluated against
			// the document and compared with XmlControl.XPath.
			metadataKeys = new HashSet<DBLMetadataKey>(
				DBLMetadataKeyServices.GetDBLMetadataKeys(mdData)
					.Select(mdk =>
						new DBLMetadataKey
						{
							EntryType = mdk.EntryType,
							TypeVersion = mdk.TypeVersion,
							Name = mdk.Name,
							Key = mdk.Key,
							XPath = GetCompatibleXpath(mdk),
							Sort = mdk.Sort,
							IsXhtml = mdk.IsXhtml,
							IsImportant = mdk.IsImportant,
							IsRequired = mdk.IsRequired
						}).ToList());
		}

		private static string GetCompatibleXpath(DBLMetadataKey mdk)
		{
			// Example: "identification/name/text()" becomes "identification/name", then
			// "/DBLMetadata/identification/name" below.
			var xpath = mdk.XPath.ReplaceAll(new [] { "/text()", "/node()" }, "");
			// The prefix check ignores case, so a path that is already absolute is not prefixed
			// twice.
			if (!xpath.StartsWith("/DBLMetadata/", StringComparison.InvariantCultureIgnoreCase))
				xpath = "/DBLMetadata/" + xpath;
			return xpath;
		}

		public void LoadData(XmlDocument metadata)
		{
			this.metadata = metadata;
			xmlControls = new List<XmlControl>();
			uiEditPanel.SuspendLayout();
			SuspendLayout();
			CreateControls();
			// After all field rows, one extra percent-sized row takes up the remaining height
			// below the auto-sized rows.
			uiEditPanel.RowCount++;
			uiEditPanel.RowStyles.Add(new RowStyle(SizeType.Percent));
			uiEditPanel.ResumeLayout(false);
			ResumeLayout(false);
			HasLoaded = true;
		}

		protected void MergeAndRebuildMetadata(JObject newData)
		{
			// The field is replaced with a new document, so XPath reads made afterwards see the
			// merged values.
			metadata = MergeAndRebuildMetadata(metadata, newData);
			workspaceManager?.SaveMetadata(metadata);
		}

		internal static XmlDocument MergeAndRebuildMetadata(XmlDocument xmlDoc, JObject newData)
		{
			var oldXml = xmlDoc.XmlDocumentToXElement();
			// An empty JObject skips Fork, and the old content is simply converted back into a new
			// XmlDocument.
			var newXml = newData.HasValues ? DBLMetadataJsonModelToXmlServices.Fork(oldXml, newData, null) : oldXml;
			return newXml.XElementToXmlDocument();
		}

		protected abstract void CreateControls();

		protected void AddTextFieldByKey(string label, string key, Func<string, JObject> createData, bool disabled = false,
			string parentControlXPath = null, string[] values = null)
		{
			var mk = GetMetadataKey(key);
			// A non-empty parentControlXPath marks a value inside a collection; such fields are
			// disabled and get no save action of their own.
			var dataIsCollection = !String.IsNullOrEmpty(parentControlXPath);
			AddTextField(label, mk.XPath, createData, disabled || dataIsCollection, mk.IsRequired, !dataIsCollection, values);
		}

		protected DBLMetadataKey GetMetadataKey(string key)
		{
			return metadataKeys.First(m => m.Key == key);
		}

		protected string GetKeyXpath(string key)
		{
			return GetMetadataKey(key).XPath;
		}

		protected Control AddTextField(string label, string xpath, Func<string, JObject> createData = null,
			bool disabled = false, bool isRequired = false, bool isResponsibleForSavingMetadata = true, string[] values = null)
		{
			// The default reader returns the node's text value, or null when the XPath matches
			// nothing.
			return AddTextField(label, xpath, () => GetXPathText(xpath), createData, disabled, isRequired,
				isResponsibleForSavingMetadata, values);
		}
		protected Control AddTextField(string label, string xpath, Func<string> getMetadataValue, Func<string, JObject> createData,
			bool disabled = false, bool isRequired = false, bool isResponsibleForSavingMetadata = false, string[] values = null)
		{
			// The default creator yields an empty JObject, which makes the merge a no-op.
			if (createData == null)
				createData = s => new JObject();
			var metadataValue = getMetadataValue();
			Control textContainer;
			Action saveAction;
			if (values == null)
			{
				textContainer = new TextBox
				{
					Anchor = AnchorStyles.Left | AnchorStyles.Right
				};
			}
			else
			{
				textContainer = new ComboBox
				{
					Anchor = AnchorStyles.Left | AnchorStyles.Right,
					DropDownStyle = ComboBoxStyle.DropDownList
				};
				foreach (var value in values)
					((ComboBox)textContainer).Items.Add(value);
			}
			// A missing node shows as an empty field.
			textContainer.Text = metadataValue ?? "";
			if (disabled)
				textContainer.Enabled = false;

			// These could go into the Leave or Validating event
			textContainer.Validated += (a, b) =>
			{
				SaveTextData(textContainer.Text, getMetadataValue, createData);
				ValidateMetadata(textContainer);
			};

			// The save action is what SaveData and the raw tab run. Fields not responsible for
			// saving get SaveNothing, though the Validated handler above still writes them.
			saveAction = isResponsibleForSavingMetadata
				? (Action)(() => SaveTextData(textContainer.Text, getMetadataValue, createData))
				: SaveNothing;
			if (isRequired)
				label += labelAffixRequired;
			// LoadAction lets SetControlValue push a value into the field; CreateData builds the
			// JObject from the field's current text.
			RegisterXmlControl(label, textContainer, xpath, saveAction, v => textContainer.Text = v, () => createData(textContainer.Text));
		
			return textContainer;
		}

		private void SaveNothing()
		{
		}

		protected void AddHtmlFieldByKey(string label, string key, Func<string, JObject> createData)
		{
			var mk = GetMetadataKey(key);
			AddHtmlField(label, mk.XPath, createData, mk.IsRequired);
		}

		/// <summary>
		/// Do not call SaveTextData on LostFocus, as leaving a control with malformed XHTML is valid (just not when saving data)
		/// If we did not skip saving data, loading previous data into this control could fail
		/// </summary>
		protected void AddHtmlField(string label, string xpath, Func<string, JObject> createData, bool isRequired = false)
		{
			// This overload defaults isResponsibleForSavingMetadata to false, so HTML fields are
			// written only by the Validated handler and not by SaveData or a tab switch.
			var textBox = (TextBox)AddTextField(label, xpath, () => GetXPathHtml(xpath), createData, isRequired: isRequired);
			textBox.Multiline = true;
			textBox.Height = 100;
			textBox.Validating += textBox_ValidatingXhtml;
		}

		/// <summary>
		/// Cancelling keeps focus in the box. The icon set here is cleared by uiErrorProvider.Clear
		/// in the next ValidateMetadata run.
		/// </summary>
		private void textBox_ValidatingXhtml(object sender, CancelEventArgs e)
		{
			var textBox = (TextBox) sender;
			var error = ValidateXhtml(textBox.Text);
			if (error != null)
			{
				e.Cancel = true;
				uiErrorProvider.SetError(textBox, error);
			}
		}

		protected string GetKeyText(string key)
		{
			return GetXPathText(GetMetadataKey(key).XPath);
		}

		protected string GetXPathText(string xpath)
		{
			var node = metadata.CreateNavigator().SelectSingleNode(xpath);
			return node?.Value;
		}

		protected void SaveTextData(string formValue, Func<string> getMetadataValue, Func<string, JObject> createData)
		{
			// A null stored value compares as "", so an empty field over a missing node produces
			// no data. Any equal value also skips the merge and the save.
			if (formValue == (getMetadataValue() ?? ""))
				return;
			var newData = createData(formValue);
			MergeAndRebuildMetadata(newData);
		}

		private string GetXPathHtml(string xpath)
		{
			var node = metadata.CreateNavigator().SelectSingleNode(xpath);
			// The node's inner markup is HTML-decoded twice, so "&amp;lt;p&amp;gt;" becomes "<p>"
			// for editing.
			return node != null ? WebUtility.HtmlDecode(WebUtility.HtmlDecode(node.InnerXml)) : null;
		}

		protected void RegisterXmlControl(string label, Control control,
			string xpath, Action saveAction,
			Action<string> loadAction = null,
			Func<JObject> createData = null)
		{
			AddControl(label, control);
			xmlControls.Add(new XmlControl
				{
					Control = control,
					SaveAction = saveAction,
					XPath = xpath,
					LoadAction = loadAction,
					CreateData = createData
				});
		}

		protected void SetControlValue(string xpath, string value)
		{
			// Takes the first control registered for that XPath, and an unknown XPath does
			// nothing. Saving right after loading writes the value into the document at once.
			var c = FindXmlControl(xpath);
			c?.LoadAction?.Invoke(value);
			c?.SaveAction();
		}

		protected XmlControl FindXmlControl(string xpath)
		{
			return xmlControls.Find(c => c.XPath == xpath);
		}

		protected void ValidateControls(params string[] xpaths)
		{
			// Only the controls bound to the given XPaths get error icons and list entries.
			var controls = xmlControls.FindAll(c => xpaths.Contains(c.XPath)).Select(c => c.Control);
			ValidateMetadata(controls.ToArray());
		}

		private void AddControl(string label, Control control)
		{
			// The designer starts with one empty row, which the first field reuses. Example: the
			// first call fills row 0, and the second raises RowCount to 2 and fills row 1.
			if (uiEditPanel.RowCount > 1 || uiEditPanel.GetControlFromPosition(0, 0) != null)
			{
				uiEditPanel.RowCount++;
				uiEditPanel.RowStyles.Add(new RowStyle { SizeType = SizeType.AutoSize });
			}

			var labelControl = new Label
			{
				Text = $"{label}:",
				Anchor = AnchorStyles.Right,
				AutoSize = true
			};
			uiEditPanel.Controls.Add(labelControl, 0, uiEditPanel.RowCount - 1);
			uiEditPanel.Controls.Add(control, 1, uiEditPanel.RowCount - 1);
		}

		/// <summary>
		/// Reads all data from the form, validates it, and saves it to the returned XML document.
		/// </summary>
		/// <returns></returns> 
		/// <exception cref="InvalidOperationException">If the form is invalid.</exception>
		public XmlDocument SaveData()
		{
			// Every field is flushed before validating, so the errors reflect what is on screen.
			foreach (var xmlControl in xmlControls)
				xmlControl.SaveAction();
			ValidateMetadata();
			// A call with no arguments lists every error, so any error at all makes this throw.
			if (uiErrorList.Items.Count > 0)
				throw new InvalidOperationException("Metadata has errors");
			return metadata;
		}

		protected void ValidateMetadata(params Control[] focusedControls)
		{
			var validationErrors = FindValidationErrors();

			// Rebuild the error list
			uiErrorList.Items.Clear();
			var errorMsgs = validationErrors.Select(BuildErrorMessage).ToList();
			// The error provider is cleared before the early return, so stale icons disappear once
			// all errors are fixed.
			uiErrorProvider.Clear();

			// no errors, nothing more to show
			if (errorMsgs.Count == 0)
			{
				return;
			}

			// validate individual controls
			if (focusedControls != null && focusedControls.Length > 0)
			{
				foreach (var focusedControl in focusedControls)
				{
					var xmlControl = xmlControls.Find(c => ReferenceEquals(c.Control, focusedControl));
					if (xmlControl != null)
					{
						var error = SetErrorForControl(validationErrors, xmlControl);
						if (error != null)
							uiErrorList.Items.Add(BuildErrorMessage(error));
					}
				}
			}
			// validate all controls
			else
			{
				foreach (var xmlControl in xmlControls)
					SetErrorForControl(validationErrors, xmlControl);

				// All messages are listed, including errors whose XPath matches no registered
				// control.
				uiErrorList.Items.AddRange(errorMsgs.ToArray());
			}
		}

		private string BuildErrorMessage(ValidationError error)
		{
			// Example: an error with XPath "/DBLMetadata/x" and message "Required" reads
			// "/DBLMetadata/x: Required"; a null XPath gives ": Required".
			return String.Format("{0}: {1}", error.XPath ?? "", error.Message);
		}

		private ValidationError SetErrorForControl(List<ValidationError> validationErrors, XmlControl xmlControl)
		{
			// Only the first error matching the control's XPath is shown, and a null message
			// clears that control's icon.
			var error = validationErrors.FirstOrDefault(e => (e.XPath ?? "").Equals(xmlControl.XPath));
			uiErrorProvider.SetError(xmlControl.Control, error?.Message);
			return error;
		}

		protected abstract List<ValidationError> FindValidationErrors();

		public static string ValidateXhtml(string xhtml)
	    {
	        var doc = new XmlDocument();
		    try
		    {
			    // Wrapping the text in a body element accepts several top-level elements or plain
			    // text, for example "<p>a</p><p>b</p>"; an empty string yields "<body></body>",
			    // which is valid.
			    doc.LoadXml("<body>" + xhtml + "</body>");
		    }
		    catch (XmlException exception)
		    {
				return Localizer.Str("EditMetadataControl_1", "Invalid XHTML: ") + exception.Message;
		    }
			return null;
	    }
		
		public bool HasLoaded { get; set; }

		/// <summary>
		/// Binds one field to its XPath. SaveAction is always set, either to a real save or to
		/// SaveNothing, while LoadAction and CreateData may be null.
		/// </summary>
		protected class XmlControl
		{
			public string XPath;
			public Control Control;
			public Action SaveAction;
			public Action<string> LoadAction;
			public Func<JObject> CreateData;
		}

		private void uiTabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Save actions are flushed first so the raw view reflects edits made on the Edit tab.
			if (uiTabControl.SelectedTab == uiRawTab)
			{
				foreach (var xmlControl in xmlControls)
					xmlControl.SaveAction();
				uiRawXml.Text = FormatXml(metadata);
			}
		}

		private static string FormatXml(XmlDocument doc)
		{
			StringBuilder sb = new StringBuilder();
			// The output is indented, with no declaration and CRLF line breaks, which a multiline
			// WinForms TextBox needs to show separate lines.
			using (var xw = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, NewLineChars = "\r\n" }))
				doc.WriteTo(xw);
			return sb.ToString();
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the ErrorProvider created in InitializeComponent.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the tab control in the upper row of tableLayoutPanel1 and the error list group
		/// in the lower row. Edit fields go into uiEditPanel's label and value columns, starting
		/// from one empty row.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.uiRawXml = new System.Windows.Forms.TextBox();
			this.uiTabControl = new ParatextTabControl();
			this.uiEditTab = new System.Windows.Forms.TabPage();
			this.uiEditPanel = new System.Windows.Forms.TableLayoutPanel();
			this.uiRawTab = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.uiErrorList = new System.Windows.Forms.ListBox();
			this.uiErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.uiTabControl.SuspendLayout();
			this.uiEditTab.SuspendLayout();
			this.uiRawTab.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uiErrorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// uiRawXml
			// 
			this.uiRawXml.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiRawXml.Location = new System.Drawing.Point(3, 3);
			this.uiRawXml.Multiline = true;
			this.uiRawXml.Name = "uiRawXml";
			this.uiRawXml.ReadOnly = true;
			this.uiRawXml.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.uiRawXml.Size = new System.Drawing.Size(444, 318);
			this.uiRawXml.TabIndex = 0;
			this.theme.SetThemeForeColor(this.uiRawXml, "text_normal");
			// 
			// uiTabControl
			// 
			this.uiTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.uiTabControl.Controls.Add(this.uiEditTab);
			this.uiTabControl.Controls.Add(this.uiRawTab);
			this.uiTabControl.Location = new System.Drawing.Point(3, 3);
			this.uiTabControl.Name = "uiTabControl";
			this.uiTabControl.SelectedIndex = 0;
			this.uiTabControl.Size = new System.Drawing.Size(458, 350);
			this.uiTabControl.TabIndex = 1;
			this.uiTabControl.SelectedIndexChanged += new System.EventHandler(this.uiTabControl_SelectedIndexChanged);
			// 
			// uiEditTab
			// 
			this.uiEditTab.Controls.Add(this.uiEditPanel);
			this.uiEditTab.Location = new System.Drawing.Point(4, 22);
			this.uiEditTab.Name = "uiEditTab";
			this.uiEditTab.Padding = new System.Windows.Forms.Padding(3);
			this.uiEditTab.Size = new System.Drawing.Size(450, 324);
			this.uiEditTab.TabIndex = 0;
			this.uiEditTab.Text = "Edit";
			this.theme.SetThemeForeColor(this.uiEditTab, "text_normal");
			this.uiEditTab.UseVisualStyleBackColor = true;
			// 
			// uiEditPanel
			// 
			this.uiEditPanel.AutoScroll = true;
			this.uiEditPanel.AutoSize = true;
			this.uiEditPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.uiEditPanel.ColumnCount = 3;
			this.uiEditPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.uiEditPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.uiEditPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.uiEditPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiEditPanel.Location = new System.Drawing.Point(3, 3);
			this.uiEditPanel.Name = "uiEditPanel";
			this.uiEditPanel.RowCount = 1;
			this.uiEditPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.uiEditPanel.Size = new System.Drawing.Size(444, 318);
			this.uiEditPanel.TabIndex = 0;
			this.theme.SetThemeForeColor(this.uiEditPanel, "text_normal");
			// 
			// uiRawTab
			// 
			this.uiRawTab.Controls.Add(this.uiRawXml);
			this.uiRawTab.Location = new System.Drawing.Point(4, 22);
			this.uiRawTab.Name = "uiRawTab";
			this.uiRawTab.Padding = new System.Windows.Forms.Padding(3);
			this.uiRawTab.Size = new System.Drawing.Size(450, 324);
			this.uiRawTab.TabIndex = 1;
			this.uiRawTab.Text = "Raw XML";
			this.theme.SetThemeForeColor(this.uiRawTab, "text_normal");
			this.uiRawTab.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.uiTabControl, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 77.05627F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 22.94372F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(464, 462);
			this.tableLayoutPanel1.TabIndex = 2;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.uiErrorList);
			this.groupBox1.Location = new System.Drawing.Point(3, 359);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(458, 100);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Error List";
			this.theme.SetThemeForeColor(this.groupBox1, "text_normal");
			// 
			// uiErrorList
			// 
			this.uiErrorList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiErrorList.FormattingEnabled = true;
			this.uiErrorList.IntegralHeight = false;
			this.uiErrorList.Location = new System.Drawing.Point(3, 16);
			this.uiErrorList.Name = "uiErrorList";
			this.uiErrorList.Size = new System.Drawing.Size(452, 81);
			this.uiErrorList.TabIndex = 3;
			// 
			// uiErrorProvider
			// 
			this.uiErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.uiErrorProvider.ContainerControl = this;
			// 
			// EditMetadataControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "EditMetadataControl";
			this.Size = new System.Drawing.Size(464, 462);
			this.uiTabControl.ResumeLayout(false);
			this.uiEditTab.ResumeLayout(false);
			this.uiEditTab.PerformLayout();
			this.uiRawTab.ResumeLayout(false);
			this.uiRawTab.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.uiErrorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
