using Gecko;
using Gecko.DOM;

namespace quavitra
{
    /// <summary>
    /// Picks which Gecko key event to dispatch. KeyDown and KeyUp are built from KeyEventArgs and
    /// KeyPress from KeyPressEventArgs, so the mode must match the args at hand.
    /// </summary>
    public enum GeckoKeyConverterMode
    {
        /// <summary>
        /// Dispatch <see cref="Gecko.GeckoElement.KeyDown" /> 
        /// event based on <see cref="System.Windows.Forms.KeyEventArgs" />.
        /// </summary>
        KeyDown,

        /// <summary>
        /// Dispatch <see cref="Gecko.GeckoElement.KeyUp" /> 
        /// event based on <see cref="System.Windows.Forms.KeyEventArgs" />.
        /// </summary>
        KeyUp,

        /// <summary>
        /// Dispatch <see cref="Gecko.GeckoElement.KeyPress" /> 
        /// event based on <see cref="System.Windows.Forms.KeyPressEventArgs" />.
        /// </summary>
        KeyPress,
    }
}
