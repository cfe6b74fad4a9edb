/*
 * Extends the directory object header, which supplies Name and DisplayObject, with contact fields,
 * password-flag permissions and methods that show account buttons, bind photo state and store an
 * authentication ticket.
 */
using System.Web.Security;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public interface IPersonHeader : IDirectoryObjectHeader
    {
        /// <summary>
        /// Get-only, unlike the settable flags and fields below.
        /// </summary>
        bool AccountActionsPanelVisible { get; }
        bool CanChangeUserMustChangePasswordFlag { get; set; }
        bool CanChangeUserCanNotChangePasswordFlag { get; set; }
        bool CanChangePasswordNeverExpireFlag { get; set; }
        string Email { get; set; }
        string Position { get; set; }
        string City { get; set; }
        string WorkPhone { get; set; }
        string MobilePhone { get; set; }
        string Fax { get; set; }

        void DisplayChangePasswordButton();
        void DataBindPhotoInfo( bool doesPhotoExist, bool canPhotoBeModified, int maxFileSize, bool showDisabledOverlay );
        void DisplayDisableAccountButton();
        void DisplayEnableAccountButton();
        /// <summary>
        /// Takes the current values of the same three password flags whose changeability the
        /// CanChange properties hold.
        /// </summary>
        void DisplayResetPasswordButton( bool mustChangePassword, bool canNotChangePassword, bool passwordNeverExpired );
        void DisplayUnlockAccountButton();
        /// <summary>
        /// Takes a Forms authentication ticket; where it is stored is left to the implementation.
        /// </summary>
        void SaveTicket( FormsAuthenticationTicket ticket );
    }
}
