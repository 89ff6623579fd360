namespace Paratext.Data.StudyBible
{
	public partial class UsfmModify
	{
		/// <summary>A copy of the addition and its attachment; with newGuid the copy is a new addition with an id of its own.</summary>
		public UsfmModify DeepClone(bool newGuid)
		{
			UsfmModify clone = DeepClone();
			if (newGuid)
				clone.Guid = System.Guid.NewGuid();
			return clone;
		}
	}
}
