using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using NUnit.Framework;
using Paratext.Archiving.Audio;
using Paratext.Base.Archiving;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class PublishWizardTests
	{
		private class RecordingAlert : AlertImpl
		{
			public readonly List<string> Texts = new List<string>();

			protected override AlertResult ShowInternal(IComponent owner, string text, string caption, AlertButtons alertButtons,
				AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar)
			{
				Texts.Add(text);
				return AlertResult.OK;
			}
		}

		/// <summary>The details step the wizard is given (the tree has none): the audio bundle of a folder and its new metadata</summary>
		private class AudioDetailsStep : UserControl, DetailStep
		{
			private readonly string audioFolder;
			private readonly DBLUser user;

			public AudioDetailsStep(string audioFolder, DBLUser user)
			{
				this.audioFolder = audioFolder;
				this.user = user;
			}

			public DetailStepResult GetResults()
			{
				var bundle = new AudioBundleCreator(audioFolder, new BookSet("MAT"), null);
				bundle.StageManifestResourceFiles();
				return new DetailStepResult
				{
					BundleCreator = bundle,
					Metadata = new DBLDetailsServices().GetResultsMetadata(null, null, null, user, bundle, null)
				};
			}
		}

		private static void Click(Control form, string button) => ((Button)form.Controls.Find(button, true).Single()).PerformClick();

		/// <summary>Types the value into the metadata step's field of the label</summary>
		private static void Fill(Control form, string label, string value)
		{
			Label labelControl = Descendants(form).OfType<Label>().First(l => l.Text.StartsWith(label));
			var panel = (TableLayoutPanel)labelControl.Parent;
			panel.GetControlFromPosition(1, panel.GetRow(labelControl)).Text = value;
		}

		[Test]
		public void WizardWithoutDblLoginSavesTheAudioBundleInTheChosenFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "PublishWizard" + Guid.NewGuid().ToString("N"));
			string audioFolder = Path.Combine(folder, "audio");
			string exportFolder = Path.Combine(folder, "export");
			Directory.CreateDirectory(audioFolder);
			Directory.CreateDirectory(exportFolder);
			File.WriteAllBytes(Path.Combine(audioFolder, "MAT_001.mp3"), new byte[] { 1, 2, 3 });
			InternetUse internetUse = InternetAccess.RawStatus;
			AlertImpl alerts = Alert.Implementation;
			var alert = new RecordingAlert();
			Alert.Implementation = alert;
			try
			{
				// No internet use, so the wizard asks for no DBL login
				if (InternetAccess.Status != InternetUse.Never)
				{
					Directory.CreateDirectory(ParatextInfo.AppDataFolder);
					InternetAccess.RawStatus = InternetUse.Never;
				}
				using (var wizard = new PublishWizardForm(null, DBLUser.Create, AudioEditMetadataControl.CreateMetadataControl,
					(scrText, user) => new AudioDetailsStep(audioFolder, user), "Publish audio"))
				{
					wizard.Show();
					Click(wizard, "uiNext");
					Fill(wizard, "Name", "Matthew audio");
					Fill(wizard, "Language code", "eng");
					Click(wizard, "uiNext");

					var createStep = wizard.Controls.Find("uiPanel", true).Single().Controls.OfType<PublishStepControl>().Single();
					Assert.That(createStep.OnlyExport, Is.True);
					// The folder dialog answers with the export folder
					var folderDialog = (PtxUtils.UI.FolderBrowserDialogAdapter)typeof(PublishWizardForm)
						.GetField("uiFolderBrowserDialog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(wizard);
					folderDialog.SelectedPath = exportFolder;
					using (var timer = new System.Windows.Forms.Timer { Interval = 500 })
					{
						timer.Tick += (sender, e) =>
						{
							foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != wizard && f.Modal).ToList())
								dialog.DialogResult = DialogResult.OK;
						};
						timer.Start();
						Click(wizard, "uiPublish");
					}
				}

				Assert.That(alert.Texts, Has.Count.EqualTo(1), string.Join("\n", alert.Texts)); // continuing without a login
				string export = Directory.GetDirectories(exportFolder).Single();
				Assert.That(Path.GetFileName(export), Does.StartWith("export_audio_dbl-"));
				XElement metadata = XElement.Load(Path.Combine(export, "metadata.xml"));
				string uri = (string)metadata.Element("manifest").Element("resource").Attribute("uri");
				Assert.That(File.ReadAllBytes(Path.Combine(export, uri)), Is.EqualTo(new byte[] { 1, 2, 3 }));
				Assert.That(metadata.Element("publications").Element("publication").Element("structure").Element("content").Attribute("role").Value,
					Is.EqualTo("MAT 1"));
			}
			finally
			{
				if (InternetAccess.RawStatus != internetUse)
					InternetAccess.RawStatus = internetUse;
				Alert.Implementation = alerts;
				Directory.Delete(folder, true);
			}
		}
	}
}
