using System.ComponentModel;

namespace Paratext.PluginInterfaces
{
	public delegate void ShuttingDownHandler(CancelEventArgs e);

	public delegate void VerseRefChangedHandler(IVerseRef newReference, SyncReferenceGroup group);

	public delegate void UiLocaleChangedHandler(string newUiLocale);

	/// <summary>What the program offers its plug-ins</summary>
	public interface IPluginHost
	{
		IUserSettings UserSettings { get; }
		IReferenceListWindow ReferenceList { get; }
		IBiblicalTermsWindow BiblicalTermsWindow { get; }

		/// <summary>The program is about to shut down; a plug-in may cancel it</summary>
		event ShuttingDownHandler ShuttingDown;

		/// <summary>A window of a scrolling group moved to another reference</summary>
		event VerseRefChangedHandler VerseRefChanged;

		/// <summary>What is selected in the active window changed</summary>
		event System.Action ActiveWindowSelectionChanged;
	}

	/// <summary>The host as window plug-ins see it</summary>
	public interface IWindowPluginHost : IPluginHost
	{
	}

	/// <summary>The user's settings a plug-in may read</summary>
	public interface IUserSettings
	{
		event UiLocaleChangedHandler UiLocaleChanged;
		string UiLocale { get; }
		bool IsDragAndDropEnabled { get; }
		bool IsInternetAccessEnabled { get; }
		bool IsFirefoxHardwareAccelerationEnabled { get; }
		bool IsSynchronizedScriptureReferencesEnabled { get; }
		bool ShowFullMenus { get; }
		bool AutoSave { get; }
	}

	public enum SyncReferenceGroup
	{
		None,
		A,
		B,
		C,
		D,
		E
	}
}
