<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.Sendacc" %>
<html><body>
<p id="visitor"><%= Vistorid2 %></p>
<p id="company"><%= EnterID %></p>
<p id="mode"><%= sqladdoredit %></p>
<p id="webnum"><%= webnum %></p>
<p id="lastkfname"><%= lastkfname %></p>
<p id="page"><%= Server.HtmlEncode(Webpage) %></p>
</body></html>
