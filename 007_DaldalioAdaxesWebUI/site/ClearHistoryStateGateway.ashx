<%@ WebHandler Language="C#" Class="Daldalio.Adaxes.Web.UI.Utils.ClearHistoryStateRedirectGateway" %>
