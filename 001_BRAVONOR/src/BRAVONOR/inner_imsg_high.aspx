<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.inner_imsg_high" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>inner_imsg_high</title></head><body></body></html>
