using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>A check box of an HTML window clicked, on itself or on its label: the Convert project window's "Convert encoding"</summary>
	public partial class TextWindowMenuTests
	{
		[Test]
		public void ClickOnConvertEncodingTicksItAndOffersTheNormalizationForms() => ClickInConvertProjectTicksConvertEncoding("ConvertToUnicode");

		[Test]
		public void ClickOnTheWordsConvertEncodingTicksTheBox() => ClickInConvertProjectTicksConvertEncoding("chkConvertEncoding");

		/// <summary>In the Convert project window of a project in a code page, the user clicks the element (the box, or its label)</summary>
		private void ClickInConvertProjectTicksConvertEncoding(string clicked)
		{
			Directory.CreateDirectory(Path.Combine(projects, "TCP"));	// a project in a code page
			File.WriteAllText(Path.Combine(projects, "TCP", "Settings.xml"),
				"<ScriptureText><Name>TCP</Name><Guid>0e5c</Guid><FileNamePostPart>TCP.SFM</FileNamePostPart><LanguageID>eng</LanguageID><Encoding>1252</Encoding></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "TCP", "41MATTCP.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			ScrTextCollection.RefreshScrTexts();
			ScrText codePage = ScrTextCollection.Get("TCP");
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = codePage } }, OpenAsType.Default, false);
			Application.DoEvents();
			bool ticked = false;
			string offered = null;
			using (var timer = new Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					Form page = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Convert Project" && f.Visible);
					if (page == null)
						return;
					timer.Stop();
					GeckoWebBrowser browser = Descendants(page).OfType<GeckoWebBrowser>().Single();
					GeckoHtmlElement element = browser.Document.GetElementById(clicked);
					MouseDown(browser, element);
					element.Click();
					ticked = ((IHtmlHelpWindow)page).GetHtmlCheckBoxValue("ConvertToUnicode");
					offered = browser.Document.GetElementById("NormalizationForm").TextContent;
					page.Close();
				};
				Click("convertProjectToolStripMenuItem", main.Windows.ParatextWindows.OfType<TextForm>().Single(w => w.ScriptureText == codePage));
			}

			Assert.That(ticked, Is.True);
			Assert.That(offered, Does.Contain("Composed (NFC)"));
		}
	}
}
