using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Base.ScriptureEditor;

namespace Paratext.Base
{
	public class ScrComboBox : ComboBox
	{
		readonly ScrControlHandler controlHandler;
		const int WM_PAINT = 0x0F;
		/// <summary>
		/// Used as the drop button width when drawing the divider line next to it.
		/// </summary>
		int buttonWidth = SystemInformation.HorizontalScrollBarArrowWidth;
		Color borderColor = Color.DarkGray;

		public event EventHandler EnterPressed;

		public ScrComboBox() : base()
		{
			InitializeComponent();
			controlHandler = new ScrControlHandler(this);
			AutoSize = true;
		}

		[DefaultValue(typeof(Color), "DarkGray")]
		public Color BorderColor
		{
			get { return this.borderColor; }
			set
			{
				this.borderColor = value;
				Invalidate();
			}
		}

		private void ScrComboBox_TextChanged(object sender, EventArgs e)
		{
			// Assigning Text below raises TextChanged again; auto-correct must then report no
			// change, or this repeats.
			if (DisableAutoCorrect)
				return;
			string newText;
			int newSelectionStart;
			if (ScrText != null && ScrText.AutoCorrect.AutoCorrect(Text, SelectionStart, out newText, out newSelectionStart))
			{
				Text = newText;
				Select(newSelectionStart, 0);
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		public ScrText ScrText
		{
			get { return this.controlHandler?.ScrText; }
			set { this.controlHandler.ScrText = value; }
		}

		public bool DisableAutoCorrect { get; set; }

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Enter is only suppressed when someone handles EnterPressed; otherwise it reaches the
			// form's default button as usual.
			if (e.KeyCode == Keys.Return && EnterPressed != null)
			{
				//eat your enter key so it won't go up to the default button
				e.SuppressKeyPress = true;
				EnterPressed(this, EventArgs.Empty);
			}

			base.OnKeyDown(e);
		}

		public void SetItems(List<string> items)
		{
			// Items already present are skipped, so repeated calls never add duplicates and
			// existing order is kept.
			foreach (string i in items)
			{
				if (!Items.Contains(i))
					Items.Add(i);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Show the end of the text if it doesn't fit
			if (IsHandleCreated && !Focused)
				BeginInvoke(new Action(() => Select(Text.Length, 0)));
		}

		public List<string> GetItems(int maxCount)
		{
			List<string> items = new List<string>();
			if (Text.Length > 0)
				items.Add(Text);
			// The current text goes first and its copy in Items is skipped, so it appears once,
			// e.g. text "b" with items a,b,c gives b,a,c.
			items.AddRange(from string s in Items where s != Text select s);
			// Trims to maxCount from the end; a maxCount of zero or less leaves an empty list.
			while (items.Count > maxCount)
				items.RemoveAt(maxCount);
			return items;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			TextChanged += ScrComboBox_TextChanged;
			ResumeLayout(false);
		}

		protected override void WndProc(ref Message m)
		{
			// The border is drawn after the base painting so it stays on top; Simple style has no
			// drop button to frame.
			base.WndProc(ref m);
			if (m.Msg == WM_PAINT && DropDownStyle != ComboBoxStyle.Simple)
			{
				//Get Graphics from hWnd
				using (Graphics g = Graphics.FromHwnd(Handle))
				using (var p = new Pen(this.BorderColor))
				{
					//Draw a rectangle around ComboBox
					g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
					// Draw a line around the scroll button for popup style (extra line when FlatStyle is popup)
					int style = this.FlatStyle == FlatStyle.Popup ? 1 : 0; // (in popup style there's an extra line next to the scroll button)
					// Draw left border line of button
					g.DrawLine(p, Width - buttonWidth - style, 0, Width - buttonWidth - style, Height);
				}
			}
		}
	}
}
