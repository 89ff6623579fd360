using System.Collections.Generic;
using System.IO;
using System.Linq;
using HelpSystem.Internal;
using NUnit.Framework;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace HelpSystem.Tests
{
	[TestFixture]
	public class HelpDataTests
	{
		/// <summary>The help data shipped beside the program reads as the help manager reads it, topics and guides apart.</summary>
		[Test]
		public void ShippedHelpData_ReadsTopicsAndGuide()
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(HelpDataItem).Assembly.Location), "HelpData.xml");
			List<HelpDataItem> items = Memento.GetXml<List<HelpDataItem>>(path);

			HelpDataItem topic = items.First(i => i.TranslationLink == "Find text");
			Assert.That(topic.Type, Is.EqualTo(HelpTopicType.HelpTopic));
			Assert.That(topic.Language, Is.EqualTo("en"));
			HelpDataItem guide = items.Single(i => i.Type == HelpTopicType.Guide);
			Assert.That(guide.IsGuide(), Is.True);
			Assert.That(guide.Dialogs, Is.EqualTo("ConvertProjectForm"));
		}

		/// <summary>The title-bar search through the help manager finds the topic about finding text first.</summary>
		[Test]
		public void HelpManagerSearch_FindsTopic()
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(HelpDataItem).Assembly.Location), "HelpData.xml");
			HelpManager manager = new HelpManager("Paratext", path);

			List<IHelpItem> found = manager.Search("find", false);

			Assert.That(found.First().Id, Is.EqualTo("2"));
		}
	}
}
