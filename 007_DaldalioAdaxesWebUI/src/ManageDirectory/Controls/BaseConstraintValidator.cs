/*
 * Base for validators that check a value against a property pattern constraint, both on the server
 * and in the browser. CreateValidator is the entry point: it picks a concrete subclass from the
 * constraint's type and casts the constraint to the matching info type. The base keeps the
 * property name, its syntax and the constraint description. It builds the error text and passes
 * the client script a type code derived from the syntax. Subclasses read the input through
 * GetControlValueForValidate, which returns the posted file for upload controls and the validation
 * value for anything else.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Resources;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using FileUpload = Daldalio.Adaxes.Web.UI.Common.Controls.FileUpload;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Client-server base validator for property pattern constraints.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class BaseConstraintValidator : Common.Controls.BaseValidator
    {
        #region Constructor

        /// <summary>
        /// The constructor checks its arguments as CreateValidator does, so subclasses created
        /// directly get the same checks. ErrorMessage stays generic, while the constraint's own
        /// description is kept for ErrorDescription.
        /// </summary>
        protected BaseConstraintValidator(PropertyPatternConstraintInfo constraint, string propertyName, NtdsSyntax propertySyntax)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            this.propertySyntax = propertySyntax;
            this.propertyName = propertyName;
            this.ErrorMessage = Strings.ConstraintViolation;
            this.constraintDescription = constraint.Description;
        }
        #endregion

        #region Methods

        public static BaseConstraintValidator CreateValidator(
            PropertyPatternConstraintInfo constraint, string propertyName, NtdsSyntax propertySyntax)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // Each cast assumes that the info object's runtime type matches its ConstraintType; a
            // mismatch throws InvalidCastException. Any other constraint type throws
            // ArgumentOutOfRangeException.
            switch (constraint.ConstraintType)
            {
                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP:

                    return new RegexpConstraintValidator(
                        (RegexpConstraintInfo)constraint, propertyName, propertySyntax);

                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH:

                    return new ValueLengthConstraintValidator(
                        (ValueLengthConstraintInfo)constraint, propertyName, propertySyntax);

                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE:

                    return new ValueRangeConstraintValidator(
                        (ValueRangeConstraintInfo)constraint, propertyName, propertySyntax);

                case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE:

                    return new StringValueConstraintValidator(
                        (StringValueConstraintInfo)constraint, propertyName, propertySyntax);

                default:
                    throw new ArgumentOutOfRangeException("constraint");
            }
        }

        /// <summary>
        /// Places the constraint description into the localized violation template; subclasses may
        /// override it.
        /// </summary>
        public virtual string ErrorDescription
        {
            get
            {
                return string.Format(CultureInfo.CurrentCulture,
                    ManageDirectoryStrings.ConstraintViolatedTemplate,
                    constraintDescription);
            }
        }

        /// <summary>
        /// Name of the property to validate.
        /// </summary>
        protected string PropertyName
        {
            get
            {
                return this.propertyName;
            }
        }

        /// <summary>
        /// Property syntax.
        /// </summary>
        protected NtdsSyntax PropertySyntax
        {
            get
            {
                return this.propertySyntax;
            }
        }

        /// <summary>
        /// Value of <see cref="ADSTYPEENUM"/> which corresponds to the property syntax.
        /// </summary>
        /// <returns><see cref="ADSTYPEENUM"/> value.</returns>
        protected ADSTYPEENUM PropertyType
        {
            get
            {
                // Recomputed from the syntax on every read.
                return AdsType.ConvertSyntaxToAdsType(this.PropertySyntax);
            }
        }

        /// <inheritdoc />
        protected override void AddClientScriptParameters(System.Collections.Generic.IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
            {
                throw new ArgumentNullException("initParameters");
            }

            base.AddClientScriptParameters(initParameters);
            // The "propertytype" entry carries the client-side type code chosen from the
            // property's ADSI type.
            initParameters.Add("propertytype", ConvertToClientSidePropertyType(this.PropertyType));
        }

        protected object GetControlValueForValidate(string controlID)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(controlID, "controlID");

            // Looked up in the naming container. A missing control yields null rather than an
            // exception, so callers must handle null.
            Control control = this.NamingContainer.FindControl(controlID);
            if (control == null)
            {
                return null;
            }

            // Upload controls are checked before the generic lookup because their value is the
            // posted file, not text; both the custom FileUpload and HtmlInputFile are handled.
            var fileUpload = control as FileUpload;
            if (fileUpload != null)
            {
                return fileUpload.PostedFile;
            }

            var htmlFileUpload = control as HtmlInputFile;
            if (htmlFileUpload != null)
            {
                return htmlFileUpload.PostedFile;
            }

            return this.GetControlValidationValue(controlID);
        }
        #endregion

        #region Client side validation functions

        #region Types, constants, fields

        /// <summary>
        /// Codes passed to the client script as the property type, so their numeric values are part
        /// of the parameters the script receives.
        /// </summary>
        private enum ClientSidePropertyType
        {
            CaseExactString = 1,
            CaseIgnoreString = 2,
            Integer = 3,
            Boolean = 4,
            DateTime = 5,
            TimeStamp = 6,
            Unknown = 10,
        }

        /// <summary>
        /// Case-insensitive set of attribute names whose large-integer values are timestamps, built
        /// once from AttributeNames.TimestampAttributes.
        /// </summary>
        private readonly static HashSet<string> timestampProperties
            = new HashSet<string>(AttributeNames.TimestampAttributes, StringComparer.OrdinalIgnoreCase);

        #endregion

        /// <summary>
        /// Printable and numeric strings count as case-exact, DN strings as case-insensitive, and
        /// UTC time as DateTime. A large integer is a timestamp only when the property name is in
        /// the timestamp set. A large integer outside that set, and any unlisted type, become
        /// Unknown.
        /// </summary>
        private ClientSidePropertyType ConvertToClientSidePropertyType(ADSTYPEENUM propertyType)
        {
            switch (propertyType)
            {
                case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
                case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
                case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
                    return ClientSidePropertyType.CaseExactString;

                case ADSTYPEENUM.ADSTYPE_DN_STRING:
                case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
                    return ClientSidePropertyType.CaseIgnoreString;

                case ADSTYPEENUM.ADSTYPE_BOOLEAN:
                    return ClientSidePropertyType.Boolean;

                case ADSTYPEENUM.ADSTYPE_INTEGER:
                    return ClientSidePropertyType.Integer;

                case ADSTYPEENUM.ADSTYPE_UTC_TIME:
                    return ClientSidePropertyType.DateTime;

                case ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
                    if (timestampProperties.Contains(this.PropertyName))
                    {
                        return ClientSidePropertyType.TimeStamp;
                    }
                    else
                    {
                        return ClientSidePropertyType.Unknown;
                    }

                default:
                    return ClientSidePropertyType.Unknown;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Set once in the constructor and exposed to subclasses through read-only properties.
        /// </summary>
        private string propertyName;
        private NtdsSyntax propertySyntax;
        private string constraintDescription;

        #endregion
    }
}
