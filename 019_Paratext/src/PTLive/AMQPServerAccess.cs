using Amqp.Types;

namespace Paratext.PTLive
{
	/// <summary>The AMQP server's address capabilities: a queue read by one receiver, or a topic every receiver gets.</summary>
	public static class AMQPServerAccess
	{
		public static readonly Symbol[] anycastQueue = { new Symbol("queue") };
		public static readonly Symbol[] multicastTopic = { new Symbol("topic") };
	}
}
