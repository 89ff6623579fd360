namespace Paratext.Data
{
	/// <summary>The settings of the data layer, kept by the program (see DataSettings)</summary>
	public interface IParatextDataSettings
	{
	}
}
