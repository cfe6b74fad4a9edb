<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.PasswordSelfService.UserControls.EnrollFormView" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<adx:HiddenField ID="PolicyGuidFld" runat="server" />
<adx:Label ID="GDescrLbl" runat="server" />
<adx:Panel ID="AnswersDescrPnl" runat="server" />
<adx:Label ID="AnswersDescrLbl" runat="server" />
<adx:Panel ID="QAndAPnl" runat="server" />
<adx:Repeater ID="QAndARepeater" runat="server" />
<adx:Panel ID="MobileFViewPnl" runat="server" />
<c1:DirectoryObjectFormView ID="MobileFView" runat="server" />
<adx:Panel ID="EmailFViewPnl" runat="server" />
<c1:DirectoryObjectFormView ID="EmailFView" runat="server" />
<adx:Button ID="SaveBtn" runat="server" />
<adx:Button ID="CancelBtn" runat="server" />
<adx:FormSubmitComponent ID="FSubmitComponent" runat="server" />
