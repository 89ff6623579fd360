using System.Linq;
using System.Windows.Forms;
using Paratext.Base.Themes.HtmlUI;

namespace Paratext.Base.CommonForms
{
	/// <summary>An input box whose prompt is formatted text (HTML, themed).</summary>
	public class HtmlInputBoxForm : TextInputBoxForm
	{
		private readonly HtmlFormattedLabel lblPrompt = new HtmlFormattedLabel { Dock = DockStyle.Fill };

		public HtmlInputBoxForm()
		{
			pnlPrompt.Controls.Clear();
			pnlPrompt.Controls.Add(lblPrompt);
		}

		private string prompt = "";

		public override string PromptText
		{
			set { lblPrompt.SetSpans(new LabelTextSpan(prompt = value ?? "")); }
		}

		/// <summary>Warnings of the options are shown after the prompt.</summary>
		public override InputBoxOptions Options
		{
			set
			{
				base.Options = value;
				if (value.WarningMessageSpans != null)
					lblPrompt.SetSpans(new ILabelSpan[] { new LabelTextSpan(prompt) }.Concat(value.WarningMessageSpans));
			}
		}
	}
}
