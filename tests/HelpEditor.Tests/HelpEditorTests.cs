using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace HelpEditor.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class HelpEditorTests
	{
		/// <summary>
		/// The help editor window opens only behind its password check: a password that is not one for the help database
		/// is refused in the dialog (the SQL Server behind it is not reached), and cancelling keeps the editor shut.
		/// </summary>
		[Test]
		public void PasswordCheck_RefusesWrongPassword()
		{
			string message = null;
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				timer.Stop();
				Form dialog = Application.OpenForms.OfType<HelpEditorPasswordForm>().Single();
				dialog.Controls.OfType<TextBox>().Single().Text = "not the password";
				((Button) dialog.AcceptButton).PerformClick();
				message = dialog.Controls.OfType<Label>().ElementAt(1).Text;
				((Button) dialog.CancelButton).PerformClick();
			};
			timer.Start();

			var editor = HelpEditorAccess.CreateHelpEditorWindow(null, "Paratext");

			Assert.That(editor, Is.Null);
			Assert.That(Application.OpenForms.OfType<HelpEditorMainForm>(), Is.Empty);
			Assert.That(message, Is.EqualTo("This is not a valid help database password."));
		}

		/// <summary>A new topic opens in its editor window (the help database behind the editor is not reached).</summary>
		[Test]
		public void NewTopic_OpensInTheTopicEditorWindow()
		{
			var manager = new EditorHelpManager("Paratext");
			using (var editor = new HelpTopicEditorForm(true))
			{
				editor.Setup(manager.CreateHelpItem("en"), manager);
				editor.Show();
				editor.UpdateWindowTitle();

				Assert.That(editor.Text, Is.EqualTo("Untitled"));
				Assert.That(editor.LoadedTopicLanguage, Is.EqualTo("en"));
			}
		}
	}
}
