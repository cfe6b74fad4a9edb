<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.ExchangeMoveMailboxControl" %>
