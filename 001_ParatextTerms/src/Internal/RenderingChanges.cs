/*
 * Records undoable edits to term renderings. When a watched TermRendering changes, the watcher
 * raises the static RenderingChanged event and builds a RenderingChange. That change keeps
 * snapshots of the before and after states. If the matcher's search strings changed and the new
 * state is not a guess, it also attaches a TermRenderingChange to the live rendering. Undo and
 * Redo look the rendering up again by Id in the owning TermRenderings and copy a snapshot back
 * onto it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PtxUtils.UndoRedo;
using Paratext.Data;
using Paratext.Data.Terms;
using SIL.Scripture;

namespace Paratext.Terms.Internal
{
	internal sealed class RenderingChangeWatcher : ItemChangeWatcher<TermRendering>
	{
		private readonly TermRenderings itemsOwner;

		/// <summary>
		/// Raised with the owning TermRenderings and the new state's Id before the RenderingChange
		/// is constructed.
		/// </summary>
		public static event Action<TermRenderings, string> RenderingChanged;

		public RenderingChangeWatcher(TermRenderings renderings, string undoRedoDescription,
			params TermRendering[] itemsToWatch)
			: base(renderings.UndoStack, undoRedoDescription, itemsToWatch)
		{
			itemsOwner = renderings;
		}

		public RenderingChangeWatcher(TermRenderings renderings, string undoRedoDescription,
			IEnumerable<TermRendering> itemsToWatch)
			: base(renderings.UndoStack, undoRedoDescription, itemsToWatch)
		{
			itemsOwner = renderings;
		}

		public string Description { get; set; }

		/// <summary>
		/// Subscribers are notified first, then the states are wrapped. The value of Description on
		/// this watcher becomes the text of any recorded TermRenderingChange.
		/// </summary>
		protected override UndoRedoChange CreateChange(TermRendering originalState,
			TermRendering newState)
		{
			// Release the hounds!
			if (RenderingChanged != null)
				RenderingChanged(itemsOwner, newState.Id);

			return new RenderingChange(itemsOwner, originalState, newState, Description);
		}
	}

	public sealed class RenderingChange : UndoRedoChange
	{
		private readonly RenderingState originalState;
		private readonly RenderingState newState;

		private readonly TermRenderings renderingOwner;
		private readonly TermRenderingChange change;
		private readonly string renderingId;

		public RenderingChange(TermRenderings renderingOwner, TermRendering originalState
			, TermRendering newState, string description)
		{
			this.renderingOwner = renderingOwner;
			// Both snapshots are taken before change is added below, so neither snapshot's Changes
			// holds it. This is why Redo adds it back explicitly.
			this.originalState = new RenderingState(originalState);
			this.newState = new RenderingState(newState);
			renderingId = originalState.Id;

			var srcSearchStrings = originalState.GetMatcher().SearchStrings.ToList();
			var destSearchStrings = newState.GetMatcher().SearchStrings.ToList();
			// Only transform TermRenderings into TermRenderingChanges when we find a new translation and this
			// isn't a dialog-guessed TermRendering.
			if (!newState.Guess && !srcSearchStrings.SequenceEqual(destSearchStrings))
			{
				change = new TermRenderingChange(srcSearchStrings, destSearchStrings, description,
					renderingOwner.ScrText);
				renderingOwner.GetRendering(renderingId).Changes.Add(change);
			}
		}

		public string ChangedItemID { get { return renderingId; } }

		public void Undo()
		{
			using (renderingOwner.UpdateLock(true))
			{
				TermRendering restoredRendering = renderingOwner.GetRendering(renderingId);
				originalState.ApplyTo(restoredRendering);
				restoredRendering.Changes.Remove(change);
			}
		}

		public void Redo()
		{
			using (renderingOwner.UpdateLock(true))
			{
				TermRendering restoredRendering = renderingOwner.GetRendering(renderingId);
				newState.ApplyTo(restoredRendering);

				// If this is null we're to simply to apply the remembered state.
				if (change != null)
					restoredRendering.Changes.Add(change);
			}
		}

		/// <summary>
		/// Always empty; the description given to the constructor reaches only the
		/// TermRenderingChange.
		/// </summary>
		public string Description { get { return ""; } }

		private sealed class RenderingState
		{
			private readonly bool guess;
			private readonly string[] renderings;
			private readonly string notes;
			private readonly int[] denials;
			private readonly TermRenderingChange[] changes;
			private readonly string glossary;

			public RenderingState(TermRendering rendering)
			{
				guess = rendering.Guess;
				notes = rendering.Notes;
				glossary = rendering.Glossary;
				// ToArray copies each list, so later edits to the live rendering do not alter this
				// snapshot.
				renderings = rendering.RenderingsEntries.ToArray();
				denials = rendering.Denials.ToArray();
				changes = rendering.Changes.ToArray();
			}

			public void ApplyTo(TermRendering rendering)
			{
				rendering.Guess = guess;
				rendering.RenderingsEntries = renderings;
				rendering.Notes = notes;
				rendering.Glossary = glossary;
				// ToList gives the rendering fresh lists, so repeated undo and redo never mutate
				// the stored arrays.
				rendering.Denials = denials.ToList();
				rendering.Changes = changes.ToList();
			}
		}
	}
}
