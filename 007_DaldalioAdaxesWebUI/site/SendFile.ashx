<%@ WebHandler Language="C#" Class="Daldalio.Adaxes.Web.UI.Common.FileSenderHandler" %>
