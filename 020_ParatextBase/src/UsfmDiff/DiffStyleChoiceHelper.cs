/*
 * Keeps a diff change style choice in sync across up to three optional toolstrip hosts and the
 * application settings. The constructor fills each non-null host with one checkable item per
 * style, tags each item with its style, and checks the current one. Clicking an item sets
 * DiffStyle, which updates checks and images, raises DiffStyleChanged and saves the choice. A
 * settings change goes through the same update path without saving. Dispose detaches the settings
 * handler.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ProjectComments;
using Paratext.Base.Properties;
using Paratext.Base.SharedSettings;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// A Helper class for including DiffChangeStyle choices in menus
	/// </summary>
	public class DiffStyleChoiceHelper : IDisposable
	{
		/// <summary>
		/// Raised with the new style only when the style actually changes, whether a user click or
		/// a settings change caused it.
		/// </summary>
		public event Action<DiffChangeStyle> DiffStyleChanged;

		private readonly ToolStripDropDownButton styleButton;
		private readonly ToolStripSplitButton styleSplitButton;
		private readonly ToolStripMenuItem menuItem;
		private DiffChangeStyle currentStyle;

		public DiffStyleChoiceHelper(ToolStripDropDownButton styleButton,
			ToolStripSplitButton styleSplitButton, ToolStripMenuItem menuItem,
			DiffChangeStyle initialStyle)
		{
			this.styleButton = styleButton;
			this.styleSplitButton = styleSplitButton;
			this.menuItem = menuItem;
			currentStyle = initialStyle;

			// Every host gets the same four items in the same order. Each host gets its own item
			// instances, because a WinForms toolstrip item can belong to only one owner at a time.
			if (styleButton != null)
			{
				styleButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.BlueGray));
				styleButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.RedGreen));
				styleButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.UnderlineStrikeThrough));
				styleButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.Underlinesuperscript));
			}

			if (styleSplitButton != null)
			{
				styleSplitButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.BlueGray));
				styleSplitButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.RedGreen));
				styleSplitButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.UnderlineStrikeThrough));
				styleSplitButton.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.Underlinesuperscript));
			}

			if (menuItem != null)
			{
				menuItem.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.BlueGray));
				menuItem.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.RedGreen));
				menuItem.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.UnderlineStrikeThrough));
				menuItem.DropDownItems.Add(CreateChoiceItem(DiffChangeStyle.Underlinesuperscript));
			}

			UpdateChangeStyleChecked();

			// Settings.Default holds this handler until Dispose removes it.
			Settings.Default.SettingChanging += DefaultSettingChanging;
		}

		public void Dispose()
		{
			Settings.Default.SettingChanging -= DefaultSettingChanging;
		}

		/// <summary>
		/// DiffStyle this instance gets or sets.
		/// </summary>
		public DiffChangeStyle DiffStyle
		{
			get { return currentStyle; }
			set
			{
				// Only a real change is saved, so setting the current style again writes nothing.
				bool isNewStyle = ChangeStyleInternal(value);
				if (isNewStyle)
				{
					CommentEditorForm.SaveDiffStyle(value);
				}
			}
		}

		private void DefaultSettingChanging(object sender,
			System.Configuration.SettingChangingEventArgs e)
		{
			// Runs on every setting change, not only on the style. The style is re-read from the
			// user settings and applied without saving, and ChangeStyleInternal does nothing when
			// the value is unchanged.
			ChangeStyleInternal(PtxUtils.EnumUtils.ParseString<DiffChangeStyle>(
				DependencyLookup.Get<IParatextUserSettings>().CompareChangeStyle));
		}

		private void ChoiceItem_Clicked(object sender, EventArgs args)
		{
			var item = (ToolStripMenuItem) sender;
			DiffStyle = (DiffChangeStyle) item.Tag;
		}

		private ToolStripMenuItem CreateChoiceItem(DiffChangeStyle style)
		{
			var item = new ToolStripMenuItem(NameForStyle(style), ImageForStyle(style), ChoiceItem_Clicked);
			// The name comes from the enum name, for example "diffStyle.RedGreen". Tag holds the
			// style that ChoiceItem_Clicked and UpdateChangeStyleChecked read back.
			item.Name = "diffStyle." + style.ToString();
			item.Tag = style;
			return item;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string NameForStyle(DiffChangeStyle style)
		{
			switch (style)
			{
				case DiffChangeStyle.RedGreen:
					return Localizer.Str("DiffStyleChoiceHelper_1", "Green/Red highlight");
				case DiffChangeStyle.UnderlineStrikeThrough:
					return Localizer.Str("DiffStyleChoiceHelper_2", "Underline/Strikethrough");
				case DiffChangeStyle.Underlinesuperscript:
					return Localizer.Str("DiffStyleChoiceHelper_3", "Underline/Superscript");
				case DiffChangeStyle.BlueGray:
					return Localizer.Str("DiffStyleChoiceHelper_4", "Blue/Gray highlight");
			}
			// Any value outside the four cases gets this unlocalized label.
			return "Unknown style";
		}

		private static Image ImageForStyle(DiffChangeStyle style)
		{
			switch (style)
			{
				case DiffChangeStyle.RedGreen:
					return Resources.Display_Style_Green_Red_Highlight;
				case DiffChangeStyle.UnderlineStrikeThrough:
					return Resources.Display_Style_Underline_Strikethrough;
				case DiffChangeStyle.Underlinesuperscript:
					return Resources.Display_Style_Underline_Superscript;
				case DiffChangeStyle.BlueGray:
					// The blue/gray icon follows the HighlightColor setting: "Bright" picks the
					// high-contrast image and any other value picks the normal one.
					switch(Settings.Default.HighlightColor)
					{
						case "Bright":
							return Resources.Display_Style_Blue_Gray_Highlight_High_Contrast;
						default:
							return Resources.Display_Style_Blue_Gray_Highlight;
					}
			}
			// Returning null lets UpdateChangeStyleChecked keep the host's existing image through
			// ??.
			return null;
		}

		private bool ChangeStyleInternal(DiffChangeStyle newStyle)
		{
			if (currentStyle != newStyle)
			{
				currentStyle = newStyle;
				UpdateChangeStyleChecked();

				if(DiffStyleChanged != null)
				{
					DiffStyleChanged(newStyle);
				}

				return true;
			}

			return false;
		}

		private void UpdateChangeStyleChecked()
		{
			if(styleButton != null)
			{
				// The loop casts every drop-down item to ToolStripMenuItem and its Tag to
				// DiffChangeStyle, so these hosts must hold only items made by CreateChoiceItem.
				foreach(ToolStripMenuItem choice in styleButton.DropDownItems)
				{
					choice.Checked = ((DiffChangeStyle) choice.Tag) == currentStyle;
				}
				styleButton.Image = ImageForStyle(currentStyle) ?? styleButton.Image;
			}
			if (styleSplitButton != null)
			{
				foreach (ToolStripMenuItem choice in styleSplitButton.DropDownItems)
				{
					choice.Checked = ((DiffChangeStyle) choice.Tag) == currentStyle;
				}
				styleSplitButton.Image = ImageForStyle(currentStyle) ?? styleSplitButton.Image;
			}
			if (menuItem != null)
			{
				foreach (ToolStripMenuItem choice in menuItem.DropDownItems)
				{
					choice.Checked = ((DiffChangeStyle) choice.Tag) == currentStyle;
				}
				menuItem.Image = ImageForStyle(currentStyle) ?? menuItem.Image;
			}
		}
	}
}
