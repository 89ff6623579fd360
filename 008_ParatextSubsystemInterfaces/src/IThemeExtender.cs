using System.ComponentModel;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>Gives a control or tool strip item a colour or image of the current theme by name (the main program
	/// registers its theme extender under this interface).</summary>
	public interface IThemeExtender : ISupportInitialize
	{
		void SetThemeForeColor(object component, string colorName);
		void SetThemeBackColor(object component, string colorName);
		void SetThemeImage(object component, string imageName);
	}
}
