namespace Paratext.SubsystemInterfaces
{
	/// <summary>The views of project progress (assignments and progress window, charts)</summary>
	public enum ProgressViewType
	{
		/// <summary>The view last shown for the project</summary>
		LastViewed,
		Overview,
		Tasks,
		AllTasks,
		MyTasks,
		Inventory,
		StagesChart,
		TasksChart,
		BarChartByBook,
		BarChartByBookAndStage,
		LineChartForecastComplete,
		// Names other callers use
		All = AllTasks,
		My = MyTasks
	}
}
