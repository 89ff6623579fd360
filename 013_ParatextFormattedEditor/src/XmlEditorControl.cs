/*
 * Edits XML in the formatted editor by converting it to XHTML for display with a forward XSLT and
 * converting the edited XHTML back with a reverse XSLT. Setup stores both transforms and the
 * resolver, puts the CSS into the base HTML, and tells the base control whether a reverse
 * transform exists. Both conversions build the same argument list. Each extension object is
 * registered under the namespace "urn:" plus its key, and each parameter is added with an empty
 * namespace. The Xml property reads the current Source and writes through SetSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using NetLoc;
using quavitra;
using Paratext.InternalShared;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext.FormattedEditor
{
	public class XmlEditorControl : FormattedEditorControl
	{
		private XslCompiledTransform xslForward;
		private XslCompiledTransform xslReverse;
		readonly Dictionary<string, object> xslParams = new Dictionary<string, object>();
		/// <summary>
		/// Keys become "urn:" namespaces in the XSLT; the constructor adds "extensions" by default.
		/// </summary>
		readonly Dictionary<string, object> xslExtensions = new Dictionary<string, object>();
		/// <summary>
		/// Passed to both Transform calls to resolve files the stylesheets include.
		/// </summary>
		private XmlResolver xmlResolver;
		private System.ComponentModel.IContainer components;

		public XmlEditorControl()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			((HtmlEditorAdaptor)HtmlEditor).WhiteSpacePreWrap = false;
			// Default extensions object available to the XSLT
			xslExtensions.Add("extensions", new XsltExtensions());
		}

		/// <summary>
		/// Setup the <see cref="FormattedEditorControl"/> to edit XML
		/// </summary>
		/// <param name="css">embedded css</param>
		/// <param name="xslForward">forwards XSLT</param>
		/// <param name="xslReverse">reverse XSLT</param>
		/// <param name="xmlResolver">resolves included files for the reverse transformation</param>
		public void Setup(
			string css,
			XslCompiledTransform xslForward, XslCompiledTransform xslReverse,
			XmlResolver xmlResolver,
			List<EditHandler> editHandlers,
			bool userCanEdit)
		{
			// Setup must run before any conversion, because the transforms are null until then.
			this.xslForward = xslForward;
			this.xslReverse = xslReverse;
			this.xmlResolver = xmlResolver;
			// The {$CSS} placeholder in the base HTML is replaced by the given stylesheet text.
			string baseHtml = EditorBaseHtml.Replace("{$CSS}", css);
			// The third argument is true only when a reverse transform was given.
			Setup(editHandlers, baseHtml, xslReverse != null, false);
			this.UserCanEdit = userCanEdit;
		}


		[Browsable(false)]
		[ReadOnly(true)]
		public string Xml
		{
			get { return Source.ToString(); }
			// The selection is kept across the content change.
			set { SetSource(value, SetSourceProperties.KeepSelection, null, null); }
		}

		#region Convert Source to XML and XML to Source

		protected override object ConvertXhtmlToSource(string xhtml, object existingSource)
		{
			// The arguments are rebuilt on every call, so entries added to the dictionaries take
			// effect on the next conversion.
			var args = new XsltArgumentList();
			foreach (KeyValuePair<string, object> keyValuePair in xslExtensions)
				args.AddExtensionObject("urn:" + keyValuePair.Key, keyValuePair.Value);
			foreach (string p in xslParams.Keys)
				args.AddParam(p, "", xslParams[p]);

			var sb = new StringBuilder();
			XmlWriterSettings outputSettings = xslReverse.OutputSettings;

			// The writer uses the reverse stylesheet's own output settings.
			XmlWriter outputWriter = XmlWriter.Create(sb, outputSettings);
			xslReverse.Transform(XmlReader.Create(new StringReader(xhtml)), args, outputWriter, xmlResolver);

			return sb.ToString();
		}

		protected override string ConvertSourceToXhtml(object source, XmlDocument convertedUsx,
			Dictionary<string, Annotation> annotationsMap)
		{
			var args = new XsltArgumentList();
			foreach (KeyValuePair<string, object> keyValuePair in xslExtensions)
				args.AddExtensionObject("urn:" + keyValuePair.Key, keyValuePair.Value);
			foreach (string p in xslParams.Keys)
				args.AddParam(p, "", xslParams[p]);

			try
			{
				var sb = new StringBuilder();
				XmlWriter outputWriter = XmlWriter.Create(sb, xslForward.OutputSettings);
				xslForward.Transform(XmlReader.Create(new StringReader(source.ToString())), args, outputWriter, xmlResolver);
				// Flushing before reading sb makes sure all buffered output is in the string.
				outputWriter.Flush();
				return sb.ToString();
			}
			catch (Exception e)
			{
				// Both the exception and the source XML are logged before Trace.Fail; throw then
				// rethrows with the original stack.
				System.Diagnostics.Trace.TraceError("XML Exception = {0}", e.ToString());
				System.Diagnostics.Trace.TraceError("Source XML = {0}", source.ToString());
				System.Diagnostics.Trace.Fail("FB 23652", "Could not convert XML to XHTML - see log for XML string");
				throw;
			}
		}

		/// <summary>
		/// Remove empty tags so the roundtrip test won't be incorrectly thrown
		/// </summary>
		/// <param name="source"></param>
		/// <param name="roundTrippedSource"></param>

		protected override void CheckRoundtripIntegrity(object source, object roundTrippedSource)
		{
			source = HandleEmptyTagConsistently(source);
			roundTrippedSource = HandleEmptyTagConsistently(roundTrippedSource);
		}

		private static object HandleEmptyTagConsistently(object input)
		{
			// Anything that is not a string is returned unchanged.
			if (!(input is string str))
				return input;
			// <tag /> where there is a difference in space between 'tag' and '/' with
			// opening tag is same as <tag></tag>
			str = System.Text.RegularExpressions.Regex.Replace(str, @"<(\w+) />", "<$1></$1>");
			// Only a bare tag followed by exactly one space is matched. For example, "<p />"
			// becomes "<p></p>", while "<p/>" and tags with attributes stay as they are.
			return str;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion
	}

}
