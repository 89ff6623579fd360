/*
 * Adapts a plug-in's annotation to the editor's Annotation type: the selection is converted once
 * in the constructor, while style, icon, hover text and clicks are forwarded to the plug-in object
 * on each use.
 */
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.PluginInterfaces;
using PtxUtils;

namespace Paratext.Base.Plugins
{
	/// <summary>A plug-in's annotation shown in the text: its style class is annot_ + the plug-in's style name</summary>
	internal sealed class PluginAnnotation : Annotation
	{
		private readonly IPluginAnnotation annotation;

		public PluginAnnotation(IPluginAnnotation annotation)
		{
			this.annotation = annotation;
			ScriptureSelection = annotation.ScriptureSelection.Convert();
		}

		public ScriptureSelection ScriptureSelection { get; }

		public ScriptureSelection RecalculatedScriptureSelection { get; set; }

		public string Style => "annot_" + annotation.StyleName;

		public string Icon => annotation.Icon;

		public string HoverText => annotation.HoverText;

		public bool Click(int button, bool onIcon, object control, Coordinates point)
		{
			// The plug-in's handler runs inside PluginUtils.IgnorePluginCallbackErrors, and the
			// editor's Coordinates are turned into a System.Drawing.Point for it.
			return PluginUtils.IgnorePluginCallbackErrors(
				() => annotation.Click(button, onIcon, new System.Drawing.Point(point.X, point.Y)));
		}
	}
}
