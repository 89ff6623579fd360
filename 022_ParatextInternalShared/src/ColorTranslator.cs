/*
 * Formats a tag colour as an HTML hex colour with two uppercase hex digits per channel: R=255,
 * G=128, B=0 gives "#FF8000".
 */
using Paratext.Data;
using System;
using PtxUtils;

namespace Paratext.InternalShared
{
	public class ColorTranslator
	{
		public static object ToHtml(ScrTagColor tagColor)
		{
			return String.Format("#{0:X2}{1:X2}{2:X2}", tagColor.R, tagColor.G, tagColor.B);
		}
	}
}
