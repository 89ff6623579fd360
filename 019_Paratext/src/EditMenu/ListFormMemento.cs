using NetLoc;
using Paratext.Base.ParatextWindows;

namespace Paratext.EditMenu
{
	/// <summary>
	/// Remembers a list window in a saved layout (the list itself is not kept: it is filled again by the next
	/// search or check).
	/// </summary>
	public class ListFormMemento : ParatextWindowMemento
	{
		public override string WindowType => typeof(ListForm).AssemblyQualifiedName;

		public override string LocalizedName => Localizer.Str("ListFormMemento_1", "List");
	}
}
