/*
 * Shows a month calendar in a ToolStripDropDown popup, with one link per CustomDate beneath it,
 * and raises DateSelected with the chosen date. Every ShowPopup overload ends in the six-argument
 * version, passing DateTime.MinValue for a missing initial date or minimum date. Picking a day or
 * clicking a link closes the owning popup and then raises the event, and a link may pass null. The
 * popup disposes itself later on the UI thread once it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PtxUtils.Progress;

namespace PtxUtils.UI.Winforms
{
	public partial class DatePickerWithCustomDates : UserControl
	{
		private readonly ToolStripDropDown owner;
		/// <summary>
		/// Starts with an empty handler, so raising the event needs no null check.
		/// </summary>
		public event Action<DateTime?> DateSelected = c => { };

		private DatePickerWithCustomDates(ToolStripDropDown owner, IEnumerable<CustomDate> customDates, DateTime initialDate)
		{
			this.owner = owner;
			InitializeComponent();
			// DateTime.MinValue is the overloads' "no initial date" value and shows today instead.
			calendar.SetDate(initialDate == DateTime.MinValue ? DateTime.Now : initialDate);

			// Row 0 holds the calendar, so the links fill rows 1, 2 and so on, each getting an
			// auto-size row style.
			var i = 1;
			foreach (var customDate in customDates)
			{
				var linkLabel = new LinkLabel();
				linkLabel.Text = customDate.Description;
				// The date is kept in Tag so that the click handler can read it back from the
				// sender.
				linkLabel.Tag = customDate.Date;
				linkLabel.AutoSize = true;
				linkLabel.Margin = new Padding(3);
				linkLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
				linkLabel.LinkClicked += linkLabel_LinkClicked;
				tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				tableLayoutPanel.Controls.Add(linkLabel, 0, i++);
			}
		}

		public static DatePickerWithCustomDates ShowPopup(int x, int y, params CustomDate[] customDates)
		{
			return ShowPopup(null, x, y, customDates);
		}

		public static DatePickerWithCustomDates ShowPopup(int x, int y, DateTime initialDate, params CustomDate[] customDates)
		{
			return ShowPopup(null, x, y, initialDate, customDates);
		}

		public static DatePickerWithCustomDates ShowPopup(int x, int y, DateTime initialDate, DateTime minAllowedDate, params CustomDate[] customDates)
		{
			return ShowPopup(null, x, y, initialDate, minAllowedDate, customDates);
		}

		public static DatePickerWithCustomDates ShowPopup(Control ctrl, int x, int y, params CustomDate[] customDates)
		{
			return ShowPopup(ctrl, x, y, DateTime.MinValue, customDates);
		}

		public static DatePickerWithCustomDates ShowPopup(Control ctrl, int x, int y, DateTime initialDate, params CustomDate[] customDates)
		{
			return ShowPopup(ctrl, x, y, initialDate, DateTime.MinValue, customDates);
		}

		public static DatePickerWithCustomDates ShowPopup(Control ctrl, int x, int y, DateTime initialDate, DateTime minAllowedDate, params CustomDate[] customDates)
		{
			var popup = new ToolStripDropDown();
			var datePicker = new DatePickerWithCustomDates(popup, customDates, initialDate);
			popup.Items.Add(new ToolStripControlHost(datePicker));
			popup.Size = datePicker.PreferredSize;
			datePicker.calendar.MinDate = minAllowedDate;
			if (ctrl != null)
				popup.Show(ctrl, x, y);
			else
				popup.Show(x, y);
			// Disposal is queued on the UI thread so that it does not run while the Closed event
			// is still being raised.
			popup.Closed += (sender,args) => ProgressUtils.InvokeLaterOnUIThread(popup.Dispose);
			return datePicker;
		}

		private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			owner.Close();
			// Tag holds a boxed DateTime?, which unboxes to null when the CustomDate has no date.
			DateTime? date = (DateTime?) ((LinkLabel) sender).Tag;
			DateSelected(date);
		}

		private void calendar_DateSelected(object sender, DateRangeEventArgs e)
		{
			owner.Close();
			if (e.Start < DateTime.MinValue || e.Start > DateTime.MaxValue)
				return;
			DateSelected(e.Start);
		}
	}

	/// <summary>
	/// Label and optional date for one link in the picker; a null Date reaches DateSelected as
	/// null.
	/// </summary>
	public sealed class CustomDate
	{
		public readonly string Description;
		public readonly DateTime? Date;

		public CustomDate(string description, DateTime? date)
		{
			Description = description;
			Date = date;
		}

		/// <summary>
		/// Non-nullable overload that wraps the date.
		/// </summary>
		public CustomDate(string description, DateTime date)
			: this(description, (DateTime?) date)
		{ }
	}
}
