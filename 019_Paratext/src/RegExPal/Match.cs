/*
 * Holds one regex match as start and end character offsets. Length is end minus start, so offsets
 * 5 and 9 give 4.
 */
namespace Paratext.RegExPal
{
    public struct Match
    {
        public readonly int StartPosition;
        public readonly int EndPosition;
        public Match(int startPosition, int endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        public int Length { get { return EndPosition - StartPosition; } }
    }
}
