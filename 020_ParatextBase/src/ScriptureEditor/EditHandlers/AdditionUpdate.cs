using System;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// An enumeration of possible updates to an addition
	/// </summary>
	internal enum AdditionUpdateAction { Hide, Show, ReplaceContent, UpdateFromHtml, Delete }

	/// <summary>
	/// A class representing an update to an addition
	/// </summary>
	internal class AdditionUpdate
	{
		/// <summary>The action to take</summary>
		internal AdditionUpdateAction Action;
		/// <summary>The guid of the addition whose status to update</summary>
		internal Guid Guid;
		/// <summary>The new element Id, used by the Hide action</summary>
		internal string ElementId;
		/// <summary>The new content, used by the ReplaceContent action</summary>
		internal string NewContent;

		/// <summary>
		/// Constructor
		/// </summary>
		internal AdditionUpdate(AdditionUpdateAction action, Guid guid, string actionValue = null)
		{
			Action = action;
			Guid = guid;
			// Only one of NewContent and ElementId is set; Show stores neither, so any actionValue
			// passed with Show is dropped.
			if (action == AdditionUpdateAction.ReplaceContent)
				NewContent = actionValue;
			else if (action == AdditionUpdateAction.Hide)
				ElementId = actionValue;
		}
	}
}
