/*
 * Holds one error found while checking references: a message, its message id, an offset and the
 * offending text. The constructors differ in how they build the message. The first prefixes '#' to
 * the text as given. The others fill format placeholders with one to three parameters, followed by
 * an RTL marker string as the last argument.
 */
using PtxUtils;
using Paratext.Data.Checking;

namespace Paratext.Checks.References
{
    public sealed class ReferenceError
    {
        public readonly string ErrorMessage;
        public readonly Enum<MessageId> MessageID;
        public readonly int Offset;
        public readonly string ErrorText;

        public ReferenceError(string message, Enum<MessageId> messageId, int offset = 0, string errorText = null)
        {
            // Only this constructor adds the '#' prefix; the formatting constructors leave the
            // message unprefixed.
            ErrorMessage = '#' + message;
            MessageID = messageId;
            Offset = offset;
            ErrorText = errorText;
        }

        public ReferenceError(string message, string messageParam, Enum<MessageId> messageId, bool isRtl, int offset, string errorText = null)
        {
            // A null parameter keeps the message unformatted. Otherwise {0} is the parameter and
            // {1} the RTL marker.
            ErrorMessage = messageParam != null ? string.Format(message, messageParam, GetRtlStr(isRtl)) : message;
            MessageID = messageId;
            Offset = offset;
            ErrorText = errorText;
        }
        public ReferenceError(string message, string messageParam1, string messageParam2, Enum<MessageId> messageId, bool isRtl, int offset, string errorText = null)
        {
            // {0} and {1} are the parameters, and {2} is the RTL marker.
            ErrorMessage = string.Format(message, messageParam1, messageParam2, GetRtlStr(isRtl));
            MessageID = messageId;
            Offset = offset;
            ErrorText = errorText;
        }

        public ReferenceError(string message, string messageParam1, string messageParam2, string messageParam3, Enum<MessageId> messageId, bool isRtl, int offset, string errorText = null)
        {
            // {0} to {2} are the parameters and {3} is the RTL marker.
            ErrorMessage = string.Format(message, new object[] { messageParam1, messageParam2, messageParam3, GetRtlStr(isRtl) });
            MessageID = messageId;
            Offset = offset;
            ErrorText = errorText;
        }

        public override string ToString()
        {
            return ErrorMessage + ", ErrorText: " + ErrorText + ", Offset: " + Offset;
        }

        private static string GetRtlStr(bool isRtl)
        {
            // Left-to-right text yields an empty string, so the marker's placeholder disappears
            // from the message.
            return isRtl ? "~~" : "";
        }
    }
}
