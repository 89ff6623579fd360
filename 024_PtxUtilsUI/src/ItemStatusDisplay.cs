/*
 * Maps a status string to display styling: "+" gets green, a Wingdings font and "✓" text, "-" gets
 * red and "x", and anything else black and "?".
 */
using System.Drawing;

namespace PtxUtils.UI
{
    public class ItemStatusDisplay
    {
        private static Font wingdingsFont;
        private static Font arialFont;
        /// <summary>
        /// Size offset the cached fonts were built with; it starts at zero.
        /// </summary>
        private static int _adjust;

        public static Font Font(string status, int adjust)
        {
            // Any change in adjust drops both cached fonts so they are rebuilt at 10 + adjust
            // points, e.g. adjust 2 gives 12.
            if (_adjust != adjust)
            {
                // reset the fonts if the adjustment changes
                wingdingsFont = null;
                arialFont = null;
                _adjust = adjust;
            }
            if (status == "+")
            {
                if (wingdingsFont == null)
                    wingdingsFont = new Font("Wingdings", 10 + adjust);
                return wingdingsFont;
            }
            else
            {
                if (arialFont == null)
                    arialFont = new Font("Arial", 10 + adjust);
                return arialFont;
            }
        }

        public static Color Color(string status)
        {
            if (status == "+")
                return System.Drawing.Color.Green;
            if (status == "-")
                return System.Drawing.Color.Red;
            return System.Drawing.Color.Black;
        }

        public static string Text(string status)
        {
            if (status == "+")
                return "✓";
            if (status == "-")
                return "x";
            return "?";

        }
    }
}
