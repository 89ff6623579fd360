/*
 * Opens the book chooser on four books and checks which books it reports as chosen, both after
 * clicking Reset then New Testament and when its controls are disabled.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.CommonForms;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class BookChooserTests
	{
		[Test]
		public void ResetThenNewTestamentChoosesItsBooks()
		{
			using (var form = new BookChooserForm("Books", new BookSet("GEN EXO MAT MRK"), new BookSet("GEN")))
			{
				form.Show();
				foreach (string button in new[] { "btnReset", "btnNT" })
					((Button)form.Controls.Find(button, true).Single()).PerformClick();
				BookSet chosen = form.SelectedPassages;
				Assert.That(chosen.SelectedBookIds, Is.EqualTo(new[] { "MAT", "MRK" }));
			}
		}

		[Test]
		public void WithControlsDisabledTheGivenBooksStayChosen()
		{
			using (var form = new BookChooserForm("Books", new BookSet("GEN EXO MAT MRK"), new BookSet("GEN MAT"), enableControls: false))
			{
				form.Show();
				BookSet chosen = form.SelectedPassages;
				Assert.That(chosen.SelectedBookIds, Is.EqualTo(new[] { "GEN", "MAT" }));
			}
		}
	}
}
