using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.Plugins;
using Paratext.Data;
using PtxUtils;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class WindowLayoutTests
	{
		/// <summary>
		/// Window layout save/restore: a window's memento written as XML and read back puts a new window at the
		/// saved place and size, with the window's project and own state.
		/// </summary>
		[Test]
		public void Memento_SavedAsXml_RestoresWindowBounds()
		{
			var saved = new PluginWindowMemento { State = "pane=2", ScrTextId = HexId.FromStr("0a1b2c") };
			using (var form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(40, 50, 300, 200) })
				saved.SaveLocation(form);

			var read = Memento.GetXml<PluginWindowMemento>(new StringReader(saved.ToXml()), "layout.xml");
			using (var restored = new Form())
			{
				read.RestoreLocation(restored);
				Assert.That(restored.Bounds, Is.EqualTo(new Rectangle(40, 50, 300, 200)));
			}
			Assert.That(read.State, Is.EqualTo("pane=2"));
			Assert.That(read.ScrTextId, Is.EqualTo(HexId.FromStr("0a1b2c")));
		}
	}
}
