<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.AOFAXKF1" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<script type="text/javascript">
var hostaddr1 = "<%= hostaddr1 %>";
var arg = (location.search.match(/[?&]arg=([^&]*)/) || ["", ""])[1];
function pagecall() {
    var x = new XMLHttpRequest();
    x.open("POST", hostaddr1 + "AutoDailTask.ashx", true);
    x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
    x.onreadystatechange = function () { if (x.readyState == 4) alert(x.responseText); };
    x.send("enterid=<%= com_id1 %>&logname=" + arg + "&phone=" + encodeURIComponent(document.getElementById("phonenumber").value) + "&dialtype=0");
}
</script>
</head>
<body>
<script type="text/javascript">document.write("<%= skf1 %>");</script>
</body>
</html>
