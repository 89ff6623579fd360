using System;

namespace PtxUtils
{
	/// <summary>
	/// Gives a form's window an X11 WM_CLASS (resource name and class), so the desktop can group and
	/// recognize the program's windows.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class WMClassAttribute : Attribute
	{
		public WMClassAttribute()
			: this(null, null)
		{
		}

		public WMClassAttribute(string resName, string resClass)
		{
			ResName = resName;
			ResClass = resClass;
		}

		/// <summary>Resource name; null for the program's name.</summary>
		public string ResName { get; }

		/// <summary>Resource class; null for the form's type name.</summary>
		public string ResClass { get; }

		/// <summary>Whether the class applies to this form (subclasses may exclude some).</summary>
		public virtual bool ShouldApply(object form)
		{
			return true;
		}
	}
}
