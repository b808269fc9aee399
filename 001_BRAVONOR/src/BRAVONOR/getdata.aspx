<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.getdata" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>getdata</title></head><body></body></html>
