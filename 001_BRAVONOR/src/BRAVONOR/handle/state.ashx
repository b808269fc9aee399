<%@ WebHandler Language="C#" Class="BRAVONOR.handle.state" %>
