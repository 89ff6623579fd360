using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace quavitra
{
	/// <summary>
	/// Provides various utility functions that can be used when an application uses Geckofx for HTML-based controls.
	/// </summary>
	public static class HtmlAdaptorUtils
	{
		private const string startFragment = "<!--StartFragment-->";
		private const string endFragment = "<!--EndFragment-->";
		private const string startFragmentLibre = "StartFragment:0";
		private const string endElementLibre = "</body>";

		/// <summary>
		/// Extracts and returns html from the formatted html data placed on the clipboard
		/// by other applications.
		/// </summary>
		/// <param name="html">the formatted html data from the clipboard</param>
		/// <param name="prependZeroWidthSpace">true to insert Unicode character 65279
		/// (UTF-8 zero width space) at the start of the returned html</param>
		/// <returns>the html data as a string</returns>
		public static string ExtractHtmlContentFromClipboardFormattedHtml(string html,
			bool prependZeroWidthSpace)
		{
			if (string.IsNullOrEmpty(html))
				return null;

			var startIndex = html.IndexOf(startFragment);
			var endIndex = html.IndexOf(endFragment);
			// Without both comment markers, fall back to the StartFragment header value and the
			// first "</body>", ignoring case.
			if (startIndex == -1 || endIndex == -1)
			{
				startIndex = GetLibreOfficeIndex(html, startFragmentLibre);
				endIndex = html.IndexOf(endElementLibre, StringComparison.OrdinalIgnoreCase);
				if (startIndex == -1 || endIndex == -1)
					return null;
			}
			else
				startIndex += startFragment.Length;
			// Substring throws if the end position lies before the start.
			html = html.Substring(startIndex, endIndex - startIndex)
				.TrimEnd(' ', '\r', '\n');

			if (prependZeroWidthSpace)
				html = "\xFEFF" + html; // Insert Unicode character 65279 (UTF-8 zero width space).

			return html;
		}

		/// <summary>
		/// Returns the input string formatted according to the Windows requirement for a
		/// string that is to be copied to the clipboard as html. In particular it
		/// adds a header that contains the index of various parts of the string
		/// as well as correctly marking the beginning and end of the part of
		/// the string to be treated as html.
		/// </summary>
		public static byte[] FormatAsHtml(string html)
		{
			var encoding = Encoding.UTF8;

			string firstPart = "<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" " +
				"content=\"text/html; charset=" + encoding.WebName +
				"\">\r\n<title>HTML clipboard</title>\r\n</head>\r\n<body>\r\n" + startFragment;
			const string secondPart = endFragment + "\r\n</body>\r\n</html>\r\n";

			const string header = "Version:0.9\r\nStartHTML:{0:000000}\r\nEndHTML:{1:000000}\r\nStartFragment:{2:000000}\r\nEndFragment:{3:000000}\r\n";
			// Each offset is zero-filled to six digits, so a header built with zeros has the same
			// byte length as the final one while every offset stays below 1,000,000. That length
			// is 89 bytes, so StartHTML is always 89.
			var headerByteCount = encoding.GetByteCount(string.Format(header, 0, 0, 0, 0));
			var startHtml = headerByteCount;
			// firstPart ends with the StartFragment comment, so this offset points just after it.
			var startFragmentIndex = headerByteCount + encoding.GetByteCount(firstPart);
			// Offsets are UTF-8 byte counts, not string lengths; a fragment "éa" puts EndFragment
			// 3 bytes past StartFragment.
			var endFragmentIndex = startFragmentIndex + encoding.GetByteCount(html);
			var endHtml = endFragmentIndex + encoding.GetByteCount(secondPart);

			html = string.Format(header, startHtml, endHtml, startFragmentIndex, endFragmentIndex)
				+ firstPart + html + secondPart;
			return encoding.GetBytes(html);
		}

		/// <summary>
		/// Returns the html data on the clipboard, in the Windows html clipboard format,
		/// as a string. Made from
		/// https://stackoverflow.com/questions/11615808/get-html-from-cliboard-excluding-windows-copy-fragment-html-marker
		/// </summary>
		public static string GetConvertedHtmlStringFromClipboard()
		{
			IDataObject data = PtxUtils.UI.Winforms.ClipboardEx.GetDataObject();
			if (data == null)
				return null;
			if (!data.GetDataPresent(DataFormats.Html))
				return null;

			// Get the html data as UTF-8.
			byte[] bytes = HtmlFromIDataObject.GetHtml(data);
			if (bytes == null)
				return null;

			// The string still starts with the Version/StartHTML header;
			// ExtractHtmlContentFromClipboardFormattedHtml strips it.
			return Encoding.UTF8.GetString(bytes);
		}

		private static int GetLibreOfficeIndex(string html, string indexLabel)
		{
			var result = -1;
			// The label includes the first padding zero, so a value written without leading zeros
			// is not found.
			var indexLabelPosn = html.IndexOf(indexLabel, StringComparison.Ordinal);
			if (indexLabelPosn != -1) // Found
			{
				// html text will be 0-padded to 11 spaces after index label.
				string indexStr = html.Substring(indexLabelPosn, indexLabel.Length + 11);
				string[] parts = indexStr.Split(':');
				// A value of all zeros trims to an empty string, fails to parse and gives -1.
				if (!int.TryParse(parts[1].TrimStart('0'), out result)) // Remove the 0 padding.
					return -1;
			}
			return result;
		}

		/// <summary>
		/// The HtmlFromIDataObject class is a copy of GetHtmlDataFromDataObject from DataObject
		/// found in referencesource on github https://github.com/Microsoft/referencesource/blob/master/System.Windows.Forms/winforms/Managed/System/WinForms/DataObject.cs
		/// It has to be copied because the obvious reference to GetHtmlDataFromDataObject
		/// in System.Windows.Forms.DataObject is "internal static", and therefore cannot
		/// be referenced outside that assembly.
		/// </summary>
		private static class HtmlFromIDataObject
		{
			// Used to handle P-Invoked calls for memory management on GetHtmlDataFromDataObject.
			[DllImport("kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true)]
			private static extern IntPtr GlobalLock(HandleRef handle);

			[DllImport("kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true)]
			private static extern bool GlobalUnlock(HandleRef handle);

			[DllImport("kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true)]
			private static extern int GlobalSize(HandleRef handle);

			#region Source obtained from referencesource project.

			// Retrieve the HTML header data format and make sure the data is there in the IDataObject.
			// Then, copy that data buffer into a byte buffer.
			//                                                    data - the IDataObject to get the HTML data from
			internal static byte[] GetHtml(System.Windows.Forms.IDataObject data)           // this string is already UTF-8
			{
				// If data is not a COM data object, comdata is null and the call below throws; the
				// catch then returns null.
				var comdata = data as System.Runtime.InteropServices.ComTypes.IDataObject;

				// TYMED_HGLOBAL asks for a global memory handle, which is why the buffer is read
				// through GlobalLock and GlobalSize.
				var etc = new System.Runtime.InteropServices.ComTypes.FORMATETC
				{
					cfFormat = (short)DataFormats.GetFormat(DataFormats.Html).Id,
					dwAspect = System.Runtime.InteropServices.ComTypes.DVASPECT.DVASPECT_CONTENT,
					lindex = -1,
					tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL
				};

				System.Runtime.InteropServices.ComTypes.STGMEDIUM stgmedium;
				try
				{
					var hr = comdata.QueryGetData(ref etc);
					if (hr != 0)
						return null;
				}
				catch (Exception)
				{
					return null;
				}

				try
				{
					comdata.GetData(ref etc, out stgmedium);
				}
				catch (Exception)
				{
					return null;
				}

				if (stgmedium.unionmember == IntPtr.Zero)
					return null;

				// Now, copy the data buffer into a byte buffer.                
				var pText = stgmedium.unionmember;
				var nPinnedPtr = new HandleRef(null, pText);

				byte[] bytes = null;

				try
				{
					var pinnedPtr = GlobalLock(nPinnedPtr);
					// A global block can be larger than the data placed in it, so the array may
					// end with extra bytes.
					var size = GlobalSize(nPinnedPtr);
					bytes = new byte[size];
					Marshal.Copy(pinnedPtr, bytes, 0, size);
				}
				catch (Exception)
				{
				}
				finally
				{
					// Unlocking in finally keeps the lock balanced even when the copy throws; a
					// failed copy returns null.
					GlobalUnlock(nPinnedPtr);
				}

				return bytes;
			}

			#endregion Source obtained from referencesource project.
		}
	}
}
