using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Ionic.Zip;
using NetLoc;
using Newtonsoft.Json.Linq;
using Paratext.Archiving.Projects;
using Paratext.Base.Archiving;
using Paratext.Data;
using Paratext.Data.DBLServices;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;

namespace Paratext.Archiving
{
	/// <summary>
	/// Creates a text bundle of a project for the DBL: a zip of metadata.xml, the books as USX and the style sheet,
	/// versification and language file under release/, and the project's source in source/source.zip. In
	/// MergeExisting mode the metadata of an existing bundle (a bundle zip or its metadata.xml) is kept, with its
	/// manifest and publications made anew from the project. Problems found before (language, basic checks, USX)
	/// are shown and stop the bundle.
	/// </summary>
	public class CreateTextBundleForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private readonly TextBundleMode mode;
		private readonly TextBox txtExisting = new TextBox { Dock = DockStyle.Fill };
		private readonly TextBox txtDestination = new TextBox { Dock = DockStyle.Fill };

		public CreateTextBundleForm(ScrText scrText, string formTitle, TextBundleMode mode)
		{
			this.scrText = scrText;
			this.mode = mode;
			Text = formTitle ?? string.Format(Localizer.Str("CreateTextBundleForm_1", "Create Text Bundle for {0}"), scrText.Name);
			Size = new System.Drawing.Size(560, 170);
			StartPosition = FormStartPosition.CenterParent;

			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 3, Padding = new Padding(8) };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			AddFileRow(layout, 0, Localizer.Str("CreateTextBundleForm_2", "Existing bundle:"), txtExisting, false);
			AddFileRow(layout, 1, Localizer.Str("CreateTextBundleForm_3", "Save bundle as:"), txtDestination, true);
			txtDestination.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), scrText.Name + "_text_bundle.zip");

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var btnCancel = new Button { Text = Localizer.Str("CreateTextBundleForm_4", "Cancel"), DialogResult = DialogResult.Cancel };
			var btnOK = new Button { Text = Localizer.Str("CreateTextBundleForm_5", "Create") };
			btnOK.Click += btnOK_Click;
			buttons.Controls.Add(btnCancel);
			buttons.Controls.Add(btnOK);
			layout.Controls.Add(buttons, 0, 2);
			layout.SetColumnSpan(buttons, 3);
			Controls.Add(layout);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		private static void AddFileRow(TableLayoutPanel layout, int row, string label, TextBox textBox, bool save)
		{
			layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
			layout.Controls.Add(textBox, 1, row);
			var browse = new Button { Text = "...", AutoSize = true };
			browse.Click += (s, e) =>
			{
				using (FileDialog dialog = save ? new SaveFileDialog() : new OpenFileDialog())
				{
					dialog.Filter = Localizer.Str("CreateTextBundleForm_6", "Text bundles and metadata (*.zip;*.xml)|*.zip;*.xml");
					dialog.FileName = textBox.Text;
					if (dialog.ShowDialog() == DialogResult.OK)
						textBox.Text = dialog.FileName;
				}
			};
			layout.Controls.Add(browse, 2, row);
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			IList<string> problems = null;
			ProgressUtils.Execute(Localizer.Str("CreateTextBundleForm_7", "Creating text bundle"),
				() => problems = CreateBundle(txtExisting.Text, txtDestination.Text));
			if (problems.Count > 0)
			{
				Alert.Show(string.Join(Environment.NewLine, problems.Take(30)), Text, AlertButtons.Ok, AlertLevel.Warning);
				return;
			}
			Alert.Show(string.Format(Localizer.Str("CreateTextBundleForm_8", "Text bundle saved as {0}"), txtDestination.Text), Text);
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>Creates the bundle (mode MergeExisting: with the metadata of the existing bundle or metadata file)</summary>
		/// <returns>the problems that kept the bundle from being written (none when it was written)</returns>
		public IList<string> CreateBundle(string existingBundle, string destination)
		{
			if (mode != TextBundleMode.MergeExisting || !File.Exists(existingBundle))
				return new[] { Localizer.Str("CreateTextBundleForm_9", "Choose an existing text bundle or its metadata.xml.") };

			var metadata = new XmlDocument();
			metadata.LoadXml(ReadMetadata(existingBundle));
			CanonsData canonsData = CanonsData.Load(scrText);
			if (!canonsData.Canons.Any())
				canonsData = AdHocCanonServices.AdHocCanonBooksPresentBased.Create(scrText, false);
			var creator = new TextBundleCreator(scrText, false, canonsData, -1, false, false, false, false);
			List<string> problems = creator.Prevalidate(metadata).ToList();
			if (problems.Count > 0)
				return problems;

			creator.StageManifestResourceFiles();
			var resources = (JArray)ScrTextToTextDBLMetadataJsonModelServices.ExportToManifestResources(creator, canonsData, false)["manifest_resources"];
			XDocument merged = XDocument.Parse(metadata.OuterXml);
			merged.Root.Element("manifest")?.Remove();
			merged.Root.Add(new XElement("manifest", resources.Select(r => new XElement("resource",
				new XAttribute("uri", (string)r["uri"]), new XAttribute("size", (long)r["size"]),
				new XAttribute("checksum", (string)r["checksum"]), new XAttribute("mimeType", (string)r["mimeType"])))));
			merged.Root.Element("publications")?.Remove();
			merged.Root.Add(new XElement("publications", creator.Publications.Cast<Publication>().Select(p => p.Element)));
			var mergedDocument = new XmlDocument();
			mergedDocument.LoadXml(merged.ToString());
			string metadataFile = creator.StageMetadataFile(mergedDocument);

			// each staged file goes in at the address of the manifest resource of the same contents
			var filesByChecksum = new Dictionary<string, string>();
			foreach (string file in creator.StagedManifestResourceFiles)
				filesByChecksum[Archiver.CalculateMd5ForAtomsThenFile(file).Last().ToLowerInvariant()] = file;
			using (var zip = new ZipFile())
			{
				zip.AddFile(metadataFile, "").FileName = "metadata.xml";
				foreach (JToken resource in resources)
				{
					string uri = (string)resource["uri"];
					zip.AddFile(filesByChecksum[((string)resource["checksum"]).ToLowerInvariant()], "").FileName = uri;
				}
				zip.Save(destination);
			}
			return problems;
		}

		/// <summary>The metadata.xml of a bundle zip, or the text of a metadata file</summary>
		private static string ReadMetadata(string existingBundle)
		{
			if (!existingBundle.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
				return File.ReadAllText(existingBundle);
			using (ZipFile zip = ZipFile.Read(existingBundle))
			using (var reader = new StreamReader(zip["metadata.xml"].OpenReader()))
				return reader.ReadToEnd();
		}
	}
}
