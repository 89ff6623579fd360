/*
 * Copies a Coordinates' X and Y into a System.Drawing Point.
 */
using System.Drawing;

namespace PtxUtils.UI
{
	public static class CoordinatesEx
	{
		public static Point ConvertToPoint(this Coordinates obj)
		{
			return new Point(obj.X, obj.Y);
		}
	}
}
