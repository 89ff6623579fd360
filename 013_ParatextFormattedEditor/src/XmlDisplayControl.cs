using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using NetLoc;
using Paratext.InternalShared;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.FormattedEditor
{
	public class XmlDisplayControl : DisplayControlBase
	{
		private XslCompiledTransform xform;
		readonly Dictionary<string, object> xslParams = new Dictionary<string, object>();
		readonly Dictionary<string, object> xslExtensions = new Dictionary<string, object>();
		private string xml;
		private const string DefaultExtensionsName = "extensions";
		private System.ComponentModel.IContainer components;
		public event EventHandler XmlLoadComplete;

		public XmlDisplayControl()
			: this(null)
		{ }

		public XmlDisplayControl(ApplyZoomHandler handleZoom)
			: base(handleZoom)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			// Always present as "urn:extensions"; AddXslExtension refuses that name.
			xslExtensions.Add(DefaultExtensionsName, new XsltExtensions());
		}

		public void Setup(string css, string xslt)
		{
			Setup(css, XmlReader.Create(new StringReader(xslt)));
		}

		public void Setup(string css, XmlReader xslt)
		{
			var xsl = new XslCompiledTransform();
			xsl.Load(xslt);
			Setup(css, xsl);
		}

		public void Setup(string css, XslCompiledTransform xslt)
		{
			this.xform = xslt;
			SetupInternal(css, null, null);
		}

		/// <summary>
		/// Converts an XML string to an HTML string using the Xslt given in the Setup method. This method
		/// can be used without displaying the HTML in the control.
		/// </summary>
		/// <param name="xmlString">The XML to be converted to an HTML string.</param>
		/// <returns></returns>
		public string ConvertXmlToHtml(string xmlString)
		{
			// Setup must be called first, or xform is null.
			XsltArgumentList args = new XsltArgumentList();
			foreach (KeyValuePair<string, object> keyValuePair in xslExtensions)
				args.AddExtensionObject("urn:" + keyValuePair.Key, keyValuePair.Value);
			foreach (string p in xslParams.Keys)
				args.AddParam(p, "", xslParams[p]);

			StringBuilder sb = new StringBuilder();
			XmlWriter outputWriter = XmlWriter.Create(sb, xform.OutputSettings);
			// The BOM is removed before the XML is parsed.
			xform.Transform(XmlReader.Create(new StringReader(xmlString.RemoveBOM())), args, outputWriter);
			outputWriter.Flush();
			return sb.ToString();
		}

		public void AddXslExtension(string name, object xslExtension)
		{
			if (name == DefaultExtensionsName)
				throw new ArgumentException(string.Format("name : '{0}' is the default Extensions name and already exists.", DefaultExtensionsName));

			// A name that is already registered is ignored, so the first extension added under
			// that name is kept.
			if (!xslExtensions.ContainsKey(name))
				xslExtensions.Add(name, xslExtension);
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public string Xml
		{
			get { return xml; }
			set
			{
				// Before setup completes, the value is only stored; HandleSetupComplete loads it
				// later.
				xml = value;
				if (SetupComplete)
					LoadXml();
			}
		}
		/// <summary>
		/// This property holds the Xsl transformation that will be used to
		/// convert XML to XHTML. All extenal resources, such as referenced files
		/// (eg. images) must be resolved within the <see cref="Setup(string, string)"/> 
		/// method.
		/// </summary>
		[Browsable(false)]
		public XslCompiledTransform Transform
		{
			get { return xform; }
		}

		public Dictionary<string, object> XslParams
		{
			get { return xslParams; }
		}

		public override string BaseHtml
		{
			get { return FormattedEditorControl.EditorBaseHtml; }
		}

		protected override void HandleSetupComplete()
		{
			if (this.xml != null)
			{
				this.LoadXml();
			}
		}

		private void LoadXml()
		{
			// The XSLT runs on the calling thread; only the DOM update is marshalled to the UI
			// thread.
			string html = ConvertXmlToHtml(xml);
			ProgressUtils.InvokeOnUIThread(() =>
			{
				// During UI teardown, this may happen on the other thread
				if (IsDisposed
					 || HtmlEditor.HtmlDocument2?.GetBody() == null)
					return;

				HtmlEditor.HtmlDocument2.GetBody().innerHTML = html;
				// XmlLoadComplete fires only when the body exists and the control is not disposed.
				if (XmlLoadComplete != null)
				{
					XmlLoadComplete(this, EventArgs.Empty);
				}
			});
		}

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
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// XmlDisplayControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "XmlDisplayControl";
			this.Size = new System.Drawing.Size(307, 206);
			this.ResumeLayout(false);
		}

		#endregion
	}

	internal static class XmlStringExtensions
	{
		/// <summary>The text without the byte order mark (U+FEFF) it may start with.</summary>
		public static string RemoveBOM(this string text)
		{
			return text.TrimStart('\uFEFF');
		}
	}
}
