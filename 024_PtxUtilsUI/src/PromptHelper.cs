using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace PtxUtils.UI
{
	/// <summary>
	/// Creates a label suggesting what's to be typed into this W8 Search control.
	/// </summary>
	/// <remarks>The Prompt is toggled on or off, depending on whether the TextBox has focus or not.</remarks>
	public class PromptHelper
	{
		private readonly Control control;
		/// <summary>
		/// This subclass exists only so ChangePromptLabelText can find the label among child
		/// controls by type.
		/// </summary>
		private class PromptLabel : Label
		{
		}
		private readonly PromptLabel labelPrompt = new PromptLabel();
		private ToolTip toolTip;

		private PromptHelper(Control control, string initialPromptText, Color promptTextColor, Color backColor, ContentAlignment textAlignment,
			bool useDocking, bool allowAlternativeFocusChecking, bool forceUseFocusEvents)
		{
			this.control = control;
			// A null prompt text falls back to a placeholder string.
			labelPrompt.Text = initialPromptText ?? "Put Prompt Here";
			labelPrompt.Visible = true;
			labelPrompt.AutoSize = false;
			// Without docking the label keeps a 1-pixel inset on each side, e.g. a 200x24 control
			// gets a 198x22 label at (1,1), and the anchors keep that inset on resize.
			if (useDocking) {
				labelPrompt.Dock = DockStyle.Fill;
			} else {
				labelPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				labelPrompt.Location = new Point(1, 1);
				labelPrompt.Size = new Size(control.Width - 2, control.Height - 2);
			}
			labelPrompt.Cursor = Cursors.IBeam;
			labelPrompt.TextAlign = textAlignment;
			labelPrompt.BackColor = backColor;
			labelPrompt.ForeColor = promptTextColor;
			labelPrompt.AutoEllipsis = true;
			// Italic is used only when the menu font family has it; otherwise the menu font's own
			// style is kept.
			labelPrompt.Font = new Font(SystemFonts.MenuFont,
				SystemFonts.MenuFont.FontFamily.IsStyleAvailable(FontStyle.Italic) ? FontStyle.Italic : SystemFonts.MenuFont.Style);
			// New prompt text re-evaluates visibility, so it shows only while the control is empty
			// and unfocused.
			labelPrompt.TextChanged +=
				(s, e) => {
					ShowHidePrompt(!control.ContainsFocus);
				};

			// The label covers the control, so a click hides it and hands focus to the control.
			labelPrompt.Click += (s, e) => {
				ShowHidePrompt(false);
				control.Focus();
			};

			control.TextChanged +=
				delegate {
					// handle someone changing the text of the parent control, but don't re-show if we're in the middle of a copy/paste or Increment
					ShowHidePrompt(!control.ContainsFocus);
				};

			// Focus events are used only when alternative checking is allowed and the control sits
			// on a ToolStrip or they are forced; Enter and Leave otherwise.
			if (allowAlternativeFocusChecking && (control.Parent as ToolStrip != null || forceUseFocusEvents)) {
				// This allows us to see if a grid inside another control has partial focus
				control.GotFocus += (sender, args) => ShowHidePrompt(false);
				control.LostFocus += (sender, args) => ShowHidePrompt(true);
			} else {
				control.Enter += (s, e) => ShowHidePrompt(false);
				control.Leave += (s, e) => ShowHidePrompt(true);
			}
			// Added as a child and brought to front so it covers the control's own drawing.
			control.Controls.Add(labelPrompt);
			labelPrompt.BringToFront();
		}

		/// <summary>
		/// Creates a new Prompt control for Search Box.
		/// </summary>
		/// <param name="control">The TextBox or ComboBox to put the Prompt on.</param>
		/// <param name="initialPromptText">The initial Prompt text to show on the control.</param>
		/// <param name="promptTextColor">The color of the Prompt text.</param>
		/// <param name="forceUseFocusEvents"></param>
		public static PromptHelper CreatePrompt(Control control, string initialPromptText, Color promptTextColor, bool forceUseFocusEvents = false)
		{
			return CreatePrompt(control, initialPromptText, promptTextColor, Color.Transparent, ContentAlignment.MiddleLeft, true, true, forceUseFocusEvents);
		}

		public static PromptHelper CreatePrompt(Control control, string initialPromptText, Color promptTextColor, Color backColor, ContentAlignment textAlignment,
			bool useDocking, bool allowAlternativeFocusChecking = true, bool forceUseFocusEvents = false)
		{
			return new PromptHelper(control, initialPromptText, promptTextColor, backColor, textAlignment, useDocking, allowAlternativeFocusChecking, forceUseFocusEvents);
		}

		/// <summary>
		/// Takes the first prompt label on the control; does nothing if there is none.
		/// </summary>
		public static void ChangePromptLabelText(Control controlWithPrompt, string newText)
		{
			var promptLabel = controlWithPrompt.Controls.OfType<PromptLabel>().FirstOrDefault();
			if (promptLabel != null) promptLabel.Text = newText;
		}

		/// <summary>
		/// The ToolTip is created once and reused; the tip goes on both label and control, since
		/// either may be under the pointer.
		/// </summary>
		public string TooltipText {
			set {
				if (toolTip == null)
					toolTip = new ToolTip();
				toolTip.SetToolTip(labelPrompt, value);
				toolTip.SetToolTip(control, value);
			}
		}

		private void ShowHidePrompt(bool show)
		{
			// Visible only when requested, the control's text is empty and the prompt text is
			// non-empty.
			labelPrompt.Visible = (show && control.Text.Length == 0 && !string.IsNullOrEmpty(labelPrompt.Text));
		}
	}
}
