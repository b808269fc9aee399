<%@ Page Language="C#" AutoEventWireup="true" Inherits="iframe_server_ad" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>iframe_server_ad</title></head><body></body></html>
