using System;
using System.Collections.Generic;
using NUnit.Framework;
using PtxUtils.UndoRedo;

namespace PtxUtils.Tests
{
	[TestFixture]
	public class UndoRedoTests
	{
		private sealed class Item : ICloneable, IDeepEquatable<Item>
		{
			public string Text;
			public object Clone() => new Item { Text = Text };
			public bool DeepEquals(Item other) => other.Text == Text;
		}

		private sealed class TextChange : UndoRedoChange
		{
			private readonly Item item;
			private readonly string before, after;

			public TextChange(Item item, string before, string after)
			{
				this.item = item;
				this.before = before;
				this.after = after;
			}

			public void Undo() => item.Text = before;
			public void Redo() => item.Text = after;
			public string Description => "Edit";
		}

		private sealed class Watcher : ItemChangeWatcher<Item>
		{
			private readonly Item live;

			public Watcher(UndoRedoStack stack, Item live)
				: base(stack, "Edit text", new[] { live })
			{
				this.live = live;
			}

			protected override UndoRedoChange CreateChange(Item originalState, Item newState) =>
				new TextChange(live, originalState.Text, newState.Text);
		}

		[Test]
		public void WatchedChangeCanBeUndoneAndRedoneAndANewChangeDropsTheRedo()
		{
			var stack = new UndoRedoStack();
			var item = new Item { Text = "one" };
			using (new Watcher(stack, item))
				item.Text = "two";
			using (new Watcher(stack, item)) { }   // nothing changed: nothing recorded

			Assert.That(stack.CanUndo && stack.UndoDescription == "Edit text");
			stack.Undo();
			Assert.That(item.Text, Is.EqualTo("one"));
			Assert.That(stack.CanUndo, Is.False);
			stack.Redo();
			Assert.That(item.Text, Is.EqualTo("two"));

			stack.Undo();
			using (new Watcher(stack, item))
				item.Text = "three";
			Assert.That(stack.CanRedo, Is.False);
		}
	}
}
