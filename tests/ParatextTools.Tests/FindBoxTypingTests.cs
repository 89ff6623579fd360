using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>Typing into a text box the HTML editor shows: the Biblical Terms window's find box</summary>
	public partial class TextWindowMenuTests
	{
		private static void Type(params string[] keys)
		{
			foreach (string key in keys)
			{
				SendKeys.SendWait(key);
				Application.DoEvents();
			}
		}

		[Test]
		public void KeysTypedIntoTheBiblicalTermsFindBoxFilterTheList()
		{
			ParatextWindow window = null;
			DataGridView grid = null;
			HtmlScrTextBox findBox = null;
			int all = 0;
			string typed = null;
			List<string> filtered = null;
			InMessageLoop(() =>
			{
				Click("biblicalTermsToolStripMenuItem");
				return true;
			}, () =>
			{
				window = Docked("BiblicalTermsForm");
				grid = window.Controls.Find("btGrid", true).OfType<DataGridView>().Single();
				findBox = (HtmlScrTextBox)((ToolStripControlHost)window.Controls.Find("toolStrip2", true).OfType<ToolStrip>().Single()
					.Items["txtTextFilter"]).Control;
				findBox.Text = "";	// (the window opens with the last one's filter)
				return true;
			}, () => (all = grid.Rows.Count) > 1, () =>
			{
				// the user clicks into the find box (the window manager gives the main window the keyboard) and types
				GiveKeyboardTo(main);
				findBox.Focus();
				Type("k", "i", "n", "g");
				typed = findBox.Text;
				return true;
			}, () =>
			{
				filtered = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue as string)
					.FirstOrDefault(v => v?.Contains("king") == true)).ToList();
				return filtered.Count < all;
			}, () =>
			{
				Type("{BACKSPACE}", "{BACKSPACE}", "{BACKSPACE}", "{BACKSPACE}");
				return true;
			}, () => grid.Rows.Count == all);

			Assert.That(typed, Is.EqualTo("king"));
			Assert.That(filtered, Is.Not.Empty.And.All.Not.Null);
		}
	}
}
