<%@ WebHandler Language="C#" Class="BRAVONOR.viewmsg" %>
