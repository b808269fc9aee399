<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.Sendacc" %>
<html><body>
<p id="visitor"><%= Vistorid2 %></p>
<p id="company"><%= EnterID %></p>
<p id="mode"><%= sqladdoredit %></p>
<p id="webnum"><%= webnum %></p>
<p id="lastkfname"><%= lastkfname %></p>
<p id="name"><%= Server.HtmlEncode(Name) %></p>
<p id="srcurl"><%= Server.HtmlEncode(Srcurl) %></p>
<p id="keyword"><%= Server.HtmlEncode(Keyword) %></p>
<p id="page"><%= Server.HtmlEncode(Webpage) %></p>
<p id="ip"><%= IP %></p>
<p id="city"><%= Server.HtmlEncode(VistorCity) %></p>
<p id="ie"><%= Server.HtmlEncode(ie) %></p>
<p id="os"><%= Server.HtmlEncode(os) %></p>
</body></html>
