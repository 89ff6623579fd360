using System.Collections.Generic;
using System.Windows.Forms;

namespace Paratext.Base.LogosResources
{
	/// <summary>
	/// Common interface for Logos 4/5. Ideally Logos 4 will be far less relevant since it cannot work with our 
	/// current version of .NET, but it should continue to work using this approach.
	/// </summary>
	public interface ILogosAccess
	{
		/// <summary>
		/// Brings up a dialog to let the user select up to 10 resources to be displayed when this project's text is
		/// loaded.
		/// </summary>
		/// <remarks>
		///		This is available as a thing that can be called from the right-click menu, but it is somewhat legacy
		///		as the dialog that would normally get called is:
		///		<para> Paratext.Views.LogosResourceSelector </para>
		///		which gets opened in response to:
		///		<para> Paratext.Views.ScriptureEditorWindow.buttonSelectResources_Click() </para>														
		///	</remarks>
		void SelectResources();

		/// <summary>
		/// Returns an integer indicating the major version number of Logos currently running, starting at 4
		/// </summary>
		/// <returns>
		///		Returns the current simplified version number. <br />
		///		<para> -1 = unknown</para>
		///		<para> +4 = Logos </para>
		///		<para> +5 = Verbum </para>
		///	</returns>
		int GetLogosVersion();

		/// <summary>
		/// Launches whatever is in this class, with a launcher of our own
		/// </summary>
		bool LaunchLogos();

		/// <summary>
		/// Reports whether a Logos process is currently running.
		/// </summary>
		bool IsLogosRunning();

		/// <summary>
		/// Only valid on Logos 5
		/// </summary>
		bool IsCorrectVersion();

		/// <summary>
		/// Gets the source texts associated with the given text name.
		/// </summary>
		List<string> GetResourcesSourceTexts(string tText);

		/// <summary>
		/// Replaces the source texts associated with the given text name.
		/// </summary>
		void SetResourcesSourceTexts(string tText, List<string> tList);

		/// <summary>
		/// Send a reference (which logos isn't going to actually display)
		/// </summary>
		void SendReference(SIL.Scripture.VerseRef tRef);

		/// <summary>
		/// Sends a short string to the window to unsure proper focus
		/// and waits more than the minimum time to avoid Logos chaos.
		/// </summary>
		void SendHeadWord(string tResourceIDSet, string tWord, string tText);

		/// <summary>
		/// Check to see whether data was saved in V2.
		/// </summary>
		void CheckDataVersion3();

		/// <summary>
		/// Saves resources data and source texts in V3 format.
		/// </summary>
		void SaveDataVersion3();
	}
}
