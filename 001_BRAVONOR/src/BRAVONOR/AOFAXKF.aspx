<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.AOFAXKF" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<script type="text/javascript">
var hostaddr = "<%= hostaddr %>";
var khid = (location.search.match(/[?&]khid=([^&]*)/) || ["", ""])[1];
function openwindow(kfid) {
    window.open(hostaddr + "client_Chat.aspx?khid=" + khid + "&comid=<%= com_id %>&imgaddr=<%= imgaddr %>&kfid=" + kfid, "_blank", "width=700,height=520");
}
function hishow(n, imgpath) {
    var d = document.getElementById("hsdiv" + n);
    var show = d.style.display == "none";
    d.style.display = show ? "block" : "none";
    document.getElementById("arrow" + n).src = imgpath + (show ? "arrow1.gif" : "arrow2.gif");
}
</script>
</head>
<body>
<div id="kf" style="width:<%= width %>px;height:<%= height %>px;">
<img id="kficon" src="<%= state == 1 ? onlineicon : officon %>" onclick="openwindow('');return false;" />
<script type="text/javascript">document.write("<%= skf %>");</script>
</div>
</body>
</html>
