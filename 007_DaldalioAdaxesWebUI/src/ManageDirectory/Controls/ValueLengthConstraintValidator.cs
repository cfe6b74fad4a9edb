/*
 * Checks that a value's length falls within the minimum and maximum from a length constraint. It
 * checks on the server, and it passes the same bounds to a client-side validation function. A
 * bound of zero means that side has no limit. For an uploaded file, the length checked is the
 * file's content length.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Security.Permissions;
    using System.Web;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Directory.ServerInfo;

    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ValueLengthConstraintValidator : BaseConstraintValidator
    {
        private readonly int minLength;
        private readonly int maxLength;

        public ValueLengthConstraintValidator(
            ValueLengthConstraintInfo constraint,
            string propertyName,
            NtdsSyntax propertySyntax)
            : base(constraint, propertyName, propertySyntax)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            // Both bounds are copied at construction. A zero in either one switches that check off
            // in CheckLength.
            this.minLength = constraint.MinLength;
            this.maxLength = constraint.MaxLength;
        }

        protected override string ClientScriptValidationFunction
        {
            get
            {
                return "Daldalio.Adaxes.ValueLengthConstraintValidator._validate";
            }
        }

        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
                throw new ArgumentNullException("initParameters");

            base.AddClientScriptParameters(initParameters);
            initParameters.Add("minlength", minLength);
            initParameters.Add("maxlength", maxLength);
        }

        protected override bool EvaluateIsValid()
        {
            object control = GetControlValueForValidate(this.ControlToValidate);
            // An absent control value passes. Only a value that is present is measured.
            if (control == null)
                return true;

            HttpPostedFile postedFile = control as HttpPostedFile;
            // For an uploaded file, the check uses the size of its content instead of a string
            // length.
            if (postedFile != null)
                return CheckLength(postedFile.ContentLength);

            string value = control.ToString();
            return CheckLength(value.Length);
        }

        private bool CheckLength(int length)
        {
            // With min 3 and max 0, a length of 2 fails and a length of 1000 passes, because the
            // zero maximum is skipped.
            if (minLength != 0 && length < minLength)
                return false;

            if (maxLength != 0 && length > maxLength)
                return false;

            return true;
        }
    }
}
