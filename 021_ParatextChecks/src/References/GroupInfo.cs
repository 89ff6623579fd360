/*
 * Holds the text and start index of one regex capture; null or empty text means the group did not
 * match. Equality, hashing and the == and != operators compare Text only, so captures at different
 * indexes are equal. The implicit string conversion lets a value be appended or concatenated as
 * its text.
 */
using System;
using System.Text.RegularExpressions;

namespace Paratext.Checks.References
{
    public struct GroupInfo
    {
        /// <summary>
        /// Default value: Text is null, so Matched is false and Length is 0.
        /// </summary>
        public static readonly GroupInfo NotMatched;
        public readonly string Text;
        public readonly int Index;

        public bool Matched => !String.IsNullOrEmpty(Text);

        public int Length => Text == null ? 0 : Text.Length;

        public GroupInfo(Capture capture) : this(capture.Value, capture.Index) { }

        public GroupInfo(string text, int index)
        {
            Text = text;
            Index = index;
        }

        public string CleanedText => PtxUtils.StringUtils.ConvertVernacularNumbers(Text);

        public override bool Equals(object obj)
        {
            return obj is GroupInfo && ((GroupInfo)obj).Text == Text;
        }

        public override int GetHashCode()
        {
            return Text.GetHashCode();
        }

        public override string ToString()
        {
            return Text ?? "- not matched -";
        }

        public static implicit operator string(GroupInfo info)
        {
            return info.Text;
        }

        public static bool operator ==(GroupInfo i1, GroupInfo i2)
        {
            return i1.Text == i2.Text;
        }

        public static bool operator !=(GroupInfo i1, GroupInfo i2)
        {
            return i1.Text != i2.Text;
        }
    }
}
