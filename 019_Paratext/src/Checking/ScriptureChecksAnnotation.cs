/*
 * Represents one checking error as an editor annotation over a scripture selection, supplying its
 * style name, hover text and a fixed tooltip font. A right click opens a menu that leads to the
 * character inventory with the offending text selected, and other clicks are left unhandled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.Checking
{

	public class ScriptureChecksAnnotation : Annotation, AnnotationTooltipFontProvider
	{
		private readonly ScrText scrText;
		private readonly ScriptureSelection selection;
		private readonly string errorItem;
		private readonly Enum<CheckType> checkType;

		public ScriptureChecksAnnotation(ScrText scrText, ScriptureSelection selection, string errorItem, Enum<CheckType> checkType)
		{
			this.scrText = scrText;
			this.selection = selection;
			this.errorItem = errorItem;
			this.checkType = checkType;
		}

		public Enum<CheckType> CheckType => checkType;

		public ScriptureSelection ScriptureSelection => selection;

		/// <summary>
		/// Settable by callers; nothing in this class reads it.
		/// </summary>
		public ScriptureSelection RecalculatedScriptureSelection { get; set; }

		public string Style => "checkError";

		public string Icon => null;

		public bool Click(int button, bool onIcon, object control, Coordinates point)
		{
			// Only button value 2 is handled; returning false leaves other clicks to the caller.
			if (button == 2)
			{
				var contextMenu = new ContextMenuStrip();
				var openInventory = new ToolStripMenuItem(Localizer.Str("ScriptureChecksAnnotation_1", "Open Character Inventory..."), null, (sender, args) =>
				{
					// The inventory is always opened for the characters check, whatever checkType
					// holds, and errorItem is the error text before any diacritic extension.
					var form = MainForm.Current.Windows.FindOrCreateInventoryForm(scrText, new CharactersCheck());
					form.SelectedItem = errorItem;
				});
				contextMenu.Items.Add(openInventory);
				contextMenu.Show((Control)control, CoordinatesEx.ConvertToPoint(point));
				return true;
			}

			return false;
		}

		public string HoverText
		{
			get
			{
				if (checkType == Paratext.Data.Checking.CheckType.Character)
				{
					// Length counts UTF-16 characters, so a base letter extended with a diacritic
					// already reads as plural.
					if (selection.SelectedText.Length > 1)
						return Localizer.Str("ScriptureChecksAnnotation_2", "Invalid or unknown characters");
					return Localizer.Str("ScriptureChecksAnnotation_3", "Invalid or unknown character");
				}
				return Localizer.Str("ScriptureChecksAnnotation_4", "Checking error");
			}
		}

		/// <summary>
		/// Shared by every instance of this class.
		/// </summary>
		private static readonly Font font = new Font("Arial", 14, FontStyle.Regular);

		public object Font => font;

		public bool RightToLeft => false;
	}
}
