using quavitra;
using Gecko;
using System;
using System.Runtime.InteropServices;
using Gecko.DOM;
using UnicodeHelper;

// adapter is a lump of work because of various namespace clashes, so
// simply use it to wrap the required instance in out of scope wrapper class
namespace Adaptor
{
	// IMarkupServices2 replaces IMarkupServices for those interfaces that need to be dual
	// interface.  In general, when the IDL has _Deprecated_ in the name all the functions
	// need to be changed to removed 1 argument for everything except ParseGlobalEx, when
	// 2 need removing and 1 inserting.  Those interfaces where IMarkupServices2 is required
	// 
	// IMarkupServices : IMarkupServices2, V1Compatible
	// IMarkupPointer : IMarkupPointer2, V1Compatible
	// IDMarkupRange : IHTMLTxtRange, V1Compatible
	//
	// ITxtRange, IHTMLElement and IHTMLDocument are unaffected by Compat issues

	public class MarkupServicesAdaptor : HtmlDocumentAdaptor, IMarkupServices2
	{
		/// <summary>
		/// Exposes Gecko-backed pointers and ranges through the old markup services interface; only
		/// pointer creation and the two pointer/range conversions are implemented, every other
		/// member throws NotImplementedException.
		/// </summary>
		public MarkupServicesAdaptor(FirefoxHtmlEditor adaptor)
			: base(adaptor)
		{
		}

		public void CreateMarkupPointer(out IMarkupPointer ppPointer)
		{

			// Each call returns a new, independent pointer bound to the same editor, so callers
			// may hold several pointers at once.
			ppPointer = new MarkupPointerAdaptor(FirefoxHtmlEditor);
		}

		public void CreateMarkupContainer(IMarkupContainer ppMarkupContainer)
		{
			throw new NotImplementedException();
		}

		public void CreateElement(ELEMENT_TAG_ID tagID, string pchAttributes, IHTMLElement ppElement)
		{
			throw new NotImplementedException();
		}

		public void CloneElement(IHTMLElement pElemCloneThis, IHTMLElement ppElementTheClone)
		{
			throw new NotImplementedException();
		}

		public void InsertElement(IHTMLElement pElementInsert, IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish)
		{
			throw new NotImplementedException();
		}

		public void RemoveElement(IHTMLElement pElementRemove)
		{
			throw new NotImplementedException();
		}

		public void Remove(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish)
		{
			throw new NotImplementedException();
		}

		public void Copy(IMarkupPointer pPointerSourceStart, IMarkupPointer pPointerSourceFinish, IMarkupPointer pPointerTarget)
		{
			throw new NotImplementedException();
		}

		public void Move(IMarkupPointer pPointerSourceStart, IMarkupPointer pPointerSourceFinish, IMarkupPointer pPointerTarget)
		{
			throw new NotImplementedException();
		}

		public void InsertText(string pchText, int cch, IMarkupPointer pPointerTarget)
		{
			throw new NotImplementedException();
		}

		public void ParseString(string pchHTML, UInt32 dwFlags, IMarkupContainer ppContainerResult, IMarkupPointer ppPointerStart, IMarkupPointer ppPointerFinish)
		{
			throw new NotImplementedException();
		}

		public void ParseGlobal(int hglobalHTML, UInt32 dwFlags, IMarkupContainer ppContainerResult,
								IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish)
		{
			throw new NotImplementedException();
		}

		public void IsScopedElement(IHTMLElement pElement, bool pfScoped)
		{
			throw new NotImplementedException();
		}

		public void GetElementTagId(IHTMLElement pElement, ELEMENT_TAG_ID ptagId)
		{
			throw new NotImplementedException();
		}

		public void GetTagIDForName(string bstrName, ELEMENT_TAG_ID ptagId)
		{
			throw new NotImplementedException();
		}

		public void GetNameForTagID(ELEMENT_TAG_ID tagId, string pbstrName)
		{
			throw new NotImplementedException();
		}

		public void MovePointersToRange(IHTMLTxtRange pIRange, IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish)
		{
			// The casts assume the caller passes objects created by this adaptor family; any other
			// implementation throws InvalidCastException here.
			var adaptor = (HtmlRangeObjectAdaptor)pIRange;
			var startAdaptor = (MarkupPointerAdaptor)pPointerStart;
			var endAdaptor = (MarkupPointerAdaptor)pPointerFinish;


			// The end offset is start plus length, so a range at offset 10 with length 5 puts the
			// finish pointer at offset 15.
			var endOffset = adaptor.Offset + adaptor.Length;
			startAdaptor.SetLocation(adaptor.Offset, adaptor.GetStartPointer());
			endAdaptor.SetLocation(endOffset, adaptor.GetEndPointer());
		}

		public void MoveRangeToPointers(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish, IHTMLTxtRange pIRange)
		{
			// With "as", a range of another type leaves adaptor null and the next call throws
			// NullReferenceException rather than InvalidCastException.
			var adaptor = pIRange as HtmlRangeObjectAdaptor;

			adaptor.SetFromMarkupPointers(pPointerStart, pPointerFinish);
		}


		public void BeginUndoUnit(string pchTitle)
		{
			throw new NotImplementedException();
		}

		public void EndUndoUnit()
		{
			throw new NotImplementedException();
		}

		public void ParseGlobalEx(
			 Object hglobalHTML,
			 Int32 dwFlags,
			 IMarkupContainer pContext,
			 out IMarkupContainer ppContainerResult,
			 IMarkupPointer pPointerStart,
			 IMarkupPointer pPointerFinish)
		{
			throw new NotImplementedException();
		}

		public void ValidateElements(
			IMarkupPointer pPointerStart,
			IMarkupPointer pPointerFinish,
			IMarkupPointer pPointerTarget,
			ref IMarkupPointer pPointerStatus,
			out IHTMLElement ppElemFailBottom,
			out IHTMLElement ppElemFailTop)
		{
			throw new NotImplementedException();
		}

		public void SaveSegmentsToClipboard(
			Object pSegmentList,
			int dwFlags)
		{
			throw new NotImplementedException();
		}
	}
}
