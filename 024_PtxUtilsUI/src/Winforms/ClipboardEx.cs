/*
 * Wraps the WinForms Clipboard calls so that failures become return values instead of exceptions:
 * the setters report false, GetText returns an empty string, GetDataObject returns null and
 * ContainsText returns false.
 */
using System;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public class ClipboardEx
	{
		public static bool SetText(string text, TextDataFormat format = TextDataFormat.UnicodeText)
		{
			try
			{
				// Any exception from the clear or the set, including the one Clipboard.SetText
				// throws for null or empty text, is swallowed and reported as false.
				System.Windows.Forms.Clipboard.Clear();
				System.Windows.Forms.Clipboard.SetText(text, format);
				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

		public static bool SetDataObject(IDataObject obj)
		{
			try
			{
				System.Windows.Forms.Clipboard.Clear();
				// True asks the clipboard to keep the data after the application exits.
				System.Windows.Forms.Clipboard.SetDataObject(obj, true);
				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

		public static string GetText()
		{
			try
			{
				return System.Windows.Forms.Clipboard.GetText();
			}
			catch
			{
				return "";
			}
		}

		public static IDataObject GetDataObject()
		{
			try
			{
				return System.Windows.Forms.Clipboard.GetDataObject();
			}
			catch
			{
				return null;
			}
		}

		public static bool ContainsText()
		{
			try
			{
				return System.Windows.Forms.Clipboard.ContainsText();
			}
			catch
			{
				return false;
			}
		}
	}
}
