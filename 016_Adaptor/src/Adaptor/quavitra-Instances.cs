/*
 * Declares ToolTipReadyHandler, a delegate that takes no arguments and returns void.
 */
using System.Windows.Forms;

namespace Adaptor
{
    public delegate void ToolTipReadyHandler();
}
