using System.Collections.Generic;
using System.Windows.Forms;
using ConcordanceTool.Data;
using NetLoc;

namespace ConcordanceTool
{
	public partial class MainForm
	{
		/// <summary>
		/// Adds quotations (found by AddEntriesForm's keyword search) to a heading, so that it can be undone.
		/// </summary>
		public void AddEntries(ConcTopic topic, List<ConcEntry> entries)
		{
			PerformAction(new AddEntriesAction(topic, entries), Localizer.Str("MainForm_AddEntriesAction", "Add entries"));
		}

		partial void AddEntriesMenuItem(ToolStripMenuItem edit)
		{
			edit.DropDownItems.Add(Localizer.Str("MainForm_AddEntries", "&Add entries by keyword..."), null, (s, e) => AddEntriesCommand());
		}

		private void AddEntriesCommand()
		{
			if (conc?.Project == null || !(uiEntries.SelectedItem is ConcTopic topic))
				return;
			using (var dlg = new AddEntriesForm(conc, TextSource, topic))
			{
				dlg.EntriesAdded += (s, e) => AddEntries(e.Topic, e.Entries);
				dlg.ShowDialog(this);
			}
		}
	}
}
