namespace Paratext.SubsystemInterfaces
{
	/// <summary>The views of project progress (assignments and progress window, charts)</summary>
	public enum ProgressViewType
	{
		/// <summary>The view last shown for the project</summary>
		LastViewed,
		Overview,
		Tasks,
		Inventory,
		StagesChart,
		TasksChart,
		BarChartByBook,
		BarChartByBookAndStage,
		LineChartForecastComplete,
		// Names other callers use: the tasks control names the overview its all tasks view and the tasks view its my tasks
		AllTasks = Overview,
		MyTasks = Tasks,
		All = Overview,
		My = Tasks
	}
}
