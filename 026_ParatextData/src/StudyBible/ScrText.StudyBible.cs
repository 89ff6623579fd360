using Paratext.Data.StudyBible;

namespace Paratext.Data
{
	public partial class ScrText
	{
		private StudyBibleOperations studyBibleOperations;

		/// <summary>The study Bible additions of this project (a study Bible additions project).</summary>
		public StudyBibleOperations StudyBibleOperations
		{
			get { return studyBibleOperations ?? (studyBibleOperations = new StudyBibleOperations(this)); }
		}
	}
}
