/*
 * A form that shows an XML report in an XmlDisplayControl, with buttons to print it or save it as
 * HTML. It must be set up with CSS and XSLT before Display. If PerformAutoPrint is set, Display
 * also prints and then closes the form.
 */
using System;
using System.Windows.Forms;
using System.Xml.Xsl;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.FormattedEditor
{
	[WMClass]
	public partial class XmlReportForm : Form
	{
		/// <summary>
		/// Must be set before Display to take effect.
		/// </summary>
		public bool PerformAutoPrint;

		public XmlReportForm()
		{
			InitializeComponent();

			ParatextLocalizer.Ctrl(this);
		}

		public void Setup(string css, XslCompiledTransform xsl)
		{
			uiXmlDisplayControl.Setup(css, xsl);
		}

		public void Setup(string css, string xslt)
		{
			uiXmlDisplayControl.Setup(css, xslt);
		}

		public XmlDisplayControl XmlDisplayControl
		{
			get { return uiXmlDisplayControl; }
		}

		public void Display(string xml)
		{
			uiXmlDisplayControl.Xml = xml;
			if (PerformAutoPrint)
			{
				uiXmlDisplayControl.Perform(() =>
				{
					// Close is passed as the print callback, so the form closes after the
					// automatic print.
					uiXmlDisplayControl.HtmlEditor.Print(false, Close);
				});
			}
		}

		private void printToolStripButton_Click(object sender, EventArgs e)
		{
			uiXmlDisplayControl.HtmlEditor.Print(false, null);
		}

		private void saveToolStripButton_Click(object sender, EventArgs e)
		{
			if (uiSaveFileDialog.ShowDialog() == DialogResult.OK)
			{
				// The displayed HTML is written as UTF-8 and replaces any existing file with that
				// name.
				System.IO.File.WriteAllText(this.uiSaveFileDialog.FileName, uiXmlDisplayControl.GetHtmlSource(),
					 System.Text.Encoding.UTF8);
			}
		}
	}
}
