using System;
using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.Base.Plugins
{
	/// <summary>The keyboards of projects, as the plug-in system switches them</summary>
	public interface IKeyboardHelper
	{
		event Action<ScrText, bool> KeyboardAssociationChanged;
		SIL.Keyboarding.IKeyboardDefinition GetKeyboard(ScrText scrText, bool useNotesKeyboard);
		void ActivateKeyboard(SIL.Keyboarding.IKeyboardDefinition keyboard);
	}

	/// <summary>Gives the installed plug-ins</summary>
	public interface IPluginInfoProvider
	{
		IReadOnlyList<IPluginInfo> InstalledPlugins { get; }
	}
}
