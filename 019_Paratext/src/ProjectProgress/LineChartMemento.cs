/*
 * Keeps one chart start date and one end date for each project, keyed by the project's Guid in two
 * serializable dictionaries. SetDates overwrites both entries for that project, and a project that
 * was never set reads back as DateTime.MinValue.
 */
using Paratext.Data;
using PtxUtils;
using System;

namespace Paratext.ProjectProgress
{
	public sealed class LineChartMemento
	{
		public SerializableDictionary<HexId, DateTime> StartDates = new SerializableDictionary<HexId, DateTime>();
		public SerializableDictionary<HexId, DateTime> EndDates = new SerializableDictionary<HexId, DateTime>();

		public void SetDates(ScrText scrText, DateTime startDate, DateTime endDate)
		{
			StartDates[scrText.Guid] = startDate;
			EndDates[scrText.Guid] = endDate;
		}

		public DateTime GetStartDate(ScrText scrText)
		{
			if (!StartDates.TryGetValue(scrText.Guid, out var startDate))
				return DateTime.MinValue;
			return startDate;
		}

		public DateTime GetEndDate(ScrText scrText)
		{
			if (!EndDates.TryGetValue(scrText.Guid, out var endDate))
				return DateTime.MinValue;
			return endDate;
		}
	}
}
