/*
 * Gives Python a read-only view of one stylesheet tag. Each property forwards to the wrapped
 * ScrTag and casts enums to ints, so scripts see only numbers, strings and booleans. The
 * constructor is internal, so instances come from this assembly, as ScrTextPy.NthTag does.
 */
using Paratext.Data;
using PtxUtils;

namespace Paratext.Python
{
    public sealed class ScrTagPy
    {
        readonly ScrTag tag;

        internal ScrTagPy(ScrTag tag)
        {
            this.tag = tag;
        }

        public bool Bold => tag.Bold;

        /// <summary>
        /// A tag with no raw colour reports 0 rather than null.
        /// </summary>
        public int Color => tag.RawColor ?? 0;

        public string Description => tag.Description;

        public string Encoding => tag.Encoding;

        public string Endmarker => tag.Endmarker;

        public int FirstLineIndent => tag.FirstLineIndent;

        public int FontSize => tag.FontSize;

        public string Fontname => tag.Fontname;

        /// <summary>
        /// Decided only by whether the marker text ends with an asterisk, as "f*" does, and not by
        /// the tag's Endmarker value.
        /// </summary>
        public bool IsEndMarker => tag.Marker.EndsWith('*');

        public bool Italic => tag.Italic;

        /// <summary>
        /// The enum is passed on as its underlying number, so a script must know the numbering
        /// itself. The same holds for StyleType, TextProperties and TextType below.
        /// </summary>
        public int JustificationType => (int)tag.JustificationType;

        public int LeftMargin => tag.LeftMargin;

        public int LineSpacing => tag.LineSpacing;

        public string Marker => tag.Marker;

        public string Name => tag.Name;

        public bool NotRepeatable => tag.NotRepeatable;

        public string OccursUnder => tag.OccursUnder;

        public int Rank => tag.Rank;

        public int RightMargin => tag.RightMargin;

        public bool SmallCaps => tag.SmallCaps;

        public int SpaceAfter => tag.SpaceAfter;

        public int SpaceBefore => tag.SpaceBefore;

        public int StyleType => (int)tag.StyleType;

        public bool Subscript => tag.Subscript;

        public bool Superscript => tag.Superscript;

        public int TextProperties => (int)tag.TextProperties;

        public int TextType => (int)tag.TextType;

        public bool Underline => tag.Underline;

        public string XMLTag => tag.XMLTag;
    }
}
