// Page script preloaded into the scripture and help views (JavascriptUtils.UsfmUtils).
// It reads the USFM back out of a view's HTML the same way UsfmHtmlUtilitiesUI.GetUsfmAfter does:
// text of included elements, "\tag " for elements of class usfmopen/usfmclosed (tag from the usfm_TAG
// class, "+" when nested, "\tag*" when a usfmclosed element ends), USFM kept in comments starting
// with "usfm:", and one space for each div, tr or br.

function usfmTagOf(elem) {
	var classes = (elem.className || "").split(" ");
	for (var i = 0; i < classes.length; i++)
		if (classes[i].indexOf("usfm_") == 0)
			return classes[i].substring(5);
	return elem.tagName.toLowerCase();
}

// true unless the nearest element whose class says "exclude" or "include" says exclude
function isIncluded(node) {
	for (var elem = node.nodeType == 1 ? node : node.parentNode; elem && elem.nodeType == 1; elem = elem.parentNode) {
		var className = elem.className || "";
		if (className.indexOf("exclude") >= 0)
			return false;
		if (className.indexOf("include") >= 0)
			return true;
	}
	return true;
}

// Reverses XsltExtensions.EscapeComment: every character but an ASCII letter is written %XXXX.
function unescapeComment(text) {
	return text.replace(/%([0-9A-Fa-f]{4})/g, function (all, hex) { return String.fromCharCode(parseInt(hex, 16)); });
}

// Walks the body and builds its USFM. For every text node, marks[] holds the node and the USFM offset
// where its text starts; points[] receives the USFM offset of each requested {node, offset} point.
function walkUsfm(points) {
	var state = { usfm: "", marks: [] };
	points = points || [];

	function append(text) {
		state.usfm += text;
	}

	function endsWithSpace() {
		return state.usfm.length > 0 && /\s/.test(state.usfm.charAt(state.usfm.length - 1));
	}

	function notePoints(node, childIndex) {
		for (var i = 0; i < points.length; i++) {
			if (points[i].node == node && points[i].offset == childIndex && points[i].usfmOffset === undefined)
				points[i].usfmOffset = state.usfm.length;
		}
	}

	function visit(node) {
		if (node.nodeType == 3) {
			var text = node.nodeValue.replace(/\ufeff/g, "");
			for (var i = 0; i < points.length; i++) {
				if (points[i].node == node && points[i].usfmOffset === undefined)
					points[i].usfmOffset = state.usfm.length + node.nodeValue.substring(0, points[i].offset).replace(/\ufeff/g, "").length;
			}
			if (!isIncluded(node))
				return;
			if (text == " " && endsWithSpace())
				return;
			state.marks.push({ node: node, usfmOffset: state.usfm.length });
			append(text);
			return;
		}
		if (node.nodeType == 8) {
			var value = node.nodeValue || "";
			if (value.indexOf("usfm:") == 0 && isIncluded(node)) {
				var usfm = unescapeComment(value.substring(5));
				if (usfm.charAt(0) == "\n")
					usfm = (state.usfm.length > 0 && !endsWithSpace() ? " " : "") + usfm.substring(1);
				append(usfm.replace(/ \n/g, " ").replace(/\n/g, " "));
			}
			return;
		}
		if (node.nodeType != 1)
			return;

		var tagName = node.tagName.toLowerCase();
		var className = node.className || "";
		if (tagName == "br") {
			if (isIncluded(node) && !endsWithSpace())
				append(" ");
			return;
		}
		if ((tagName == "div" || tagName == "tr") && isIncluded(node) && state.usfm.length > 0 && !endsWithSpace())
			append(" ");
		var nested = className.indexOf("nested") >= 0 ? "+" : "";
		if (className.indexOf("usfmopen") >= 0 || className.indexOf("usfmclosed") >= 0)
			append("\\" + nested + usfmTagOf(node) + " ");
		for (var child = node.firstChild, index = 0; child; child = child.nextSibling, index++) {
			notePoints(node, index);
			visit(child);
		}
		notePoints(node, node.childNodes.length);
		if (className.indexOf("usfmclosed") >= 0)
			append("\\" + nested + usfmTagOf(node) + "*");
	}

	visit(document.body);
	return state;
}

function getUsfmOfDocument() {
	return walkUsfm().usfm;
}

// USFM before, in and after the given range, e.g. {before: "\\v 1 In the ", selection: "beginning", after: " ..."}
function getUsfmSelection(range, filter) {
	var start = { node: range.startContainer, offset: range.startOffset };
	var end = { node: range.endContainer, offset: range.endOffset };
	var usfm = walkUsfm([start, end]).usfm;
	var startOffset = start.usfmOffset === undefined ? usfm.length : start.usfmOffset;
	var endOffset = end.usfmOffset === undefined ? startOffset : Math.max(startOffset, end.usfmOffset);
	return {
		before: usfm.substring(0, startOffset),
		selection: usfm.substring(startOffset, endOffset),
		after: usfm.substring(endOffset)
	};
}

function safeGetRange(selection) {
	return (selection && selection.rangeCount > 0) ? selection.getRangeAt(0) : document.createRange();
}

// Finds the text node and offset in it for a USFM offset; null when the offset is past the text.
function findTextPosition(state, usfmOffset) {
	for (var i = state.marks.length - 1; i >= 0; i--) {
		var mark = state.marks[i];
		if (mark.usfmOffset <= usfmOffset) {
			var offset = Math.min(usfmOffset - mark.usfmOffset, mark.node.nodeValue.length);
			return { node: mark.node, offset: offset };
		}
	}
	return null;
}

// Selects the text between two USFM offsets of the document (the start and the end StringUtils.MatchContexts
// gives the selection restorer).
function selectUsfmOffset(usfmOffset, usfmEnd) {
	var state = walkUsfm();
	var start = findTextPosition(state, usfmOffset);
	if (start == null)
		return;
	var end = findTextPosition(state, usfmEnd) || start;
	var range = document.createRange();
	range.setStart(start.node, start.offset);
	range.setEnd(end.node, end.offset);
	var selection = window.getSelection();
	selection.removeAllRanges();
	selection.addRange(range);
}

function isEditable(node) {
	for (var elem = node.nodeType == 1 ? node : node.parentNode; elem && elem.nodeType == 1; elem = elem.parentNode) {
		var editable = elem.getAttribute("contenteditable");
		if (editable == "false")
			return false;
		if (editable == "true" || (elem.className || "") == "editabletext")
			return true;
	}
	return document.designMode == "on";
}

// Moves a caret that sits in text that cannot be edited (callers, verse numbers, excluded text) to the
// start of the next editable text, or the end of the previous one.
function moveToEditableRegion() {
	var selection = window.getSelection();
	if (selection.rangeCount == 0 || !selection.isCollapsed)
		return;
	var caret = selection.getRangeAt(0).startContainer;
	if (isEditable(caret) && isIncluded(caret))
		return;
	var marks = walkUsfm().marks;
	var target = null;
	for (var i = 0; i < marks.length; i++) {
		var position = caret.compareDocumentPosition(marks[i].node);
		if ((position & Node.DOCUMENT_POSITION_FOLLOWING) && isEditable(marks[i].node)) {
			target = { node: marks[i].node, offset: 0 };
			break;
		}
		if (isEditable(marks[i].node))
			target = { node: marks[i].node, offset: marks[i].node.nodeValue.length };
	}
	if (target != null)
		selection.collapse(target.node, target.offset);
}

// The reference in effect at the end of the given USFM: the last \c and \v markers in it.
function verseRefAt(loadedRef, usfm) {
	var ref = { book: loadedRef.book, chapter: String(loadedRef.chapter), verse: String(loadedRef.verse) };
	var markerPattern = /\\(c|v)\s+([^\s\\]+)/g;
	var match;
	var verseStart = 0;
	while ((match = markerPattern.exec(usfm)) != null) {
		if (match[1] == "c") {
			ref.chapter = match[2];
			ref.verse = "0";
		}
		else
			ref.verse = match[2];
		verseStart = match.index;
	}
	ref.verseStart = verseStart;
	return ref;
}

// The selection as a scripture selection (see ScriptureSelection): its start and end verses, the
// selected USFM, where it starts in the USFM of its verse and the USFM just before and after it.
function convertRangeToScriptureSelection(loadedRef, range) {
	var parts = getUsfmSelection(range, null);
	var startRef = verseRefAt(loadedRef, parts.before);
	var endRef = verseRefAt(loadedRef, parts.before + parts.selection);
	var contextLength = 30;
	return {
		verseRef: { book: startRef.book, chapter: startRef.chapter, verse: startRef.verse },
		endVerseRef: { book: endRef.book, chapter: endRef.chapter, verse: endRef.verse },
		selectedText: parts.selection,
		startPosition: parts.before.length - startRef.verseStart,
		contextBefore: parts.before.substring(Math.max(0, parts.before.length - contextLength)),
		contextAfter: parts.after.substring(0, contextLength)
	};
}

// Text length as the editor measures it (GeckoRangeExtensions' getRangeLength): text plus one per br.
function nodeTextLength(node) {
	if (node.nodeType == 3)
		return node.nodeValue.length;
	if (node.nodeType != 1)
		return 0;
	if (node.tagName.toLowerCase() == "br")
		return 1;
	var length = 0;
	for (var child = node.firstChild; child; child = child.nextSibling)
		length += nodeTextLength(child);
	return length;
}

function getBodyLength() {
	return nodeTextLength(document.body);
}

// Starting from start.node, which begins at text offset start.startOffset of the body, finds the node
// (a text node or br) that holds the given text offset: {node, startOffset} with the node's own start.
function findNodeThatContainsOffset(offset, start, forward) {
	var node = start.node;
	var nodeStart = start.startOffset;
	while (node) {
		var length = nodeTextLength(node);
		if (offset < nodeStart + length || (length == 0 && offset == nodeStart && node.nodeType == 3)) {
			if (node.firstChild) {
				node = node.firstChild;
				continue;
			}
			return { node: node, startOffset: nodeStart };
		}
		nodeStart += length;
		while (node && !node.nextSibling && node != document.body)
			node = node.parentNode;
		if (!node || node == document.body)
			break;
		node = node.nextSibling;
	}
	return forward ? null : { node: start.node, startOffset: start.startOffset };
}
