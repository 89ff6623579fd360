using System;
using System.Windows.Forms;

namespace NetLoc
{
	/// <summary>
	/// Something that puts localized text into an object; the localizer calls it again when the language changes.
	/// </summary>
	public interface LocUpdater
	{
		/// <summary>The key this updater shows, or null.</summary>
		LocKey LocKey { get; }

		/// <summary>Applies the localizer's text; false once the target is gone (the updater is then dropped).</summary>
		bool Update(Localizer localizer);
	}

	/// <summary>An updater that runs an action (e.g. filling static strings) each time the language changes.</summary>
	public sealed class SimpleLocUpdater : LocUpdater
	{
		private readonly Action<Localizer> update;

		public SimpleLocUpdater(Action<Localizer> update)
		{
			this.update = update;
		}

		public LocKey LocKey => null;

		public bool Update(Localizer localizer)
		{
			update(localizer);
			return true;
		}
	}

	/// <summary>Action that localizes an object of type T.</summary>
	public delegate void LocUpdateActionDelegate<in T>(T obj, Localizer localizer);

	/// <summary>Raised after a control has been localized.</summary>
	public class ControlLocalizedEventArgs : EventArgs
	{
		public Control Control { get; set; }

		public string Name { get; set; }
	}

	/// <summary>
	/// Marks a string property to localize with its control, or a static member returning the LocKeys a
	/// type uses outside its controls.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field)]
	public sealed class LocalizeAttribute : Attribute
	{
	}
}
