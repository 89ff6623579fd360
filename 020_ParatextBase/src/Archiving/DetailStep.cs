namespace Paratext.Base.Archiving
{
	/// <summary>
	/// A step that produces detailed results
	/// </summary>
	public interface DetailStep
	{
		/// <summary>
		/// Get the results of this step
		/// </summary>
		DetailStepResult GetResults();
	}
}
