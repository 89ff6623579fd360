using System.Windows.Forms;

namespace quavitra
{
}
