<%@ WebService Language="C#" Class="Daldalio.Adaxes.Web.UI.AuthenticationService" %>
