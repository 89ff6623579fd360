using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Data.Themes;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Each added pane wraps the current outermost control in Panel1 of a new split container and
	/// puts itself in Panel2. The last pane added is always outermost, and the main pane is the
	/// innermost.
	/// </summary>
	public class CollapsibleMultipaneControl : UserControl
	{
		// Multipane controls are useful in many places in the app, but only need to be Base controls.
		// The goal with this control is to expose basic information and functionality needed to get
		// a multipane control in a MDI child form and to expose public methods to allow view customization and runtime info to be
		// stored in other locations in the code.

		public static readonly ButtonData CloseButton = new ButtonData("closeButton", "close-icon", 10, 10, 0);

		private const int defaultFootnoteButtonOffset = 24;

		private IContainer components;
		private Control outerControl;
		private Control mainPane;
		private double defaultHorizontalSplitterRatio = 1d / 4;
		private double defaultVerticalSplitterRatio = 1d / 4;

		private readonly List<Control> secondaryControls = new List<Control>();
		private readonly List<ProportionSplitContainer> splitContainers = new List<ProportionSplitContainer>();
		private readonly List<bool> panelStateBackup = new List<bool>();

		private ButtonData footnoteMenuButton =
			new ButtonData("footnoteMenuButton", "MoreMeatballs", 10, 10, defaultFootnoteButtonOffset);

		public CollapsibleMultipaneControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The number of secondary panes in this control. Secondary panes are 1-indexed in GetPane, meaning that
		/// if SecondaryPaneCount is 3, indices 1, 2, and 3 are valid to use there.
		/// </summary>
		public int SecondaryPaneCount => secondaryControls.Count;

		/// <summary>
		/// Default horizontal splitter ratio, used for the new horizontal splitter panes
		/// </summary>
		public double DefaultHorizontalSplitterRatio
		{
			get => defaultHorizontalSplitterRatio;
			set => defaultHorizontalSplitterRatio = value;
		}

		/// <summary>
		/// Default vertical splitter ratio, used for the new vertical splitter panes
		/// </summary>
		public double DefaultVerticalSplitterRatio
		{
			get => defaultVerticalSplitterRatio;
			set => defaultVerticalSplitterRatio = value;
		}

		/// <summary>
		/// Gets the collapsed state of the pane
		/// </summary>
		/// <param name="secondaryPaneIndex">0-indexed secondary pane index</param>
		/// <returns>True if pane isn't visible (collapsed), false otherwise</returns>
		public bool GetCollapsedState(int secondaryPaneIndex)
		{
			// The pane reports collapsed if it is hidden now or its recorded state is collapsed. A
			// pane shown temporarily with preserveState still reads as collapsed.
			return splitContainers[secondaryPaneIndex].Panel2Collapsed || panelStateBackup[secondaryPaneIndex];
		}

		/// <summary>
		/// Sets the collapsed state of the pane. This is useful for non-user initiated events that hide/show panels
		/// </summary>
		/// <param name="secondaryPaneIndex">0-indexed secondary pane</param>
		/// <param name="collapsed">Whether of not to collapsed the pane</param>
		/// <param name="preserveState">Whether or not to preserve current collapsed state; should be used by temporary events that
		/// don't actually change the state of the pane</param>
		public void SetCollapsedState(int secondaryPaneIndex, bool collapsed, bool preserveState = false)
		{
			splitContainers[secondaryPaneIndex].Panel2Collapsed = collapsed;
			if (!preserveState)
				panelStateBackup[secondaryPaneIndex] = collapsed;
		}

		/// <summary>
		/// The proportion of each pane which is the second pane of its SplitContainer. Higher number
		/// results in a larger secondary split pane. Secondary panes are 0-indexed here.
		/// </summary>
		public double GetSecondaryPaneProportion(int secondaryPaneIndex)
		{
			return splitContainers[secondaryPaneIndex].SplitterProportion;
		}

		/// <summary>
		/// Sets the panel proporty (Higher number results in a larger secondary split pane.). Proportion must not be 0.
		/// If desired value is 0, make the pane collapsed instead. Secondary panes are 0-indexed here.
		/// </summary>
		public void SetSecondaryPaneProportion(int secondaryPaneIndex, double proportion)
		{
			// A zero proportion is ignored and the current proportion is kept.
			if (proportion != 0)
				splitContainers[secondaryPaneIndex].SplitterProportion = proportion;
		}

		/// <summary>
		/// Gets a pane by index; pane order defines its z-index
		/// </summary>
		/// <param name="paneIndex">0-indexed pane; 0 is the main pane, 1 is the first secondary pane, etc.</param>
		/// <returns>The specified pane</returns>
		public Control GetPane(int paneIndex)
		{
			if (paneIndex == 0)
				return mainPane;
			// secondaryControls is 0-based, so GetPane(1) returns secondaryControls[0].
			return secondaryControls[paneIndex - 1];
		}

		/// <summary>
		/// Sets a new main pane; this should be done only once per CollapsibleMultipaneControl, and it will overwrite any
		/// existing mainPane (and its secondary panes) that may exist
		/// </summary>
		/// <param name="control">Control to set as the main pane</param>
		public void SetMainPane(Control control)
		{
			// Removes and disposes any previous pane tree and clears all tracking lists before the
			// new main pane is installed.
			DisposePanes();
			mainPane = control;
			outerControl = mainPane;
			outerControl.Dock = DockStyle.Fill;
			Controls.Add(outerControl);
		}

		/// <summary>
		/// Helper method to cleanly dispose of all panes and containers and set our tracker variables back to null
		/// </summary>
		public void DisposePanes()
		{
			// outerControl is our entry point into our nested controls; removing it and
			// disposing of it will remove and dispose of all nested controls
			if (outerControl != null)
			{
				Controls.Remove(outerControl);
				outerControl.Dispose();
			}

			// no need to dispose of nested controls, as cascading dispose will clean them up

			outerControl = null;
			mainPane = null;
			secondaryControls.Clear();
			splitContainers.Clear();
			panelStateBackup.Clear();
		}

		/// <summary>
		/// Adds an additional pane to this control. This new pane will cover all existing panes (to support hiding/showing)
		/// </summary>
		/// <param name="control">Pane to add</param>
		/// <param name="setting">Layout and lifetime setting for the newly added pane</param>
		/// <param name="isPreviewPane">Whether or not this is a preview pane; many features that are in the editor are not
		/// needed in previews, and so features can customize the setup of a pane based on its location.</param>
		public void AddSecondaryPane(Control control, SecondaryViewSetting setting, bool isPreviewPane)
		{
			// start by removing our existing outerControl so that we can add it to the panel we're about to create
			Controls.Remove(outerControl);

			// create a new split container, and configure its settings
			ProportionSplitContainer splitContainer = new ProportionSplitContainer
			{
				Name = "splitContainer" + splitContainers.Count,
				BorderStyle = BorderStyle.None,
				BackColor = ThemeEx.GetColor(Theme.Current, "line_gray"),
				Orientation = setting.Orientation == SecondaryViewSetting.Orientations.Vertical
					? Orientation.Horizontal
					: Orientation.Vertical,
				Dock = DockStyle.Fill,
				SplitterWidth = 3,
				Margin = new Padding(10, 0, 0, 0),
				RightToLeft = Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No
			};
			splitContainer.Panel1.Name = "panel1";
			splitContainer.Panel2.Name = "panel2";

			// add the new pane
			outerControl.Dock = DockStyle.Fill;
			// SetMainPane must come first. With outerControl null, the Dock assignment above
			// throws.
			control.Dock = DockStyle.Fill;
			splitContainer.Panel1.Controls.Add(outerControl);
			splitContainer.Panel2.Controls.Add(control);

			// Every secondary pane gets a close button. The footnote menu button is only added for
			// non-preview footnote panes in Study Bible Additions projects.
			AddCloseButton(splitContainer, setting.Category, isPreviewPane);

			// Resets the shared button's offset so a change made for an earlier pane does not
			// carry over.
			footnoteMenuButton.Offset = defaultFootnoteButtonOffset;
			if (!isPreviewPane && setting.Category == SecondaryViewCategories.Footnotes)
			{
				if (this.ParentForm is MultipaneForm mpForm)
				{
					if (mpForm.ScriptureText.Settings.IsStudyBibleAdditions)
						AddFootnoteMenuButton(splitContainer);
				}
			}

			// track info we need later; especially that this new pane and split container are our new outermost initiators
			secondaryControls.Add(control);
			splitContainers.Add(splitContainer);
			// The three lists stay aligned by index. The backup starts as the container's current
			// collapsed state.
			panelStateBackup.Add(splitContainer.Panel2Collapsed);
			// The new container becomes the outer control, so the next AddSecondaryPane nests it
			// in Panel1.
			outerControl = splitContainer;

			// add the new split container
			Controls.Add(outerControl);

			// The new pane's index is Count - 1. A setting of Vertical maps to
			// Orientation.Horizontal (top/bottom panes) and uses the horizontal ratio.
			// Side-by-side containers use the vertical ratio.
			SetSecondaryPaneProportion(splitContainers.Count - 1,
				splitContainer.Orientation == Orientation.Vertical
					? defaultVerticalSplitterRatio
					: defaultHorizontalSplitterRatio);

			// we want to preserve horizontal and vertical default ratios,
			// so splitter movements should update those defaults when applicable
			splitContainer.SplitterMoved += splitContainer_SplitterMoved;
		}

		/// <summary>
		/// Records the fraction of the container taken by Panel2 as the new default. Example:
		/// Height 400 and SplitY 300 give (400 - 300) / 400 = 0.25.
		/// </summary>
		private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			SplitContainer container = (SplitContainer) sender;
			if (container.Orientation == Orientation.Horizontal)
				defaultHorizontalSplitterRatio = (double) (container.ClientSize.Height - e.SplitY) /
				                                 container.ClientSize.Height;
			else
				defaultVerticalSplitterRatio = (double) (container.ClientSize.Width - e.SplitX) /
				                               container.ClientSize.Width;
		}

		private void AddCloseButton(SplitContainer splitContainer, SecondaryViewCategories category,
			bool isPreviewPane)
		{
			AddButtonHelper(
				splitContainer,
				CloseButton,
				(o, e) =>
				{
					// Closing only collapses Panel2. The pane is not disposed and can be shown
					// again with SetCollapsedState.
					splitContainer.Panel2Collapsed = true;
					if (splitContainer.ParentForm is MultipaneForm mpForm && mpForm.ScriptureText != null)
					{
						if (mpForm.ScriptureText.Settings.IsStudyBible ||
						    mpForm.ScriptureText.Settings.IsStudyBibleAdditions)
						{
							// The preview check comes first, so closing a preview suggestion
							// sidebar sets PreviewSidebarClosed and never SidebarClosed.
							if (isPreviewPane && category == SecondaryViewCategories.FloatingSuggestion)
								mpForm.PreviewSidebarClosed = true;
							else if (category == SecondaryViewCategories.FloatingSuggestion)
								mpForm.SidebarClosed = true;
							else if (category == SecondaryViewCategories.Footnotes)
								mpForm.CloseFootnotes();
						}
					}

					// Returns keyboard focus to the main pane after the side pane hides.
					mainPane.Focus();
				});
		}

		private void AddFootnoteMenuButton(SplitContainer splitContainer)
		{
			// The Move handler must be set on the data before AddButtonHelper, which only
			// subscribes MoveEvent when it is non-null. Moving calls the widget update with
			// toggleOpen false, and clicking calls it with true.
			footnoteMenuButton.MoveEvent = UpdateFootnoteWidgetEvent(splitContainer, false);
			AddButtonHelper(
				splitContainer,
				footnoteMenuButton,
				UpdateFootnoteWidgetEvent(splitContainer, true));
		}

		/// <summary>
		/// Buttons are the image size plus 2 px padding on each side. A 10x10 image gives a 14x14
		/// button. It sits at x = Panel2 width - 14 - scroll bar width - Offset, so an offset of 24
		/// places the footnote button left of the close button at offset 0.
		/// </summary>
		public static void AddButtonHelper(SplitContainer splitContainer, ButtonData data, EventHandler onClickHandler,
			int verticalOffset = 0)
		{
			int padding = 2;
			int height = padding + data.Height + padding;
			int width = padding + data.Width + padding;
			Button button = new Button
			{
				Anchor = AnchorStyles.Top | AnchorStyles.Right,
				BackColor = ThemeEx.GetColor(Theme.Current, "background_window"),
				BackgroundImage =
					ThemeEx.GetImage(Theme.Current, data.Image, false),
				BackgroundImageLayout = ImageLayout.Stretch,
				FlatStyle = FlatStyle.Flat,
				Location = new Point(splitContainer.Panel2.ClientSize.Width - width -
				                     SystemInformation.VerticalScrollBarWidth - data.Offset, verticalOffset),
				Name = data.Name,
				Size = new Size(width, height)
			};
			button.Cursor = Cursors.Hand;
			button.FlatAppearance.BorderSize = padding;
			button.FlatAppearance.BorderColor = ThemeEx.GetColor(Theme.Current, "background_window");
			button.Click += onClickHandler;
			if (data.MoveEvent != null)
				button.Move += data.MoveEvent;
			splitContainer.Panel2.Controls.Add(button);
			// Keeps the button drawn above the docked pane that fills Panel2.
			button.BringToFront();
		}

		private EventHandler UpdateFootnoteWidgetEvent(SplitContainer splitContainer, bool toggleOpen)
		{
			return (o, e) =>
			{
				Rectangle buttonBounds = Rectangle.Empty;

				// buttonBounds stays Rectangle.Empty when the sender is not a Button.
				if (o is Button button)
					buttonBounds = button.RectangleToScreen(button.ClientRectangle);

				// BringToFront moves each button to the start of Panel2.Controls, so the last
				// entry is the pane control added in AddSecondaryPane.
				splitContainer.ActiveControl = splitContainer.Panel2.Controls[splitContainer.Panel2.Controls.Count - 1];

				MultipaneForm form = this.ParentForm as MultipaneForm;
				if (form != null)
					form.UpdateFootnoteWidget(buttonBounds, splitContainer, toggleOpen);
			};
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
