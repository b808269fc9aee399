<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.client_Chat" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<title><%= companytitle %></title>
</head>
<body style="border:2px solid #<%= coloraddr %>;">
<form id="form1" runat="server">
<h1 id="companytitle"><%= companytitle %></h1>
<input type="hidden" id="enterid" value="<%= enterid %>" />
<input type="hidden" id="imgaddr" value="<%= imgaddr %>" />
<input type="hidden" id="urlreffer" value="<%= urlreffer %>" />
<input type="hidden" id="isad" value="<%= isad %>" />
<p>访客 <span id="kh_gid" runat="server"></span></p>
<input type="hidden" id="hidKfid" runat="server" />
<div id="card">
<p id="Viewname"><%= Viewname %></p>
<p id="Telephone"><%= Telephone %></p>
<p id="Mobilephone"><%= Mobilephone %></p>
<p id="mEmail"><%= mEmail %></p>
<p id="emsn"><%= emsn %></p>
<p id="qq"><%= qq %></p>
</div>
<div id="card_content" runat="server"></div>
<div id="ltswd" runat="server"></div>
<div id="res_leaveword" runat="server">
<asp:RadioButtonList ID="ly_mode" runat="server" />
<asp:RadioButtonList ID="ly_object" runat="server" />
<input type="text" id="UserName" runat="server" />
<input type="text" id="tel" runat="server" />
<input type="text" id="email" runat="server" />
<input type="text" id="mailto" runat="server" />
<input type="text" id="msn" runat="server" />
<input type="text" id="company" runat="server" />
<textarea id="content" runat="server"></textarea>
<div id="ly_result" runat="server"></div>
</div>
<% if (isad == 1) { %><iframe src="zdy_dbgg2.aspx?comid=<%= enterid %>"></iframe><% } %>
</form>
</body>
</html>
