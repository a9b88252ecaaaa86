/*
 * Holds the web control page as a verbatim string, with its quotes doubled.
 */
namespace AstralGamingMat
{
    class WebServerSource
    {
        /// <summary>
        /// The page shows /screen.jpg at 80% height and turns mouse drags or touches on it into x
        /// and y as fractions of the image size; mouse moves count only while the button is held.
        /// callMatPosition only stores the newest request, and a timer every 100 ms sends at most
        /// one GET of /update with m=1, x and y. Fast moves are therefore merged, and only the
        /// latest position in each tick is sent. The server has to answer both paths for the page
        /// to work.
        /// </summary>
        public static string html = @"
<html>
<head>
<meta http-equiv=""Content-Type"" content=""text/html; charset=ISO-8859-1"">

<title>Astral Gaming Mat Web Control</title>

<meta name=""viewport"" content=""width=device-width, user-scalable=no"">

<script>

var isDown = 0;
var request_str;
var hasCall = 0;

function handleTouchStart(e)
{
	if (!e) var e = window.event;
    e.preventDefault();
    var xRelative = (e.targetTouches[0].pageX - e.target.offsetLeft) / e.target.width;
    var yRelative = (e.targetTouches[0].pageY - e.target.offsetTop) / e.target.height;
	callMatPosition(1, xRelative, yRelative);
}

function trackMouseMovement(e)
{
	if (!e) var e = window.event;
	if (isDown) callMatPosition(1, e.offsetX / e.target.width, e.offsetY / e.target.height);
}

function trackTouchMovement(e)
{
	if (!e) var e = window.event;
    var xRelative = (e.targetTouches[0].pageX - e.target.offsetLeft) / e.target.width;
    var yRelative = (e.targetTouches[0].pageY - e.target.offsetTop) / e.target.height;
	callMatPosition(1, xRelative, yRelative);
}

function handleMouseDown(e)
{
    if (!e) var e = window.event;
    isDown = 1;
    callMatPosition(1, e.offsetX / e.target.width, e.offsetY / e.target.height);
}

function handleMouseUp()
{
    isDown = 0;
}

function callMatPosition(marker, x, y)
{
    request_str = ""/update?m="" + marker + ""&x=""+x+""&y=""+y;
    hasCall = 1;
}

function timedCall()
{
    if (hasCall)
    {
        hasCall = 0;
        var ajax = new XMLHttpRequest();
        ajax.open(""GET"",request_str,true);
        ajax.send();   
    }
}

window.setInterval(timedCall, 1000/10);

</script>

<style type=""text/css"">
body
{
    font-family: sans-serif; 
    font-size: 1.2em; 
    text-align: center;
}

#colorpick
{
    margin-top: 4px;
}

.colorbox
{
    display: inline-block;
    height: 50px;
    width: 50px;
}

#boxred
{
    background: red;
}

#boxblue
{
    background: blue;
}

</style>
</head>

<body ondragstart=""return false;"" ondrop=""return false;"">
<img id=screenshot src=""/screen.jpg"" height=""80%"" onmousedown=""handleMouseDown();"" onmouseup=""handleMouseUp();"" onmousemove=""trackMouseMovement();"" ontouchmove=""trackTouchMovement();"" ontouchstart=""handleTouchStart();"">

<br>
<b>Click on the image above to move the red cursor on The Astral Gaming Mat</b>
</body>
</html>
";

    }
}
