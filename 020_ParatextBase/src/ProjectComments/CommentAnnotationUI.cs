using System.Drawing;
using Paratext.InternalShared.ProjectComments;

namespace Paratext.Base.ProjectComments
{
	public static class CommentAnnotationUI
	{
		/// <summary>
		/// Performs the UI initializations (namely, assigning the font factory used by comment annotations)
		/// </summary>
		public static void Initialize()
		{
			// Each call builds a new Font from the given name and size.
			CommentAnnotation.FontFactory = (fontName, fontSize) => new Font(fontName, fontSize);
		}
	}
}
