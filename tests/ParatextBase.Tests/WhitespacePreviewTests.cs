/*
 * Checks that the whitespace preview popup stays hidden until a hosted text box holding a no-break
 * space gets focus, and then shows. AddPopup returns no popup, so the test reads it out of the
 * host's private event handlers before showing the form.
 */
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class WhitespacePreviewTests
	{
		[Test]
		public void PreviewShowsWhenFocusedTextHasAnInvisibleSpace()
		{
			using (var form = new Form())
			{
				var box = new TextBox { Text = "a\u00A0b" };
				var host = new ToolStripControlHost(box);
				var strip = new ToolStrip();
				strip.Items.Add(host);
				form.Controls.Add(strip);
				WhitespacePreviewPopup.AddPopup(host);
				// The popup is reached through the handler it put on the host's TextChanged.
				var key = typeof(ToolStripItem).GetField("TextChangedEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				var events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host);
				// The target of the first TextChanged handler is cast to the popup type.
				var popup = (WhitespacePreviewPopup)events[key].GetInvocationList()[0].Target;
				form.Show();
				ScriptureEditorTests.Pump();
				Assert.IsFalse(popup.Visible);
				// Pumping after Focus lets the focus and text events reach the popup before
				// Visible is read.
				box.Focus();
				ScriptureEditorTests.Pump();
				Assert.IsTrue(popup.Visible);
			}
		}
	}
}
