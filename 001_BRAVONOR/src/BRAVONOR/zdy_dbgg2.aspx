<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.zdy_dbgg2" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<script type="text/javascript">
function Marquee(id, direction, step, width, height, timer, delaytime, waittime, scrollstep) {
    var t = document.getElementById(id);
    setInterval(function () {
        var b = t.tBodies[0];
        if (b && b.rows.length > 1) b.appendChild(b.rows[0]);
    }, delaytime);
}
</script>
</head>
<body>
<div style="height:25px;overflow:hidden;">
<table id="scroll" cellpadding="0" cellspacing="0"><%= adlist %></table>
</div>
<%= adlist1 %>
</body>
</html>
