namespace Paratext.Base
{

    /// <summary>
    /// Implemented by widgets that must finish their Archive while we do delayed Send/Receive operations.
    /// </summary>
    public interface INotifySendReceive
    {
        /// <summary>
        /// Delayed send/receive is about to proceed. Do what is necessary and return true if successful.
        /// Otherwise cancel the send/receive.
        /// </summary>
        bool PrepareForSendReceive();
    }

}
