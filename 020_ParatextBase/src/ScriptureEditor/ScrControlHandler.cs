using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.Keyboarding;
using Paratext.Data;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Gives a Windows Forms control the project's font, zoom, text direction and keyboard, plus
	/// Alt+X handling and zoom keys.
	/// </summary>
	public sealed class ScrControlHandler
	{
		private const string zoomKeyName = "ScrControls";

		// The control we're handling.
		readonly Control owner;
		ScrText scrText;

		public ScrControlHandler(Control ctrl)
		{
			owner = ctrl;

			AltXHandler.Handle(ctrl);

			ctrl.KeyDown += (s, e) => HandleKeyDown(e);
		}

		#region Public Properties

		/// <summary>
		/// Gets/Sets the scripture text (associated with the Scripture control) that
		/// contains the keyboard and associated information. (SB005)
		/// </summary>
		public ScrText ScrText
		{
			get { return scrText; }
			set
			{
				scrText = value;

				// Settings are applied only for a project with a file name form; otherwise the
				// control keeps its current font and keyboard.
				if (scrText != null && !string.IsNullOrEmpty(scrText.Settings.FileNameForm))
				{
					textEntryFontSizeAdjustment = DefaultZoomMemento.GetZoom(scrText, zoomKeyName);
					UpdateFont(false);
					owner.RightToLeft = (scrText.RightToLeft
						? RightToLeft.Yes
						: RightToLeft.No);

					// The previous helper is disposed before a new one is created, so only one
					// keyboard helper is attached per control.
					if (keyboardHelper != null)
						keyboardHelper.Dispose();
					keyboardHelper = KeyboardHelper.Create(owner, scrText);
					keyboardHelper.ActivateKeyboard();
				}
			}
		}
		#endregion

		#region Key Bindings
		private void HandleKeyDown(KeyEventArgs e)
		{
			FormZoomer.KeyDown(e, ZoomLarger, ZoomSmaller, ZoomActual);
		}

		// Updates the text editor's font with a zoomed font size.
		private void UpdateFont(bool saveValue)
		{
			if (scrText == null)
				return;

			// Get new font size
			int fontSize = (int)(scrText.Language.FontSize * textEntryFontSizeAdjustment);

			// Six points is the lower bound, so repeated zooming out cannot shrink text below it.
			if (fontSize < 6)
				fontSize = 6;

			// Update text editor's font
			if (owner.Font != null &&
				(owner.Font.Name != scrText.Language.FontName ||
				owner.Font.Size != fontSize))
				owner.Font = new Font(scrText.Language.FontName, fontSize);

			// Save changes
			if (saveValue)
				DefaultZoomMemento.SaveZoom(scrText, zoomKeyName, textEntryFontSizeAdjustment);
		}


		private void ZoomLarger()
		{
			// Can't zoom on something we don't have a choice as to what 
			// font gets used
			if (scrText == null)
				return;

			// Don't zoom too high
			if (textEntryFontSizeAdjustment >= 20)
				return;

			// Get larger font size
			textEntryFontSizeAdjustment *= 1.1;
			UpdateFont(true);
		}


		private void ZoomSmaller()
		{
			// Can't zoom on something we don't have a choice as to what 
			// font gets used
			if (scrText == null)
				return;

			// Don't zoom too small
			if (textEntryFontSizeAdjustment <= .05)
				return;

			// Get smaller font size
			textEntryFontSizeAdjustment /= 1.1;
			UpdateFont(true);
		}

		private void ZoomActual()
		{
			// Can't zoom on something we don't have a choice as to what
			// font gets used
			if (scrText == null)
				return;

			// Make font adjustment 1
			textEntryFontSizeAdjustment = 1;
			UpdateFont(true);
		}

		#endregion


		#region Font management

		/// <summary>
		/// The scale factor relative to the font size, including zoom factor.
		/// </summary>
		double textEntryFontSizeAdjustment;
		KeyboardHelper keyboardHelper;

		#endregion
	}
}
