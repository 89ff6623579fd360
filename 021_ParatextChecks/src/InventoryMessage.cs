/*
 * Holds a format string, a message identifier and an optional second argument, and fills the
 * placeholders from a first argument supplied at format time.
 */
using System;

using Paratext.Data.Checking;

namespace Paratext.Checks
{
	public sealed class InventoryMessage
	{
		public readonly string Text;
		public readonly PtxUtils.Enum<MessageId> Id;
		public readonly string SecondArgument;

		public InventoryMessage(string text, PtxUtils.Enum<MessageId> id, string argument = null)
		{
			Text = text;
			Id = id;
			SecondArgument = argument;
		}

		public string FormatText(string firstArg)
		{
			// With no second argument only {0} is filled, so a {1} in Text would make
			// string.Format throw.
			return (SecondArgument != null) ?
				string.Format(Text, firstArg, SecondArgument) :
				string.Format(Text, firstArg);
		}
	}
}
