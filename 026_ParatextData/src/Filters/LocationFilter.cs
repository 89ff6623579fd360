using System;
using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// A filter of items by where they occur: accepts an item when one of its references is accepted.
	/// </summary>
	public abstract class LocationFilter<T> : IFilter<T>
	{
		private readonly Func<T, IEnumerable<VerseRef>> getReferences;

		/// <param name="filterState">the filter as it is saved</param>
		/// <param name="getReferences">gives the references of an item</param>
		protected LocationFilter(CustomLocationFilterBase filterState, Func<T, IEnumerable<VerseRef>> getReferences)
		{
			FilterState = filterState;
			this.getReferences = getReferences;
		}

		/// <summary>The filter as it is saved</summary>
		public CustomLocationFilterBase FilterState { get; }

		/// <summary>The built-in filter this is, or null for one the user defined</summary>
		public FactoryLocationFilterType? FactoryFilterType => (FilterState as FactoryLocationFilter)?.FactoryFilterType;

		public virtual string Description => FilterState.Description;

		public abstract bool AcceptReference(VerseRef verseRef);

		public bool Accept(T item)
		{
			return getReferences(item).Any(AcceptReference);
		}

		/// <summary>Brings a filter that depends on the current reference up to date (these filters don't)</summary>
		public virtual void Update(VerseRef currentRef, bool force)
		{
		}

		public override bool Equals(object obj)
		{
			return obj is LocationFilter<T> other && other.GetType() == GetType() && other.FilterState.Equals(FilterState, false);
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>Accepts every reference</summary>
	public class AllBooksFilter<T> : LocationFilter<T>
	{
		public AllBooksFilter(FactoryLocationFilter filterState, Func<T, IEnumerable<VerseRef>> getReferences, string description)
			: base(filterState, getReferences)
		{
			Description = description;
		}

		public override string Description { get; }

		public override bool AcceptReference(VerseRef verseRef)
		{
			return true;
		}
	}

	/// <summary>Accepts the references in the chapters of a book portion (given in the project's versification)</summary>
	public class BookPortionFilter<T> : LocationFilter<T>
	{
		private readonly ProjectProgress.BookPriority portion;
		private readonly ScrVers versification;
		private readonly HashSet<int> chapters;

		public BookPortionFilter(ProjectProgress.BookPriority portion, ScrVers versification, Func<T, IEnumerable<VerseRef>> getReferences)
			: base(new CustomBookFilter(false, new BookSet(portion.BookNum), portion.ToString()), getReferences)
		{
			this.portion = portion;
			this.versification = versification;
			chapters = new HashSet<int>(portion.GetChapterList(versification.GetLastChapter(portion.BookNum)));
		}

		public override bool AcceptReference(VerseRef verseRef)
		{
			verseRef = verseRef.Clone();
			verseRef.ChangeVersification(versification);
			return verseRef.BookNum == portion.BookNum && chapters.Contains(verseRef.ChapterNum);
		}
	}

	/// <summary>Accepts the references in a set of books</summary>
	public class BookFilter<T> : LocationFilter<T>
	{
		private readonly BookSet books;

		public BookFilter(CustomLocationFilterBase filterState, BookSet books, Func<T, IEnumerable<VerseRef>> getReferences)
			: base(filterState, getReferences)
		{
			this.books = books;
		}

		public override string Description => !string.IsNullOrEmpty(FilterState.Description) ? FilterState.Description : books.Summary();

		public override bool AcceptReference(VerseRef verseRef)
		{
			return books.IsSelected(verseRef.BookNum);
		}
	}

	/// <summary>Accepts the references from one verse to another (in the project's versification)</summary>
	public class VerseRangeFilter<T> : LocationFilter<T>
	{
		private readonly ScrVers versification;

		public VerseRangeFilter(CustomVerseRangeFilter filterState, ScrVers versification, Func<T, IEnumerable<VerseRef>> getReferences)
			: base(filterState, getReferences)
		{
			this.versification = versification;
			FirstReferenceBBBCCCVVV = filterState.StartRefBBBCCCVVV;
			LastReferenceBBBCCCVVV = filterState.EndRefBBBCCCVVV;
		}

		public int FirstReferenceBBBCCCVVV { get; }

		public int LastReferenceBBBCCCVVV { get; }

		public override string Description => !string.IsNullOrEmpty(FilterState.Description) ? FilterState.Description :
			new VerseRef(FirstReferenceBBBCCCVVV, versification) + "-" + new VerseRef(LastReferenceBBBCCCVVV, versification);

		public override bool AcceptReference(VerseRef verseRef)
		{
			if (verseRef.Versification != null && versification != null && verseRef.Versification != versification)
			{
				verseRef = verseRef.Clone();
				verseRef.ChangeVersification(versification);
			}
			int bbbcccvvv = verseRef.BBBCCCVVV;
			return bbbcccvvv >= FirstReferenceBBBCCCVVV && bbbcccvvv <= LastReferenceBBBCCCVVV;
		}
	}
}
