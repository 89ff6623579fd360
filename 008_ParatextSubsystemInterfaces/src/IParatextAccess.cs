using System.Collections.Generic;
using System.ComponentModel;
using Paratext.Data;
using PtxUtils;

namespace Paratext.SubsystemInterfaces
{
	/// <summary>What the main program offers the parts below it (set in the program's DependencyLookup)</summary>
	public interface IParatextAccess
	{
		/// <summary>Replaces the no-break space markers (~) of a project</summary>
		INoBreakSpaceReplacer NoBreakSpaceReplacer { get; }
	}

	/// <summary>Counts and replaces characters in the books of a project</summary>
	public interface INoBreakSpaceReplacer
	{
		void Replace(ScrText scrText, bool keepTildes);

		/// <summary>How often each of the characters occurs in the project</summary>
		Dictionary<char, int> GetCharsCount(ScrText scrText, IEnumerable<char> chars);

		/// <summary>Replaces the characters (with progress shown under the title); false when cancelled</summary>
		bool ReplaceChars(ScrText scrText, IEnumerable<char> chars, string progressTitle);
	}

	/// <summary>A window shown modally</summary>
	public interface IModalWindow : System.IDisposable
	{
		/// <summary>Shows the window owned by the control (when it is one); which action button closed it</summary>
		AlertResult ShowModalWindow(IComponent owningControl = null);
	}

	/// <summary>Whether updates of installed resources are available</summary>
	public interface IResourceStatus
	{
		bool ResourceUpdatesAvailable { get; }

		/// <summary>True when the main menu does not show that updates are available</summary>
		bool HideUpdateNotificationForMainMenu { get; }

		bool UpdateForResourceAvailable(ScrText scrText);
	}
}
