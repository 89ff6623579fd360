using System.Threading;
using System.Windows.Forms;
using Gecko;
using Gecko.DOM;
using Timer = System.Windows.Forms.Timer;

namespace quavitra
{
}
