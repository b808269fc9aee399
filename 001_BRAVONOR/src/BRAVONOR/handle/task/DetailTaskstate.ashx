<%@ WebHandler Language="C#" Class="BRAVONOR.handle.task.DetailTaskstate" %>
