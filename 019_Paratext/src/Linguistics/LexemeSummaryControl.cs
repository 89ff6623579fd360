using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Paratext.LexicalContracts;

namespace Paratext.Linguistics
{
	/// <summary>
	/// Shows a summary of lexemes: each lexeme's form, then its senses with their glosses and semantic domains.
	/// </summary>
	public class LexemeSummaryControl : UserControl
	{
		private readonly TextBox textBox = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };

		public LexemeSummaryControl()
		{
			Controls.Add(textBox);
			Lexemes.ListChanged += (s, e) => textBox.Text = Summary();
		}

		/// <summary>The lexicon the lexemes are from</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LexiconV2 Lexicon { get; set; }

		/// <summary>The name of the language of the lexemes' forms</summary>
		public string ScrLanguageName { get; set; }

		/// <summary>The lexemes shown</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BindingList<Lexeme> Lexemes { get; } = new BindingList<Lexeme>();

		private string Summary()
		{
			var sb = new StringBuilder();
			foreach (var lexeme in Lexemes)
			{
				sb.Append(lexeme.DisplayString);
				if (!string.IsNullOrEmpty(ScrLanguageName))
					sb.Append(" (").Append(ScrLanguageName).Append(')');
				sb.AppendLine();
				int n = 1;
				foreach (var sense in lexeme.Senses)
				{
					sb.Append("  ").Append(n++).Append(". ").Append(string.Join("; ", sense.Glosses.Select(g => g.Text)));
					var domains = sense.SemanticDomains.Select(d => d.Name).ToList();
					if (domains.Count > 0)
						sb.Append(" [").Append(string.Join(", ", domains)).Append(']');
					sb.AppendLine();
				}
			}
			return sb.ToString();
		}
	}
}
