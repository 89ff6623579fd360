// Script of the permission and progress grids (HtmlProvider tables): a click on a cell's link goes to the program,
// which changes the value and shows the table again, so the page needs no script of its own.
