using Paratext.Data.DBLServices;

namespace Paratext.Base.Archiving
{
	/// <summary>
	/// Records that an upload happened
	/// </summary>
	public interface UploadRecorder
	{
		/// <summary>
		/// Called with the metadata of the upload being recorded.
		/// </summary>
		void RecordUpload(DBLMetadata md);
	}
}
