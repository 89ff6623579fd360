/*
 * Shows a form that is hidden, or brings an already visible form to the front instead.
 */
using System.Windows.Forms;

namespace Paratext.Checking
{
    public static class FormExtensions
    {
        public static void ShowOrBringToFront(this Form frm)
        {
            if (!frm.Visible)
            {
                frm.Show();
            }
            else
            {
                frm.BringToFront();
            }
        }
    }
}
