namespace Paratext
{
	/// <summary>
	/// Where things are found in the dialogs of the program, for the callers that open a dialog at them.
	/// </summary>
	public static class DialogCorrespondence
	{
		/// <summary>Indexes of the tabs of the project properties dialog (ProjectPropertiesForm), as given to
		/// ShowProjectProperties</summary>
		public static class TabOrder
		{
			/// <summary>The tab the progress views' project properties link opens (the index TasksChartControl gives it): associations</summary>
			public const int checkVints = 1;
		}
	}
}
