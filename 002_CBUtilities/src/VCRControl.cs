using System.ComponentModel;
using System.Windows.Forms;

namespace CBUtilities
{
	/// <summary>
	/// First / previous / next / last buttons stepping a value through a range, with a caption such as
	/// "Screen 2 of 5".
	/// </summary>
	public class VCRControl : UserControl
	{
		private readonly Label uiCaption = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
		private int minimum, maximum, step = 1, value;
		private string format = "{0} / {1}";

		public event PropertyChangedEventHandler ValueChanged;

		public VCRControl()
		{
			var panel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill, WrapContents = false };
			panel.Controls.Add(NewButton("|<", () => Value = minimum));
			panel.Controls.Add(NewButton("<", () => Value = value - step));
			panel.Controls.Add(uiCaption);
			panel.Controls.Add(NewButton(">", () => Value = value + step));
			panel.Controls.Add(NewButton(">|", () => Value = maximum));
			Controls.Add(panel);
		}

		private static Button NewButton(string text, System.Action click)
		{
			var button = new Button { Text = text, Width = 30 };
			button.Click += (s, e) => click();
			return button;
		}

		/// <param name="format">Caption with {0} for the value and {1} for the maximum.</param>
		public void Setup(int minimum, int maximum, int step, string format)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.step = step;
			this.format = format;
		}

		public int Value
		{
			get { return value; }
			set
			{
				// Setting the same value again also tells of it: the owner sets the first screen after each Setup to
				// show the screen anew.
				this.value = System.Math.Max(minimum, System.Math.Min(maximum, value));
				uiCaption.Text = string.Format(format, this.value, maximum);
				ValueChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
			}
		}
	}
}
