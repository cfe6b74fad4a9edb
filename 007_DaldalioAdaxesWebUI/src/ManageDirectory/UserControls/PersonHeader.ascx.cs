/*
 * Renders the header of a person's directory page: photo, name, mail, position, city, phones,
 * action links and extra operations. PersonHeaderPresenter drives it through the explicit
 * interface members, most of which return markup fields; the photo-change controls sit inside the
 * CPhotoRBtn rollup button and are found there by ID. At prerender the control fills the photo
 * description labels and enables the modify-photo upload and its two validators only when the
 * modify radio button is checked. It then registers a browser script that repeats that rule on
 * each radio click. The print view hides the photo-change and additional-operations panels, which
 * also switches off both prerender photo steps.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.AdditionalOperations;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	/// <summary>
	/// The base DirectoryObjectHeader reaches the name label, the action links and the operations
	/// panel through the three overrides below.
	/// </summary>
	public class PersonHeader : DirectoryObjectHeader, PersonHeaderPresenter._IPersonHeader
	{
		protected UserPhotoViewer UPhotoViewer;
		protected Panel CPhotoPnl;
		protected RollupButton CPhotoRBtn;
		protected LabelWithoutID NameLabel;
		protected ObjectActionsLinks ALinks;
		protected Panel FirstColumnPnl;
		protected Panel MailPnl;
		protected HyperLink MailLnk;
		protected Panel PositionPnl;
		protected Label PositionLbl;
		protected Panel CityPnl;
		protected Label CityLbl;
		protected Panel SecondColumnPnl;
		protected Panel WorkPhonePnl;
		protected Label WorkPhoneLbl;
		protected Panel MobilePhonePnl;
		protected Label MobilePhoneLbl;
		protected Panel FaxPnl;
		protected Label FaxLbl;
		protected AdditionalOperationsPanel AddOpsPnl;
		/// <summary>
		/// These four helpers wrap lookups by ID inside CPhotoRBtn, so the interface members,
		/// AdjustModifyPhotoControlsEnableState and RegisterClientScript all share the same IDs.
		/// Every one of these children must exist in the rollup button's content.
		/// </summary>
		private Panel ModifyExistentPhotoPanel
		{
			[DebuggerStepThrough]
			get { return (Panel) CPhotoRBtn.FindControl("ModifyPhotoPnl"); }
		}
		private RadioButton ModifyExistentPhotoRadioButton
		{
			[DebuggerStepThrough]
			get { return (RadioButton) CPhotoRBtn.FindControl("ModifyPhotoRadioBtn"); }
		}
		private FileUpload ModifyExistentPhotoFileUpload
		{
			[DebuggerStepThrough]
			get { return (FileUpload) CPhotoRBtn.FindControl("ModifyPhotoFUpload"); }
		}
		private RadioButton DeleteExistentPhotoRadioButton
		{
			[DebuggerStepThrough]
			get { return (RadioButton) CPhotoRBtn.FindControl("DeletePhotoRadioBtn"); }
		}

		#region _IPersonHeader

		/// <summary>
		/// Each member either returns a field bound from markup or looks up a child of CPhotoRBtn
		/// by ID. A direct cast is used, so a child of the wrong type throws InvalidCastException.
		/// </summary>
		IUserPhotoViewer PersonHeaderPresenter._IPersonHeader.PhotoViewer
		{
			[DebuggerStepThrough]
			get { return UPhotoViewer; }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.ChangePhotoPanel
		{
			[DebuggerStepThrough]
			get { return CPhotoPnl; }
		}
		
		IRollupButton PersonHeaderPresenter._IPersonHeader.ChangePhotoRollupButton
		{
			[DebuggerStepThrough]
			get { return CPhotoRBtn; }
		}

		/// <summary>
		/// Only the presenter uses the add-photo controls. The modify and delete controls are also
		/// used by the server-side enable logic and the client script.
		/// </summary>
		IPanel PersonHeaderPresenter._IPersonHeader.AddPhotoPanel
		{
			[DebuggerStepThrough]
			get { return (IPanel) CPhotoRBtn.FindControl("AddPhotoPnl"); }
		}

		ILabel PersonHeaderPresenter._IPersonHeader.AddPhotoDescriptionLabel
		{
			[DebuggerStepThrough]
			get { return (ILabel) CPhotoRBtn.FindControl("AddPhotoDescrLbl"); }
		}

		IFileUpload PersonHeaderPresenter._IPersonHeader.AddPhotoFileUpload
		{
			[DebuggerStepThrough]
			get { return (IFileUpload) CPhotoRBtn.FindControl("AddPhotoFUpload"); }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.ModifyExistentPhotoPanel
		{
			[DebuggerStepThrough]
			get { return ModifyExistentPhotoPanel; }
		}

		IRadioButton PersonHeaderPresenter._IPersonHeader.ModifyExistentPhotoRadioButton
		{
			[DebuggerStepThrough]
			get { return ModifyExistentPhotoRadioButton; }
		}

		ILabel PersonHeaderPresenter._IPersonHeader.ModifyExistentPhotoDescriptionLabel
		{
			[DebuggerStepThrough]
			get { return (ILabel) CPhotoRBtn.FindControl("ModifyPhotoDescrLbl"); }
		}

		IFileUpload PersonHeaderPresenter._IPersonHeader.ModifyExistentPhotoFileUpload
		{
			[DebuggerStepThrough]
			get { return ModifyExistentPhotoFileUpload; }
		}

		IRadioButton PersonHeaderPresenter._IPersonHeader.DeleteExistentPhotoRadioButton
		{
			[DebuggerStepThrough]
			get { return DeleteExistentPhotoRadioButton; }
		}

		IButton PersonHeaderPresenter._IPersonHeader.ChangePhotoButton
		{
			[DebuggerStepThrough]
			get { return (IButton) CPhotoRBtn.FindControl("CPhotoBtn"); }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.DescriptionFirstColumnPanel
		{
			[DebuggerStepThrough]
			get { return FirstColumnPnl;}
		}

		IPanel PersonHeaderPresenter._IPersonHeader.MailPanel
		{
			[DebuggerStepThrough]
			get { return MailPnl; }
		}

		IHyperLink PersonHeaderPresenter._IPersonHeader.MailLink
		{
			[DebuggerStepThrough]
			get { return MailLnk; }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.PositionPanel
		{
			[DebuggerStepThrough]
			get { return PositionPnl; }
		}

		ILabel PersonHeaderPresenter._IPersonHeader.PositionLabel
		{
			[DebuggerStepThrough]
			get { return PositionLbl; }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.CityPanel
		{
			[DebuggerStepThrough]
			get { return CityPnl; }
		}

		ILabel PersonHeaderPresenter._IPersonHeader.CityLabel
		{
			[DebuggerStepThrough]
			get { return CityLbl; }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.DescriptionSecondColumnPanel
		{
			[DebuggerStepThrough]
			get { return SecondColumnPnl; }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.WorkPhonePanel
		{
			[DebuggerStepThrough]
			get { return WorkPhonePnl; }
		}

		ILabel PersonHeaderPresenter._IPersonHeader.WorkPhoneLabel
		{
			[DebuggerStepThrough]
			get { return WorkPhoneLbl; }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.MobilePhonePanel
		{
			[DebuggerStepThrough]
			get { return MobilePhonePnl; }
		}

		ILabel PersonHeaderPresenter._IPersonHeader.MobilePhoneLabel
		{
			[DebuggerStepThrough]
			get { return MobilePhoneLbl; }
		}

		IPanel PersonHeaderPresenter._IPersonHeader.FaxPanel
		{
			[DebuggerStepThrough]
			get { return FaxPnl; }
		}

		ILabel PersonHeaderPresenter._IPersonHeader.FaxLabel
		{
			[DebuggerStepThrough]
			get { return FaxLbl; }
		}

		#endregion

		protected override void OnPreRender(EventArgs e)
		{
			// Order is base prerender first, then the labels, then the enable state, then script
			// registration.
			base.OnPreRender(e);

			// Both numbers are passed as the template's two arguments. The same text is then
			// written into both the add and the modify description labels.
			String descr = String.Format(CultureInfo.CurrentCulture,
											(String) GetLocalResourceObject("PhotoSizeDescriptionTemplate"), 80, 80);
			((Label) CPhotoRBtn.FindControl("AddPhotoFileDescrLbl")).Text = descr;
			((Label) CPhotoRBtn.FindControl("ModifyPhotoFileDescrLbl")).Text = descr;

			// Sets the server-side enabled state so the first rendered page matches the checked
			// radio button. The registered script keeps them matching afterwards in the browser.
			AdjustModifyPhotoControlsEnableState();

			RegisterClientScript();
		}

		protected override IPresenter CreatePresenter()
		{
			return new PersonHeaderPresenter(this);
		}

		/// <summary>
		/// The header's name is the label's text, so reading Name returns whatever was last
		/// written.
		/// </summary>
		protected override String Name
		{
			[DebuggerStepThrough]
			get { return NameLabel.Text; }

			[DebuggerStepThrough]
			set { NameLabel.Text = value; }
		}

		protected override ObjectActionsLinks ObjectActionsLinks
		{
			[DebuggerStepThrough]
			get { return ALinks; }
		}

		protected override AdditionalOperationsPanel AdditionalOperationsPanel
		{
			[DebuggerStepThrough]
			get { return AddOpsPnl; }
		}

		/// <summary>
		/// Hiding CPhotoPnl here makes AdjustModifyPhotoControlsEnableState and
		/// RegisterClientScript return early at prerender.
		/// </summary>
		protected override void MakeForPrintView()
		{
			base.MakeForPrintView();
			CPhotoPnl.Visible = false;
			AddOpsPnl.Visible = false;
		}

		private void AdjustModifyPhotoControlsEnableState()
		{
			// When the photo panel is hidden none of its controls render, so there is nothing to
			// adjust.
			if (!CPhotoPnl.Visible)
			{
				return;
			}
			RadioButton setNewRadio = ModifyExistentPhotoRadioButton;
			// The upload and both validators follow the modify radio button. With that button
			// unchecked all three are disabled, and with it checked all three are enabled.
			ModifyExistentPhotoFileUpload.Enabled = setNewRadio.Checked;
			((RequiredValidator) CPhotoRBtn.FindControl("ModifyPhotoFUploadRVal")).Enabled = setNewRadio.Checked;
			((RegExpValidator) CPhotoRBtn.FindControl("ModifyPhotoFUploadRExpVal")).Enabled = setNewRadio.Checked;
		}

		private void RegisterClientScript()
		{
			// The script embeds client IDs of controls in the modify panel. It is registered only
			// when both that panel and the outer photo panel are visible, because otherwise those
			// elements would not render.
			if (!CPhotoPnl.Visible || !ModifyExistentPhotoPanel.Visible)
			{
				return;
			}

			// The doubled braces are literal JavaScript braces for String.Format. The five
			// placeholders take, in order, the IDs of the modify radio, the delete radio, the file
			// upload, the required validator and the regex validator. On a full load the script
			// attaches click handlers to both radio buttons and skips partial loads, and unload
			// detaches them. Each click disables the upload and both validators when the delete
			// button is checked, and enables them otherwise.
			String scriptblock = String.Format(CultureInfo.InvariantCulture, @"
var Daldalio_Adaxes_PersonHeader = {{
    setNewPhotoRadioButton : $get(""{0}""),
    deletePhotoRadioButton : $get(""{1}""),
    photoFileUpload : $get(""{2}""),
    photoReqValidator : $get(""{3}""),
    photoRegexpValidator : $get(""{4}""),

    load : function(source, args)
    {{
        if (args.get_isPartialLoad()) {{ return; }}
        if (Daldalio_Adaxes_PersonHeader.setNewPhotoRadioButton != null && 
            Daldalio_Adaxes_PersonHeader.deletePhotoRadioButton != null)
        {{
            $addHandler(Daldalio_Adaxes_PersonHeader.setNewPhotoRadioButton, ""click"", Daldalio_Adaxes_PersonHeader.radioButtonClick);
            $addHandler(Daldalio_Adaxes_PersonHeader.deletePhotoRadioButton, ""click"", Daldalio_Adaxes_PersonHeader.radioButtonClick);
        }}
    }},
    unload : function(source, args)
    {{
        if (Daldalio_Adaxes_PersonHeader.setNewPhotoRadioButton != null && Daldalio_Adaxes_PersonHeader.deletePhotoRadioButton != null)
        {{
            $removeHandler(Daldalio_Adaxes_PersonHeader.setNewPhotoRadioButton, ""click"", Daldalio_Adaxes_PersonHeader.radioButtonClick);
            $removeHandler(Daldalio_Adaxes_PersonHeader.deletePhotoRadioButton, ""click"", Daldalio_Adaxes_PersonHeader.radioButtonClick);
        }}
    }},
    radioButtonClick : function(eventObj)
    {{
        Daldalio_Adaxes_PersonHeader.photoFileUpload.disabled = Daldalio_Adaxes_PersonHeader.deletePhotoRadioButton.checked;
        Daldalio_Adaxes_PersonHeader.photoReqValidator.enabled = !Daldalio_Adaxes_PersonHeader.deletePhotoRadioButton.checked;
        Daldalio_Adaxes_PersonHeader.photoRegexpValidator.enabled = !Daldalio_Adaxes_PersonHeader.deletePhotoRadioButton.checked;
    }}
}};

Sys.Application.add_load(Daldalio_Adaxes_PersonHeader.load);
Sys.Application.add_unload(Daldalio_Adaxes_PersonHeader.unload);
",
					ModifyExistentPhotoRadioButton.ClientID,
					DeleteExistentPhotoRadioButton.ClientID,
					ModifyExistentPhotoFileUpload.ClientID,
					CPhotoRBtn.FindControl("ModifyPhotoFUploadRVal").ClientID,
					CPhotoRBtn.FindControl("ModifyPhotoFUploadRExpVal").ClientID
					);

			// The fixed type and key let ScriptManager register the block once per page, and the
			// last argument wraps it in script tags.
			ScriptManager.RegisterStartupScript(this, typeof(PersonHeader), "PersonHeaderScriptBlock",
												scriptblock, true);
		}
	}
}
