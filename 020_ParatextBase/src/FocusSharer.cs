using System;
using System.Diagnostics;
using SIL.Scripture;
using System.Windows.Forms;
using Microsoft.Win32;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace Paratext.Base
{
	/// <summary>
	/// Inter-process focus sharing
	/// This is currently Windows-only, it uses the same technique as Logos.
	/// </summary>
	public class FocusSharer : IMessageFilter
	{
		private const int ScriptureReferenceFocus = 1;
		private const int HWND_BROADCAST = 0xffff;
		private const string SFFOCUSMESSAGE = "SantaFeFocus";
		private readonly uint focusMessage;

		/// <summary>
		/// This is the singleton instance of the FocusSharer.  The constructor is private
		/// to ensure that only one instance is ever created.
		/// </summary>
		public static readonly FocusSharer Instance = new FocusSharer();

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="RegisterWindowMessage", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
		private static extern uint RegisterWindowMessage(string lpString);

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="PostMessageA", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
		private static extern uint PostMessage(int hWnd, uint Msg, int wParam, int lParam);

		private FocusSharer()
		{
			Application.AddMessageFilter(this);
			// user32 exists on Windows only (elsewhere the message stays 0 and nothing is shared)
			if (Platform.IsWindows)
				focusMessage=RegisterWindowMessage(SFFOCUSMESSAGE);
		}

		/// <summary>
		/// Raised when we receive a new reference from another process.
		/// Always called on the main thread.
		/// </summary>
		public event EventHandler ReferenceReceived;

		private string reference="";
		/// <summary>
		/// The current reference received.
		/// This may not be valid, the caller should do what they can to use it.
		/// </summary>
		public VerseRef Reference
		{
			get
			{
				var result = new VerseRef();
				result.Versification = ScrVers.English;
				try
				{
					result.Parse(reference);
					return result;
				}
				catch (VerseRefException)
				{
					// An unparseable shared string yields a default VerseRef rather than an
					// exception.
					return new VerseRef();
				}
			}
			set
			{
				if (value.BookNum < 1 || value.ChapterNum < 1 || value.VerseNum < 0)
					return;
				// The shared reference is always in English versification; if the verse has no
				// valid English mapping, nothing is stored or sent.
				var parent = new VerseRef(value.BookNum, value.ChapterNum, value.VerseNum, value.Versification);
				parent.ChangeVersification(ScrVers.English);
				if (!parent.Valid)
					return;
				reference = parent.ToString(); // normalize spelling
				SendContext(reference);
			}
		}

		private PtxUtils.Enum<ScrollGroup> scrollGroup = ScrollGroup.A;
		public PtxUtils.Enum<ScrollGroup> ScrollingGroup
		{
			get { return scrollGroup; }
			set { scrollGroup = value; }
		}

		private int getLinkSet()
		{
			if (scrollGroup == ScrollGroup.A)
				return 0;
			else if (scrollGroup == ScrollGroup.B)
				return 1;
			else if (scrollGroup == ScrollGroup.C)
				return 2;
			else if (scrollGroup == ScrollGroup.D)
				return 3;
			else if (scrollGroup == ScrollGroup.E)
				return 4;
			else
				return -1;
		}

		/// <summary>
		/// Reads the 1-based registry value; anything outside 1 to 5 maps to ScrollGroup.None.
		/// </summary>
		private PtxUtils.Enum<ScrollGroup> getScrollGroupFromIndex(int index)
		{
			if (index == 1)
				return ScrollGroup.A;
			else if (index == 2)
				return ScrollGroup.B;
			else if (index == 3)
				return ScrollGroup.C;
			else if (index == 4)
				return ScrollGroup.D;
			else if (index == 5)
				return ScrollGroup.E;
			else
				return ScrollGroup.None;

		}
		private bool sendToLogos;
		/// <summary>
		/// Controls whether we send focus events to Logos.
		/// </summary>
		public bool SendToLogos
		{
			get{ return sendToLogos; }
			set{ sendToLogos = value; }
		}

		private void SendContext(string value)
		{
			// It doesn't make much sense to set these when there is nothing to write to
			int linkSet = getLinkSet();
			// ScrollGroup.None or any group past E gives -1, so nothing is written to the registry
			// or broadcast.
			if (linkSet < 0)
				return;
			var key = Registry.CurrentUser.CreateSubKey("Software\\SantaFe\\Focus\\ScriptureReference");
			var groupKey = Registry.CurrentUser.CreateSubKey("Software\\SantaFe\\Focus\\ScrollGroup");
			if (key == null || groupKey == null)
			{
				Trace.TraceError("SantaFe registry not created.");
				return;
			}
			key.SetValue("", value);
			// The registry holds the group 1-based while the broadcast lParam is 0-based; group C
			// gives linkSet 2, so "3" is stored here and 2 is posted.
			groupKey.SetValue("", (linkSet+1).ToString());
			key.Close();
			groupKey.Close();
			if (sendToLogos)
				PostMessage(HWND_BROADCAST, focusMessage, ScriptureReferenceFocus, getLinkSet());
		}
		private void ReceiveContext()
		{
			// Incoming focus is ignored while SendToLogos is false, so that one flag gates both
			// directions.
			if (!sendToLogos)
				return;
			var key = Registry.CurrentUser.OpenSubKey("Software\\SantaFe\\Focus\\ScriptureReference");
			if (key == null) return;
			var groupKey = Registry.CurrentUser.OpenSubKey("Software\\SantaFe\\Focus\\ScrollGroup");
			if (groupKey == null)
				return;
			string newValue = key.GetValue("") as string;
			string scrollGroup = groupKey.GetValue("") as string;
			if (newValue != null && !String.IsNullOrEmpty(scrollGroup))
			{
				int index = int.Parse(scrollGroup);
				ScrollingGroup = getScrollGroupFromIndex(index);
			}
			else
			{
				ScrollingGroup = ScrollGroup.None;
			}
			key.Close();
			groupKey.Close();
			// Setting Reference stores the normalized string before broadcasting, so when our own
			// broadcast comes back this test fails and no event is raised.
			if (newValue != null && newValue != reference)
			{
				reference = newValue;
				// We need to normalize: Logos sends references as "Rev 21", upper case book codes are the SF standard
				string[] parts = reference.Split(' ');
				// Only the first word is upper-cased, so "Rev 21" becomes "REV 21"; a value with
				// no space is kept as received.
				if(parts.Length > 1)
				{
					parts[0] = parts[0].ToUpperInvariant();
					reference = String.Join(" ", parts);
				}
				if (ReferenceReceived != null)
					ReferenceReceived(this, EventArgs.Empty);
			}
		}

		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg == focusMessage)
			{
				if (m.WParam.ToInt32() == ScriptureReferenceFocus)
					ReceiveContext();
			}
			// Returning false leaves the message to reach any other window or filter.
			return false;
		}

	}
}
