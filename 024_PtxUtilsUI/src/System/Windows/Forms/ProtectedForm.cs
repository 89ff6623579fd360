/*
 * Ignores location and size changes once the form is disposed, so the base handlers and event
 * subscribers never run on a disposed form.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace System.Windows.Forms
{
	public class ProtectedForm: System.Windows.Forms.Form
	{
        protected override void OnLocationChanged(EventArgs e)
        {
            if (IsDisposed)
                return;
            base.OnLocationChanged(e); 
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            if (IsDisposed)
                return;
            base.OnSizeChanged(e);
        }
	}
}
