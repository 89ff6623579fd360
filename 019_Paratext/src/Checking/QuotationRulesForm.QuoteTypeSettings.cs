/*
 * Records each quote-type combo box's selected index, keyed by the QuoteType in its Tag, so
 * RestoreSettings can later put those selections back.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GlyssenCharacters;

namespace Paratext.Checking
{
	public sealed partial class QuotationRulesForm : Form
	{
		#region types

		private sealed class QuoteTypeSettings
		{
			private readonly IReadOnlyCollection<ComboBox> quoteTypeComboBoxes;
			private readonly Dictionary<QuoteType, int> comboBoxSelections;

			public QuoteTypeSettings(IReadOnlyCollection<ComboBox> quoteTypeComboBoxes)
			{
				this.quoteTypeComboBoxes = quoteTypeComboBoxes;
				comboBoxSelections = new Dictionary<QuoteType, int>(quoteTypeComboBoxes.Count);
				foreach (var comboBox in quoteTypeComboBoxes)
					SetComboSelection(comboBox);
			}

			public void SetComboSelection(ComboBox comboBox)
			{
				// Each Tag must hold a QuoteType or the cast throws; boxes sharing a Tag keep only
				// the last index stored.
				comboBoxSelections[(QuoteType)comboBox.Tag] = comboBox.SelectedIndex;
			}

			public void RestoreSettings()
			{
				foreach (var comboBox in quoteTypeComboBoxes)
					comboBox.SelectedIndex = comboBoxSelections[(QuoteType)comboBox.Tag];
			}
		}
		#endregion
	}
}
