<%@ WebHandler Language="C#" Class="BRAVONOR.handle.trunk.list" %>
