/*
 * Tests whether a point lies in a triangle by checking the sign of the point against each edge.
 */
using System.Drawing;

namespace PtxUtils.UI
{
	public sealed class Triangle
	{
		public readonly Point P1, P2, P3;

		public Triangle(Point p1, Point p2, Point p3)
		{
			P1 = p1; P2 = p2; P3 = p3;
		}

		/// <summary>
		/// Returns true unless the edge signs disagree, so a point exactly on an edge, where a sign
		/// is zero, counts as inside.
		/// </summary>
		public bool PointInside(Point p)
		{
			float d1 = Sign(p, P1, P2);
			float d2 = Sign(p, P2, P3);
			float d3 = Sign(p, P3, P1);

			bool hasNeg = (d1 < 0) || (d2 < 0) || (d3 < 0);
			bool hasPos = (d1 > 0) || (d2 > 0) || (d3 > 0);

			return !(hasNeg && hasPos);
		}

		private static float Sign(Point p1, Point p2, Point p3)
		{
			return (p1.X - p3.X) * (p2.Y - p3.Y) - (p2.X - p3.X) * (p1.Y - p3.Y);
		}
	}
}
