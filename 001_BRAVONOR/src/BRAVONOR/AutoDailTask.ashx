<%@ WebHandler Language="C#" Class="BRAVONOR.AutoDailTask" %>
