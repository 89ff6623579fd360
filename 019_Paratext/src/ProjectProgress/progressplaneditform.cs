/*
 * Lists a project with its back translations, and defines two small value types for the form's
 * lists. ComboBoxValue compares by both its parts. ListItemInfo links a list row to a stage and,
 * optionally, one of its tasks, and decides whether that row shows up or down arrows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.SubsystemInterfaces;

namespace Paratext.ProjectProgress
{
	public partial class ProgressPlanEditorForm : Form, IModalWindow
	{
		/// <summary>
		/// True when s's translation info names the form's scrText as the project it
		/// back-translates.
		/// </summary>
		private bool isBt(ScrText s) => s.Settings.TranslationInfo.IsBackTranslationFor(scrText);

        /// <summary>
        /// Yields scrText first, then each back-translation project that passes isBt, and queries
        /// again on every enumeration.
        /// </summary>
        private IEnumerable<ScrText> detail
        {
            get
            {
                yield return scrText;
                foreach (ScrText s in ScrTextCollection.ScrTexts(IncludeProjects.BackTranslations).Where(isBt))
                    yield return s;
            }
        }
    }

    #region Local classes

    /// <summary>
    /// ComboBox value made of a selector and optional details; both parts take part in equality.
    /// </summary>
    internal sealed class ComboBoxValue
    {
        public ComboBoxValue(string selector, string details = null)
        {
            Selector = selector;
            Details = details;
        }

        public string Selector { get; }
        public string Details { get; }

        public override bool Equals(object obj)
        {
            return obj is ComboBoxValue cbv && cbv.Selector == Selector && cbv.Details == Details;
        }

        public override int GetHashCode()
        {
            // Equal values have equal Selector and Details, so their concatenations and hashes
            // match.
            return (Selector + Details).GetHashCode();
        }
    }

    /// <summary>
    /// This class combines a Stage, a Task index, and an index to the items list.
    /// </summary>
    internal sealed class ListItemInfo
    {
        private readonly int itemIndex;

        public ListItemInfo(Stage stage, int itemIndex, int stageIndex, int taskIndex)
        {
            Stage = stage;
            this.itemIndex = itemIndex;
            StageIndex = stageIndex;
            TaskIndex = taskIndex;
        }

        public int StageIndex { get; }
        public int TaskIndex { get; }
        public Stage Stage { get; }
        /// <summary>
        /// A TaskIndex outside the task list, such as -1 for a stage row, gives null.
        /// </summary>
        public Task Task => TaskIndex >= Stage.Tasks.Count || TaskIndex < 0 ? null : Stage.Tasks[TaskIndex];

        public string Name => TaskIndex < 0 ? Stage.BestName : Stage.Tasks[TaskIndex].BestName;

        public bool ShowDownArrow(int nbrStages, int nbrItems)
        {
            // A stage row (TaskIndex -1) checks its stage position; a task row checks its item
            // position, so with 5 items, itemIndex 3 shows the arrow and 4 does not.
            return TaskIndex == -1 ? StageIndex < nbrStages - 1 : itemIndex + 1 < nbrItems;
        }

        public bool ShowUpArrow()
        {
            // A task row needs itemIndex of at least 2, so itemIndex 1 shows no up arrow.
            return TaskIndex == -1 ? StageIndex > 0 : itemIndex > 1;
        }
    }

    #endregion
}
