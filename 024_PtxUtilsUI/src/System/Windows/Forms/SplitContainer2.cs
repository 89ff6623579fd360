using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using WindowsForms_SplitContainer = System.Windows.Forms.SplitContainer;

// Version of SplitContainer which works correctly when the X or Y panel size
// properties are set before the initial size of the parent control is set.
// (See http://social.msdn.microsoft.com/forums/en-us/winforms/thread/30bf3f16-8b28-414a-a72c-6f75e6d30205)
namespace System.Windows.Forms
{
    public class SplitContainer2 : WindowsForms_SplitContainer, ISupportInitialize
    {
        public SplitContainer2() : base() {}

        /// <summary>
        /// Calls made through ISupportInitialize reach these empty methods, so begin and end of
        /// initialization do nothing for this control.
        /// </summary>
        void ISupportInitialize.BeginInit() {}
        void ISupportInitialize.EndInit() {}
    }
}
