/*
 * Implements IDocHTML over a FirefoxHtmlEditor. Each call reads the editor's current Gecko
 * document and wraps what it finds in HTMLElementAdaptor or HTMLElementCollectionAdaptor. ID
 * lookups retry once after an InvalidComObjectException by releasing the DOM document, and COM
 * failures there return null instead of propagating.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Adaptor.GeckoExtensions;
using Gecko;
using quavitra;
using Object = System.Object;

namespace Adaptor
{
	internal class DocHTMLAdaptor : IDocHTML
	{
		#region Instance variables/constructor/destructor
		private readonly FirefoxHtmlEditor _geckoWebBrowser;
		public DocHTMLAdaptor (FirefoxHtmlEditor adaptor)
		{
			_geckoWebBrowser = adaptor;
		}
		#endregion Instance variables/constructor/destructor

		#region Methods

		/// <summary>
		/// With retry true, an InvalidComObjectException releases the DOM document and calls back
		/// in with retry false, so there is at most one retry. With retry false, the same exception
		/// falls through to the final null.
		/// </summary>
		private IHTMLElement GetElementByIDInner(string idval, bool retry)
		{
			try
			{
				var geckoDocument = _geckoWebBrowser.Document;
				if (geckoDocument == null)
				{
					return null;
				}
				var geckoHtmlElement = geckoDocument.GetHtmlElementById(idval);
				return HTMLElementAdaptor.CreateElementAdaptor(_geckoWebBrowser, geckoHtmlElement);
			}
			catch (InvalidComObjectException)
			{
				Trace.TraceWarning(string.Format("InvalidComObjectException in GetElementByID for id {0} retry:{1} ",
					idval, retry));
				try
				{
					if (retry)
					// Release the dom document and get it again and retry
					{
						// FinalReleaseComObject drops every reference count the runtime wrapper
						// holds, not just one.
						Marshal.FinalReleaseComObject(_geckoWebBrowser.DomDocument);
						var innerRet = GetElementByIDInner(idval, false);
						Trace.TraceWarning("retry success: {0}",innerRet!=null);
						return innerRet;
					}
				}
				catch
				// pretend nothing happend
				{
					return null;
				}
			}
			return null;
		}

		public IHTMLElement GetElementByID(string idval)
		{
			try
			{
				// COMException is caught here, while InvalidComObjectException is handled inside
				// GetElementByIDInner.
				return GetElementByIDInner(idval, true);
			}
			catch (COMException)
			// pretend nothing happend
			{
				Trace.TraceWarning("COMException ignored in GetElementByID for id " + idval);
				return null;
			}
		}

		public IHTMLElementCollection GetElementsByTagName(string tagname)
		{
			var geckoDocument = _geckoWebBrowser.Document;
			// A missing document yields an empty collection instead of null.
			var geckoHtmlElements = geckoDocument?.GetElementsByTagName(tagname) ?? Enumerable.Empty<GeckoHtmlElement>();
			return new HTMLElementCollectionAdaptor(_geckoWebBrowser, geckoHtmlElements);
		}

		public bool ExecCommand(string cmdID)
		{
			// Matching is case-insensitive, so "Unselect" and "UNSELECT" both take the unselect
			// path; any other command throws.
			string lower = cmdID.ToLowerInvariant();
			if (lower == "unselect")
			{
				// Bit of a hack, but so simple, why not??
				_geckoWebBrowser.SetInsertionPoint(0);
				return true;
			}
			throw new NotImplementedException(string.Format("ExecCommand {0} is not implemented", cmdID));
		}
		#endregion Methods

		public IHTMLElementCollection GetElementsByClassName(string className)
		{
			// Results are cast to GeckoHtmlElement before being wrapped.
			var elements = _geckoWebBrowser.Document.GetElementsByClassName(className);
			return new HTMLElementCollectionAdaptor(_geckoWebBrowser,
				elements.Cast<Gecko.GeckoHtmlElement>() );
		}
	}
}
