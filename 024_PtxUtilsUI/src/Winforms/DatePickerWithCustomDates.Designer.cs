using System.Drawing;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	partial class DatePickerWithCustomDates
	{
		private System.ComponentModel.IContainer components;
		private MonthCalendar calendar;
		private TableLayoutPanel tableLayoutPanel;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			calendar = new MonthCalendar();
			tableLayoutPanel = new TableLayoutPanel();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();
			//
			// calendar
			//
			calendar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			calendar.Location = new Point(3, 3);
			calendar.Margin = new Padding(3, 3, 3, 0);
			calendar.MaxSelectionCount = 1;
			calendar.Name = "calendar";
			calendar.ShowToday = false;
			calendar.ShowTodayCircle = false;
			calendar.TabIndex = 1;
			calendar.DateSelected += calendar_DateSelected;
			//
			// tableLayoutPanel
			//
			tableLayoutPanel.AutoSize = true;
			tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel.BackColor = SystemColors.Window;
			tableLayoutPanel.ColumnCount = 1;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel.Controls.Add(calendar, 0, 0);
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.Location = new Point(0, 0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 1;
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			tableLayoutPanel.Size = new Size(233, 165);
			tableLayoutPanel.TabIndex = 2;
			//
			// DatePickerWithCustomDates
			//
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Controls.Add(tableLayoutPanel);
			Name = "DatePickerWithCustomDates";
			Size = new Size(233, 165);
			tableLayoutPanel.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
