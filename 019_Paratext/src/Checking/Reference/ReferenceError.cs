/*
 * Holds one reference-check error: formatted message, message id, offset and offending text. The
 * constructors differ in how many parameters they format into the message, and the RTL marker from
 * GetRtlStr is always passed as the last format argument.
 */
using PtxUtils;
using Paratext.Data.Checking;

namespace Paratext.Checking.Reference
{
	public sealed class ReferenceError
	{
		public readonly string ErrorMessage;
		public readonly string ErrorText;
		public readonly Enum<MessageId> MessageID;
		public readonly int Offset;

		public ReferenceError(string message, Enum<MessageId> messageId, int offset, string errorText)
		{
			// This overload does no formatting and only prefixes the message with '#'.
			ErrorMessage = "#" + message;
			MessageID = messageId;
			Offset = offset;
			ErrorText = errorText;
		}

		public ReferenceError(string message, string messageParam,
			Enum<MessageId> messageId, bool isRtl, int offset, string errorText)
		{
			// With a null messageParam the message is kept unformatted. Otherwise {0} receives the
			// parameter and {1} the marker, so "{1}{0} missing" with "GEN" and isRtl true gives
			// "~~GEN missing".
			ErrorMessage = messageParam != null ? string.Format(message, messageParam, GetRtlStr(isRtl)) : message;
			MessageID = messageId;
			Offset = offset;
			ErrorText = errorText;
		}

		public ReferenceError(string message, string messageParam1, string messageParam2,
			Enum<MessageId> messageId, bool isRtl, int offset, string errorText)
		{
			// Here the marker is {2}, and {3} in the next overload.
			ErrorMessage = string.Format(message, messageParam1, messageParam2, GetRtlStr(isRtl));
			MessageID = messageId;
			Offset = offset;
			ErrorText = errorText;
		}
		public ReferenceError(string message, string messageParam1, string messageParam2, string messageParam3,
			Enum<MessageId> messageId, bool isRtl, int offset, string errorText)
		{
			ErrorMessage = string.Format(message, messageParam1, messageParam2, messageParam3, GetRtlStr(isRtl));
			MessageID = messageId;
			Offset = offset;
			ErrorText = errorText;
		}

		public override string ToString()
		{
			return ErrorMessage + ", ErrorText: " + ErrorText +
				", Offset: " + Offset;
		}

		private static string GetRtlStr(bool isRtl)
		{
			// The 2 '~' characters are used to mark the beginning of a RTL sequence of text.
			return isRtl ? "~~" : "";
		}
	}
}
