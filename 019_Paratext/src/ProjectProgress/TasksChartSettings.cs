using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using Paratext.Data.Filters;
using PtxUtils.UndoRedo;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Class that may be serialized to save the settings since the last save.
	/// Allows cloning, so a form can work on a copy until saving happens.
	/// </summary>
	[SuppressMessage("SonarCube", "S2346: The field name reflects XmlSerializer convention, otherwise should be removed.", 
		Justification = "Name used by XmlSerializer.")]
	public class TasksChartSettings : ICloneable, IDeepEquatable<TasksChartSettings>
	{
		public TaskDisplayOption DisplayOption;
		public List<string> ExcludedTasks = new List<string>();
		/// <summary>
		/// Not written by XmlSerializer, so passages are not kept across a save and load.
		/// </summary>
		[XmlIgnore]
		public SelectedPassages SelectedPassages = new SelectedPassages(SIL.Scripture.BookSet.Empty); //Blank

		/// <summary>
		/// Copies the excluded task list into a new list, so a form can edit the clone without
		/// changing these settings.
		/// </summary>
		public object Clone()
		{
			TasksChartSettings clone = new TasksChartSettings();
			clone.ExcludedTasks.AddRange(ExcludedTasks);
			clone.DisplayOption = DisplayOption;
			clone.SelectedPassages = (SelectedPassages)SelectedPassages.Clone();
			return clone;
		}

		/********************************************************************/
		/// <summary>
		/// Compares a TasksChartSettings for equality
		/// </summary>
		/********************************************************************/
		public bool DeepEquals(TasksChartSettings otherSettings)
		{
			// SequenceEqual depends on order, so the same excluded tasks in a different order
			// count as unequal. A null argument throws.
			return DisplayOption == otherSettings.DisplayOption &&
				   SelectedPassages.Equals(otherSettings.SelectedPassages) &&
				   ExcludedTasks.SequenceEqual(otherSettings.ExcludedTasks);
		}

		/********************************************************************/
		/// <summary>
		/// Copies another object's properties into this (for undo/redo)
		/// </summary>
		/********************************************************************/
		public void CopyFrom(TasksChartSettings otherSettings)
		{
			DisplayOption = otherSettings.DisplayOption;
			SelectedPassages = otherSettings.SelectedPassages;
			ExcludedTasks = otherSettings.ExcludedTasks;
		}
	}
}
