using System.Threading;
using System.Windows.Forms;
using Gecko;
using PtxUtils.UI;
using Timer = System.Windows.Forms.Timer;
using Gecko.DOM;
using Gecko.Events;

namespace Gecko
{
}
