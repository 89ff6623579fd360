namespace Paratext.SubsystemInterfaces
{
	/// <summary>The user settings of the main program that other parts read (the program hands its Settings over)</summary>
	public interface IParatextUserSettings
	{
		bool TextForm_AutoSaveChanges { get; }

		/// <summary>How text differences are shown (a DiffChangeStyle name); the note editor and difference views save the chosen style here</summary>
		string CompareChangeStyle { get; set; }
	}
}
