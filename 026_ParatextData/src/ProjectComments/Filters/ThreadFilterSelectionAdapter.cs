using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NetLoc;
using Paratext.Data.Filters;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.ProjectComments.Filters
{
	/// <summary>
	/// The filters of a list of note threads. A filter the user defines is kept as settings: "findText" (text in the
	/// notes), "status" (StatusFilter.StatusTypes), "tags", "users" and "date" (written and read by the methods below).
	/// </summary>
	public class ThreadFilterSelectionAdapter : FilterSelectionAdapter<CommentThread>
	{
		private readonly Func<LocationFilter<CommentThread>, List<ScrText>, IEnumerable<CustomFilterManager<CustomCompoundFilter>>,
			CustomCompoundFilter, IDefineFilterForm> createDefineFilterForm;

		/// <param name="createDefineFilterForm">makes the dialog for defining a filter</param>
		public ThreadFilterSelectionAdapter(IEnumerable<ScrText> scrTexts, Func<LocationFilter<CommentThread>, List<ScrText>,
			IEnumerable<CustomFilterManager<CustomCompoundFilter>>, CustomCompoundFilter, IDefineFilterForm> createDefineFilterForm)
			: base(scrTexts)
		{
			this.createDefineFilterForm = createDefineFilterForm;
		}

		/// <summary>A tag offered in the filter and the project it is from.</summary>
		public class TagInfo
		{
			public CommentTag Tag { get; set; }
			public string Name => Tag.Name;
			public ScrText ScrText { get; set; }
		}

		protected override string CompoundFilterAdapterKey => "Comment";

		public override string CompoundFiltersTooltip => Localizer.Str("ThreadFilterSelectionAdapter_1", "Filter notes");

		public override string AllItemsDescription => Localizer.Str("ThreadFilterSelectionAdapter_2", "All notes");

		public override LocationFilterHelpText HelpText => new LocationFilterHelpText
		{
			BookHelpText = Localizer.Str("ThreadFilterSelectionAdapter_3", "Show the notes in these books"),
			RangeHelpText = Localizer.Str("ThreadFilterSelectionAdapter_4", "Show the notes in this range of verses")
		};

		protected override IEnumerable<VerseRef> GetRefForItem(CommentThread thread)
		{
			return thread.AllReferencedVerses();
		}

		protected override HexId GetScrTextIdForItem(CommentThread thread)
		{
			return thread.ScrText.Guid;
		}

		protected override IEnumerable<CompoundFilter<CommentThread>> GetFactoryFilters()
		{
			yield return new CompoundFilter<CommentThread>(true, this, AllItemsDescription);
			yield return new CompoundFilter<CommentThread>(true, this, Localizer.Str("ThreadFilterSelectionAdapter_5", "Unresolved notes"),
				new StatusFilter(StatusFilter.StatusTypes.Unresolved));
		}

		public override IDefineFilterForm GetDefineFilterForm(IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers,
			CustomCompoundFilter filterState)
		{
			return createDefineFilterForm?.Invoke(CurrentLocationFilter, scrTexts, filterManagers, filterState);
		}

		/// <summary>The filter the settings describe.</summary>
		public override CompoundFilter<CommentThread> ConvertToFilter(CustomCompoundFilter filter)
		{
			var components = new List<FilterComponent<CommentThread>>();
			foreach (FilterSetting setting in filter.Settings)
			{
				switch (setting.Name)
				{
					case "findText":
						components.Add(new NoteTextFilter(setting.Value));
						break;
					case "status":
						components.Add(new StatusFilter(EnumUtils.ParseString<StatusFilter.StatusTypes>(setting.Value)));
						break;
					case "tags":
						components.Add(new TagFilter(GetTagsFromSetting(setting)));
						break;
					case "users":
						UserFilter.UserActionType actionType;
						List<string> users = GetUsersFromSetting(setting, out actionType).ToList();
						components.Add(new UserFilter(actionType, users));
						break;
					case "date":
						components.Add(GetDatesFromSetting(setting));
						break;
				}
			}
			return new CompoundFilter<CommentThread>(filter.IsFactoryFilter, this, filter.Description, components);
		}

		/// <summary>The settings of the filter (the reverse of ConvertToFilter).</summary>
		public override CustomCompoundFilter ConvertFromFilter(CompoundFilter<CommentThread> filter)
		{
			CustomCompoundFilter state = base.ConvertFromFilter(filter);
			foreach (FilterComponent<CommentThread> component in filter.ActiveFilters)
			{
				if (component is NoteTextFilter text)
					state.Settings.Add(new FilterSetting("findText", text.Text));
				else if (component is StatusFilter status)
					state.Settings.Add(new FilterSetting("status", status.Status.ToString()));
				else if (component is TagFilter tags)
					state.Settings.Add(CreateTagSetting(tags.Tags));
				else if (component is UserFilter users)
					state.Settings.Add(CreateUserSetting(users.ActionType, users.Users));
				else if (component is DateFilter date)
					state.Settings.Add(CreateDateSetting(date.DateType, date.StartDate, date.EndDate));
			}
			return state;
		}

		/// <summary>The tags of the projects' notes (one per name), in order by name.</summary>
		public static IEnumerable<TagInfo> GetTags(IEnumerable<ScrText> scrTexts)
		{
			return scrTexts.SelectMany(s => CommentTags.Get(s).GetAllTags().Select(t => new TagInfo { Tag = t, ScrText = s }))
				.GroupBy(t => t.Name).Select(g => g.First()).OrderBy(t => t.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
		}

		/// <summary>Setting for threads with any of the tags (each tag kept as "id|icon|name" on a line).</summary>
		public static FilterSetting CreateTagSetting(IEnumerable<CommentTag> tags)
		{
			return new FilterSetting("tags", string.Join("\n", tags.Select(t => t.Id.ToString(CultureInfo.InvariantCulture) + "|" + t.Icon + "|" + t.Name)));
		}

		public static IEnumerable<CommentTag> GetTagsFromSetting(FilterSetting setting)
		{
			foreach (string line in (setting.Value ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = line.Split(new[] { '|' }, 3);
				if (parts.Length == 3)
					yield return new CommentTag(int.Parse(parts[0], CultureInfo.InvariantCulture), parts[2], parts[1]);
			}
		}

		/// <summary>Setting for threads the users did the action to ("" for nobody, "Team" for the team).</summary>
		public static FilterSetting CreateUserSetting(UserFilter.UserActionType actionType, IEnumerable<string> users)
		{
			return new FilterSetting("users", actionType + "\n" + string.Join("\n", users));
		}

		public static IEnumerable<string> GetUsersFromSetting(FilterSetting setting, out UserFilter.UserActionType actionType)
		{
			string[] lines = (setting.Value ?? "").Split('\n');
			actionType = EnumUtils.ParseString<UserFilter.UserActionType>(lines[0]);
			return lines.Skip(1).ToList();
		}

		/// <summary>Setting for threads whose date of the kind lies from the first day to the last.</summary>
		public static FilterSetting CreateDateSetting(DateFilter.DateTypes dateType, DateTimeOffset start, DateTimeOffset end)
		{
			return new FilterSetting("date", string.Join("|", dateType, start.ToString("o", CultureInfo.InvariantCulture),
				end.ToString("o", CultureInfo.InvariantCulture)));
		}

		/// <summary>The date filter of the setting (null when it can't be read).</summary>
		public static DateFilter GetDatesFromSetting(FilterSetting setting)
		{
			string[] parts = (setting.Value ?? "").Split('|');
			DateTimeOffset start, end;
			if (parts.Length != 3 || !DateTimeOffset.TryParse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.None, out start) ||
				!DateTimeOffset.TryParse(parts[2], CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
				return null;
			return new DateFilter(EnumUtils.ParseString<DateFilter.DateTypes>(parts[0]), start, end);
		}
	}
}
