<%@ WebHandler Language="C#" Class="BRAVONOR.handle.sendmsg" %>
