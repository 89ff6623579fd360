// The task list: keeps the footer at the foot of the window after scrolling or zooming, and tells the window which
// user was chosen in a row's assignment list (href "indexchanged:<row id>:<index>", the list's id).
function positionFooter() {
	var footer = document.getElementById("footer");
	if (footer)
		footer.style.bottom = "0px";
}

function selectedIndexChanged(id) {
	location.href = "indexchanged:" + id;
}
