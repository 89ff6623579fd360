/*
 * Shows a project's number-writing settings in a dialog and, when OK is pressed, writes them back
 * to the project and saves it. InitializeComponent builds a two-column table of labelled controls
 * through AddRow. The constructor then localizes the form and fills each control from
 * scrText.Settings. cmdOK_Click copies the controls back in the same order, calls scrText.Save,
 * and closes the dialog by setting DialogResult. Cancel closes the dialog without changing any
 * setting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.ProjectMenu
{
	/// <summary>Edits how numbers are written in a project (the settings the number check uses).</summary>
	public class NumberSettingsForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private TableLayoutPanel table;
		private ComboBox cmbSpacing;
		private ComboBox cmbOrdinalType;
		private TextBox txtOrdinals;
		private TextBox txtDecimalPoint;
		private TextBox txtThousands;
		private TextBox txtInitial;
		private TextBox txtMedial;
		private TextBox txtFinal;
		private CheckBox chkHindiUrdu;
		private Button cmdOK;
		private Button cmdCancel;

		public NumberSettingsForm(ScrText scrText)
		{
			this.scrText = scrText;
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
			// The caption set in InitializeComponent has a {0} placeholder, and the project name
			// is put into it here, after localization has run on the form.
			Text = string.Format(Text, scrText.Name);

			var settings = scrText.Settings;
			// Enum.GetValues returns one entry for each name, so aliases that share a value would
			// be listed twice. Distinct keeps one of each, and the boxed values still compare
			// equal to settings.NumberSpacing when the selection is set.
			cmbSpacing.Items.AddRange(Enum.GetValues(typeof(NumberSpacingType)).Cast<object>().Distinct().ToArray());
			cmbSpacing.SelectedItem = settings.NumberSpacing;
			cmbOrdinalType.Items.AddRange(Enum.GetValues(typeof(NumberOrdinalType)).Cast<object>().Distinct().ToArray());
			cmbOrdinalType.SelectedItem = settings.NumberOrdinalType;
			txtOrdinals.Text = settings.NumberOrdinals;
			// The decimal point is a single character. It is shown as a one-character string in a
			// box whose MaxLength is 1.
			txtDecimalPoint.Text = settings.NumberDecimalPoint.ToString();
			txtThousands.Text = settings.NumberThousandsSeparator;
			txtInitial.Text = settings.NumberInitialPunctuation;
			txtMedial.Text = settings.NumberMedialPunctuation;
			txtFinal.Text = settings.NumberFinalPunctuation;
			chkHindiUrdu.Checked = settings.HindiUrduNumberGrouping;
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			var settings = scrText.Settings;
			settings.NumberSpacing = (NumberSpacingType)cmbSpacing.SelectedItem;
			settings.NumberOrdinalType = (NumberOrdinalType)cmbOrdinalType.SelectedItem;
			settings.NumberOrdinals = txtOrdinals.Text.Trim();
			// An empty box keeps the previous decimal point instead of clearing it, and only the
			// first character is taken.
			if (txtDecimalPoint.Text.Length > 0)
				settings.NumberDecimalPoint = txtDecimalPoint.Text[0];
			// Unlike the punctuation fields below, this value is not trimmed, so a space entered
			// as the separator is kept.
			settings.NumberThousandsSeparator = txtThousands.Text;
			settings.NumberInitialPunctuation = txtInitial.Text.Trim();
			settings.NumberMedialPunctuation = txtMedial.Text.Trim();
			settings.NumberFinalPunctuation = txtFinal.Text.Trim();
			settings.HindiUrduNumberGrouping = chkHindiUrdu.Checked;
			// The project is saved before DialogResult is set, because setting DialogResult closes
			// the modal dialog.
			scrText.Save();
			DialogResult = DialogResult.OK;
		}

		private T AddRow<T>(string name, string label, T control) where T : Control
		{
			control.Name = name;
			control.Dock = DockStyle.Fill;
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
			// RowCount is used before it is incremented, so the label and its control share one
			// row. For example, the first call puts both at row 0 and leaves RowCount at 1 for the
			// next call.
			table.Controls.Add(control, 1, table.RowCount++);
			return control;
		}

		private void InitializeComponent()
		{
			table = new TableLayoutPanel { ColumnCount = 2, Location = new Point(12, 12), Size = new Size(420, 260), Name = "table" };
			cmdOK = new Button();
			cmdCancel = new Button();
			SuspendLayout();

			table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 190));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			cmbSpacing = AddRow("cmbSpacing", "Spaces around numbers:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
			cmbOrdinalType = AddRow("cmbOrdinalType", "Ordinal numbers:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
			txtOrdinals = AddRow("txtOrdinals", "Ordinal endings:", new TextBox());
			txtDecimalPoint = AddRow("txtDecimalPoint", "Decimal point:", new TextBox { MaxLength = 1 });
			txtThousands = AddRow("txtThousands", "Thousands separator:", new TextBox());
			txtInitial = AddRow("txtInitial", "Punctuation before numbers:", new TextBox());
			txtMedial = AddRow("txtMedial", "Punctuation within numbers:", new TextBox());
			txtFinal = AddRow("txtFinal", "Punctuation after numbers:", new TextBox());
			chkHindiUrdu = AddRow("chkHindiUrdu", "", new CheckBox { Text = "Group digits by two (12,34,567)" });

			cmdOK.Name = "cmdOK";
			cmdOK.Text = "OK";
			cmdOK.Location = new Point(276, 282);
			cmdOK.Click += cmdOK_Click;

			cmdCancel.Name = "cmdCancel";
			cmdCancel.Text = "Cancel";
			cmdCancel.DialogResult = DialogResult.Cancel;
			cmdCancel.Location = new Point(357, 282);

			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
			ClientSize = new Size(444, 317);
			Controls.AddRange(new Control[] { table, cmdOK, cmdCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "NumberSettingsForm";
			Text = "Number Settings: {0}";
			ResumeLayout(false);
		}
	}
}
