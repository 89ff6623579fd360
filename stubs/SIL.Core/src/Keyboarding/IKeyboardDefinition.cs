// Stand-in for SIL.Keyboarding.IKeyboardDefinition of the SIL core library: the keyboard a
// writing system or project is typed with, known by its Id.
namespace SIL.Keyboarding
{
	public interface IKeyboardDefinition
	{
		/// <summary>Identifies the keyboard; two definitions with the same Id are the same keyboard.</summary>
		string Id { get; }
	}
}
