/*
 * Form-view initializer for the mobile number field, whose property name comes from the user
 * object's SMS operations. No field is offered when the object lacks that interface, SMS settings
 * are not configured, or any call fails. The field is required unless the enrollment parameters
 * allow bypassing a missing mobile number.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.PasswordSelfService
{
    internal class MobileNumberFormViewInitializer : FormViewInitializer
    {
        public MobileNumberFormViewInitializer(IAdmTop userAdmObject, IAdmPasswordSelfServiceEnrollmentParameters enrollmentParameters, IDirectoryObjectFormView formView)
            : base(userAdmObject, enrollmentParameters, formView)
        {
        }

        /// <inheritdoc />
        protected override string GetFieldPropertyName()
        {
            try
            {
                IAdmSmsOps adminObjectManageSms = this.UserAdmObject as IAdmSmsOps;

                if (adminObjectManageSms == null)
                {
                    return null;
                }

                // The ping is inside the try, so an object that fails it yields null instead of an
                // exception.
                adminObjectManageSms.PingIAdmSmsOps();

                if (!adminObjectManageSms.IsSmsSettingsConfigured())
                {
                    return null;
                }

                return adminObjectManageSms.MobileNumberPropertyName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override bool DoesFieldHaveToBeRequired()
        {
            return !this.EnrollmentParameters.SmsVerificationNoMobileNumberBypassed;
        }
    }
}
