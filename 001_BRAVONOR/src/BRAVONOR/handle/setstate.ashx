<%@ WebHandler Language="C#" Class="BRAVONOR.handle.setstate" %>
