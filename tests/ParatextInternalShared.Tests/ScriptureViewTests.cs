using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using NUnit.Framework;
using Paratext.Data;
using Paratext.InternalShared;
using Paratext.InternalShared.ScriptureEditor;

namespace ParatextInternalShared.Tests
{
	[TestFixture]
	public class ScriptureViewTests
	{
		private class StandardViews : ViewSourceBase
		{
			public StandardViews() : base(true, new List<string>(), new List<string>()) { }

			protected override string DefaultViewName => "Standard";
		}

		private static string Transform(XslCompiledTransform transform, string xml)
		{
			var args = new XsltArgumentList();
			args.AddExtensionObject("urn:extensions", new XsltExtensions());
			var writer = new StringWriter();
			transform.Transform(XmlReader.Create(new StringReader(xml)), args, writer);
			return writer.ToString();
		}

		[Test]
		public void StandardView_ShowsUsfmAsHtmlAndReadsItBack()
		{
			var stylesheet = new ScrStylesheet(Path.Combine(TestContext.CurrentContext.TestDirectory, "usfm.sty"));
			string usx = UsfmToUsx.ConvertToXmlString(stylesheet,
				"\\id GEN - Test\n\\c 1\n\\s1 Head\n\\p\n\\v 1 In the \\wj beginning \\+nd Lord\\+nd*\\wj* God." +
				"\\f + \\fr 1.1 \\ft Note \\fq x\\fq* y.\\f* End\n\\v 2 Two\n", true);
			ScriptureView view = new StandardViews().GetViewByName("Standard");
			Assert.That(view.Settings.EditMode, Is.EqualTo(ViewEditMode.Edit));

			string html = Transform(view.CompiledXslForward, usx);
			Assert.That(html, Does.Contain("<span class=\"usfm_wj usfmclosed\">beginning <span class=\"usfm_nd usfmclosed nested\">Lord</span></span>"));

			string usfm = Transform(view.CompiledXslReverse, html);
			Assert.That(UsfmToUsx.ConvertToXmlString(stylesheet, usfm, true), Is.EqualTo(usx));
		}
	}
}
