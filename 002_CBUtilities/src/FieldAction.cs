using System.Reflection;
namespace CBUtilities
{
	/// <summary>
	/// A FieldAction is a basic concrete helper class for making undoable actions,
	/// FieldAction simply saves the current value of a field on a class, and can
	/// swap between it and a given new value.
	/// </summary>
	public class FieldAction : UndoableAction
	{
		private object target;
		private string fieldName;
		private object oldValue;
		private object newValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="FieldAction"/> class.
		/// </summary>
		/// <param name="target">The target that owns the field to be manipulated.</param>
		/// <param name="fieldName">The name of the field/member on the target that should be manipulated.</param>
		/// <param name="newValue">The new value that the field should be set to when this action is Done.</param>
		public FieldAction( object target, string fieldName, object newValue )
		{
			this.target = target;
			this.fieldName = fieldName;
			this.newValue = newValue;
			// GetField with only a name finds public instance or static fields, not properties; a
			// wrong name gives null and the next line throws.
			FieldInfo field = target.GetType().GetField( fieldName );
			// The old value is read when the action is built, not when Do runs; changes made to
			// the field in between are lost on Undo.
			oldValue = field.GetValue( target );
		}

		/// <summary>
		/// Performs the "do" operation, setting the field to the value
		/// that it was constructed with.
		/// </summary>
		/// <remarks>In this case, it setting the field to a new value.</remarks>
		public void Do()
		{
			// The field is looked up again by name on each Do and Undo.
			target.GetType().GetField( fieldName ).SetValue( target, newValue );
		}

		/// <summary>
		/// Performs the "undo" operation, setting the field to the value
		/// that it was when the object was first constructed.
		/// </summary>
		/// <remarks>In this case, it setting the field to an old value.</remarks>
		public void Undo()
		{
			target.GetType().GetField( fieldName ).SetValue( target, oldValue );
		}
	}
}
