using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Adaptor;
using Gecko;
using PtxUtils;

namespace quavitra
{
	/// <summary>
	/// This static class holds some information that can allow Menus to behave better when the focus is in a Geckofx
	/// control rather than a control that behaves like a standard Windows control.
	/// </summary>
	public static class FirefoxMenuFixer
	{
		/// <summary>
		/// A single static flag with no nesting count. Disposing any disabler re-enables auto
		/// close, even while another disabler is still in use.
		/// </summary>
		private static bool _disabled;

		private static List<System.Windows.Forms.ToolStripDropDown> _customPopups = new List<ToolStripDropDown>();

		/// <summary>
		/// Disables closing the menu when continuing to type text.
		/// </summary>
		/// <returns>A disposable to use in a using block to disable auto close</returns>
		public static FirefoxMenuAutoCloseDisabler DisableAutoMenuClose()
		{
			return new FirefoxMenuAutoCloseDisabler();
		}

		/// <summary>
		/// One disposes of this class using a "using" to re-enable the auto close of the menu
		/// <example>
		/// <code>
		/// using(FirefoxMenuFixer.DisableAutoMenuClose())
		/// {
		/// }
		/// </code>
		/// </example>
		/// </summary>
		public class FirefoxMenuAutoCloseDisabler : IDisposable
		{
			/// <summary>
			/// Constructor which disables closing when typing
			/// </summary>
			public FirefoxMenuAutoCloseDisabler()
			{
				_disabled = true;
			}
			/// <summary>
			/// Dispose to re-enable closing when typing
			/// </summary>
			public void Dispose()
			{
				_disabled = false;
			}
		}

		/// <summary>
		/// Closes any open period menus.
		/// </summary>
		public static void CloseOpenMenus() 
		{
			// Throws instead of returning on the Windows .NET backend, so callers must check the
			// platform first.
			if (Xpcom.IsDotNet)
				throw new NotImplementedException("CloseOpenMenus");
			if (_disabled)
				return;
			
			// Uses reflection to close the following menus on demand
			Type megaMenuButton = Assembly.Load("ParatextBase").GetType("Paratext.Base.ParatextWindows.MegaMenuButton");
			if (megaMenuButton == null)
				return;

			// Close the Application Menus
			MethodInfo methodtoinvoke = megaMenuButton.GetMethod("ClosePopupMenu", BindingFlags.Public | BindingFlags.Static);
			if (methodtoinvoke != null)
				methodtoinvoke.Invoke(null, null);
			
			// Close the ContextMenu
			MethodInfo fireAppClicked = 
				typeof(ToolStripManager).GetMethod("FireAppClicked", BindingFlags.NonPublic | BindingFlags.Static);
			// Calls a private ToolStripManager method. It is silently skipped when the method does
			// not exist.
			fireAppClicked?.Invoke(null, null);
		}

		public static void CloseAnyOpenContextOrApplicationMenus(FirefoxHtmlEditor geckofxControl, DomMouseEventArgs e)
		{
			if (Xpcom.IsDotNet)
			{
				throw new NotImplementedException("CloseAnyOpenContextOrApplicationMenus");
			}
			// This will only close menus if the mouse is inside a control on the same form.
			Form parentForm = geckofxControl.FindForm();
			if (parentForm == null)
				return;
			if(geckofxControl.AdaptorBackReference == null)
				return;
			ContextMenuStrip contextMenu = GetOpenContextMenu(geckofxControl);
			if (contextMenu != null)
			{
				Rectangle contextMenuRectangle = new Rectangle(contextMenu.Location, contextMenu.Size);
				// ClientX and ClientY are browser client coordinates, while the menu location is
				// in screen coordinates, so the containment test compares different coordinate
				// spaces.
				if (!contextMenuRectangle.Contains(new Point(e.ClientX, e.ClientY)))
				{
					CloseOpenMenus();
				}
				// Prevent contextmenu being opened again
				(geckofxControl.AdaptorBackReference as Control).ContextMenuStrip = null;
			}
			else if (_customPopups.Count > 0)
			{
				// if it's a custom popup that's still open because it doesn't allow the contextmenu to open by
				// design, and there are no open popups co-ordinates that contain the mouse.
				CloseOpenMenus();
			}
			else
			{
				var rootForm = parentForm.ParentForm;

				// Closes the application menus only when the reflected activePopup field is
				// non-null.
				if(IsApplicationMenuOpen())
				{
					CloseOpenMenus();
				}
			}
		}

		/// <summary>
		/// Keeps track of the given popup while it is open and keeps it open when the application loses focus.
		/// </summary>
		public static void RegisterCustomPopup(ToolStripDropDown item)
		{
			if (Xpcom.IsDotNet)
				return;
			// clicking anywhere else will close any selected toolstrip item, so we need to keep track of the
			// ToolStirp here to close it when another toolstrip closes.
			item.Opening += (sender,e) => _customPopups.Add(item);
			// An item is added on every Opening and each Closed removes only one entry, so an item
			// appears in the list only while open.
			item.Closed += (sender, e) => _customPopups.Remove(item);
			item.Closing += (sender, e) =>
			{
				if (e.CloseReason == ToolStripDropDownCloseReason.AppFocusChange)
				{
					// Popups survive the application losing focus. Only other close reasons shut
					// them.
					e.Cancel = true;
				}
			};
		}

		private static ContextMenuStrip GetOpenContextMenu(FirefoxHtmlEditor geckofxControl)
		{
			if (Xpcom.IsDotNet)
				throw new NotImplementedException("GetOpenContextMenu");

			return (geckofxControl.AdaptorBackReference as Control).ContextMenuStrip;
		}

		/// <summary>
		/// Returns whether the paratext application menu is open.
		/// </summary>
		private static bool IsApplicationMenuOpen() 
		{
			if (Xpcom.IsDotNet)
				throw new NotImplementedException("IsApplicationMenuOpen");
			// Uses reflection to close the following menus on demand
			Type megaMenuButton = Assembly.Load("ParatextBase").GetType("Paratext.Base.ParatextWindows.MegaMenuButton");
			if (megaMenuButton == null)
				return false;

			FieldInfo fieldinfo = megaMenuButton.GetField("activePopup", BindingFlags.NonPublic | BindingFlags.Static);
			if(fieldinfo == null)
				return false;
			return fieldinfo.GetValue(null) != null;
		}

		/// <summary>
		/// Use this to determine if a Toolstrip has captured the keyboard focus
		/// </summary>
		/// <returns></returns>
		public static ToolStrip GetKeyboardCapture()
		{
			if(Xpcom.IsDotNet)
				throw new NotImplementedException("GetKeyboardCapture");
			// using reflection to allow us to determine if a menu item outside of ParaEdit has the focus.
			PropertyInfo kbCapture = typeof(Application).GetProperty("KeyboardCapture",
				BindingFlags.NonPublic | BindingFlags.Static);

			// This throws a NullReferenceException if the private KeyboardCapture property does
			// not exist.
			object capture = kbCapture.GetValue(null, null);

			return capture == null ? null : (ToolStrip)capture;
		}
	}
}
