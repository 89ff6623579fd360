/*
 * Assembles HTML for canvas-based charts. Each AppendCanvasElement call writes a canvas element
 * into the caller's builder and adds that canvas's drawing script to a private buffer. Finish then
 * appends the whole buffer as one script block. Finish must come after all canvas markup has been
 * written, so the script runs once those elements exist in the page.
 */
using System.Text;

namespace Paratext.ProjectProgress
{
	public class CanvasCreator
	{
		readonly StringBuilder scriptBldr = new StringBuilder(10000);

		public CanvasCreator ()
		{
			scriptBldr.Append (@"<script>""use strict"";");
		}

		public void AppendCanvasElement (StringBuilder strBldr, string id, string drawCode, int height, bool forPrint, string widthCode, string tooltip = null)
		{
			// The title attribute is emitted only when a tooltip is given.
			strBldr.AppendFormat ("<div><canvas id='{0}'{1}/></div>", id, tooltip != null ? $" title='{tooltip}'" : "");
			// Each canvas's code is wrapped in its own immediately invoked function, so the canvas
			// and context variables used by drawCode do not clash between charts.
			scriptBldr.AppendFormat (@"(function() {{
                    var
                    // Obtain a reference to the canvas element using its id.
                    canvas = document.getElementById('{0}'),
                    // Obtain a graphics context on the canvas element for drawing.
                    context = canvas.getContext('2d', {{alpha:false}});", id);
			// For printing, the chart is drawn once at a fixed size and copied as a data URL into
			// an element whose id is the canvas id plus "Img", which must exist in the page.
			if (forPrint) {
				scriptBldr.AppendFormat ("canvas.width = {0};", widthCode).AppendLine ();
				scriptBldr.AppendFormat ("canvas.height = {0};", height).AppendLine ();
				scriptBldr.AppendLine (drawCode);
				scriptBldr.AppendFormat ("document.getElementById('{0}Img').src = canvas.toDataURL();", id).AppendLine ();
			} else {
				// Interactive mode redraws on every window resize, because assigning canvas.width
				// or canvas.height clears the canvas. widthCode is inserted as a JavaScript
				// expression.
				scriptBldr.AppendLine (@"
                    // Display custom canvas.
                    function redraw() {");
				scriptBldr.Append (drawCode);
				// Doubled braces are literal braces in the format string; {0} and {1} receive
				// widthCode and height.
				scriptBldr.AppendFormat (@"}}
    
                    // Runs each time the DOM window resize event fires.
                    // Resets the canvas dimensions to match window, then draws the new borders accordingly.
                    function resizeCanvas() {{
                      canvas.width = {0};
                      canvas.height = {1};
                      redraw();
                    }} 

                    function initialize() {{
                      // Register an event listener to call the resizeCanvas() function each time the window is resized.
                      window.addEventListener('resize', resizeCanvas, false);
                      // Draw canvas border for the first time.
                      resizeCanvas();
                    }}
    
                    // Start listening to resize events and draw canvas.
                    initialize();", widthCode, height).AppendLine ();
			}
			scriptBldr.AppendLine ("})();");
		}

		public void Finish (StringBuilder strBldr)
		{
			strBldr.Append (scriptBldr);
			strBldr.Append ("</script>");
		}
	}
}
