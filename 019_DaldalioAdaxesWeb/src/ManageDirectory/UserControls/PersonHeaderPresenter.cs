/*
 * Presents the header of a person object. On top of the base header it shows a photo, lets the
 * user add, replace or delete that photo when thumbnailPhoto may be modified, and shows mail,
 * title, city and phone fields, each only when the object has it. The constructor hooks Init to
 * wire the change-photo button, and LoadView, run on Load, binds the fields and picks the visible
 * photo panel. Because Load comes before postback click events, the button handler sees the panel
 * visibility set on the same request. Saving or deleting a photo writes the attribute, shows the
 * result and reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public class PersonHeaderPresenter
        : DirectoryObjectHeaderPresenter
    {
        /// <summary>
        /// The controls this presenter reads and writes. The photo controls form an add panel for
        /// objects without a photo, and a modify panel with replace and delete choices for objects
        /// that have one.
        /// </summary>
        public interface _IPersonHeader
            : IDirectoryObjectHeader
        {
            #region Controls

            // Photo
            IUserPhotoViewer PhotoViewer { get; }

            // Change photo
            IPanel ChangePhotoPanel { get; }
            IRollupButton ChangePhotoRollupButton { get; }

            IPanel AddPhotoPanel { get; }
            ILabel AddPhotoDescriptionLabel { get; }
            IFileUpload AddPhotoFileUpload { get; }

            IPanel ModifyExistentPhotoPanel { get; }
            IRadioButton ModifyExistentPhotoRadioButton { get; }
            ILabel ModifyExistentPhotoDescriptionLabel { get;  }
            IFileUpload ModifyExistentPhotoFileUpload { get; }
            
            IRadioButton DeleteExistentPhotoRadioButton { get; }

            IButton ChangePhotoButton { get; }
            
            // Description
            IPanel DescriptionFirstColumnPanel { get; }

            IPanel MailPanel { get; }
            IHyperLink MailLink { get; }

            IPanel PositionPanel { get; }
            ILabel PositionLabel { get; }

            IPanel CityPanel { get; }
            ILabel CityLabel { get; }

            IPanel DescriptionSecondColumnPanel { get; }

            IPanel WorkPhonePanel { get; }
            ILabel WorkPhoneLabel { get; }

            IPanel MobilePhonePanel { get; }
            ILabel MobilePhoneLabel { get; }

            IPanel FaxPanel { get; }
            ILabel FaxLabel { get; }

            #endregion
        }

        public PersonHeaderPresenter(_IPersonHeader view)
            : base(view)
        {
            // Attaching the click handler during Init ensures it is in place before ASP.NET raises
            // postback events.
            View.Init += View_Init;
        }

        public override void AddRequiredProperties(
            HashSet<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            base.AddRequiredProperties(requiredProperties);

            requiredProperties.Add("displayName");
            requiredProperties.Add("mail");
            requiredProperties.Add("title");
            requiredProperties.Add("l");
            requiredProperties.Add("telephoneNumber");
            requiredProperties.Add("mobile");
            requiredProperties.Add("facsimileTelephoneNumber");
            // For photo
            requiredProperties.Add("userAccountControl");
            requiredProperties.Add("objectGuid");
            requiredProperties.Add("accountExpires");
        }

        protected override void LoadView()
        {
            base.LoadView();

            this.DataBindView();
        }

        private void DataBindView()
        {
            _IPersonHeader view = (_IPersonHeader)View;

            // It doesn't make server round trip.
            view.PhotoViewer.DataBind(View.TargetObject, false);

            // The photo-editing panel appears only when the current user may modify thumbnailPhoto
            // on this object.
            bool isPhotoModificationAllowed =
                View.TargetObject.AllowedOperationsInfo.
                    CanPropertyBeModified("thumbnailPhoto");

            if (isPhotoModificationAllowed)
            {
                view.ChangePhotoPanel.Visible = true;

                bool thumbnailPhotoExists =
                    DirectoryObjectSearcher.DoesAttributeExist(
                        view.TargetObject.AdmObject,
                        "thumbnailPhoto");

                // MaxRange is a byte count, as SavePhoto compares it with the upload length, and
                // it is shown in kilobytes by integer division, e.g. 102400 gives 100 and 1500
                // gives 1.
                int maxPhotoSize =
                    this.GetMaxPhotoSize();
                string descriptionLabelText =
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.PhotoDescriptionLabelTemplate,
                        maxPhotoSize / 1024);

                // Without a photo only the add panel shows; with one, the modify panel offers
                // replace or delete. ChangePhotoButton_Click later picks its action from this
                // visibility.
                if (!thumbnailPhotoExists)
                {
                    view.ModifyExistentPhotoPanel.Visible = false;
                    view.AddPhotoPanel.Visible = true;

                    view.AddPhotoDescriptionLabel.Text = descriptionLabelText;
                    
                    view.ChangePhotoRollupButton.Caption = Strings.SetPhoto;
                }
                else
                {
                    view.ModifyExistentPhotoPanel.Visible = true;
                    view.AddPhotoPanel.Visible = false;

                    view.ModifyExistentPhotoDescriptionLabel.Text =
                        descriptionLabelText;

                    view.ChangePhotoRollupButton.Caption = Strings.ChangePhoto;
                }
            }
            else
            {
                view.ChangePhotoPanel.Visible = false;
            }

            // Bind description fields.
            if (view.TargetObject.Contains("mail"))
            {
                // The link text is HTML-encoded for display, while the mailto URL uses the raw
                // address.
                string mail = View.TargetObject.GetPropertyValue<string>(
                    "mail");
                view.MailPanel.Visible = true;
                view.MailLink.Text = HttpUtility.HtmlEncode(mail);
                view.MailLink.NavigateUrl = "mailto:" + mail;
            }
            else
            {
                view.MailPanel.Visible = false;
            }

            if (view.TargetObject.Contains("title"))
            {
                view.PositionPanel.Visible = true;
                view.PositionLabel.Text =
                    HttpUtility.HtmlEncode(View.TargetObject.
                        GetPropertyValue<string>("title"));
            }
            else
            {
                view.PositionPanel.Visible = false;
            }

            if (view.TargetObject.Contains("l"))
            {
                view.CityPanel.Visible = true;
                view.CityLabel.Text =
                    HttpUtility.HtmlEncode(View.TargetObject.
                        GetPropertyValue<string>("l"));
            }
            else
            {
                view.CityPanel.Visible = false;
            }

            // The first column shows only when mail, position or city is shown, e.g. an object
            // with only telephoneNumber hides this column and shows only the second one.
            view.DescriptionFirstColumnPanel.Visible =
                (view.MailPanel.Visible
                    || view.PositionPanel.Visible || view.CityPanel.Visible);

            if (view.TargetObject.Contains("telephoneNumber"))
            {
                view.WorkPhonePanel.Visible = true;
                view.WorkPhoneLabel.Text =
                    HttpUtility.HtmlEncode(View.TargetObject.
                        GetPropertyValue<string>("telephoneNumber"));
            }
            else
            {
                view.WorkPhonePanel.Visible = false;
            }

            if (view.TargetObject.Contains("mobile"))
            {
                view.MobilePhonePanel.Visible = true;
                view.MobilePhoneLabel.Text =
                    HttpUtility.HtmlEncode(View.TargetObject.
                        GetPropertyValue<string>("mobile"));
            }
            else
            {
                view.MobilePhonePanel.Visible = false;
            }

            if (view.TargetObject.Contains("facsimileTelephoneNumber"))
            {
                view.FaxPanel.Visible = true;
                view.FaxLabel.Text =
                    HttpUtility.HtmlEncode(View.TargetObject.
                        GetPropertyValue<string>("facsimileTelephoneNumber"));
            }
            else
            {
                view.FaxPanel.Visible = false;
            }

            view.DescriptionSecondColumnPanel.Visible =
                view.WorkPhonePanel.Visible || view.MobilePhonePanel.Visible
                || view.FaxPanel.Visible;
        }

        /// <summary>
        /// Looks up thumbnailPhoto in the nearest service's schema on every call and returns its
        /// MaxRange, which both the description label and SavePhoto's size check use.
        /// </summary>
        private int GetMaxPhotoSize()
        {
            IAdmProperty thumbnailPhotoProperty =
                AdsiSchemaHelper.GetPropertyByName(
                    this.NearestService.Schema,
                    "thumbnailPhoto");

            return  thumbnailPhotoProperty.MaxRange;
        }

        /// <summary>
        /// Checks run in order, and any failure shows an error and stops. The bytes must first be
        /// detected as GIF, JPEG or PNG, and then their length must not exceed the schema maximum.
        /// </summary>
        private void SavePhoto(byte[] photoBinary)
        {
            OperationResult result;

            // The format is detected from the uploaded bytes, not from the file name.
            FileFormat photoFormat = FileFormat.GetFileFormat(photoBinary);

            if (!FileFormat.Gif.Equals(photoFormat)
                && !FileFormat.Jpg.Equals(photoFormat)
                && !FileFormat.Png.Equals(photoFormat))
            {
                result =
                    new OperationResult(
                        Strings.ErrorImageFormatInvalid,
                        OperationResultType.Error);

                View.Page.DisplayResult(result);
                return;
            }

            int maxPhotoSize = this.GetMaxPhotoSize();

            // A file exactly at the limit passes; e.g. with a limit of 102400 bytes, an upload of
            // 102401 bytes is rejected.
            if (photoBinary.Length > maxPhotoSize)
            {
                string message =
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.ErrorFileToBigTemplate,
                        maxPhotoSize / 1024);

                result =
                    new OperationResult(message,
                        OperationResultType.Error);

                View.Page.DisplayResult(result);
                return;
            }
            
            // Save photo to Active Directory.
            PropertyModification propertyValue =
                new PropertyModification(
                    "thumbnailPhoto",
                    photoBinary);

            // ModifyObject reports the object's path after the change, and the reload uses that
            // path instead of the old one.
            string actualPath;

            result =
                AdsiHelper.ModifyObject(View.TargetObject.AdmObject,
                    new PropertyModification[] { propertyValue }, out actualPath);

            View.Page.DisplayResult(result);

            // Reloade page.
            this.RedirectToSamePageWithUpdatedPath(actualPath);
        }

        /// <summary>
        /// Follows the same show-then-reload steps as SavePhoto, but with no format or size checks.
        /// </summary>
        private void DeletePhoto()
        {
            // Built with only the attribute name and no value.
            PropertyModification propertyValue =
                new PropertyModification("thumbnailPhoto");

            string actualPath;

            OperationResult result =
                AdsiHelper.ModifyObject(View.TargetObject.AdmObject,
                    new PropertyModification[] { propertyValue }, out actualPath);

            View.Page.DisplayResult(result);

            // Reloade page.
            this.RedirectToSamePageWithUpdatedPath(actualPath);
        }

        private void View_Init(object sender, EventArgs e)
        {
            ((_IPersonHeader)View).ChangePhotoButton.Click
                += this.ChangePhotoButton_Click;
        }

        /// <summary>
        /// Picks the action from the panel LoadView showed. The add panel saves its upload;
        /// otherwise the replace radio button saves the replacement upload, and any other choice
        /// deletes the photo. Page validation gates only the two upload paths, so deletion goes
        /// ahead even when the page is invalid.
        /// </summary>
        private void ChangePhotoButton_Click(object sender, EventArgs e)
        {
            _IPersonHeader personHeader = (_IPersonHeader)View;

            if (personHeader.AddPhotoPanel.Visible)
            {
                if (!personHeader.Page.IsValid)
                {
                    return;
                }

                this.SavePhoto(
                    personHeader.AddPhotoFileUpload.FileBytes);
            }
            else
            {
                if (personHeader.ModifyExistentPhotoRadioButton.Checked)
                {
                    if (!personHeader.Page.IsValid)
                    {
                        return;
                    }

                    this.SavePhoto(
                        personHeader.ModifyExistentPhotoFileUpload.FileBytes);
                }
                else
                {
                    this.DeletePhoto();
                }
            }
        }
    }
}
