<%@ WebService Language="C#" Class="SendMsgServer" %>
