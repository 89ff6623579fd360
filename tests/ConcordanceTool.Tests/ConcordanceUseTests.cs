using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ConcordanceTool.Data;
using NUnit.Framework;
using Paratext.Data;

namespace ConcordanceTool.Tests
{
	/// <summary>
	/// Jobs of the main form's Edit menu as a user runs them: the item is clicked and the window it opens is used.
	/// </summary>
	public partial class GlossingTests
	{
		/// <summary>
		/// Clicks the Edit menu item of the main form and runs the steps in the window it opens, one a timer tick apart
		/// (the window is modal); the window is closed after them.
		/// </summary>
		private static void InWindowOf(MainForm form, string item, params Action<Form>[] steps)
		{
			int step = 0;
			Exception failure = null;
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					Form window = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != form);
					if (window == null)
						return;
					try
					{
						if (step < steps.Length && failure == null)
						{
							steps[step++](window);
							return;
						}
					}
					catch (Exception ex)
					{
						failure = ex;
					}
					timer.Stop();
					window.Close();
				};
				timer.Start();
				((ToolStripMenuItem)form.MainMenuStrip.Items[1]).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
			}
			if (failure != null)
				throw failure;
		}

		private string SaveConcordance(Action<Concordance> addTopics)
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			addTopics(conc);
			string path = Path.Combine(projectsFolder, "PRJ.cnc");
			Concordance.Save(conc, path);
			return path;
		}

		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void ViewByVerse_PointingAtAWordLaterInTheVerseShowsItsHeading()
		{
			const string verse = "Y el padre de Jacob dijo a su padre que el padre de Jacob es bueno.";
			WriteProject("PRJ", "0b0b", "xx", "\\id MAT\n\\c 1\n\\p\n\\v 1 " + verse + "\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			int lastPadre = verse.LastIndexOf("padre");
			string path = SaveConcordance(conc =>
			{
				AddTopic(conc, "Jacob", "040001001:14");
				AddTopic(conc, "padre", "040001001:" + lastPadre);
			});
			string shown = null;
			using (var form = new MainForm(path))
			{
				form.Show();
				// A tick for the window to take the pointer's entering (where the pointer was) before it is moved.
				InWindowOf(form, "View by &verse...", window => { },
					window =>
					{
						// The pointer is put on the middle of the word where the box draws it.
						var box = (RichTextBox)window.Controls.Find("uiVerse", true).Single();
						Point word = box.GetPositionFromCharIndex(lastPadre + 2);
						Cursor.Position = box.PointToScreen(new Point(word.X + 2, word.Y + box.Font.Height / 2));
					},
					window => shown = window.Controls.Find("uiIndexedUnder", true).Single().Text);
			}
			Assert.That(shown, Is.EqualTo("padre"));
		}

		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void VerifyText_ADeletedVerseLeavesItsQuotationToCorrectAtEachVerify()
		{
			string path = SaveConcordance(conc =>
			{
				ConcEntry entry = AddTopic(conc, "amor", "040001003:0").Entries.Single();
				entry.SelText = "Amor";
				entry.VerseHash = "checked before";
			});
			ScrTextCollection.Get("PRJ").PutText(40, 0, false, "\\id MAT\n\\c 1\n\\p\n\\v 1 Ka amor na Dios.\n\\v 2 Dios bueno.\n\\v 4 Ka hombre bueno.\n", null);
			using (var form = new MainForm(path))
			{
				form.Show();
				// The window is closed without a correction: the next Verify finds the verse still missing.
				for (int verify = 1; verify <= 2; verify++)
				{
					Form shown = null;
					string[] rows = null;
					InWindowOf(form, "&Verify against the text", window =>
					{
						shown = window;
						var list = window.Controls.OfType<ListBox>().Single();
						rows = list.Items.Cast<object>().Select(list.GetItemText).ToArray();
					});
					Assert.That(shown, Is.InstanceOf<ManualCorrectionForm>(), "Verify " + verify);
					Assert.That(rows, Is.EqualTo(new[] { "040001003 Amor" }));
					Assert.That(form.Concordance.Topics.Single().Entries.Single().SelStart, Is.EqualTo(-1));
				}
			}
		}

		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void ChooseQuotations_ShadesTheQuotationAlone()
		{
			string path = SaveConcordance(conc =>
			{
				ConcEntry entry = AddTopic(conc, "amor", "040001001:3").Entries.Single();
				entry.CutStart = 0;
				entry.CutLen = 7;
			});
			int shadedTo = 0;
			float cutWidth, verseWidth;
			using (var form = new MainForm(path))
			{
				form.Show();
				InWindowOf(form, "Choose &quotations...", window => { },
					window =>
					{
						// The verse of the chosen quotation as the window shows it, shaded from its start.
						Control verse = window.Controls.Find("uiManualCutControl", true).Single();
						verse.Refresh();
						using (var shot = new Bitmap(verse.Width, verse.Height))
						{
							using (Graphics g = Graphics.FromImage(shot))
								g.CopyFromScreen(verse.PointToScreen(Point.Empty), Point.Empty, verse.Size);
							Color shade = shot.GetPixel(1, 1);
							shadedTo = Enumerable.Range(0, shot.Width).Last(x => shot.GetPixel(x, 1) == shade);
						}
					});
				using (Graphics g = form.CreateGraphics())
				{
					Font font = form.Concordance.Format.DisplayFont;
					cutWidth = g.MeasureString("Ka amor", font, PointF.Empty, StringFormat.GenericTypographic).Width;
					verseWidth = g.MeasureString("Ka amor na Dios.", font, PointF.Empty, StringFormat.GenericTypographic).Width;
				}
			}
			Assert.That(shadedTo, Is.LessThan((cutWidth + verseWidth) / 2), "shaded from 0 to " + shadedTo);
		}
	}
}
