// The Marble media viewer's video page (MediaViewer.GetVideoBody): the previous/next/close buttons navigate to the
// pages the viewer handles (prev.php, next.php, close.php); the buttons show while the mouse is on the video.
function prevImage() { location.href = "prev.php"; }
function nextImage() { location.href = "next.php"; }
function closeWindow() { location.href = "close.php"; }
function MouseOnPicture() { document.getElementById("pictureDiv").className = "active"; }
function MouseLeftPicture() { document.getElementById("pictureDiv").className = ""; }
