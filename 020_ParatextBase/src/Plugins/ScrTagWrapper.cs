/*
 * Adapts a style tag to the plugin marker interfaces, with wrappers for character, note and
 * paragraph tags built over a shared base for name, marker and font styling. Each property reads
 * the tag's raw value, so a null on the tag comes back as null rather than a resolved default.
 */
using Paratext.Data;
using PU = Paratext.Base.Plugins.PluginUtils;
using System.Drawing;
using Paratext.PluginInterfaces;

namespace Paratext.Base.Plugins
{
	#region tag wrapper classes
	abstract class ScrTagWrapper : IStyledMarkerInfo
	{
		protected ScrTagWrapper(ScrTag tag)
		{
			this.tag = tag;
		}

		protected readonly ScrTag tag;

		#region IMarkerInfo Members

		public string Name
		{
			get { return tag.Name; }
		}

		public string Marker
		{
			get { return tag.Marker; }
		}
		#endregion

		#region IStyledMarkerInfo Members

		public string FontFamily
		{
			get { return tag.RawFontname; }
		}

		public int? FontSize
		{
			get { return tag.RawFontSize; }
		}

		public ArgbColor? ArgbColor
		{
			get
			{
				// Only a non-null raw color is converted, by reading tag.Color into the requested
				// form; otherwise the result is null.
				if (tag.RawColor != null)
					return new ArgbColor(tag.Color.ARGB);
				return null;
			}
		}

		public Color? Color
		{
			get
			{
				if (tag.RawColor != null)
					return tag.Color.ToColor();
				return null;
			}
		}
		public bool? Bold
		{
			get { return tag.RawBold; }
		}

		public bool? Italic
		{
			get { return tag.RawItalic; }
		}

		public bool? Superscript
		{
			get { return tag.RawSuperscript; }
		}

		public bool? Subscript
		{
			get { return tag.RawSubscript; }
		}

		public bool? Underline
		{
			get { return tag.RawUnderline; }
		}

		public bool? SmallCaps
		{
			get { return tag.RawSmallCaps; }
		}
		#endregion
	}

	class CharacterTagWrapper : ScrTagWrapper, ICharacterMarkerInfo
	{
		public CharacterTagWrapper(ScrTag tag) : base(tag)
		{
		}

		#region ICharacterMarkerInfo Members

		public string EndMarker
		{
			get { return tag.Endmarker; }
		}

		#endregion
	}

	/// <summary>
	/// Adds nothing to the character wrapper; it only lets a note tag be exposed as
	/// INoteMarkerInfo.
	/// </summary>
	class NoteTagWrapper : CharacterTagWrapper, INoteMarkerInfo
	{
		public NoteTagWrapper(ScrTag tag)
			: base(tag)
		{
		}
	}

	class ParagraphTagWrapper : ScrTagWrapper, IParagraphMarkerInfo
	{
		public ParagraphTagWrapper(ScrTag tag)
			: base(tag)
		{
		}

		#region IParagraphMarkerInfo Members

		public Justification? Justification
		{
			get
			{
				// A null justification stays null; otherwise PU.Convert maps the tag's value to
				// the plugin Justification type.
				var t = tag.RawJustificationType;
				if (t == null)
					return null;
				return PU.Convert(t.Value);
			}
		}

		public float? FirstLineIndent
		{
			get
			{
				// The raw value is unwrapped and returned as a float, with null kept as null. The
				// margin and line spacing properties follow the same pattern.
				var i = tag.RawFirstLineIndent;
				if (i == null)
					return null;
				return i.Value;
			}
		}

		public float? LeftMargin
		{
			get
			{
				var i = tag.RawLeftMargin;
				if (i == null)
					return null;
				return i.Value;
			}
		}

		public float? RightMargin
		{
			get
			{
				var i = tag.RawRightMargin;
				if (i == null)
					return null;
				return i.Value;
			}
		}

		public int? SpaceBefore
		{
			get { return tag.RawSpaceBefore; }
		}

		public int? SpaceAfter
		{
			get { return tag.RawSpaceAfter; }
		}

		public float? LineSpacing
		{
			get
			{
				var i = tag.RawLineSpacing;
				if (i == null)
					return null;
				return i.Value;
			}
		}
		#endregion
	}
	#endregion tag wrapper classes
}
