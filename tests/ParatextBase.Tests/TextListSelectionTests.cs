/*
 * Checks that a text list saved in the selection form can be chosen again. The first form starts
 * with BBB selected and saves it as Mine through its SettingSaverControl. A second form, starting
 * with nothing selected, picks the saved list from that control's combo box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Data;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class TextListSelectionTests
	{
		/// <summary>
		/// Returns a direct child of type T first; only when there is none is each child's subtree
		/// searched in turn, giving null when nothing matches.
		/// </summary>
		internal static T Find<T>(Control parent) where T : Control =>
			parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);

		[Test]
		public void SavedSelectionIsChosenAgain()
		{
			string projects = Path.Combine(Path.GetTempPath(), "TextLists" + Guid.NewGuid().ToString("N"));
			foreach (string name in new[] { "AAA", "BBB" })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><Guid>" + name + "1</Guid></ScriptureText>");
			}
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var texts = new[] { ScrTextCollection.Get("AAA"), ScrTextCollection.Get("BBB") };
				using (var form = new ScrTextListSelectionForm("Texts", texts, new List<ScrText> { texts[1] }))
				{
					form.Show();
					var saver = Find<SettingSaverControl>(form);
					saver.CurrentItemName = "Mine";
					// The first Button found in the saver control stores the current selection
					// under the typed name.
					Find<Button>(saver).PerformClick();
				}
				// Single() also requires the saved list to be the only one, holding just BBB.
				Assert.That(ScrTextListSelectionForm.GetSavedScrTextLists().Single().ScrTextNames, Is.EqualTo(new[] { "BBB" }));
				using (var form = new ScrTextListSelectionForm("Texts", texts, new List<ScrText>()))
				{
					form.Show();
					// Choosing item 0, the saved list, must replace the form's empty selection
					// with BBB.
					Find<ComboBox>(Find<SettingSaverControl>(form)).SelectedIndex = 0;
					Assert.That(form.Selections, Is.EqualTo(new[] { texts[1] }));
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}
