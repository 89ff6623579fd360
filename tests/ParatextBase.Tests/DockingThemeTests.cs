/*
 * Shows a dock panel with the Paratext docking theme in a form and checks that a document window
 * is placed in a Paratext dock pane below the tab strip.
 */
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.Themes.DockingTheme;
using WeifenLuo.WinFormsUI.Docking;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class DockingThemeTests
	{
		/// <summary>The docking theme lets a dock panel show a window (DockPanelSuite shows none without a theme).</summary>
		[Test]
		public void DockPanel_WithParatextTheme_ShowsContentDocked()
		{
			using (var form = new Form { Width = 600, Height = 400 })
			{
				var panel = new DockPanel { Dock = DockStyle.Fill, Theme = new ParatextDockingTheme() };
				form.Controls.Add(panel);
				form.Show();
				var content = new DockContent { Text = "Window", TabText = "Window" };
				content.Show(panel, DockState.Document);
				// Messages are pumped once before the pane, visibility and bounds are checked.
				Application.DoEvents();
				Assert.That(content.Pane, Is.InstanceOf<ParatextDockPane>());
				Assert.That(content.Visible && content.DockState == DockState.Document);
				Assert.That(content.Bounds.Top, Is.GreaterThan(0), "content below the tab strip");
			}
		}
	}
}
