/*
 * A dialog that collects the guessing options (categories and an optional model project) and hands
 * them to RenderingGuesser on OK. The category list shows each TermLocalization by its Gloss. The
 * model combo starts with a placeholder string, followed by the other Scripture projects.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;
using PtxUtils;
using Paratext.SubsystemInterfaces;
using PtxUtils.UI.Winforms;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Guesses renderings for the terms of the project's list that have none yet (RenderingGuesser), for the
	/// chosen categories (none chosen: all terms), optionally helped by the renderings of a model project.
	/// The guesses are saved as unapproved guesses.
	/// </summary>
	internal sealed class GuessRenderingsForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private readonly CheckedListBox categories = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
		private readonly ComboBox modelProject = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

		public GuessRenderingsForm(ScrText scrText)
		{
			this.scrText = scrText;
			Text = Localizer.Str("GuessRenderingsForm_1", "Guess Renderings");
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 320);
			MinimizeBox = MaximizeBox = false;

			// The checked items are the TermLocalization objects themselves, so Ok_Click can cast
			// them back and pass their Ids.
			categories.DisplayMember = nameof(TermLocalization.Gloss);
			categories.Items.AddRange(TermLocalizations.Localizations.Categories.ToArray());
			modelProject.Items.Add(Localizer.Str("GuessRenderingsForm_2", "(no model project)"));
			// The project itself is left out, so it cannot be chosen as its own model.
			modelProject.Items.AddRange(ScrTextCollection.ScrTexts(IncludeProjects.ScriptureOnly).Where(p => p != scrText).ToArray());
			modelProject.SelectedIndex = 0;

			var ok = new Button { Text = Localizer.Str("GuessRenderingsForm_3", "OK") };
			ok.Click += Ok_Click;
			var cancel = new Button { Text = Localizer.Str("GuessRenderingsForm_4", "Cancel"), DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(categories);
			Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = Localizer.Str("GuessRenderingsForm_5", "Categories to guess (none: all):") });
			Controls.Add(modelProject);
			Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = Localizer.Str("GuessRenderingsForm_6", "Model project:") });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			// The placeholder entry is a string, so the as-cast turns it into a null model
			// project. Guessing runs synchronously in the click handler, before the dialog closes.
			var guesser = new RenderingGuesser(scrText, modelProject.SelectedItem as ScrText);
			// Checking no category passes an empty Id list to GuessAll.
			guesser.GuessAll(categories.CheckedItems.Cast<TermLocalization>().Select(c => c.Id).ToList());
			DialogResult = DialogResult.OK;
		}
	}
}
