/*
 * Presents a Paratext ScriptureSelection to plugins through IScriptureTextSelection. The start and
 * end references are wrapped once in the constructor, while the text, offset and context
 * properties read through to the wrapped selection on each access.
 */
using System;

using Paratext.Data;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	internal class ScriptureSelectionWrapper : IScriptureTextSelection
	{
		private readonly ScriptureSelection selection;

		public ScriptureSelectionWrapper(ScriptureSelection selection)
		{
			// A null selection is rejected here, so every property can read it without checks.
			this.selection = selection ?? throw new ArgumentNullException(nameof(selection));
			VerseRefStart = new VerseRefWrapper(selection.VerseRef);
			VerseRefEnd = new VerseRefWrapper(selection.EndVerseRef);
		}

		/// <inheritdoc />
		public IVerseRef VerseRefStart { get; }

		/// <inheritdoc />
		public IVerseRef VerseRefEnd { get; }

		/// <inheritdoc />
		public string SelectedText => selection.SelectedText;

		/// <inheritdoc />
		public int Offset => selection.StartPosition;

		/// <inheritdoc />
		public string BeforeContext => selection.ContextBefore;

		/// <inheritdoc />
		public string AfterContext => selection.ContextAfter;

		/// <inheritdoc />
		public bool Equals(ISelection other)
		{
			// Only another wrapper of this type can be equal; any other ISelection or null gives
			// false, and the fields are then compared by value.
			ScriptureSelectionWrapper otherSelection = other as ScriptureSelectionWrapper;

			return otherSelection != null &&
					VerseRefStart.Equals(otherSelection.VerseRefStart) &&
					VerseRefEnd.Equals(otherSelection.VerseRefEnd) &&
					SelectedText == otherSelection.SelectedText &&
					Offset == otherSelection.Offset &&
					BeforeContext == otherSelection.BeforeContext &&
					AfterContext == otherSelection.AfterContext;
		}

		public override string ToString()
		{
			return selection.ToString();
		}
	}
}
