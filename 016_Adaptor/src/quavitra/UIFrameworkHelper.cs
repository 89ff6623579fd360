/*
 * Makes a docking pane the active one by reading and writing private fields of the docking
 * framework through reflection. It finds the dock panel, sets the focus manager's active pane and
 * content, flips the activated flags of the new and old panes, and invokes the panel's
 * OnActiveContentChanged. Each missing field or method logs a trace warning and returns false.
 * True means the pane was already active or the switch completed.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace quavitra
{
	public static class UIFrameworkHelper
	{
		public static bool FireActiveContentChanged(Form form, Control dockpane)
		{
			var dockPaneParent = dockpane.Parent;
			if (dockPaneParent == null)
			{
				Trace.TraceWarning("FireActiveContentChanged dockPaneParent is null");
				return false;
			}
			// The dock panel is the parent's parent or, failing that, the private m_dockPanel
			// field found on the parent's base type.
			var root = dockPaneParent.Parent ?? (Control)dockPaneParent.GetType().BaseType?.GetField("m_dockPanel", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(dockpane.Parent);
			var dockPanel = root;
			var focusManager = dockPanel?.GetType().GetField("m_focusManager", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(dockPanel);
			if (focusManager == null)
			{
				Trace.TraceWarning($"FireActiveContentChanged focusManager is null. dp : {dockpane}");
				return false;
			}
			var activePaneField = focusManager.GetType().GetField("m_activePane", BindingFlags.Instance | BindingFlags.NonPublic);
			if (activePaneField == null)
			{
				Trace.TraceWarning("FireActiveContentChanged activePaneField is null.");
				return false;
			}

			var activePane = (Control)activePaneField.GetValue(focusManager);
			// Nothing changes when the pane is already active.
			if (activePane == dockpane)
				return true;
			// Fields are written as soon as each one is found, so a later false return leaves the
			// earlier writes in place.
			activePaneField.SetValue(focusManager, dockpane);

			var activeContentField = focusManager.GetType().GetField("m_activeContent", BindingFlags.Instance | BindingFlags.NonPublic);
			if (activeContentField == null)
			{
				Trace.TraceWarning("FireActiveContentChanged activeContentField is null.");
				return false;
			}
			activeContentField.SetValue(focusManager, form);

			// m_isActivated is looked up on the pane's base type and reused for the previous pane.
			var isActivatedField = dockpane.GetType().BaseType?.GetField("m_isActivated", BindingFlags.Instance | BindingFlags.NonPublic);
			if (isActivatedField == null)
			{
				Trace.TraceWarning("FireActiveContentChanged isActivatedField is null.");
				return false;
			}
			isActivatedField.SetValue(dockpane, true);
			dockpane.Invalidate(true);

			if (activePane != null)
			{
				isActivatedField.SetValue(activePane, false);
				activePane.Invalidate(true);
			};

			var setActivePaneMethod = dockPanel.GetType().GetMethod("OnActiveContentChanged", BindingFlags.Instance | BindingFlags.NonPublic);
			if (setActivePaneMethod == null)
			{
				Trace.TraceWarning("FireActiveContentChanged setActivePaneMethod is null.");
				return false;
			}

			setActivePaneMethod.Invoke(dockPanel, new object[] { EventArgs.Empty });
			return true;
		}
	}

}
