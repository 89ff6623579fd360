/*
 * Undoable action that sets a named property on any object through reflection; Undo restores the
 * value that was read when the action was constructed.
 */
using System.Reflection;
using CBUtilities;

namespace ConcordanceTool.Data
{
	public class PropertyAction : UndoableAction
	{
		private object target;
		private string propName;
		private object oldValue;
		private object newValue;

		public PropertyAction(object target, string propName, object newValue)
		{
			this.target = target;
			this.propName = propName;
			this.newValue = newValue;

			// propName must name a public property of target; the old value is read here, not in
			// Do.
			PropertyInfo propInfo = target.GetType().GetProperty(propName);
			oldValue = propInfo.GetValue(target, null);
		}

		#region IUndoableAction Members

		public void Do()
		{
			PropertyInfo propInfo = target.GetType().GetProperty(propName);
			propInfo.SetValue(target, newValue, null);
		}

		public void Undo()
		{
			PropertyInfo propInfo = target.GetType().GetProperty(propName);
			propInfo.SetValue(target, oldValue, null);
		}

		#endregion
	}
}
