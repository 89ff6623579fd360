/*
 * Builds JavaScript that draws a two-part horizontal progress bar on a canvas. It first clears the
 * canvas to white, then draws a gray "before" segment from the left edge and a themed "since"
 * segment starting where the before segment ends. Each segment gets a rounded percentage label
 * when it is neither empty nor full. Percentages are fractions from 0 to 1 that scale
 * canvas.width. The emitted code expects variables named canvas and context in scope, which the
 * script wrapper in CanvasCreator defines.
 */
using System.Globalization;
using System.Text;
using PtxUtils;
using Paratext.Data.Themes;

namespace Paratext.ProjectProgress
{
	public class BarGraphCodeGenerator: GraphCodeGenerator
	{
		private const float smallestPrintablePercent = 0.2f;
		private const int    fontSize                = 8;

		private string beforeColor;
		private string sinceColor;

		public string CreateGraphCode(float beforePercent, float sincePercent, Theme theme)
		{
			// Colors are read from the theme on every call and kept in fields, because the Append
			// methods read them afterwards.
			beforeColor = theme.GetColorInfo("line_gray").GetHexAsStr(true);
			sinceColor  = theme.GetColorInfo("progress_since").GetHexAsStr(true);
			ClearSettingsCache();

			var strBldr = new StringBuilder();

			// Create a clearing rectangle to override default settings.
			AppendRectanglePathCode(strBldr, "0", "0", "canvas.width", "canvas.height");
			AppendFillPathCode(strBldr, "white", 0, null);

			// Invariant culture keeps '.' as the decimal separator that JavaScript needs. The "F"
			// format gives two decimals, so 0.333 becomes "0.33" and the width is canvas.width *
			// 0.33.
			strBldr.AppendFormat("var beforeWidth = canvas.width * {0};", beforePercent.ToString("F", CultureInfo.InvariantCulture));
			strBldr.AppendFormat("var sinceWidth = canvas.width * {0};", sincePercent.ToString("F", CultureInfo.InvariantCulture));
			AppendBeforeBar(strBldr, beforePercent);
			AppendSinceBar(strBldr, sincePercent);

			return strBldr.ToString();
		}

		private void AppendBeforeBar(StringBuilder strBldr, float beforePercent)
		{
			AppendRectanglePathCode(strBldr, "0", "0", "beforeWidth", "canvas.height");
			AppendFillPathCode(strBldr, beforeColor, 0, null);

			// A full or empty segment gets no label.
			if ((beforePercent > 0) && (beforePercent < 1))
			{
				strBldr.AppendFormat("var beforeText = '{0}%';", MathUtils.RoundToWholePercentage(beforePercent));
				strBldr.AppendFormat("var beforeMetrics = context.measureText(beforeText);");
				// This check runs in the browser: the label is drawn only if it fits inside the
				// segment with a 2px margin, or if there is no since segment for it to overlap.
				strBldr.AppendLine("if (beforeMetrics.width <= beforeWidth - 2 || sinceWidth == 0) {");
				// Above 20% the label is centered in the segment; otherwise it is left-aligned at
				// x=2. For example, 0.1 gives left alignment at 2.
				var xPos = beforePercent > smallestPrintablePercent ? "beforeWidth / 2" : "2";
				AppendTextCode(strBldr, "beforeText", fontSize,
					xPos, "canvas.height - 4",
					beforePercent > smallestPrintablePercent ? "center" : "left",
					null, null);
				strBldr.AppendLine("}");
			}
		}

		private void AppendSinceBar(StringBuilder strBldr, float sincePercent)
		{
			if (sincePercent > 0)
			{
				// The segment starts at beforeWidth, so the two bars sit side by side without
				// overlapping.
				AppendRectanglePathCode(strBldr, "beforeWidth", "0", "sinceWidth", "canvas.height");
				AppendFillPathCode(strBldr, sinceColor, 0, null);
			}

			// Unlike the before label, no fit check is emitted here. With before 0.3 and since
			// 0.1, the label is left-aligned at 2 + beforeWidth.
			if ((sincePercent != 0) && (sincePercent < 1))
			{
				var xPos = sincePercent > smallestPrintablePercent ? "beforeWidth + (sinceWidth / 2)" : "2 + beforeWidth";
				AppendTextCode(strBldr, "'" + MathUtils.RoundToWholePercentage(sincePercent) + "%'", fontSize,
					xPos, "canvas.height - 4",
					sincePercent > smallestPrintablePercent ? "center" : "left",
					null, null);
			}
		}

		private void AppendRectanglePathCode(StringBuilder strBldr,
			string xPos, string yPos, string width, string height)
		{
			// Starting a new path keeps the next fill from also repainting earlier rectangles.
			strBldr.AppendLine("context.beginPath();");
			strBldr.AppendFormat("context.rect({0}, {1}, {2}, {3});",
				xPos, yPos, width, height).AppendLine();
		}
	}
}
