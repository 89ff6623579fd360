using System.Windows.Forms;
using Gecko;
using Gecko.DOM;

namespace quavitra
{
}
