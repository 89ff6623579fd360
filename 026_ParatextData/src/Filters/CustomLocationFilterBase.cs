using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SIL.Scripture;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// A location filter as it is saved (by name, or unsaved with an empty name): which books, verses or
	/// translation priorities it accepts. An adapter converts it to a <see cref="LocationFilter{T}"/>.
	/// </summary>
	[XmlInclude(typeof(CustomBookFilter))]
	[XmlInclude(typeof(CustomPriorityFilter))]
	[XmlInclude(typeof(CustomVerseRangeFilter))]
	[XmlInclude(typeof(FactoryLocationFilter))]
	public abstract class CustomLocationFilterBase
	{
		protected CustomLocationFilterBase()
		{
		}

		protected CustomLocationFilterBase(bool isFactoryFilter, string description)
		{
			IsFactoryFilter = isFactoryFilter;
			Description = description ?? "";
		}

		public string Description { get; set; } = "";

		public bool IsFactoryFilter { get; set; }

		/// <summary>True when the other filter accepts the same locations (and has the same name, if asked)</summary>
		public bool Equals(CustomLocationFilterBase other, bool compareDescription)
		{
			return other != null && other.GetType() == GetType() && other.IsFactoryFilter == IsFactoryFilter &&
				(!compareDescription || other.Description == Description) && SameLocations(other);
		}

		protected abstract bool SameLocations(CustomLocationFilterBase other);

		public override bool Equals(object obj)
		{
			return Equals(obj as CustomLocationFilterBase, true);
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode() ^ (Description ?? "").GetHashCode();
		}

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>A location filter accepting the references in a set of books</summary>
	public class CustomBookFilter : CustomLocationFilterBase
	{
		public CustomBookFilter()
		{
		}

		public CustomBookFilter(bool isFactoryFilter, BookSet books, string description)
			: base(isFactoryFilter, description)
		{
			Books = new BookSet(books);
		}

		[XmlIgnore]
		public BookSet Books { get; set; } = new BookSet();

		/// <summary>The books as saved</summary>
		[XmlElement("Books")]
		public string BooksText
		{
			get => string.Join(" ", Books.SelectedBookIds);
			set => Books = new BookSet(value ?? "");
		}

		protected override bool SameLocations(CustomLocationFilterBase other)
		{
			return ((CustomBookFilter)other).Books.Equals(Books);
		}
	}

	/// <summary>A location filter accepting the passages of translation priorities</summary>
	public class CustomPriorityFilter : CustomLocationFilterBase
	{
		public CustomPriorityFilter()
		{
		}

		public CustomPriorityFilter(bool isFactoryFilter, List<string> translationPriorities, string description)
			: base(isFactoryFilter, description)
		{
			TranslationPriorities = translationPriorities ?? new List<string>();
		}

		/// <summary>Ids of the translation priorities</summary>
		public List<string> TranslationPriorities { get; set; } = new List<string>();

		protected override bool SameLocations(CustomLocationFilterBase other)
		{
			return ((CustomPriorityFilter)other).TranslationPriorities.SequenceEqual(TranslationPriorities);
		}
	}

	/// <summary>A location filter accepting the references from one verse to another</summary>
	public class CustomVerseRangeFilter : CustomLocationFilterBase
	{
		public CustomVerseRangeFilter()
		{
		}

		public CustomVerseRangeFilter(bool isFactoryFilter, int startRefBBBCCCVVV, int endRefBBBCCCVVV, string description)
			: base(isFactoryFilter, description)
		{
			StartRefBBBCCCVVV = startRefBBBCCCVVV;
			EndRefBBBCCCVVV = endRefBBBCCCVVV;
		}

		public int StartRefBBBCCCVVV { get; set; }

		public int EndRefBBBCCCVVV { get; set; }

		protected override bool SameLocations(CustomLocationFilterBase other)
		{
			var range = (CustomVerseRangeFilter)other;
			return range.StartRefBBBCCCVVV == StartRefBBBCCCVVV && range.EndRefBBBCCCVVV == EndRefBBBCCCVVV;
		}
	}

	/// <summary>One of the built-in location filters</summary>
	public class FactoryLocationFilter : CustomLocationFilterBase
	{
		public FactoryLocationFilter()
		{
		}

		public FactoryLocationFilter(FactoryLocationFilterType factoryFilterType)
			: base(true, "")
		{
			FactoryFilterType = factoryFilterType;
		}

		public FactoryLocationFilterType FactoryFilterType { get; set; }

		protected override bool SameLocations(CustomLocationFilterBase other)
		{
			return ((FactoryLocationFilter)other).FactoryFilterType == FactoryFilterType;
		}
	}
}
