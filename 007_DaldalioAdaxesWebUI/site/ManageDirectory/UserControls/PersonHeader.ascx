<%@ Control Language="C#" Inherits="Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls.PersonHeader" %>
<%@ Register TagPrefix="adx" Namespace="Daldalio.Adaxes.Web.UI.Common.Controls" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="c1" Namespace="Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations" Assembly="Daldalio.Adaxes.Web.UI" %>
<%@ Register TagPrefix="uc" TagName="ObjectActionsLinks" Src="~/ManageDirectory/UserControls/ObjectActionLinks.ascx" %>
<adx:UserPhotoViewer ID="UPhotoViewer" runat="server" />
<adx:Panel ID="CPhotoPnl" runat="server" />
<adx:RollupButton ID="CPhotoRBtn" runat="server"><Content>
<adx:Panel ID="AddPhotoPnl" runat="server">
<adx:Label ID="AddPhotoDescrLbl" runat="server" />
<adx:FileUpload ID="AddPhotoFUpload" runat="server" />
<adx:Label ID="AddPhotoFileDescrLbl" runat="server" />
</adx:Panel>
<adx:Panel ID="ModifyPhotoPnl" runat="server">
<adx:Label ID="ModifyPhotoDescrLbl" runat="server" />
<adx:RadioButton ID="ModifyPhotoRadioBtn" runat="server" GroupName="Photo" />
<adx:FileUpload ID="ModifyPhotoFUpload" runat="server" />
<adx:RequiredValidator ID="ModifyPhotoFUploadRVal" runat="server" ControlToValidate="ModifyPhotoFUpload" />
<adx:RegExpValidator ID="ModifyPhotoFUploadRExpVal" runat="server" ControlToValidate="ModifyPhotoFUpload" />
<adx:Label ID="ModifyPhotoFileDescrLbl" runat="server" />
<adx:RadioButton ID="DeletePhotoRadioBtn" runat="server" GroupName="Photo" />
</adx:Panel>
<adx:Button ID="CPhotoBtn" runat="server" />
</Content></adx:RollupButton>
<adx:LabelWithoutID ID="NameLabel" runat="server" />
<uc:ObjectActionsLinks ID="ALinks" runat="server" />
<adx:Panel ID="FirstColumnPnl" runat="server" />
<adx:Panel ID="MailPnl" runat="server" />
<adx:HyperLink ID="MailLnk" runat="server" />
<adx:Panel ID="PositionPnl" runat="server" />
<adx:Label ID="PositionLbl" runat="server" />
<adx:Panel ID="CityPnl" runat="server" />
<adx:Label ID="CityLbl" runat="server" />
<adx:Panel ID="SecondColumnPnl" runat="server" />
<adx:Panel ID="WorkPhonePnl" runat="server" />
<adx:Label ID="WorkPhoneLbl" runat="server" />
<adx:Panel ID="MobilePhonePnl" runat="server" />
<adx:Label ID="MobilePhoneLbl" runat="server" />
<adx:Panel ID="FaxPnl" runat="server" />
<adx:Label ID="FaxLbl" runat="server" />
<c1:AdditionalOperationsPanel ID="AddOpsPnl" runat="server" />
