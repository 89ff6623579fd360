/*
 * Fixed status texts; success is null, so a null result means no error, and the last three texts
 * carry no error code.
 */
namespace PTLiveBase
{
	public static class ErrorMessages
	{
		public const string success = null;
		public const string serverOffline = "Error 503 offline";
		/// <summary>
		/// Unlike the others, this text ends with a trailing space.
		/// </summary>
		public const string serverError = "Error 501 ";
		public const string clientNotFound = "Error 403 client not found";
		public const string clientOldPacket = "Error 410 old packet";
		public const string notLockedByYou = "Error 409 not locked by you";
		public const string revisionClosed = "Revision closed";
		public const string otherChangesReceived = "Other changes received for revision";
		public const string lockedByOtherUser = "Revision locked by other user";
	}
}
