<%@ WebHandler Language="C#" Class="BRAVONOR.handle.trip" %>
