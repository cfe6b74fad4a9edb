<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.Common.UserControls.LoadingControl" %>
<asp:Image ID="LoadingImage" runat="server" />
