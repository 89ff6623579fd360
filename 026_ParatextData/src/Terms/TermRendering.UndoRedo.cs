using System;
using System.Linq;
using PtxUtils.UndoRedo;

namespace Paratext.Data.Terms
{
	/// <summary>A rendering as an undoable item: a copy before an edit is compared with it after.</summary>
	public partial class TermRendering : ICloneable, IDeepEquatable<TermRendering>
	{
		object ICloneable.Clone() => Clone();

		public bool DeepEquals(TermRendering other)
		{
			return other != null && Id == other.Id && Guess == other.Guess && Glossary == other.Glossary && Notes == other.Notes &&
				RenderingsEntries.SequenceEqual(other.RenderingsEntries) && Denials.SequenceEqual(other.Denials) &&
				Changes.SequenceEqual(other.Changes);
		}
	}
}
