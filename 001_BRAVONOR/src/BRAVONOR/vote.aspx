<%@ Page Language="C#" AutoEventWireup="true" Inherits="BRAVONOR.vote" %>
