/*
 * Drives the Biblical Terms window as a user would. The window is restored from a memento at MAT
 * 2:1 with this fixture's project; the test selects βασιλεύς and reads its count. It then opens
 * the edit-renderings dialog from the menu, and a timer types "rey" and confirms. The next step
 * reads the row's count again, the renderings pane's HTML and the status line. Steps run through
 * Run, half a second apart inside the window's message loop, and the values are asserted only
 * after the window has closed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Terms.Filters;
using Paratext.Terms;
using Paratext.Terms.Internal;
using Paratext.Terms.Internal.UI;
using quavitra;
using SIL.Scripture;

namespace ParatextTerms.Tests
{
	public partial class TermRenderingsToolTests
	{
		[Test]
		public void RenderingEnteredInTheBiblicalTermsWindowIsCountedInItsRowAndShownInItsPanes()
		{
			UseMessageLoop();
			var form = new BiblicalTermsForm();
			form.RestoreMemento(new BiblicalTermsFormMemento { Projects = new List<string> { scrText.Name },
				ColumnWidths = new List<int>(), ColumnOrder = new List<int>(),
				MissingProjects = new List<ReferencedProject>(), MissingResources = new List<ReferencedProject>() }, new VerseRef("MAT 2:1"));
			var grid = form.Controls.Find("btGrid", true).OfType<BiblicalTermsGridControl>().Single();
			var pane = (HtmlEditorAdaptor)form.Controls.Find("renderingsPane", true).Single();
			var countLine = form.Controls.Find("statusStrip", true).OfType<StatusStrip>().Single().Items["lblRenderingsCount"];
			string before = null, after = null, paneAfter = null, countLineAfter = null;
			// Reads the formatted count cell of the selected row, for example "0/..." before any
			// rendering is entered.
			string Counts() => (string)grid.Rows[grid.SelectedRows[0].Index].Cells["uiCountColumn"].FormattedValue;
			Run(form, () => form.UpdateFilter(TermsFactoryFilterType.All, new VerseRef("MAT 2:1"), null),
				() =>
				{
					grid.TrySelectTermById("βασιλεύς");
					before = Counts();
					// This timer is started before the menu click so it can reach the dialog the
					// click opens; it polls every 300 ms and does nothing until the dialog exists.
					var edit = new Timer { Interval = 300 };
					edit.Tick += (s, e) =>
					{
						var dialog = Application.OpenForms.OfType<EditRenderingsForm>().SingleOrDefault();
						if (dialog == null)
							return;
						edit.Dispose();
						var controls = dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).ToList();
						controls.OfType<TextBox>().First().Text = "rey";
						// Confirms the dialog by clicking the first button whose DialogResult is
						// None.
						controls.OfType<Button>().First(b => b.DialogResult == DialogResult.None).PerformClick();
					};
					edit.Start();
					// The menu item is found by name among the drop-down items of all top-level
					// menus.
					form.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
						.SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Name == "editRenderingsToolStripMenuItem").PerformClick();
				},
				() =>
				{
					after = Counts();
					paneAfter = pane.HtmlDocument2.GetBody().innerHTML;
					countLineAfter = countLine.Text;
				});

			// Only the found part of the count changes: from 0 before to 1 after rey becomes a
			// rendering.
			Assert.That(before, Does.StartWith("0/"));
			Assert.That(after, Does.StartWith("1/"));
			Assert.That(paneAfter, Does.Contain("rey"));
			Assert.That(countLineAfter, Does.Contain("found in 1,"));
		}
	}
}
