<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.logout" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>logout</title></head><body></body></html>
