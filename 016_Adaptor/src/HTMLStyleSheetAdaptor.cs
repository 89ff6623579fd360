/*
 * Adapts a Gecko style sheet to IHTMLStyleSheet, with only the CSS text readable and writable;
 * every other member throws NotImplementedException. SetCssText writes the new text into the node
 * that owns the sheet and, if that write leaves the sheet with no owner node, stores the owner's
 * parent in _cachedParent. GetCssText reads the owner node's text while one exists, and otherwise
 * searches the cached parent for a style child. The fallback therefore only finds text after
 * SetCssText has run on this instance.
 */
using System;
using System.Linq;
using quavitra;
using Gecko;

public class HTMLStyleSheetAdaptor : IHTMLStyleSheet
{
	private readonly GeckoStyleSheet m_styleSheet;
	/// <summary>
	/// Set only when setting the text leaves the sheet with no owner node; it stays null otherwise,
	/// and GetCssText then returns an empty string.
	/// </summary>
	private GeckoElement _cachedParent;

	/// ------------------------------------------------------------------------------------
	public HTMLStyleSheetAdaptor(GeckoStyleSheet styleSheet)
	{
		m_styleSheet = styleSheet;
	}

	public void SetTitle(string p)
	{
		throw new System.NotImplementedException();
	}

	public string GetTitle()
	{
		throw new System.NotImplementedException();
	}


	public IHTMLStyleSheet GetParentStyleSheet()
	{
		throw new System.NotImplementedException();
	}

	public IHTMLElement GetOwningElement()
	{
		throw new System.NotImplementedException();
	}

	public void SetDisabled(bool p)
	{
		throw new System.NotImplementedException();
	}

	public bool GetDisabled()
	{
		throw new System.NotImplementedException();
	}

	public bool GetReadOnly()
	{
		throw new System.NotImplementedException();
	}

	public IHTMLStyleSheetsCollection GetImports()
	{
		throw new System.NotImplementedException();
	}

	public void SetHref(string p)
	{
		throw new System.NotImplementedException();
	}

	public string GetHref()
	{
		throw new System.NotImplementedException();
	}

	public string GetStyleSheetType()
	{
		throw new System.NotImplementedException();
	}

	public string GetId()
	{
		throw new System.NotImplementedException();
	}

	public int AddImport(string bstrURL, int lIndex)
	{
		throw new System.NotImplementedException();
	}

	public int AddRule(string bstrSelector, string bstrStyle, int lIndex)
	{
		throw new System.NotImplementedException();
	}

	public void RemoveImport(int lIndex)
	{
		throw new System.NotImplementedException();
	}

	public void RemoveRule(int lIndex)
	{
		throw new System.NotImplementedException();
	}

	public void SetMedia(string p)
	{
		throw new System.NotImplementedException();
	}

	public string GetMedia()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// With no sheet or no owner node the new text is ignored and nothing is cached.
	/// </summary>
	public void SetCssText(string p)
	{
		if (m_styleSheet?.OwnerNode == null)
		{
			return; // we could potentially try inserting.
		}

		var parentNode = m_styleSheet.OwnerNode.ParentElement;
		m_styleSheet.OwnerNode.TextContent = p;

		// After the text changes, we can no longer access the parent, so save a reference to it.
		if(m_styleSheet.OwnerNode == null)
			_cachedParent = parentNode;
	}

	/// <summary>
	/// Example: after SetCssText detaches the sheet from a style element under a head element, this
	/// looks through the head's element children and returns the inner HTML of the first style
	/// element found.
	/// </summary>
	public string GetCssText()
	{
		if (m_styleSheet == null || m_styleSheet.OwnerNode == null)
		{
			if (_cachedParent == null)
			{
				return string.Empty; // the parent was <link> and no longer has a child styleSheet.
			}

			// the parent was <style> and is still OK.
			foreach (var element in _cachedParent.ChildNodes.Where(node => node.NodeType == NodeType.Element).Select(node => (GeckoHtmlElement) node).Where(element => element.TagName.ToLowerInvariant() == "style"))
			{
				// Returning inside the loop means only the first style child, in child order, is
				// read.
				return element.InnerHtml; // should just be one;
			}

			// Reached when the cached parent has no style element children.
			return string.Empty;
		}

		return m_styleSheet.OwnerNode.TextContent;
	}

	public IHTMLStyleSheetRulesCollection GetRules()
	{
		throw new System.NotImplementedException();
	}
}
