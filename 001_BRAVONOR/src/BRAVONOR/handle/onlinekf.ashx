<%@ WebHandler Language="C#" Class="BRAVONOR.handle.onlinekf" %>
