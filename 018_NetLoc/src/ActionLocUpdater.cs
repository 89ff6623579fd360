using System.Windows.Forms;

namespace NetLoc
{
	/// <summary>
	/// More efficient version of ObjLocUpdater
	/// </summary>
	/// <remarks>
	/// This version uses a delegate so has to use reflection, but doesn't have to
	/// track properties and hence named G_xxx_Control fields.
	/// </remarks>
	public sealed class ActionLocUpdater<T> : LocUpdater
	{
		/// <summary>
		/// Held weakly so the updater does not keep a closed form or removed item alive; Update
		/// returns false once it is collected.
		/// </summary>
		readonly System.WeakReference objRef;
		readonly LocUpdateActionDelegate<T> action;
		readonly LocKey locKey;

		public ActionLocUpdater(T obj, LocUpdateActionDelegate<T> action, LocKey locKey = null)
		{
			this.action = action;
			this.locKey = locKey;
			objRef = new System.WeakReference(obj);
		}

		/// <summary>
		/// Gets associated LocKey (or null) assigned at class creation.
		/// </summary>
		/// <remarks>
		/// If the Localizer comes across an updater with a LocKey that equals
		/// its RequestedLocalizationKey already set a status of LocTranslated rather than
		/// WaitingTranslation, so it doesn't then have to call the updater procedurally
		/// when calling UpdateLocalization().  So at least one call of the updater
		/// procedure can be saved.
		/// </remarks>
		public LocKey LocKey { get { return locKey; } }

		/// <summary>
		/// Do whatever update it takes to do a localization
		/// </summary>
		/// <returns>A bool indicating whether anything was done!</returns>
		public bool Update(Localizer localizer)
		{
			var target = this.objRef.Target;
			if (target == null)
				return false;

			// A disposed Control or ToolStripItem can still be reachable, so it is checked here
			// before the action touches it.
			var control = target as Control;
			if (control != null)
			{
				if (control.IsDisposed)
					return false;
			}

			var item = target as ToolStripItem;
			if (item != null)
			{
				if (item.IsDisposed)
					return false;
			}

			// The cast succeeds because objRef was only ever set from a T in the constructor.
			this.action((T)target, localizer);
			return true;
		}
	}
}
