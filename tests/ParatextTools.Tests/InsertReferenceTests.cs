/*
 * Checks that InsertReferenceForm, given "." as the chapter-verse separator, accepts "MAT 5.3" and
 * returns "MAT 5:3". The fixture runs on an STA thread for Windows Forms.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.EditMenu;

namespace ParatextTools.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class InsertReferenceTests
	{
		[Test]
		public void ReferenceTypedWithTheProjectsSeparatorIsInsertedInStandardForm()
		{
			using (var form = new InsertReferenceForm("."))
			{
				form.Show();
				form.Controls.OfType<TextBox>().Single().Text = "MAT 5.3";
				((Button)form.AcceptButton).PerformClick();
				Assert.That(form.DialogResult, Is.EqualTo(DialogResult.OK));
				Assert.That(form.Reference, Is.EqualTo("MAT 5:3"));
			}
		}
	}
}
