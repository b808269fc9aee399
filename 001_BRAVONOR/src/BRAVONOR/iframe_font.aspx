<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.iframe_font" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>iframe_font</title></head><body></body></html>
