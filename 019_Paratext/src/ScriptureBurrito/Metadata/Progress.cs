using System;

namespace Paratext.ScriptureBurrito.Metadata
{
    /// <summary>
    /// Both dates are non-nullable, so a value never set reads as DateTimeOffset.MinValue rather
    /// than null.
    /// </summary>
    public sealed class Progress
    {
        /// <summary>Date at which the translation project started</summary>
        public DateTimeOffset DateStarted { get; set; }
        
        /// <summary>Date at which the translation project is considered complete</summary>
        public DateTimeOffset DateCompleted { get; set; }
    }
}
