/*
 * Works as a WinForms extender provider that lets the designer attach theme colour and image names
 * to controls and tool strip items, and applies each as soon as it is set. Each Set method records
 * the name in its own dictionary keyed by the component, so the matching Get returns what was set.
 * It then looks up the current theme and assigns the value according to the component's type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Data.Themes;
using Paratext.SubsystemInterfaces;

namespace Paratext.Base.Themes
{
	using ColumnHeader = System.Windows.Forms.ColumnHeader;
	/// <summary>
	/// Gives the controls of a form or control the colours and images of the current theme by name (set in the
	/// designer): a fore or back colour, an image, or a button drawn as a link.
	/// </summary>
	[ProvideProperty("ThemeForeColor", typeof(Component))]
	[ProvideProperty("ThemeBackColor", typeof(Component))]
	[ProvideProperty("ThemeImage", typeof(Component))]
	[ProvideProperty("ThemeButtonAsLink", typeof(Button))]
	public class ThemeExtender : Component, IExtenderProvider, IThemeExtender
	{
		/// <summary>
		/// Keyed by component; an empty or null name is still stored so the designer reads back
		/// what it set.
		/// </summary>
		private readonly Dictionary<object, string> foreColors = new Dictionary<object, string>();
		private readonly Dictionary<object, string> backColors = new Dictionary<object, string>();
		private readonly Dictionary<object, string> images = new Dictionary<object, string>();
		private readonly HashSet<object> linkButtons = new HashSet<object>();

		/// <summary>Designer code brackets its settings with these; each setting applies at once.</summary>
		public void BeginInit() { }

		public void EndInit() { }

		public bool CanExtend(object extendee)
		{
			// The designer offers the four properties only for controls and tool strip items.
			return extendee is Control || extendee is ToolStripItem;
		}

		public ColorInfo GetColorInfo(string colorName)
		{
			return Theme.Current.GetColorInfo(colorName);
		}

		public string GetThemeForeColor(object component)
		{
			return foreColors.TryGetValue(component, out string name) ? name : null;
		}

		public void SetThemeForeColor(object component, string colorName)
		{
			foreColors[component] = colorName;
			// An empty name records the setting but leaves the component's current colour
			// untouched.
			if (string.IsNullOrEmpty(colorName))
				return;
			Color color = ThemeEx.GetColor(Theme.Current, colorName);
			// Types are tested in order; a column header has no colour of its own, so the colour
			// goes to its whole ListView, and a header not yet in one is skipped.
			if (component is Control control)
				control.ForeColor = color;
			else if (component is ToolStripItem item)
				item.ForeColor = color;
			else if (component is ColumnHeader header && header.ListView != null)
				header.ListView.ForeColor = color;
		}

		public string GetThemeBackColor(object component)
		{
			return backColors.TryGetValue(component, out string name) ? name : null;
		}

		public void SetThemeBackColor(object component, string colorName)
		{
			backColors[component] = colorName;
			if (string.IsNullOrEmpty(colorName))
				return;
			Color color = ThemeEx.GetColor(Theme.Current, colorName);
			// Only controls and tool strip items take a back colour; other components keep theirs.
			if (component is Control control)
				control.BackColor = color;
			else if (component is ToolStripItem item)
				item.BackColor = color;
		}

		public string GetThemeImage(object component)
		{
			return images.TryGetValue(component, out string name) ? name : null;
		}

		public void SetThemeImage(object component, string imageName)
		{
			images[component] = imageName;
			if (string.IsNullOrEmpty(imageName))
				return;
			Image image = ThemeEx.GetImage(Theme.Current, imageName);
			// ButtonBase is tested first and covers buttons, check boxes and radio buttons;
			// component types not listed take no image.
			if (component is ButtonBase button)
				button.Image = image;
			else if (component is ToolStripItem item)
				item.Image = image;
			else if (component is PictureBox picture)
				picture.Image = image;
			else if (component is Label label)
				label.Image = image;
		}

		public bool GetThemeButtonAsLink(object component)
		{
			return linkButtons.Contains(component);
		}

		/// <summary>A button drawn as a link: flat, with no border, in the link colour.</summary>
		public void SetThemeButtonAsLink(object component, bool asLink)
		{
			// Turning the setting off only forgets the component; its flat style, border and
			// colour stay as they were.
			if (!asLink)
			{
				linkButtons.Remove(component);
				return;
			}
			linkButtons.Add(component);
			// Membership is recorded for any component, but only a Button is restyled.
			if (component is Button button)
			{
				button.FlatStyle = FlatStyle.Flat;
				button.FlatAppearance.BorderSize = 0;
				button.ForeColor = ThemeEx.GetColor(Theme.Current, "text_link");
			}
		}
	}
}
