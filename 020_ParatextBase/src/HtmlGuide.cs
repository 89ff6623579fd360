using System;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using quavitra;

namespace Paratext.Base
{
	/// <summary>
	/// A small window showing a page of guidance (Html styled by Css). With a "show" check box, the user
	/// chooses whether the guide shows again (ShowGuide), which is saved when the window closes.
	/// </summary>
	public abstract class HtmlGuide : ParatextForm
	{
		private readonly HtmlEditorAdaptor htmlEditor;
		private readonly CheckBox showGuideCheckBox;

		protected HtmlGuide(bool showCheckBox)
		{
			Text = FormTitleString;
			ClientSize = WindowSize;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;

			htmlEditor = new HtmlEditorAdaptor { Dock = DockStyle.Fill };
			htmlEditor.BeforeNavigate += HandleBeforeNavigate;
			Controls.Add(htmlEditor);

			if (showCheckBox)
			{
				showGuideCheckBox = new CheckBox
				{
					Dock = DockStyle.Bottom,
					Text = Localizer.Str("HtmlGuide_ShowGuide", "Show this guide"),
					Checked = ShowGuide
				};
				Controls.Add(showGuideCheckBox);
			}

			htmlEditor.LoadDocument("<html><head><style>" + Css + "</style></head><body>" + Html + "</body></html>");
			FormClosing += HtmlGuide_FormClosing;
		}

		protected abstract string FormTitleString { get; }

		protected abstract Size WindowSize { get; }

		protected abstract string Css { get; }

		protected abstract string Html { get; }

		/// <summary>Whether the guide is shown (the user's setting).</summary>
		protected abstract bool ShowGuide { get; set; }

		/// <summary>A link of the page was clicked.</summary>
		protected virtual void HandleBeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
		}

		/// <summary>Saves ShowGuide.</summary>
		protected abstract void SaveSettings();

		protected virtual void HtmlGuide_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (showGuideCheckBox != null)
				ShowGuide = showGuideCheckBox.Checked;
			SaveSettings();
		}
	}
}
