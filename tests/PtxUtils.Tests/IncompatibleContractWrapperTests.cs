/*
 * Checks IncompatibleContractWrapper.WrapObject, which lets an object be used through an interface
 * it does not implement. The plugin classes match ILexiconContract and IEntryContract only by
 * member names and shapes. Property reads and writes reach the plugin, and Find's PluginEntry
 * results come back usable as IEntryContract, including when the argument is null.
 */
using System.Collections.Generic;
using NUnit.Framework;

namespace PtxUtils.Tests
{
	public interface ILexiconContract
	{
		string Name { get; set; }
		IEnumerable<IEntryContract> Find(string form);
	}

	public interface IEntryContract
	{
		string Form { get; }
	}

	[TestFixture]
	public class IncompatibleContractWrapperTests
	{
		// A plugin built against another version of the contract: same shapes, its own types.
		private class PluginLexicon
		{
			public string Name { get; set; } = "plugin";
			/// <summary>
			/// Each call returns two entries built from the argument, so the results show the call
			/// reached the plugin with that value; a null form gives "-1" and "-2".
			/// </summary>
			public IEnumerable<PluginEntry> Find(string form) => new[] { new PluginEntry { Form = form + "-1" }, new PluginEntry { Form = form + "-2" } };
		}

		private class PluginEntry
		{
			public string Form { get; set; }
		}

		[Test]
		public void PluginObjectIsUsedThroughTheContractItDoesNotImplement()
		{
			var plugin = new PluginLexicon();
			ILexiconContract lexicon = IncompatibleContractWrapper.WrapObject<ILexiconContract>(plugin);
			Assert.That(lexicon.Name, Is.EqualTo("plugin"));
			lexicon.Name = "renamed";
			// The write reached the plugin object itself.
			Assert.That(plugin.Name, Is.EqualTo("renamed"));
			var forms = new List<string>();
			foreach (IEntryContract entry in lexicon.Find("walk"))
				forms.Add(entry.Form);
			Assert.That(forms, Is.EqualTo(new[] { "walk-1", "walk-2" }));
		}

		[Test]
		public void NullArgumentIsPassedOnToThePlugin()
		{
			ILexiconContract lexicon = IncompatibleContractWrapper.WrapObject<ILexiconContract>(new PluginLexicon());
			var forms = new List<string>();
			foreach (IEntryContract entry in lexicon.Find(null))
				forms.Add(entry.Form);
			Assert.That(forms, Is.EqualTo(new[] { "-1", "-2" }));
		}
	}
}
