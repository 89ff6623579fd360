using Paratext.Data;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>Whether send/receive brought changes of projects not yet seen</summary>
	public interface ISendReceiveStatus
	{
		bool ProjectUpdatesAvailable { get; }

		bool UpdateForProjectAvailable(HexId projectId);
	}
}
