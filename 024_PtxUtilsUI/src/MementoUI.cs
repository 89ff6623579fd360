/*
 * Stores and fetches per-control state in Memento, keyed by the control's runtime type and Name.
 */
using System.Windows.Forms;

namespace PtxUtils.UI
{
	public static class MementoUI
	{
		public static T Get<T>(Control control) where T : class, new()
		{
			return Memento.Get<T>(control.GetType(), control.Name);
		}

		public static void Set<T>(Control control, T t) where T : class, new()
		{
			Memento.Set(control.GetType(), control.Name, t);
		}
	}
}
