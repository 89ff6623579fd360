using Paratext.Data.ProjectProgress;
using PtxUtils.UndoRedo;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// This class is used to watch for changes to the stages of a project progress
    /// and register these changes as Undo/Redo changes.
    /// Note that operations performed on the individual objects in the Stage list
    /// (e.g. ((Stage)stages[index]).IncludeScripture = include;)
    /// are not recognized, and thus cannot be undone this way.
    /// </summary>
    public class StagesChangeWatcher : ItemChangeWatcher<Stage>
    {
        #region StageChange nested class
        /// <summary>
        /// This class encapsulates information about an undoable change to a Stage.
        /// </summary>
        private sealed class StageChange : UndoRedoChange
        {
            #region Member variables
            /// <summary>
            /// The progress whose stage list is edited in place on undo and redo.
            /// </summary>
            private readonly ProgressInfo stageOwner;
            private readonly Stage originalState;
            private readonly Stage newState;
            #endregion

            #region Constructor
            /// <summary>
            /// Initializes a new <see cref="StageChange"/>.
            /// </summary>
            /// <param name="stageOwner">The list of stages that have changed.</param>
            /// <param name="originalState">Original state of changed stage.</param>
            /// <param name="newState">The new state of the changed stage.</param>
            /// <param name="description">The description of the change.</param>
            public StageChange(ProgressInfo stageOwner, Stage originalState, Stage newState, string description)
            {
                this.stageOwner = stageOwner;
                this.originalState = originalState;
                this.newState = newState;
                Description = description;
            }
            #endregion

            #region Properties from UndoRedoChange
            public void Undo()
            {
                ReplaceStage(true);
            }

            public void Redo()
            {
                ReplaceStage(false);
            }

            /// <summary>
            /// The description to display in the UI of this change (before Undo or Redo)
            /// </summary>
            public string Description { get; }
            #endregion

            #region Private methods
            /// <summary>
            /// The stage is found by originalState.Id in both directions, so the original and new
            /// states must share the same Id. Removing and reinserting at the same index keeps the
            /// stage order.
            /// </summary>
            private void ReplaceStage(bool isBackToOriginal)
            {
                // The most reliable way to make this work without using reflection
                // (which still wouldn't allow me to use a with statement) would be
                // to first use GetStageIndex() to find the index of the desired stage.
                int index = stageOwner.GetStageIndex(originalState.Id);
                stageOwner.RemoveStage(index);
                stageOwner.InsertStage(isBackToOriginal ? originalState : newState, index);
            }
            #endregion
        }
        #endregion

        #region Member variables
        private readonly ProgressInfo progress;
        private readonly string description;
        #endregion

        #region Constructor
        /// <summary>
        /// Watches progress.Stages. Every change recorded by this watcher gets the same
        /// description.
        /// </summary>
        public StagesChangeWatcher(UndoRedoStack stack, string description, ProgressInfo progress)
            : base(stack, description, progress.Stages)
        {
            this.progress = progress;
            this.description = description;
        }
        #endregion

        #region Overridden protected methods
        protected override UndoRedoChange CreateChange(Stage originalState, Stage newState)
        {
            return new StageChange(progress, originalState, newState, description);
        }
        #endregion
    }
}
