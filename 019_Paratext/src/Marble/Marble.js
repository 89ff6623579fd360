// The enhanced resource window's text pane. Pointing at a linked word (href "textlink:<token id>:<lemmas>") marks,
// a moment later, every word of the same lemmas with the class "hoverlemma"; leaving the word takes the marks away.
// toggledisplay shows or hides the element of the id (a note's text).
var lemmaTimer = null;

function lemmasOf(link) {
	var href = link && link.getAttribute ? link.getAttribute("href") : null;
	if (!href || href.indexOf("textlink:") != 0)
		return null;
	var parts = href.split(":");
	return parts.length > 2 ? parts.slice(2).join(":") : null;
}

function setLinksForLemmasDelayed(e) {
	var target = e ? (e.target || e.srcElement) : null;
	if (lemmaTimer)
		clearTimeout(lemmaTimer);
	lemmaTimer = setTimeout(function () { setLinksForLemmas(target); }, 300);
}

function setLinksForLemmas(element) {
	var lemmas = lemmasOf(element);
	if (!lemmas)
		return;
	var links = document.getElementsByTagName("a");
	for (var i = 0; i < links.length; i++) {
		if (lemmasOf(links[i]) == lemmas)
			links[i].className += " hoverlemma";
	}
}

function removeAddedClasses() {
	if (lemmaTimer)
		clearTimeout(lemmaTimer);
	lemmaTimer = null;
	var links = document.getElementsByTagName("a");
	for (var i = 0; i < links.length; i++)
		links[i].className = links[i].className.replace(/ hoverlemma/g, "");
}

function toggledisplay(id) {
	var element = document.getElementById(id);
	if (element)
		element.style.display = element.style.display == "none" ? "" : "none";
}
