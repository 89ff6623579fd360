/*
 * Carries a topic and a list of entries together as event data for standard event handlers.
 */
using System;
using System.Collections.Generic;

namespace ConcordanceTool
{
	public class EntriesAddedEventArgs : EventArgs
	{
		public Data.ConcTopic Topic;
		public List<Data.ConcEntry> Entries;

		public EntriesAddedEventArgs(Data.ConcTopic topic, List<Data.ConcEntry> entries)
		{
			this.Topic = topic;
			// Keeps the caller's list reference, so later changes to that list appear here.
			this.Entries = entries;
		}
	}
}
