using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Paratext.Base.CommonForms
{
	/// <summary>A window (not modal) showing a text written in Markdown, e.g. a description or help on Markdown.</summary>
	public class MarkdownInfoForm : Form
	{
		private readonly TextBox txtContents;
		private readonly FlowLayoutPanel pnlLinks;

		public MarkdownInfoForm(string markdown, string caption)
		{
			Text = caption;
			ClientSize = new Size(500, 400);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			txtContents = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
			pnlLinks = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
			Controls.Add(txtContents);
			Controls.Add(pnlLinks);
			UpdateContents(markdown);
		}

		/// <summary>Shows another text in the window.</summary>
		public void UpdateContents(string markdown)
		{
			txtContents.Text = (markdown ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
			txtContents.Select(0, 0);
		}

		/// <summary>Runs the action when the link to href (written in the text as [label](href)) is clicked.</summary>
		public void AddLinkHandler(string href, Action action)
		{
			Match link = Regex.Match(txtContents.Text, @"\[([^\]]*)\]\(" + Regex.Escape(href) + @"\)");
			var linkLabel = new LinkLabel { AutoSize = true, Text = link.Success ? link.Groups[1].Value : href };
			linkLabel.LinkClicked += (s, e) => action();
			pnlLinks.Controls.Add(linkLabel);
		}
	}
}
