/*
 * Generates JavaScript source that draws a project progress line graph on an HTML canvas,
 * expecting `canvas` and `context` to exist where the script runs. The constructor fixes the data,
 * the shown date range and the estimated completion date, and reads its colors from the print or
 * screen theme. CreateDrawCode then writes, in order, layout variables, a clipped layer of
 * schedule shading and progress lines, the axis grid, milestone symbols and vertical milestone
 * lines, so later parts paint over earlier ones. Data points are given as days since startDate and
 * effort, and a canvas transform maps them to pixels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Paratext.Data.Themes;
using static Paratext.ProjectProgress.GraphCodeGenerator;

namespace Paratext.ProjectProgress
{
	internal sealed class LineGraphCodeGenerator : GraphCodeGenerator
	{
		private const float progressLineWidth = 3;
		private const float estimatedCompletionLineWidth = 3;
		private const float registryCompletionLineWidth = 2;
		private const float planCompletionLineWidth = 2;
		private const float progressMilestoneLineWidth = 1.5f;
		private const float symbolOutlineLineWidth = 1.5f;
		private const float graphBoundsLineWidth = 4;
		private const float yearTickLineWidth = 2;

		private static readonly LineDash estimatedCompletionDash = new LineDash(5, 7);
		private static readonly LineDash registryCompletionDash = new LineDash(7, 5);
		private static readonly LineDash planCompletionDash = new LineDash(3, 3);

		private readonly string symbolOutlineStyle;
		private readonly string blackStyle;
		private readonly string darkGrayStyle;
		private readonly string lightGrayStyle;
		private readonly LineGraphDataSet graphData;
		private readonly DateTime startDate;
		private readonly DateTime endDate;
		/// <summary>
		/// Computed once in the constructor from the chosen months of progress; null or
		/// DateTime.MaxValue keeps the estimate line and its marker from being drawn.
		/// </summary>
		private readonly DateTime? estimatedCompletionDate;
		/// <summary>
		/// Selects the print theme and omits the red and green schedule shading.
		/// </summary>
		private readonly bool forPrint;

		public LineGraphCodeGenerator(LineGraphDataSet graphData, DateTime startDate, DateTime endDate,
			int monthsOfProgressToCalculateCompletion, bool forPrint)
		{
			this.graphData = graphData;
			this.startDate = startDate;
			this.endDate = endDate;
			this.forPrint = forPrint;
			this.estimatedCompletionDate =
				graphData.EstimateCompletionDate(monthsOfProgressToCalculateCompletion);

			// Each style is a hex color string from the theme chosen by forPrint, read once here.
			this.darkGrayStyle = LineGraphTheme.GetColorInfo("progress_line_graph").GetHexAsStr();
			this.lightGrayStyle = LineGraphTheme.GetColorInfo("line_darker_gray").GetHexAsStr();
			this.blackStyle = LineGraphTheme.GetColorInfo("line_black").GetHexAsStr();
			this.symbolOutlineStyle = LineGraphTheme.GetColorInfo("background_window").GetHexAsStr();
		}

		public string CreateDrawCode()
		{
			var strBldr = new StringBuilder();

			// The header must come first, because every later snippet refers to the variables it
			// declares.
			AppendVariableHeader(strBldr);
			using (new ContextSave(strBldr, this))
			{
				// Clip to graph area
				AppendLinePathCode(strBldr, new PathPoint("progressOffsetX", "gridHeight", false),
					new PathPoint("progressOffsetX", "5", false),
					new PathPoint("progressOffsetX + progressWidth", "5", false),
					new PathPoint("progressOffsetX + progressWidth", "gridHeight", false));
				// Keeps shading and lines that run past the date range or above the top inside the
				// plot rectangle, from x progressOffsetX to its right edge and from y 5 down to
				// gridHeight.
				strBldr.AppendLine("context.clip();");

				if (!forPrint)
					AppendScheduleBackgroundCode(strBldr);

				AppendProgressChartCode(strBldr);
			}

			// Grid, symbols and milestone lines are written outside this clip; the grid sets its
			// own, taller clip.
			AppendGraphGridCode(strBldr);

			AppendSymbolDrawCode(strBldr);

			AppendProgressMilestoneLines(strBldr);

			return strBldr.ToString();
		}

		private Paratext.Data.Themes.Theme LineGraphTheme =>
			forPrint ? Paratext.Data.Themes.Theme.CurrentPrint : Paratext.Data.Themes.Theme.Current;

		private void AppendVariableHeader(StringBuilder strBldr)
		{
			// Leaves 48 px left of the plot and 7 px right; progressOffsetY, the zero-effort line,
			// equals gridHeight, since both work out to canvas.height - 40.
			strBldr.AppendLine("var progressWidth = canvas.width - 55;");
			strBldr.AppendLine("var progressHeight = canvas.height - 50;");
			strBldr.AppendLine("var progressOffsetX = 48;");
			strBldr.AppendLine("var progressOffsetY = progressHeight + 10;");
			// Pixels per day across the shown range: canvas.width 555 and a 1000-day range give
			// 500 / 1000 = 0.5, so day 200 lands at x 48 + 100 = 148.
			strBldr.AppendFormat("var progressScaleWidth = progressWidth / {0};",
				DaysSinceStart(this.endDate).ToString(CultureInfo.InvariantCulture)).AppendLine();
			// The divisor is the negated total effort, so the scale is negative and more effort
			// moves up the canvas: with canvas.height 250 and total effort 50, progressHeight is
			// 200, the scale is -4, effort 0 lands at y 210 and effort 50 at y 10.
			strBldr.AppendFormat("var progressScaleHeight = progressHeight / {0};",
				(-this.graphData.TotalEffortForProject).ToString(CultureInfo.InvariantCulture)).AppendLine();
			strBldr.AppendLine("var gridHeight = canvas.height - 40;");

			strBldr.AppendLine("context.lineCap = 'round';");
			strBldr.AppendLine("context.lineJoin = 'round';");
		}

		private void AppendScheduleBackgroundCode(StringBuilder strBldr)
		{
			// Without a registry target date there is no shading.
			if (graphData.RegistryCompletionDate == null)
				return;

			// Red area: the region right of and below the straight target line from zero effort at
			// the history start to full effort on the registry date, extended across to endDate.
			AppendProgressPathCode(strBldr,
				new ProgressPoint(graphData.HistoryStartDate, 0, false),
				new ProgressPoint(graphData.RegistryCompletionDate.Value,
					graphData.TotalEffortForProject, false),
				new ProgressPoint(endDate, graphData.TotalEffortForProject, false),
				new ProgressPoint(endDate, 0, false));
			AppendFillPathCode(strBldr, LineGraphTheme.GetColorInfo("background_light_red").GetHexAsStr());

			// Green area: the triangle left of and above that same target line.
			AppendProgressPathCode(strBldr,
				new ProgressPoint(graphData.HistoryStartDate, 0, false),
				new ProgressPoint(graphData.HistoryStartDate,
					graphData.TotalEffortForProject, false),
				new ProgressPoint(graphData.RegistryCompletionDate.Value,
					graphData.TotalEffortForProject, false));
			AppendFillPathCode(strBldr, LineGraphTheme.GetColorInfo("background_light_green").GetHexAsStr());
		}

		private void AppendProgressChartCode(StringBuilder strBldr)
		{
			// Dashed straight target line from zero effort at the history start to full effort at
			// the registry completion date.
			AppendProgressPathCode(strBldr,
				new ProgressPoint(graphData.HistoryStartDate, 0, false),
				new ProgressPoint(graphData.RegistryCompletionDate, graphData.TotalEffortForProject, false));
			AppendDrawLineCode(strBldr, registryCompletionLineWidth, lightGrayStyle, registryCompletionDash);

			// Projection from today's completed effort to full effort, drawn only when an estimate
			// exists and is below DateTime.MaxValue.
			if (estimatedCompletionDate != null && estimatedCompletionDate < DateTime.MaxValue)
			{
				AppendProgressPathCode(strBldr,
					new ProgressPoint(graphData.TodayDate, graphData.TotalCompletedEffort, false),
					new ProgressPoint(estimatedCompletionDate, graphData.TotalEffortForProject, false));
				AppendDrawLineCode(strBldr, estimatedCompletionLineWidth, darkGrayStyle, estimatedCompletionDash);
			}

			// The plan projection is drawn only when its date is below DateTime.MaxValue and still
			// after today.
			if (graphData.EstimatedPlanCompletionDate < DateTime.MaxValue &&
			    graphData.EstimatedPlanCompletionDate > graphData.TodayDate)
			{
				AppendProgressPathCode(strBldr,
					new ProgressPoint(graphData.TodayDate, graphData.TotalCompletedEffort, false),
					new ProgressPoint(graphData.EstimatedPlanCompletionDate,
						graphData.TotalEffortForProject, false));
				AppendDrawLineCode(strBldr, planCompletionLineWidth, darkGrayStyle, planCompletionDash);
			}

			// The actual progress line plots running totals: daily values 2, 3 and 5 give points
			// at efforts 2, 5 and 10. The lambda adds to totalEffortCompleted as it runs, so
			// ToArray has to enumerate it exactly once and in the collection's order.
			float totalEffortCompleted = 0;
			AppendProgressPathCode(strBldr,
				graphData.CompletedEffortPerDay.Select(pair =>
				{
					totalEffortCompleted += pair.Value;
					return new ProgressPoint(pair.Key, totalEffortCompleted, false);
				}).ToArray());
			// Solid and drawn last in the clipped layer, so it lies over the projections.
			AppendDrawLineCode(strBldr, progressLineWidth, blackStyle);
		}

		private void AppendProgressMilestoneLines(StringBuilder strBldr)
		{
			// Collects the vertical lines for today and for each visible target date into one path
			// that is stroked once at the end.
			var linePoints = new List<ProgressPoint>(8);
			if (InRange(graphData.TodayDate))
			{
				// Today's line runs from 86% of full effort down to zero; its two labels sit at
				// today's x in pixels, at y 25 and y 40.
				linePoints.Add(new ProgressPoint(graphData.TodayDate,
					graphData.TotalEffortForProject * .86f, false));
				linePoints.Add(new ProgressPoint(graphData.TodayDate, 0, false));

				var xPos = DaysSinceStart(graphData.TodayDate);
				var today = NetLoc.Localizer.Str("LineGraphCodeGenerator_1", "Today");
				AppendTextCode(strBldr, "\"" + today + "\"", 12,
					$"progressOffsetX + progressScaleWidth * {xPos.ToString(CultureInfo.InvariantCulture)}", 25.ToString(),
					"center", darkGrayStyle, symbolOutlineStyle);

				// Truncates toward zero: 12.5 completed of 40 total is 31.25, shown as 31%.
				var completedProgressPercent = (int)(graphData.TotalCompletedEffort * 100 / graphData.TotalEffortForProject);
				var percentCompleteStr = "(" + completedProgressPercent + "%)";
				AppendTextCode(strBldr, '\'' + percentCompleteStr + '\'', 10, $"progressOffsetX + progressScaleWidth * {xPos.ToString(CultureInfo.InvariantCulture)}",
					40.ToString(), "center", darkGrayStyle, symbolOutlineStyle);
			}

			if (graphData.RegistryCompletionDate.HasValue &&
			    InRange(graphData.RegistryCompletionDate))
			{
				// NewStart is true whenever an earlier pair exists, so each vertical line starts
				// with moveTo instead of being joined to the previous one by a diagonal.
				linePoints.Add(new ProgressPoint(graphData.RegistryCompletionDate,
					graphData.TotalEffortForProject, linePoints.Count > 0));
				linePoints.Add(new ProgressPoint(graphData.RegistryCompletionDate, 0, false));
			}

			// Same future-only condition as the plan projection line and its symbol.
			if (InRange(graphData.EstimatedPlanCompletionDate) &&
			    graphData.EstimatedPlanCompletionDate > graphData.TodayDate)
			{
				linePoints.Add(new ProgressPoint(graphData.EstimatedPlanCompletionDate,
					graphData.TotalEffortForProject, linePoints.Count > 0));
				linePoints.Add(new ProgressPoint(graphData.EstimatedPlanCompletionDate, 0, false));
			}

			if (InRange(estimatedCompletionDate))
			{
				linePoints.Add(new ProgressPoint(estimatedCompletionDate, graphData.TotalEffortForProject,
					linePoints.Count > 0));
				linePoints.Add(new ProgressPoint(estimatedCompletionDate, 0, false));
			}

			if (linePoints.Count > 0)
			{
				AppendProgressPathCode(strBldr, linePoints.ToArray());
				AppendDrawLineCode(strBldr, progressMilestoneLineWidth, lightGrayStyle);
			}
		}

		private void AppendGraphGridCode(StringBuilder strBldr)
		{
			int yearStep;
			int totalYears;
			List<PathPoint> verticalTickPathPoints;
			using (new ContextSave(strBldr, this))
			{
				// Reaches down to gridHeight + 20 rather than gridHeight, so the tick marks and
				// year labels under the axis still show.
				AppendLinePathCode(strBldr,
					new PathPoint("progressOffsetX", "gridHeight + 20", false),
					new PathPoint("progressOffsetX", "5", false),
					new PathPoint("progressOffsetX + progressWidth", "5", false),
					new PathPoint("progressOffsetX + progressWidth", "gridHeight + 20", false));
				strBldr.AppendLine("context.clip();");

				totalYears = endDate.Year - startDate.Year;
				// Aims for about ten labelled years: a 2010 to 2035 range gives 25 / 10 = 2, so
				// every second year counted from the start year is major; ranges under ten years
				// label every year.
				yearStep = totalYears / 10;
				if (yearStep == 0)
					yearStep = 1;

				verticalTickPathPoints = new List<PathPoint>(30);
				for (int year = startDate.Year; year <= endDate.Year; ++year)
				{
					// Only 1 January dates inside the range get a tick, so the start year's tick
					// is skipped unless startDate is itself 1 January, though majors are still
					// counted from startDate.Year.
					var yearStart = new DateTime(year, 1, 1, 0, 0, 0);
					if (!InRange(yearStart))
						continue;
					bool isMajor = (year - startDate.Year) % yearStep == 0;
					var xStr = DaysSinceStart(yearStart).ToString(CultureInfo.InvariantCulture);
					// Major ticks rise 10 px above the axis and minor ones 5 px.
					var yStr = isMajor ? "gridHeight - 10" : "gridHeight - 5";
					verticalTickPathPoints.Add(new PathPoint(xStr, yStr, verticalTickPathPoints.Count > 0));
					verticalTickPathPoints.Add(new PathPoint(xStr, "gridHeight", false));
					if (isMajor)
					{
						// The label's x is turned into pixels with the same scale, because text is
						// written outside the transform.
						AppendTextCode(strBldr, '\'' + yearStart.Year.ToString() + '\'', 9,
							$"progressOffsetX + progressScaleWidth * {xStr}", "gridHeight + 16", "center",
							darkGrayStyle);
					}
				}

				using (new ContextSave(strBldr, this))
				{
					// Scales only x (days to pixels) and shifts by the left margin; y stays in
					// pixels.
					strBldr.AppendLine("context.transform(progressScaleWidth, 0, 0, 1, progressOffsetX, 0);");
					AppendLinePathCode(strBldr, verticalTickPathPoints.ToArray());
				}
				// Stroked after the inner scope for the same reason as in AppendProgressPathCode,
				// so the ticks keep their set width.
				AppendDrawLineCode(strBldr, yearTickLineWidth, darkGrayStyle);
			}

			// Left axis and bottom axis as one L-shaped stroke.
			AppendLinePathCode(strBldr,
				new PathPoint("progressOffsetX", "10", false),
				new PathPoint("progressOffsetX", "gridHeight", false),
				new PathPoint("progressOffsetX + progressWidth", "gridHeight", false));
			AppendDrawLineCode(strBldr, graphBoundsLineWidth, darkGrayStyle);

			AppendTextCode(strBldr, "'100%'", 12, "progressOffsetX - 5", "15", "right", darkGrayStyle);
			AppendTextCode(strBldr, "'0%'", 12, "progressOffsetX - 5", "canvas.height - 35", "right", darkGrayStyle);

			// Tall end ticks at both edges of the range, labelled with startDate and endDate as
			// yyyy-MM.
			AppendLinePathCode(strBldr,
				new PathPoint("progressOffsetX", "gridHeight", false),
				new PathPoint("progressOffsetX", "gridHeight + 20", false));
			AppendDrawLineCode(strBldr, yearTickLineWidth, darkGrayStyle);
			AppendTextCode(strBldr, '\'' + startDate.ToString("yyyy-MM") + '\'', 9,
				"progressOffsetX", "canvas.height - 5", "left", darkGrayStyle);

			AppendLinePathCode(strBldr,
				new PathPoint("progressOffsetX + progressWidth", "gridHeight", false),
				new PathPoint("progressOffsetX + progressWidth", "gridHeight + 20", false));
			AppendDrawLineCode(strBldr, yearTickLineWidth, darkGrayStyle);
			AppendTextCode(strBldr, '\'' + endDate.ToString("yyyy-MM") + '\'', 9, "canvas.width - 5",
				"canvas.height - 5", "right", darkGrayStyle);
		}

		private void AppendSymbolDrawCode(StringBuilder strBldr)
		{
			// Each symbol gets its own JavaScript variables in canvas pixels, worked out as the
			// transform would: left margin plus scaled days, zero line plus scaled effort. Target
			// markers sit at full effort, the top of the plot.
			if (InRange(graphData.RegistryCompletionDate))
			{
				strBldr.Append("var regCompPointX = progressOffsetX + progressScaleWidth * ")
					.Append(DaysSinceStart(graphData.RegistryCompletionDate).ToString(CultureInfo.InvariantCulture))
					.AppendLine(";");
				strBldr.Append("var regCompPointY = progressOffsetY + progressScaleHeight * ")
					.Append(graphData.TotalEffortForProject.ToString(CultureInfo.InvariantCulture)).AppendLine(";");
				AppendGraphSymbolCode(strBldr, GraphSymbol.TargetRegistry, "regCompPointX", "regCompPointY");
			}

			if (InRange(estimatedCompletionDate))
			{
				strBldr.Append("var estCompPointX = progressOffsetX + progressScaleWidth * ")
					.Append(DaysSinceStart(estimatedCompletionDate).ToString(CultureInfo.InvariantCulture))
					.AppendLine(";");
				strBldr.Append("var estCompPointY = progressOffsetY + progressScaleHeight * ")
					.Append(graphData.TotalEffortForProject.ToString(CultureInfo.InvariantCulture)).AppendLine(";");
				AppendGraphSymbolCode(strBldr, GraphSymbol.EstimatedCompletion, "estCompPointX", "estCompPointY");
			}

			if (InRange(graphData.EstimatedPlanCompletionDate) &&
			    graphData.EstimatedPlanCompletionDate > graphData.TodayDate)
			{
				strBldr.Append("var estPlanPointX = progressOffsetX + progressScaleWidth * ")
					.Append(DaysSinceStart(graphData.EstimatedPlanCompletionDate).ToString(CultureInfo.InvariantCulture))
					.AppendLine(";");
				strBldr.Append("var estPlanPointY = progressOffsetY + progressScaleHeight * ")
					.Append(graphData.TotalEffortForProject.ToString(CultureInfo.InvariantCulture)).AppendLine(";");
				AppendGraphSymbolCode(strBldr, GraphSymbol.EstimatedPlanCompletion, "estPlanPointX",
					"estPlanPointY");
			}

			// The last-scheduled marker sits at completed effort plus scheduled-but-incomplete
			// effort, shown only when that extra effort is positive and the item's date is in
			// range.
			if (graphData.ScheduledButNotCompleteEffort > 0 &&
			    graphData.LastScheduledItem != null &&
			    InRange(graphData.LastScheduledItem.Date))
			{
				strBldr.Append("var schedPointX = progressOffsetX + progressScaleWidth * ")
					.Append(DaysSinceStart(graphData.LastScheduledItem.Date).ToString(CultureInfo.InvariantCulture))
					.AppendLine(";");
				strBldr.Append("var schedPointY = progressOffsetY + progressScaleHeight * ")
					.Append((graphData.TotalCompletedEffort + graphData.ScheduledButNotCompleteEffort)
						.ToString(CultureInfo.InvariantCulture)).AppendLine(";");
				AppendGraphSymbolCode(strBldr, GraphSymbol.LastScheduled, "schedPointX", "schedPointY");
			}
		}

		private void AppendProgressPathCode(StringBuilder strBldr, params ProgressPoint[] linePoints)
		{
			// Builds the path under a transform that maps (days since startDate, effort) to
			// pixels. Callers stroke or fill after this returns, outside the ContextSave scope,
			// because canvas applies the transform to path points as they are added but to line
			// width at stroke time, so the steep scale does not distort the line.
			using (new ContextSave(strBldr, this))
			{
				strBldr.AppendLine(
					"context.transform(progressScaleWidth, 0, 0, progressScaleHeight, progressOffsetX, progressOffsetY);");
				AppendLinePathCode(strBldr,
					linePoints.Select(lp =>
						new PathPoint((float)(lp.Date - startDate).TotalDays, lp.Effort, lp.NewStart)).ToArray());
			}
		}

		private static void AppendLinePathCode(StringBuilder strBldr, params PathPoint[] pathPoints)
		{
			// Each call starts a fresh path.
			strBldr.AppendLine("context.beginPath();");
			var firstPathSection = true;
			foreach (var pathPoint in pathPoints)
			{
				// The first point always becomes moveTo, whatever its NewStart flag; each later
				// point draws with lineTo unless NewStart breaks the line there.
				if (!firstPathSection && !pathPoint.NewStart)
					strBldr.Append("context.lineTo(");
				else
				{
					strBldr.Append("context.moveTo(");
					firstPathSection = false;
				}

				// X and Y are written as given, as numbers or JavaScript expressions.
				strBldr.AppendFormat("{0}, {1});", pathPoint.X.ToString(CultureInfo.InvariantCulture),
						pathPoint.Y.ToString(CultureInfo.InvariantCulture))
					.AppendLine();
			}
		}

		private enum GraphSymbol
		{
			TargetRegistry,
			EstimatedCompletion,
			EstimatedPlanCompletion,
			LastScheduled
		}

		private void AppendGraphSymbolCode(StringBuilder strBldr, GraphSymbol symbol, string x, string y)
		{
			switch (symbol)
			{
				case GraphSymbol.TargetRegistry:
					// A 10 px square centred on (x, y).
					AppendLinePathCode(
						strBldr,
						new PathPoint(x + " - 5", y + " + 5", false),
						new PathPoint(x + " - 5", y + " - 5", false),
						new PathPoint(x + " + 5", y + " - 5", false),
						new PathPoint(x + " + 5", y + " + 5", false));
					AppendFillPathCode(strBldr, lightGrayStyle, progressMilestoneLineWidth,
						symbolOutlineStyle);
					break;

				case GraphSymbol.EstimatedCompletion:
					// A triangle with its apex 7 px above the point, since canvas y grows
					// downward.
					AppendLinePathCode(
						strBldr,
						new PathPoint(x + " - 5", y + " + 5", false),
						new PathPoint(x, y + " - 7", false),
						new PathPoint(x + " + 5", y + " + 5", false));
					AppendFillPathCode(strBldr, darkGrayStyle, progressMilestoneLineWidth,
						symbolOutlineStyle);
					break;

				case GraphSymbol.EstimatedPlanCompletion:
					strBldr.AppendLine("context.beginPath();");
					// A circle of radius 5.
					strBldr.AppendFormat("context.arc({0}, {1}, 5, 0, 2 * Math.PI, false);", x, y).AppendLine();
					AppendFillPathCode(strBldr, darkGrayStyle, progressMilestoneLineWidth,
						symbolOutlineStyle);
					break;

				case GraphSymbol.LastScheduled:
					strBldr.AppendLine("context.beginPath();");
					strBldr.AppendFormat("context.arc({0}, {1}, 3.5, 0, 2 * Math.PI, false);", x, y)
						.AppendLine();
					// A smaller circle with white fill and a dark gray outline, while the other
					// three symbols use the window background color as their outline.
					AppendFillPathCode(strBldr, "white", progressMilestoneLineWidth, darkGrayStyle);
					break;
			}
		}

		/// <summary>
		/// A data-space point: a date and an effort, turned into days since startDate by
		/// AppendProgressPathCode; NewStart starts a separate segment.
		/// </summary>
		private sealed class ProgressPoint
		{
			public readonly DateTime Date;
			public readonly float Effort;
			public readonly bool NewStart;

			/// <summary>
			/// A null date becomes DateTime.MinValue.
			/// </summary>
			public ProgressPoint(DateTime? date, float effort, bool newStart = false)
				: this(date ?? DateTime.MinValue, effort, newStart)
			{
			}

			public ProgressPoint(DateTime date, float effort, bool newStart = false)
			{
				Date = date;
				Effort = effort;
				NewStart = newStart;
			}

			public override string ToString()
			{
				return string.Format("({0}, {1}{2})", Date, Effort, NewStart ? ", new" : "");
			}
		}

		/// <summary>
		/// A canvas-space point whose coordinates are JavaScript expression strings, so they can
		/// refer to header variables such as gridHeight.
		/// </summary>
		private sealed class PathPoint
		{
			public readonly string X;
			public readonly string Y;
			public readonly bool NewStart;

			/// <summary>
			/// Invariant culture keeps '.' as the decimal separator, since a ',' in the generated
			/// JavaScript would split the argument list.
			/// </summary>
			public PathPoint(float x, float y, bool newStart = false) :
				this(x.ToString(CultureInfo.InvariantCulture), y.ToString(CultureInfo.InvariantCulture), newStart)
			{
			}

			public PathPoint(string x, string y, bool newStart = false)
			{
				X = x;
				Y = y;
				NewStart = newStart;
			}

			public override string ToString()
			{
				return string.Format("({0}, {1}{2})", X, Y, NewStart ? ", new" : "");
			}
		}

		/// <summary>
		/// A null date maps to 0, the left edge of the range.
		/// </summary>
		private float DaysSinceStart(DateTime? date)
		{
			if (date == null)
				return 0;
			return DaysSinceStart(date.Value);
		}

		/// <summary>
		/// Returns fractional days; dates before startDate give negative values.
		/// </summary>
		private float DaysSinceStart(DateTime date)
		{
			return (float)(date - startDate).TotalDays;
		}

		/// <summary>
		/// Null is never in range.
		/// </summary>
		private bool InRange(DateTime? date)
		{
			return date != null && InRange(date.Value);
		}

		/// <summary>
		/// Inclusive at both ends.
		/// </summary>
		private bool InRange(DateTime date)
		{
			return date >= startDate && date <= endDate;
		}
	}
}
