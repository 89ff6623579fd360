using Paratext.Base.ParatextWindows;
using PtxUtils;


namespace HelpEditor
{
	/// <summary>
	/// Memento is a serializer for saving and restoring user interface states
	/// This class manages state for a help topic editor window
	/// </summary>
	public class HelpTopicEditorFormMemento : ParatextWindowMemento
	{
		/// <summary>
		/// Public fields are the persisted window state. Id and language identify the topic to
		/// reopen.
		/// </summary>
		public string currentItemId;
		public string currentItemLanguage;
		public bool isNewItem;
		public TwoPaneViewType openPane;
		public override string WindowType => typeof(HelpTopicEditorForm).AssemblyQualifiedName;

		public override string LocalizedName
		{
			get
			{
				// Falls back to a fixed name for new items, which have no stored id yet.
				return isNewItem
					? @"Help Topic Editor for new item"
					: @"Help Topic Editor for id " + currentItemId + " and " + currentItemLanguage;
			}
		}

		public HelpTopicEditorFormMemento()
		{
		}

		/// <summary>
		/// Defaults to an even split if no proportion was saved.
		/// </summary>
		public double SplitterProportion = .5d;
	}

}
