/*
 * Defines two named highlight color values, Light and Bright, gathers them in an array, and maps
 * each value to a localized display string.
 */
using NetLoc;
using PtxUtils;
using System;

namespace Paratext.ToolsMenu
{
    public sealed class HighlightColor : EnumType
    {
        /// <summary>
        /// Private so the type itself is never instantiated; its values exist only as
        /// Enum&lt;HighlightColor&gt; fields.
        /// </summary>
        private HighlightColor() { }

        public static readonly Enum<HighlightColor> Light = new Enum<HighlightColor>("Light");
        public static readonly Enum<HighlightColor> Bright = new Enum<HighlightColor>("Bright");

        public static Enum<HighlightColor>[] HighlightColorCollection = {
            Light,
            Bright
        };
    }

    public static class HighlightColorExtensions
    {
        /// <summary>
        /// Matches by equality against the two static values; any other value gets the generic
        /// localized fallback text.
        /// </summary>
        public static string LocalizedString(this Enum<HighlightColor> highlightColor)
        {
            if (highlightColor == HighlightColor.Light)
            {
                return Localizer.Str("HighlightColor_1", "Light");
            }
            else if (highlightColor == HighlightColor.Bright)
            {
                return Localizer.Str("HighlightColor_2", "Bright");
            }
            else
            {
                return Localizer.Str("HighlightColor_3", "Unrecognized HighlightColor Type");
            }
        }
    }

}
