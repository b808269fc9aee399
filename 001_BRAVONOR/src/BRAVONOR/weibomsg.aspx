<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.weibomsg" %>
<!DOCTYPE html>
<html>
<head><title>weibomsg</title></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
