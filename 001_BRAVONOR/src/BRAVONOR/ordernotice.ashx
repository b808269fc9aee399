<%@ WebHandler Language="C#" Class="BRAVONOR.ordernotice" %>
