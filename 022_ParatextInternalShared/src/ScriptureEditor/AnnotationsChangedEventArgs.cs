using System;
using Paratext.Data;

namespace Paratext.InternalShared.ScriptureEditor
{
	/// <summary>
	/// Arguments for the Annotations changed event
	/// </summary>
	public class AnnotationsChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Project whose annotations changed, so handlers can tell whether the change concerns the
		/// text they display.
		/// </summary>
		public readonly ScrText ScrText;
		/// <summary>
		/// ctor
		/// </summary>
		public AnnotationsChangedEventArgs(ScrText scrText)
		{
			ScrText = scrText;
		}
	}
}
