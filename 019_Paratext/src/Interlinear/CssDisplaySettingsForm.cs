/*
 * Edits a CssDisplaySettings object in place. The constructor copies its values into the controls.
 * Every later control change writes all of them back and raises CssDisplaySettingsChanged. Sizes
 * are held as fractions and shown as percentages. There is no OK, because changes are already
 * applied, and Close only dismisses the form.
 */
using System;
using System.Windows.Forms;
using NetLoc;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Changes how the interlinear window shows parses and glosses (bold, italic, parse size and fading). Each change
	/// is made in the settings at once and told through <see cref="CssDisplaySettingsChanged"/>.
	/// </summary>
	public partial class CssDisplaySettingsForm : Form
	{
		private readonly CssDisplaySettings settings;
		/// <summary>
		/// Stays false while the constructor fills the controls; otherwise their change events
		/// would write half-loaded values back and raise the event.
		/// </summary>
		private readonly bool loaded;

		public CssDisplaySettingsForm(CssDisplaySettings settings)
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			this.settings = settings;
			chkParseBold.Checked = settings.ParseBold;
			chkParseItalic.Checked = settings.ParseItalic;
			chkParseGlossBold.Checked = settings.ParseGlossBold;
			chkParseGlossItalic.Checked = settings.ParseGlossItalic;
			chkWordGlossBold.Checked = settings.WordGlossBold;
			chkWordGlossItalic.Checked = settings.WordGlossItalic;
			chkPhraseGlossBold.Checked = settings.PhraseGlossBold;
			chkPhraseGlossItalic.Checked = settings.PhraseGlossItalic;
			// Values are clamped to each box's range because NumericUpDown throws outside it: a
			// ParseSize of 2.5 shows as 200.
			numParseSize.Value = Math.Max(numParseSize.Minimum, Math.Min(numParseSize.Maximum, (decimal)(settings.ParseSize * 100)));
			numParseFade.Value = Math.Max(numParseFade.Minimum, Math.Min(numParseFade.Maximum, (decimal)(settings.ParseFade * 100)));
			loaded = true;
		}

		/// <summary>Raised after each change of the settings</summary>
		public event EventHandler CssDisplaySettingsChanged;

		private void Setting_Changed(object sender, EventArgs e)
		{
			// Ignores the change events fired while the constructor loads the values.
			if (!loaded)
				return;
			settings.ParseBold = chkParseBold.Checked;
			settings.ParseItalic = chkParseItalic.Checked;
			settings.ParseGlossBold = chkParseGlossBold.Checked;
			settings.ParseGlossItalic = chkParseGlossItalic.Checked;
			settings.WordGlossBold = chkWordGlossBold.Checked;
			settings.WordGlossItalic = chkWordGlossItalic.Checked;
			settings.PhraseGlossBold = chkPhraseGlossBold.Checked;
			settings.PhraseGlossItalic = chkPhraseGlossItalic.Checked;
			// Converts back to a fraction: 80 becomes 0.8.
			settings.ParseSize = (double)numParseSize.Value / 100;
			settings.ParseFade = (double)numParseFade.Value / 100;
			CssDisplaySettingsChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
