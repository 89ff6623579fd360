/*
 * Builds word-list filters from a project's spelling-note discussion threads. SpellingNoteMap
 * indexes threads by the lowercased text that their last comment selected, keeping only threads
 * that pass a predicate supplied by the caller. Each filter builds its own map in Initialize.
 * DiscussionTextFilter keeps words whose thread has a comment matching the search expression,
 * HasSpellingNoteFilter keeps words with an unresolved thread, and HasUnreadSpellingNoteFilter
 * keeps words with an unread thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.Words;
using PtxUtils;

namespace Paratext.WordList.Filters
{
	public sealed class DiscussionTextFilter : TextFilter
	{
		private readonly string searchExpression;
		private readonly TextSearcher searcher;
		/// <summary>
		/// Stays null until Initialize builds it with every spelling thread accepted; Clone returns
		/// an instance without it, so a clone must be initialized again.
		/// </summary>
		private SpellingNoteMap wordsWithNotes;

		public DiscussionTextFilter(string searchExpression)
		{
			this.searchExpression = searchExpression;
			this.searcher = new TextSearcher(searchExpression, false, false, false);
		}

		public override string SearchExpression => searchExpression;

		public override void Initialize(ScrText scrText)
		{
			wordsWithNotes = new SpellingNoteMap(scrText, thread => true);
		}

		public override FilterComponent<WordOccurrences> Clone()
		{
			return new DiscussionTextFilter(searchExpression);
		}

		public override int Priority => 20;

		public override bool Accept(WordOccurrences item)
		{
			// When Initialize has not run yet, every word passes instead of every word being
			// hidden.
			if (wordsWithNotes == null)
				return true;
			CommentThread thread;
			// The map uses the default case-sensitive comparer and its keys are lowercased, so a
			// word reaches its thread only when item.Word matches that lowercased form; a word
			// with no thread is rejected.
			if (wordsWithNotes.TryGetValue(item.Word, out thread))
				return SearchContents(thread);
			return false;
		}

		public override string Description =>
			string.Format(Localizer.Str("OccurrencesFilters_6", "Find Discussion: {0}"), searchExpression);

		protected override bool Equals(FilterComponent<WordOccurrences> other)
		{
			DiscussionTextFilter discussionTextFilter = other as DiscussionTextFilter;
			// Equality depends only on the expression text, not on the built map.
			return (discussionTextFilter != null) && (discussionTextFilter.searchExpression == searchExpression);
		}

		private bool SearchContents(CommentThread thread)
		{
			// A thread matches when any comment with non-null contents has inner text that the
			// searcher matches.
			return thread.Comments.Any(comment => (comment.Contents != null) &&
				searcher.IsMatch(comment.Contents.InnerText));
		}
	}

	public sealed class HasSpellingNoteFilter : OccurrencesFilter
	{
		private SpellingNoteMap wordsWithSpellingTag;

		public override void Initialize(ScrText scrText)
		{
			// Resolved threads are left out, so a word whose notes are all resolved no longer
			// passes.
			wordsWithSpellingTag = new SpellingNoteMap(scrText, thread => thread.Status != NoteStatus.Resolved);
		}

		public override FilterComponent<WordOccurrences> Clone()
		{
			return new HasSpellingNoteFilter();
		}

		public override int Priority => 30;

		public override bool Accept(WordOccurrences item)
		{
			return wordsWithSpellingTag == null || wordsWithSpellingTag.ContainsKey(item.Word);
		}

		public override string Description =>
			Localizer.Str("OccurrencesFilters_7", "Unresolved spelling discussion");

		protected override bool Equals(FilterComponent<WordOccurrences> other)
		{
			return other as HasSpellingNoteFilter != null;
		}
	}

	public sealed class HasUnreadSpellingNoteFilter : OccurrencesFilter
	{
		private SpellingNoteMap wordsWithUnreadSpellingNote;

		public override void Initialize(ScrText scrText)
		{
			// Only threads whose read status is Unread go into the map.
			wordsWithUnreadSpellingNote = new SpellingNoteMap(scrText, thread => thread.ReadStatus == TagReadStatus.Unread);
		}

		public override FilterComponent<WordOccurrences> Clone()
		{
			return new HasUnreadSpellingNoteFilter();
		}

		public override int Priority => 30;

		public override bool Accept(WordOccurrences item)
		{
			return wordsWithUnreadSpellingNote == null || wordsWithUnreadSpellingNote.ContainsKey(item.Word);
		}

		public override string Description =>
			Localizer.Str("OccurrencesFilters_8", "Unread spelling discussion");

		protected override bool Equals(FilterComponent<WordOccurrences> other)
		{
			return other as HasUnreadSpellingNoteFilter != null;
		}
	}

	[Serializable]
	public class SpellingNoteMap : Dictionary<string, CommentThread>
	{
		public SpellingNoteMap(ScrText scrText, Func<CommentThread, bool> filter)
		{
			var cc = scrText.CharacterCategorizer;
			foreach (CommentThread thread in CommentManager.Get(scrText).FindThreads(false, false))
			{
				// When several threads select the same lowercased text, the one enumerated last
				// overwrites the others, so each word keeps one thread.
				if (thread.IsSpellingNote && filter(thread))
					this[cc.ToLower(thread.LastComment.SelectedText)] = thread;
			}
		}
	}
}
