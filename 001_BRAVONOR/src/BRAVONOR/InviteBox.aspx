<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.InviteBox" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<script type="text/javascript">
var hostaddr = "<%= hostaddr %>";
var khid = (location.search.match(/[?&](?:u|khid)=([^&]*)/) || ["", ""])[1];
var allline = <%= allline %>;
function openwindow() {
    window.open(hostaddr + "client_Chat.aspx?khid=" + khid + "&comid=<%= enterid %>&imgaddr=<%= imgaddr %>", "_blank", "width=700,height=520");
    document.getElementById("invite").style.display = "none";
}
function refusedwindow() {
    var x = new XMLHttpRequest();
    x.open("GET", hostaddr + "InviteBox.aspx?u=" + khid + "&s=3", true);
    x.send(null);
    document.getElementById("invite").style.display = "none";
}
</script>
</head>
<body>
<div id="invite">
<script type="text/javascript">
document.write("<%= ivtstr %>");
var t = document.getElementById("hz6d_acc_title");
t.innerHTML = decodeURIComponent(t.innerHTML.replace(/\+/g, " "));
</script>
</div>
</body>
</html>
