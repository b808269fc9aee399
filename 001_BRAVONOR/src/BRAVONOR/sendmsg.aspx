<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.sendmsg" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>sendmsg</title></head><body></body></html>
