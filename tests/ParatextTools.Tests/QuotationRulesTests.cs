/*
 * Opens the quotation rules form for a temporary project and sets the begin and end marks through
 * the form's private combo boxes. It then presses OK and checks three things: the form went away,
 * the in-memory settings hold the begin mark, and Settings.xml on disk holds the end mark.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Checking;
using Paratext.Data;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class QuotationRulesTests
	{
		[Test]
		public void QuotationRulesFormSavesTheProjectsQuotationMarks()
		{
			string projects = Path.Combine(Path.GetTempPath(), "qr019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>ABC0</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID><ContinueAt>p</ContinueAt></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var scrText = ScrTextCollection.Get("ABC");
				QuotationRulesForm.OpenQuotationRulesForProject(scrText);
				var form = Application.OpenForms.OfType<QuotationRulesForm>().Single();
				Application.DoEvents();
				// Reads a private field of the form by name. A renamed field makes GetField return
				// null, and the call then throws.
				Control Field(string name) => (Control)typeof(QuotationRulesForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				Field("comboQuoteBegin").Text = "«";
				Field("comboQuoteEnd").Text = "»";
				((Button)Field("cmdOK")).PerformClick();

				// Closing may dispose the form or only hide it, and either case passes.
				Assert.That(form.IsDisposed || !form.Visible, Is.True);
				Assert.That(scrText.Settings.Quotes.Begin, Is.EqualTo("«"));
				// The end mark is checked in the file itself, to show that OK wrote the settings
				// and did not only change them in memory.
				StringAssert.Contains("»", File.ReadAllText(Path.Combine(projects, "ABC", "Settings.xml")));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
