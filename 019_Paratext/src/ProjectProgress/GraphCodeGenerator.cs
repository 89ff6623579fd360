using System;
using System.Globalization;
using System.Text;
using Paratext.Data.Themes;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Base class for classes that produce JavaScript code for drawing graph data.
	/// </summary>
	public abstract class GraphCodeGenerator
	{
		// ReSharper disable once InconsistentNaming
		private const float fontOutlineLineWidth = 2.7f;

		/// <summary>
		/// These fields mirror the canvas state already emitted, so an unchanged setting is not
		/// written again. They stay correct only while all style output goes through these helpers.
		/// </summary>
		private LineDash lastLineDash;
		private string lastFillStyle;
		private string lastTextAlign;
		private string lastLineStyle;
		private float lastLineWidth;
		private int lastTextSize;

		#region Helper functions

		/// <summary>
		/// Append the code to do a fill on the current path.
		/// </summary>
		/// <param name="fillStyle">Either a string color or a gradient object</param>
		/// <param name="lineWidth">If &gt; 0, also draw a border with this width</param>
		/// <param name="lineStyle">Color of border line to draw if <c>lineWidth</c> &gt; 0.
		/// Defaults black.</param>
		protected void AppendFillPathCode(StringBuilder strBldr, string fillStyle,
			float lineWidth = 0, string lineStyle = null)
		{
			if (lineStyle == null)
				lineStyle = Theme.Current.GetColorInfo("line_black").GetHexAsStr(true);
			// The path is closed before filling so that the optional border stroke also draws the
			// closing edge.
			strBldr.AppendLine("context.closePath();");
			if (fillStyle != lastFillStyle)
			{
				strBldr.Append("context.fillStyle = '").Append(fillStyle).AppendLine("';");
				lastFillStyle = fillStyle;
			}
			strBldr.AppendLine("context.fill();");
			if (lineWidth > 0)
				AppendDrawLineCode(strBldr, lineWidth, lineStyle);
		}

		// Notes:
		// DashPixels and GapPixels is how long each dash is (in canvas pixels) and how many pixels
		// each gap is.
		protected void AppendDrawLineCode(StringBuilder strBldr, float lineWidth, string lineStyle,
			LineDash lineDash = null)
		{
			if (lineStyle != lastLineStyle)
			{
				strBldr.Append("context.strokeStyle = '").Append(lineStyle).AppendLine("';");
				lastLineStyle = lineStyle;
			}
			if (lineWidth != lastLineWidth)
			{
				// Invariant culture keeps the decimal point a '.', so 2.7 is never written as
				// "2,7" in the script.
				strBldr.Append("context.lineWidth = '").Append(lineWidth.ToString(CultureInfo.InvariantCulture))
					.AppendLine("';");
				lastLineWidth = lineWidth;
			}
			// Equals is used because LineDash compares by value, so two new LineDash(4, 2)
			// instances count as unchanged.
			if (!Equals(lineDash, lastLineDash))
			{
				strBldr.Append("context.setLineDash([");
				if (lineDash != null)
					strBldr.Append(lineDash.DashPixels).Append(", ").Append(lineDash.GapPixels);
				// If lineDash is null, setLineDash will be called with an empty array, which
				// is the way to make the solid lines we want.
				strBldr.AppendLine("]);");
				lastLineDash = lineDash;
			}
			strBldr.AppendLine("context.stroke();");
		}

		/// <param name="fillStyle">Defaults to "text_normal" theme color</param>
		/// <param name="alignment">Defaults to "center"</param>
		/// <param name="lineStyle">For font outline; defaults to null (nothing)</param>
		protected void AppendTextCode(StringBuilder strBldr, string textCode, int textSize,
			string xCode, string yCode, string alignment = "center", string fillStyle = null, string lineStyle = null)
		{
			if (fillStyle == null)
				fillStyle = Theme.Current.GetColorInfo("text_normal").GetHexAsStr(true);

			// The cache starts at 0, so the first call with any nonzero size always emits the
			// font.
			if (textSize != lastTextSize)
			{
				strBldr.AppendFormat("context.font = '{0}pt sans-serif';", textSize).AppendLine();
				lastTextSize = textSize;
			}

			if (alignment != lastTextAlign)
			{
				strBldr.AppendFormat("context.textAlign = '{0}';", alignment).AppendLine();
				lastTextAlign = alignment;
			}

			// Font outline:
			if (lineStyle != null)
			{
				// Emitted unconditionally, but the cache is still updated so the next line draw
				// can skip an identical stroke style.
				strBldr.AppendFormat("context.strokeStyle = '{0}';", lineStyle).AppendLine();
				lastLineStyle = lineStyle;

				// The outline always uses its fixed width, so the cached width is updated here. A
				// later line draw that asks for a different width then re-emits it.
				if (lastLineWidth != fontOutlineLineWidth)
				{
					strBldr.Append("context.lineWidth = '")
						.Append(fontOutlineLineWidth.ToString(CultureInfo.InvariantCulture)).AppendLine("';");
					lastLineWidth = fontOutlineLineWidth;
				}

				// Unless the x and y coordinates are already integers, need (N) | 0 to make them so.
				// Otherwise canvas interpolates the output colors and lines look antialiased
				// even though the line width is 1px.
				strBldr.AppendFormat("context.strokeText({0}, ({1}) | 0, ({2}) | 0);", textCode, xCode, yCode)
					.AppendLine();
			}

			// The fill is drawn after the outline so the stroke does not cover the inside of the
			// glyphs.
			if (lastFillStyle != fillStyle)
			{
				strBldr.AppendFormat("context.fillStyle = '{0}';", fillStyle).AppendLine();
				lastFillStyle = fillStyle;
			}

			// Unless the x and y coordinates are already integers, need (N) | 0 to make them so.
			// Otherwise canvas interpolates the output colors and lines look antialiased
			// even though the line width is 1px.
			strBldr.AppendFormat("context.fillText({0}, ({1}) | 0, ({2}) | 0);", textCode, xCode, yCode).AppendLine();
		}

		/// <summary>
		/// Called after context.restore(), because the canvas then reverts to the saved settings
		/// and the cached values no longer match it.
		/// </summary>
		protected void ClearSettingsCache()
		{
			lastFillStyle = null;
			lastTextAlign = null;
			lastTextSize = 0;
			lastLineStyle = null;
			lastLineWidth = 0f;
		}
		#endregion

		#region Local classes

		protected sealed class LineDash
		{
			public readonly int DashPixels;
			public readonly int GapPixels;

			public LineDash(int dashPixels, int gapPixels)
			{
				DashPixels = dashPixels;
				GapPixels = gapPixels;
			}

			public override int GetHashCode()
			{
				// Multiplying by 397 spreads DashPixels so that swapped pairs such as (4, 2) and
				// (2, 4) usually hash differently.
				return (DashPixels * 397) ^ GapPixels;
			}

			public override bool Equals(object obj)
			{
				var otherDash = obj as LineDash;
				return otherDash != null && otherDash.DashPixels == DashPixels && otherDash.GapPixels == GapPixels;
			}
		}

		/// <summary>
		/// Pairs context.save() with context.restore() in a using block and resets the cache on
		/// exit, so styles set inside the block are not assumed afterwards.
		/// </summary>
		protected sealed class ContextSave : IDisposable
		{
			private readonly StringBuilder strBldr;
			private readonly GraphCodeGenerator owner;

			public ContextSave(StringBuilder strBldr, GraphCodeGenerator owner)
			{
				this.strBldr = strBldr;
				this.owner = owner;
				strBldr.AppendLine("context.save();");
			}

			public void Dispose()
			{
				strBldr.AppendLine("context.restore();");
				owner.ClearSettingsCache();
			}
		}
		#endregion
	}
}
