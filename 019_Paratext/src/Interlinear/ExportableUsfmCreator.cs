/*
 * Turns the USFM of one section into USFM for the destination project with interlinear content
 * added. ExportUsfm parses the USFM into a USX XmlDocument and has the verse creator add content
 * from the stored verse data for the given reference. It then passes the document to
 * ConvertUsxInterlinearToExportUsfm. That method runs the XSLT, compiled once in the constructor,
 * and normalizes the result.
 */
using System;
using System.IO;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.Data;
using SIL.IO;
using System.Xml;
using System.Xml.Xsl;
using SIL.Scripture;

namespace Paratext.Interlinear
{
	public class ExportableUsfmCreator
	{

		private readonly ScrText exportText;
		private readonly ScrStylesheet scrStylesheet;
		private readonly InterlinearVerseCreator interlinearVerseCreator;
		private readonly VerseDataStorage verseDataStorage;
		private readonly XslCompiledTransform xform;

		public ExportableUsfmCreator(ScrText exportText, ScrStylesheet scrStylesheet,
			InterlinearVerseCreator interlinearVerseCreator, VerseDataStorage verseDataStorage)
		{
			this.exportText = exportText;
			this.scrStylesheet = scrStylesheet;
			this.interlinearVerseCreator = interlinearVerseCreator;
			this.verseDataStorage = verseDataStorage;
			// The stylesheet is read from a path relative to the application's base directory, so
			// it must ship with the program.
			var xslt = RobustFile.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear/ExportUsfm.xslt"));
			xform = new XslCompiledTransform();
			var setting = XsltSettings.Default;
			xform.Load(XmlReader.Create(new StringReader(xslt)), setting, new ScriptureViewXmlResolver(ScriptureViewSource.Instance));
		}

		public string ExportUsfm(VerseRef verseRef, string usfm)
		{
			var xmldoc = UsfmToUsx.ConvertToXmlDocument(exportText, scrStylesheet, usfm, false);
			interlinearVerseCreator.DoSection(xmldoc, verseRef, verseDataStorage);
			return ConvertUsxInterlinearToExportUsfm(xmldoc);
		}

		public string ConvertUsxInterlinearToExportUsfm(XmlDocument usxDocument)
		{
			var sw = new StringWriter();
			var argList = new XsltArgumentList();
			// The XSLT receives the destination project's Guid as the scrTextId parameter and can
			// call UsfmXsltExtensions methods through the urn:usfmextensions namespace.
			argList.AddParam("scrTextId", "", exportText.Guid.ToString());
			argList.AddExtensionObject("urn:usfmextensions", new UsfmXsltExtensions(scrStylesheet));
			xform.Transform(usxDocument.CreateNavigator(), argList, sw);
			sw.Flush();
			var usfmString = sw.GetStringBuilder().ToString();
			// Normalization uses the same stylesheet, plus the destination's right-to-left setting
			// and its ScrText.
			return UsfmToken.NormalizeUsfm(scrStylesheet, usfmString, exportText.Language.RightToLeft, exportText);
		}
	}
}
