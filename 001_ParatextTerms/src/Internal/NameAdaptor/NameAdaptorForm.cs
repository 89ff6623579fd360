/*
 * A dialog that picks a name source and a letter mapping and runs the name adaptor on the
 * project's term renderings. Choosing a source loads its characters into the map control. Each
 * Adapt click builds a fresh adaptor from the current mappings, trains it and then adapts, and the
 * dialog stays open for further runs until Close.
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

namespace Paratext.Terms.Internal.NameAdaptor
{
	/// <summary>
	/// Adapts the names of a source (transliterations, a localization or another project's renderings) into
	/// the project's spelling: the user maps the source letters, the adaptor learns from the names already
	/// approved in the project and writes its guesses for the other names as renderings (unapproved guesses).
	/// </summary>
	internal sealed class NameAdaptorForm : Form, IModalWindow
	{
		private readonly ScrText scrText;
		private readonly ComboBox sources = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly NameCharacterMapControl characterMap = new NameCharacterMapControl { Dock = DockStyle.Fill };

		public NameAdaptorForm(ScrText scrText)
		{
			this.scrText = scrText;
			Text = Localizer.Str("NameAdaptorForm_1", "Adapt Names");
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 420);
			MinimizeBox = MaximizeBox = false;

			sources.DisplayMember = nameof(NameSource.LocalizedName);
			// Sources whose ScrText is this project are excluded from the choice.
			sources.Items.AddRange(new NameSourceFactory().AllSources.Where(s => s.ScrText != scrText).Cast<object>().ToArray());
			sources.SelectedIndexChanged += (s, e) => characterMap.SetCharacters(((NameSource)sources.SelectedItem).Characters);

			var adapt = new Button { Text = Localizer.Str("NameAdaptorForm_2", "Adapt"), AutoSize = true };
			adapt.Click += Adapt_Click;
			var close = new Button { Text = Localizer.Str("NameAdaptorForm_3", "Close"), DialogResult = DialogResult.OK };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(close);
			buttons.Controls.Add(adapt);
			Controls.Add(characterMap);
			Controls.Add(sources);
			Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = Localizer.Str("NameAdaptorForm_4", "Adapt names from:") });
			Controls.Add(buttons);
			CancelButton = close;
			// Selecting the first source fires SelectedIndexChanged and fills the character map.
			// With no sources the map stays empty and Adapt does nothing.
			if (sources.Items.Count > 0)
				sources.SelectedIndex = 0;
		}

		public AlertResult ShowModalWindow(IComponent owningControl = null)
		{
			return ShowDialog(owningControl as Control).ToAlertResult();
		}

		private void Adapt_Click(object sender, EventArgs e)
		{
			if (!(sources.SelectedItem is NameSource source))
				return;
			var destination = new TermRenderingsNameDestination(TermRenderings.GetTermRenderings(scrText), scrText.CharacterCategorizer);
			// Mappings whose key is empty are dropped before the adaptor sees them.
			var adaptor = new NameAdaptor(characterMap.Mappings.Where(kvp => kvp.Key.Length > 0), new StringChangeRuleEngine());
			// Training runs before adapting on the same source and destination, so the approved
			// names shape the guesses written in the same click.
			adaptor.TrainAllNames(source, destination);
			adaptor.AdaptAllNames(source, destination);
		}
	}
}
