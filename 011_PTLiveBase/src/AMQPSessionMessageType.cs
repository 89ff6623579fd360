/*
 * Session message kinds, stored as byte values counting up from zero.
 */
namespace PTLiveBase
{
	public enum AMQPSessionMessageType : byte
	{
		Ping = 0,
		JoinSession,
		Sync,
		LeaveSession,
		LeaveSessionAndRemove,
		CloseSession,
		ReleaseLock
	}
}
