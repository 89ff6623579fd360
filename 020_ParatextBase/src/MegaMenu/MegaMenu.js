// Script of the mega menu page. The menu window learns of clicks and hovers through navigations to
// "menu.<id>", "setcurrent.<id>", "zoom.set:<value>" and "html.enter"/"html.leave", which it cancels.
function notify(target) {
	window.location.href = target;
}

function rows() {
	return document.querySelectorAll("tr[current]");
}

function setCurrentRow(row) {
	var all = rows();
	for (var i = 0; i < all.length; i++)
		all[i].setAttribute("current", all[i] === row ? "true" : "false");
	var tip = document.getElementById("tooltiptext");
	if (tip)
		tip.innerHTML = row && row.getAttribute("tooltiptext") ? row.getAttribute("tooltiptext") : "&nbsp;";
	var shortcut = document.getElementById("shortcuttext");
	if (shortcut)
		shortcut.innerHTML = row && row.getAttribute("shortcuttext") ? row.getAttribute("shortcuttext") : "&nbsp;";
}

function handleCurrentMenuColumn(column) {
	column.setAttribute("current", "true");
}

function clearCurrentMenuColumn(column) {
	column.setAttribute("current", "false");
}

function handleCurrentMenuItem(row) {
	setCurrentRow(row);
}

function handleMouseOverMenuItem(row) {
	setCurrentRow(row);
	if (row.id)
		notify("setcurrent." + row.id);
}

function clearCurrentMenuItem(row) {
	row.setAttribute("current", "false");
}

function clickRow(row) {
	if (!row)
		return;
	var links = row.getElementsByTagName("a");
	if (links.length > 0)
		notify(links[0].getAttribute("href"));
}

// Chooses the row of the accelerator key (shown when the menu is opened with that key).
function selectMenuItem(acceleratorKey) {
	var all = rows();
	for (var i = 0; i < all.length; i++) {
		if (all[i].getAttribute("acc") === acceleratorKey) {
			setCurrentRow(all[i]);
			clickRow(all[i]);
			return;
		}
	}
}

function updateZoom() {
	var box = document.getElementById("zoomPercentage");
	notify("zoom.set:" + box.value);
}

function enterHtmlBody() {
	notify("html.enter");
}

function leaveHtmlBody() {
	notify("html.leave");
}

// Arrow keys move to the neighbouring row named in the row's up/down/left/right attributes; Enter chooses the row.
document.onkeydown = function (e) {
	e = e || window.event;
	var current = document.querySelector("tr[current='true']");
	var direction = { 37: "left", 38: "up", 39: "right", 40: "down" }[e.keyCode];
	if (direction && current) {
		var next = document.getElementById(current.getAttribute(direction));
		if (next)
			setCurrentRow(next);
	}
	else if (e.keyCode === 13 && current)
		clickRow(current);
};
