/*
 * Presents a verse list entry as a plugin reference list item, converting its selection once at
 * construction and reading the message fields from the wrapped entry on each access.
 */
using System;
using Paratext.Base.Plugins;
using Paratext.Data.Find;
using Paratext.Data.Plugins;
using Paratext.PluginInterfaces;

namespace Paratext.Plugins
{
	#region VerseListItemWrapper class
	internal sealed class VerseListItemWrapper : IReferenceListItem,
		IEquatable<ISelection>
	{
		private readonly VerseListItem item;
		private readonly IScriptureTextSelection selection;

		/// ------------------------------------------------------------------------------------
		public VerseListItemWrapper(VerseListItem item)
		{
			this.item = item;
			// Entries without a selection leave it null, so the verse, text and context properties
			// return null and Offset returns -1.
			if (item.Selection != null)
				selection = item.Selection.Convert();
		}

		public string Message => item.Message;
		public string MessageId => item.MessageID.ToString();
		public SeverityLevel Severity => item.Type.Convert();
		public IVerseRef VerseRefStart => selection?.VerseRefStart;
		public IVerseRef VerseRefEnd => selection?.VerseRefEnd;
		public string SelectedText => selection?.SelectedText;
		public int Offset => selection?.Offset ?? -1;
		public string BeforeContext => selection?.BeforeContext;
		public string AfterContext => selection?.AfterContext;

		public bool Equals(ISelection other)
		{
			// Equal only to another wrapper; object.Equals treats two null selections as equal.
			return other is VerseListItemWrapper w &&
				object.Equals(selection, w.selection) &&
				Message == w.Message &&
				MessageId == w.MessageId &&
				Severity == w.Severity;
		}
	}
	#endregion
}
