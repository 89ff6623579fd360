// The Marble media viewer's picture page (MediaViewer.GetBody): the picture (#hiddenimage) is drawn on the canvas, fitted
// to it and scaled by the zoom buttons; the previous/next/close buttons navigate to the pages the viewer handles
// (prev.php, next.php, close.php); the buttons show while the mouse is on the picture.
var zoom = 1;

function drawPicture() {
	var canvas = document.getElementsByTagName("canvas")[0];
	var image = document.getElementById("hiddenimage");
	if (!canvas || !image || !image.width || !image.height)
		return;
	var context = canvas.getContext("2d");
	var scale = Math.min(canvas.width / image.width, canvas.height / image.height) * zoom;
	var width = image.width * scale, height = image.height * scale;
	context.clearRect(0, 0, canvas.width, canvas.height);
	context.drawImage(image, (canvas.width - width) / 2, (canvas.height - height) / 2, width, height);
}

function zoomIn() { zoom *= 1.25; drawPicture(); }
function zoomOut() { zoom /= 1.25; drawPicture(); }
function prevImage() { location.href = "prev.php"; }
function nextImage() { location.href = "next.php"; }
function closeWindow() { location.href = "close.php"; }
function MouseOnPicture() { document.getElementById("pictureDiv").className = "active"; }
function MouseLeftPicture() { document.getElementById("pictureDiv").className = ""; }

window.onload = drawPicture;
