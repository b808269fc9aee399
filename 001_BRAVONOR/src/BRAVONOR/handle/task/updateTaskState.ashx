<%@ WebHandler Language="C#" Class="BRAVONOR.handle.task.updateTaskState" %>
