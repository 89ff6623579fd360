// The tasks table: an "Assign all" or "Assign stage" button (in the element of class bookClass of its book) shows its
// list of users; a task's assign button shows the shared list of users (#taskDropdown) under it, each link then assigning that task
// (href "assignTask_<task id>_-1_<user>", as the window reads it).
function toggleList(list) {
	list.style.display = list.style.display == "block" ? "none" : "block";
}

function displayUserDropdown(buttonId, bookClass) {
	var books = document.getElementsByClassName(bookClass);
	for (var i = 0; i < books.length; i++) {
		var buttons = books[i].getElementsByTagName("button");
		for (var j = 0; j < buttons.length; j++) {
			if (buttons[j].id == buttonId) {
				toggleList(buttons[j].parentNode.getElementsByClassName("dropdownElements")[0]);
				return;
			}
		}
	}
}

function displayTaskUserDropdown(button, columnClass, taskId) {
	var list = document.getElementById("taskDropdown");
	var links = list.getElementsByTagName("a");
	for (var i = 0; i < links.length; i++)
		links[i].href = "assignTask_" + taskId + "_-1_" + links[i].getAttribute("user");
	button.parentNode.appendChild(list);
	toggleList(list);
}
