<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.upload" %>
<html><body>
<form id="Form1" runat="server" enctype="multipart/form-data">
<input type="file" id="uploadFile" runat="server" />
<asp:Button ID="btnUpload" runat="server" Text="上传" OnClick="btnUpload_Click" />
</form>
</body></html>
