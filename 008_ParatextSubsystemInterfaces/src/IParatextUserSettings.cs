namespace Paratext.SubsystemInterfaces
{
	/// <summary>The user settings of the main program that other parts read (the program hands its Settings over)</summary>
	public interface IParatextUserSettings
	{
		bool TextForm_AutoSaveChanges { get; }

		string CompareChangeStyle { get; }
	}
}
