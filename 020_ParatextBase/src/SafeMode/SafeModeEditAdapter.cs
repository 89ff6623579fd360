/*
 * Lets a safe-mode manager switch individual controls and tool-strip items between blocked and
 * allowed by right-clicking them, and shades each tracked component to show its state. Components
 * are gathered per form when the localizer reports a localized Form, and sorted into a blockable
 * set and an unblockable set. Starting or stopping edit mode stores the manager in shared static
 * state, attaches or detaches drawing hooks on every live blockable component, and invalidates
 * everything so the shading appears or disappears. Tool-strip items are shaded by replacing their
 * owner's renderer; other controls are shaded through Paint, or through owner-drawn items for a
 * ComboBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using PtxUtils;

namespace Paratext.Base.SafeMode
{
	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// Allows editing of components which might be "blocked" by Safe Mode.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	public static class SafeModeEditAdapter
	{
		#region Static variables
		/// <summary>
		/// Its Color is reassigned to the item's foreground colour before each ComboBox item's text
		/// is drawn, so one brush serves every item.
		/// </summary>
		private static readonly SolidBrush itemBrush = new SolidBrush(Color.Transparent);
		/// <summary>
		/// Opaque red, used only to fill the background of an unsafe ComboBox item.
		/// </summary>
		private static readonly Brush unsafeBrush = new SolidBrush(Color.FromArgb(204, 82, 82));
		/// <summary>
		/// Alpha 153 of 255 makes the overlay semi-transparent, so the shaded control stays
		/// readable underneath.
		/// </summary>
		private static readonly Brush unsafeTransparentBrush = new SolidBrush(Color.FromArgb(153, 204, 82, 82));
		private static readonly Brush unblockableTransparentBrush = new SolidBrush(Color.FromArgb(153, 235, 235, 0));
		/// <summary>
		/// Filled by StoreRelevantComponents; CleanUpReferences runs after each scan.
		/// </summary>
		private static readonly WeakSet<Component> allBlockableComponents = new WeakSet<Component>();
		private static readonly WeakSet<Component> unblockableComponents = new WeakSet<Component>();
		/// <summary>
		/// Null outside edit mode; DrawItem and ControlRightClicked use it without a null check, so
		/// they expect edit mode to be active.
		/// </summary>
		private static SafeModeManager userFunctionalityLimiter;
		/// <summary>
		/// Always equals whether userFunctionalityLimiter is non-null; both are set together in
		/// SetEditState.
		/// </summary>
		private static bool showBlockedComponents;
		#endregion
		#region Static properties
		/// ------------------------------------------------------------------------------------
		public static bool InEditMode => showBlockedComponents;
		#endregion
		#region Public static methods
		/// ------------------------------------------------------------------------------------
		public static void StartEditFunctionalityFor(SafeModeManager userFunctLimiter)
		{
			SetEditState(userFunctLimiter);
		}

		/// ------------------------------------------------------------------------------------
		public static void StopEditFunctionality()
		{
			SetEditState(null);
		}

		/// ------------------------------------------------------------------------------------
		public static void Initialize(Localizer localizer)
		{
			// From here on, each Form the localizer reports is scanned by StoreRelevantComponents.
			localizer.ControlLocalized += localizer_ControlLocalized;
		}

		/// ------------------------------------------------------------------------------------
		public static void StoreRelevantComponents(Control control)
		{
			// The else-if means a component that is blockable is never also added to the
			// unblockable set.
			foreach (Component component in ParatextLocalizer.FindSubComponents(control).OfType<Component>())
			{
				if (SafeModeManager.IsBlockable(component))
				{
					allBlockableComponents.Add(component);
					// A form that appears while edit mode is already on gets its hooks at once,
					// because SetEditState only reaches components stored before it ran.
					if (showBlockedComponents)
						AddHandlersForEditMode(component);
				}
				else if (SafeModeManager.IsUnblockable(component))
					unblockableComponents.Add(component);
			}

			allBlockableComponents.CleanUpReferences();
			unblockableComponents.CleanUpReferences();
		}

		/// ------------------------------------------------------------------------------------
		public static bool ControlRightClicked(Control ctrl, Point mouseLocation)
		{
			// For a ToolStrip the item under the mouse is used; a click on empty strip area gives
			// null, and the method returns false.
			Component component = (ctrl is ToolStrip ? ((ToolStrip)ctrl).GetItemAt(mouseLocation) : (Component)ctrl);
			if (component != null)
			{
				if (SafeModeManager.IsBlockable(component))
				{
					// Toggles the state: an unsafe component becomes safe and a safe one becomes
					// unsafe, then it is repainted.
					bool blockedComponent = userFunctionalityLimiter.IsControlUnsafe(component);
					userFunctionalityLimiter.UpdateUnsafe(component, !blockedComponent);
					InvalidateComponent(component);
				}
				// Returns true only when the clicked control is a ContextMenuStrip, whether or not
				// anything was toggled.
				return ctrl is ContextMenuStrip;
			}
			return false;
		}

		#endregion

		#region Private static methods
		/// ------------------------------------------------------------------------------------
		private static void localizer_ControlLocalized(object sender, ControlLocalizedEventArgs e)
		{
			// Only Forms start a scan; the whole control tree below the form is walked from there.
			if (e.Control is Form)
				StoreRelevantComponents(e.Control);
		}

		/// ------------------------------------------------------------------------------------
		private static void FunctionalityEditAdapter_DrawItem(object sender, DrawItemEventArgs e)
		{
			var ctrl = (ComboBox)sender;
			var bounds = (RectangleF)e.Bounds;

			if (userFunctionalityLimiter.IsControlUnsafe(ctrl))
				e.Graphics.FillRectangle(unsafeBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			else
				e.DrawBackground();

			// The index can be -1 when there is no item to draw, so text is drawn only for a valid
			// index.
			if (e.Index >= 0 && e.Index < ctrl.Items.Count)
			{
				itemBrush.Color = e.ForeColor;
				e.Graphics.DrawString(ctrl.Items[e.Index].ToString(), ctrl.Font, itemBrush, bounds);
			}
		}

		/// ------------------------------------------------------------------------------------
		private static void FunctionalityEditAdapter_Paint(object sender, PaintEventArgs e)
		{
			Control ctrl = (Control)sender;
			// Unblockable controls are shaded even when no manager is set; other controls only
			// when the manager marks them unsafe.
			bool alwaysPaint = SafeModeManager.IsUnblockable(ctrl);

			if (!alwaysPaint && (userFunctionalityLimiter == null || !userFunctionalityLimiter.IsControlUnsafe(ctrl)))
				return;

			Brush brush = (SafeModeManager.IsUnblockable(ctrl) ? unblockableTransparentBrush : unsafeTransparentBrush);
			RectangleF bounds = e.Graphics.VisibleClipBounds;
			// Inset by 2 pixels on each side: a 100 by 20 clip area gives a 96 by 16 fill starting
			// at (2, 2).
			e.Graphics.FillRectangle(brush, bounds.Left + 2, bounds.Top + 2, bounds.Width - 4, bounds.Height - 4);
		}

		/// ------------------------------------------------------------------------------------
		private static void AddHandlersForEditMode(Component component)
		{
			// Removing first means repeated calls, from SetEditState and StoreRelevantComponents,
			// never subscribe the same handler twice.
			RemoveHandlersForEditMode(component);

			if (component is ToolStripItem item)
			{
				// Tool-strip items have no Paint event, so the owner's renderer draws the shading;
				// it is replaced only once per owner.
				if (item.Owner != null && !(item.Owner.Renderer is EditModeToolStripRenderer))
					item.Owner.Renderer = new EditModeToolStripRenderer();
				return;
			}

			if (component is ComboBox box)
			{
				// Owner drawing is needed for DrawItem to fire at all.
				box.DrawMode = DrawMode.OwnerDrawFixed;
				box.DrawItem += FunctionalityEditAdapter_DrawItem;
			}
			else if (component is Control control)
			{
				control.Paint += FunctionalityEditAdapter_Paint;
			}
		}

		/// ------------------------------------------------------------------------------------
		private static void RemoveHandlersForEditMode(Component component)
		{
			if (component is ComboBox box)
			{
				// Hands item drawing back to the system.
				box.DrawMode = DrawMode.Normal;
				box.DrawItem -= FunctionalityEditAdapter_DrawItem;
			}
			else if (component is Control control)
			{
				control.Paint -= FunctionalityEditAdapter_Paint;
			}
		}

		/// ------------------------------------------------------------------------------------
		private static bool IsDisposed(Component component)
		{
			// ToolStripItem is not a Control, so it is checked on its own; any other component
			// type counts as not disposed.
			if (component is ToolStripItem item)
				return item.IsDisposed;

			return component is Control ctrl && ctrl.IsDisposed;
		}

		/// ------------------------------------------------------------------------------------
		private static void SetEditState(SafeModeManager userFunctLimiter)
		{
			// The state is set before the loops so that handlers and repaints triggered below see
			// the new mode.
			userFunctionalityLimiter = userFunctLimiter;
			showBlockedComponents = (userFunctLimiter != null);
			List<Component> deadComponents = new List<Component>();

			foreach (Component component in allBlockableComponents)
			{
				if (IsDisposed(component))
					deadComponents.Add(component);
				else
				{
					if (showBlockedComponents)
						AddHandlersForEditMode(component);
					else
						RemoveHandlersForEditMode(component);
					InvalidateComponent(component);
				}
			}

			foreach (Component component in unblockableComponents)
			{
				if (IsDisposed(component))
					deadComponents.Add(component);
				else
					InvalidateComponent(component);
			}

			// Disposed components only have their handlers detached here; they are not taken out
			// of the sets.
			foreach (Component component in deadComponents)
				RemoveHandlersForEditMode(component);
		}

		/// ------------------------------------------------------------------------------------
		private static void InvalidateComponent(Component component)
		{
			if (component is Control control)
			{
				control.Invalidate();
				return;
			}

			if (component is ToolStripItem item)
			{
				// Invalidate the item together with its sibling items.
				if (item.OwnerItem is ToolStripMenuItem ownerMenuItem)
				{
					// Repainting every sibling in the parent drop-down refreshes the whole open
					// menu, not just one entry.
					foreach (ToolStripItem dropDownItem in ownerMenuItem.DropDownItems)
						dropDownItem.Invalidate();
				}
				else
					item.Invalidate();

				// Invalidate all the sub-items.
				if (item is ToolStripDropDownItem)
				{
					// Recursion reaches nested submenus at any depth.
					foreach (ToolStripItem subItem in ((ToolStripDropDownItem)component).DropDownItems)
						InvalidateComponent(subItem);
				}
			}
		}
		#endregion

		#region EditModeToolStripRenderer
		/// ------------------------------------------------------------------------------------
		private class EditModeToolStripRenderer : ToolStripProfessionalRenderer
		{
			/// --------------------------------------------------------------------------------
			protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
			{
				base.OnRenderMenuItemBackground(e);
				// Menu items use a 4 by 2 margin: a 100 by 22 item area gives a 92 by 18 overlay.
				DisplayRectangleIfNeeded(e, 4, 2);
			}

			/// --------------------------------------------------------------------------------
			protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
			{
				base.OnRenderSplitButtonBackground(e);
				DisplayRectangleIfNeeded(e, 0, 0);
			}
			/// --------------------------------------------------------------------------------
			protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
			{
				base.OnRenderButtonBackground(e);
				DisplayRectangleIfNeeded(e, 0, 0);
			}
			/// --------------------------------------------------------------------------------
			protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
			{
				// The overlay is drawn before the separator line so the line stays visible on top
				// of it.
				DisplayRectangleIfNeeded(e, 2, 0);
				base.OnRenderSeparator(e);
			}

			/// --------------------------------------------------------------------------------
			private static void DisplayRectangleIfNeeded(ToolStripItemRenderEventArgs eventArgs,
				int xMargin, int yMargin)
			{
				// The renderer is not removed when edit mode stops, so this check keeps it drawing
				// nothing afterwards.
				if (showBlockedComponents)
				{
					Brush brush = null;
					// Unsafe takes precedence: an item that is both unsafe and unblockable is
					// shaded red.
					if (userFunctionalityLimiter.IsControlUnsafe(eventArgs.Item))
						brush = unsafeTransparentBrush;
					else if (SafeModeManager.IsUnblockable(eventArgs.Item))
						brush = unblockableTransparentBrush;

					if (brush != null)
					{
						// On Mono a rectangle the size of the item at the origin is used instead
						// of the graphics' visible clip bounds.
						RectangleF bounds = Platform.IsMono ?
							new RectangleF(0f, 0f, eventArgs.Item.Width, eventArgs.Item.Height) :
							eventArgs.Graphics.VisibleClipBounds;

						// Margins shrink both sides equally: with xMargin 4 and width 100, the
						// fill starts at x 4 and is 92 wide.
						eventArgs.Graphics.FillRectangle(brush, bounds.Left + xMargin, bounds.Top + yMargin,
							bounds.Width - (2 * xMargin), bounds.Height - (2 * yMargin));
					}
				}
			}
		}
		#endregion
	}
}
