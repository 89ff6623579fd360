/*
 * Snaps a form to nearby edges while it is being moved or resized: the owner form's window
 * procedure passes each message to HandleWndProc, which reads the proposed position and size from
 * the message, pulls each side toward the closest edge within snapThreshold pixels, and writes the
 * result back into the message. Candidate edges are the facing sides of other open, parentless,
 * non-maximized forms and the same side of the screen's working area. When created on a
 * major-version-10 OS with adjustForOSBorders set, fixed offsets are applied to the other forms'
 * bounds and to the candidate edges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace PtxUtils.UI.Winforms
{
	/// <summary>
	/// Solution found at https://codereview.stackexchange.com/a/255001
	/// </summary>
	public class SnappingFormHelper
	{
		/// <summary>
		/// Pixels added or removed per edge by both AdjustForWin10Borders overloads.
		/// </summary>
		private const int win10BorderOffset = 7;
		public const int snapThreshold = 15;

		/// <summary>
		/// Field layout must stay in this order, because PtrToStructure and StructureToPtr copy it
		/// straight from and back into the message's LParam.
		/// </summary>
		public struct WINDOWPOS
		{
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int x;
			public int y;
			public int cx;
			public int cy;
			public int flags;
		}

		private readonly Form owner;
		private readonly bool adjustForWin10Borders;

		public SnappingFormHelper(Form owner, bool adjustForOSBorders = true)
		{
			this.owner = owner;
			adjustForWin10Borders = adjustForOSBorders && Environment.OSVersion.Version.Major == 10;
		}

		/// <summary>
		/// Recomputed on every read, so each of the four side checks per message sees the forms
		/// open at that moment. Excludes the owner, disposed forms, child forms, maximized forms
		/// and any form named "GuideForm".
		/// </summary>
		protected virtual List<Rectangle> OtherFormBounds => Application.OpenForms.Cast<Form>().Where(f => !f.IsDisposed && f != owner && f.Parent == null && f.WindowState != FormWindowState.Maximized && f.Name != "GuideForm").Select(f => AdjustForWin10Borders(FormScreenBounds(f))).ToList();

		protected virtual Rectangle ParentBounds => Screen.FromControl(owner).WorkingArea;

		/// <summary>
		/// Handle a WndProc message in the owner form.
		/// </summary>
		public void HandleWndProc(ref Message m)
		{
			if (owner.IsDisposed)
				return;

			// Only a Normal-state owner is snapped, and only the message whose LParam carries a
			// WINDOWPOS.
			if ((m.LParam != IntPtr.Zero) && (owner.WindowState == FormWindowState.Normal) && (m.Msg == 0x46))
			{
				WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));
				// When flags equal 0x0003 both flags are false, so the message is left alone.
				var posChanged = wp.flags != 0x0003 && (owner.Left != wp.x || owner.Top != wp.y);
				var sizeChanged = wp.flags != 0x0003 && (owner.Width != wp.cx || owner.Height != wp.cy);
				if (!posChanged && !sizeChanged)
					return; // act like the main scenario and do nothing.

				if (wp.cx == 0 && wp.cy == 0)
					return; // from getting SizeChanged with width = 0, height = 0 from KeyMan control being set to invisible.

				// Determine the new bounds the guide form.
				var newScreenBounds = new Rectangle(wp.x, wp.y, wp.cx, wp.cy);

				// Non-short-circuit | makes all four checks run even after one succeeds, and each
				// check sees the bounds already changed by the ones before it.
				bool adjusted = CheckForTopSnapping(ref newScreenBounds, sizeChanged) | CheckForBottomSnapping(ref newScreenBounds, sizeChanged)
					| CheckForLeftSnapping(ref newScreenBounds, sizeChanged) | CheckForRightSnapping(ref newScreenBounds, sizeChanged);
				if (adjusted)
				{
					wp.x = newScreenBounds.X;
					wp.y = newScreenBounds.Y;
					wp.cx = newScreenBounds.Width;
					wp.cy = newScreenBounds.Height;
					// Writing back into LParam is what makes the window take the snapped bounds.
					Marshal.StructureToPtr(wp, m.LParam, true);
				}
			}
		}

		private bool CheckForTopSnapping(ref Rectangle snappedNewBounds, bool resized)
		{
			int newValue;
			if (GetClosestValueInSnapRange(snappedNewBounds, Side.Top, out newValue))
			{
				if (resized)
				{
					// When resizing, the bottom stays fixed: Y=100, Height=200 (Bottom 300), snap
					// to 90 gives Height 210 and Y 90.
					snappedNewBounds.Height = snappedNewBounds.Bottom - newValue;
					snappedNewBounds.Y = newValue;
				}
				else
				{
					// When moving, only the position changes and the size is kept.
					snappedNewBounds.Y = newValue;
				}

				return true;
			}

			return false;
		}

		private bool CheckForBottomSnapping(ref Rectangle snappedNewBounds, bool resized)
		{
			int newValue;
			if (GetClosestValueInSnapRange(snappedNewBounds, Side.Bottom, out newValue))
			{
				if (resized)
				{
					// Resizing keeps Y and stretches or shrinks Height so that Bottom lands on
					// newValue.
					snappedNewBounds.Height = newValue - snappedNewBounds.Y;
				}
				else
				{
					// Moving keeps Height and shifts Y so that Bottom equals newValue.
					snappedNewBounds.Y = newValue - snappedNewBounds.Height;
				}

				return true;
			}

			return false;
		}

		private bool CheckForLeftSnapping(ref Rectangle snappedNewBounds, bool resized)
		{
			int newValue;
			if (GetClosestValueInSnapRange(snappedNewBounds, Side.Left, out newValue))
			{
				if (resized)
				{
					snappedNewBounds.Width = snappedNewBounds.Right - newValue;
					snappedNewBounds.X = newValue;
				}
				else
				{
					snappedNewBounds.X = newValue;
				}

				return true;
			}

			return false;
		}

		private bool CheckForRightSnapping(ref Rectangle snappedNewBounds, bool resized)
		{
			int newValue;
			if (GetClosestValueInSnapRange(snappedNewBounds, Side.Right, out newValue))
			{
				if (resized)
				{
					snappedNewBounds.Width = newValue - snappedNewBounds.X;
				}
				else
				{
					snappedNewBounds.X = newValue - snappedNewBounds.Width;
				}

				return true;
			}

			return false;
		}

		private enum Side
		{
			Top, Bottom, Left, Right
		}

		/// <summary>
		/// The snapper's side is compared with the opposite side of each other form (its top
		/// against their bottom), and with the same side of the working area. Example: top at 110,
		/// another form's bottom at 100 gives diff 10 ≤ 15, so 100 is chosen; a screen top at 0
		/// (diff 110) loses. Returns false when nothing is within the threshold.
		/// </summary>
		private bool GetClosestValueInSnapRange(Rectangle snapperNewScreenBounds, Side side, out int newValue)
		{
			var otherFormsBounds = OtherFormBounds;
			int pos = GetValueFor(side, snapperNewScreenBounds);
			int closestValue = int.MaxValue;
			int closestValueDifference = int.MaxValue;
			foreach (var r in otherFormsBounds)
			{
				// Top/bottom snapping only considers forms that overlap horizontally, and
				// left/right snapping only forms that overlap vertically; otherwise distant
				// windows would attract the edge.
				if ((side == Side.Top || side == Side.Bottom) && !VerticallyInSamePlane(snapperNewScreenBounds, r))
					continue;
				if ((side == Side.Left || side == Side.Right) && !HorizontallyInSamePlane(snapperNewScreenBounds, r))
					continue;
				int testPosition = AdjustForWin10Borders(GetValueForOpposite(side, r), side);
				var diff = Math.Abs(pos - testPosition);
				if (diff < closestValueDifference && diff <= snapThreshold)
				{
					closestValueDifference = diff;
					closestValue = testPosition;
				}
			}
			var parentPosition = AdjustForWin10Borders(GetValueFor(side, ParentBounds), side);
			var parentDiff = Math.Abs(pos - parentPosition);
			// The working-area edge wins only when strictly closer than the best form edge.
			if (parentDiff < closestValueDifference && parentDiff <= snapThreshold)
			{
				closestValue = parentPosition;
			}
			newValue = closestValue;
			return closestValue != int.MaxValue;
		}

		/// <summary>
		/// Moves the left edge in by the offset and shrinks width by twice the offset and height by
		/// one offset; the top is unchanged.
		/// </summary>
		private Rectangle AdjustForWin10Borders(Rectangle rect)
		{
			if (adjustForWin10Borders)
			{
				rect.X += win10BorderOffset;
				rect.Width -= win10BorderOffset * 2;
				rect.Height -= win10BorderOffset;
			}
			return rect;
		}

		private int AdjustForWin10Borders(int value, Side side)
		{
			if (adjustForWin10Borders)
			{
				switch (side)
				{
					case Side.Top:
						// 0 is fine
						break;
					case Side.Bottom:
						value += win10BorderOffset;
						break;
					case Side.Left:
						value -= win10BorderOffset;
						break;
					case Side.Right:
						value += win10BorderOffset;
						break;
				}
			}
			return value;
		}

		private static int GetValueFor(Side side, Rectangle r)
		{
			switch (side)
			{
				case Side.Top:
					return r.Top;
				case Side.Bottom:
					return r.Bottom;
				case Side.Left:
					return r.Left;
				case Side.Right:
					return r.Right;
				default:
					throw new ArgumentException("invalid side", nameof(side));
			}
		}

		private static int GetValueForOpposite(Side side, Rectangle r)
		{
			switch (side)
			{
				case Side.Top:
					return r.Bottom;
				case Side.Bottom:
					return r.Top;
				case Side.Left:
					return r.Right;
				case Side.Right:
					return r.Left;
				default:
					throw new ArgumentException("invalid side", nameof(side));
			}
		}

		private static bool VerticallyInSamePlane(Rectangle r1, Rectangle r2)
		{
			// Inclusive comparison: rectangles whose edges just touch count as overlapping.
			return r1.Right >= r2.Left && r1.Left <= r2.Right;
		}

		private static bool HorizontallyInSamePlane(Rectangle r1, Rectangle r2)
		{
			return r1.Bottom >= r2.Top && r1.Top <= r2.Bottom;
		}

		private static Rectangle FormScreenBounds(Form form)
		{
			if (form.Parent != null)
			{
				return new Rectangle(form.Parent.PointToScreen(form.Location), form.Size);
			}
			return form.Bounds;
		}
	}
}
