/*
 * Checks that the renderings window follows its reference. Restored at MAT 1:6 it lists βασιλεύς.
 * Once Reference moves to MAT 1:1, the next step finds βασιλεύς gone and Ἰησοῦς-1 listed.
 */
using System.Linq;
using NUnit.Framework;
using Paratext.Terms;
using Paratext.Terms.Internal;
using Paratext.Terms.Internal.UI;
using SIL.Scripture;

namespace ParatextTerms.Tests
{
	public partial class TermRenderingsToolTests
	{
		[Test]
		public void RenderingsWindowFollowsALaterReference()
		{
			UseMessageLoop();
			var form = (BiblicalTermsRenderingsForm)BiblicalTermsAccess.CreateRenderingsWindow();
			form.RestoreMemento(new BiblicalTermsRenderingsFormMemento { ScrTextName = scrText.Name, ShowLemmaColumn = true, Zoom = 1 },
				new VerseRef("MAT 1:6"));
			var grid = form.Controls.OfType<BiblicalTermsGridControl>().Single();
			// kingLater starts true, the value that fails, so the second step must really run.
			bool kingAtFirst = false, kingLater = true, jesusLater = false;
			Run(form, () =>
				{
					kingAtFirst = grid.TrySelectTermById("βασιλεύς");
					form.Reference = new VerseRef("MAT 1:1");	// as its scrolling group moves on
				},
				() =>
				{
					kingLater = grid.TrySelectTermById("βασιλεύς");
					jesusLater = grid.TrySelectTermById("Ἰησοῦς-1");
				});

			Assert.That(kingAtFirst, Is.True);
			Assert.That(kingLater, Is.False);
			Assert.That(jesusLater, Is.True);
		}
	}
}
