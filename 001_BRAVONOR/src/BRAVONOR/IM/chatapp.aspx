<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.im.Chatapp" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>chatapp</title></head><body></body></html>
