/*
 * Form-view initializer for the email address field of self-service enrollment, which always
 * targets the mail property. The field is added only when the base checks pass and the configured
 * verification-address expression refers to mail after its aliases are resolved against the user's
 * class in the service schema. The field is required unless the enrollment parameters allow
 * bypassing an empty address.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Web.PasswordSelfService
{
    internal class EmailAddressFormViewInitializer : FormViewInitializer
    {
        public EmailAddressFormViewInitializer(
            IAdmTop userAdmObject,
            IAdmPasswordSelfServiceEnrollmentParameters2 enrollmentParameters,
            IDirectoryObjectFormView formView)
            : base(userAdmObject, enrollmentParameters, formView)
        {
        }

        /// <inheritdoc />
        protected override string GetFieldPropertyName()
        {
            return "mail";
        }

        /// <inheritdoc />
        protected override bool DoesFieldHaveToBeAdded(string fieldPropertyName)
        {
            if (!base.DoesFieldHaveToBeAdded(fieldPropertyName))
            {
                return false;
            }

            var enrollmentParameters = (IAdmPasswordSelfServiceEnrollmentParameters2)this.EnrollmentParameters;

            // Any failure while parsing or resolving the expression is swallowed and the field is
            // not added. A bad expression therefore hides the field rather than breaking the form.
            try
            {
                var expression = new ValueReferenceExpression(enrollmentParameters.EmailVerificationAddress);
                IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(this.FormView.Context);
                var schema = (IServiceDirectorySchema)service.Schema;
                IPropertyAliasResolver resolver = new SchemaBasedPropertyAliasResolver(this.UserAdmObject.Class, schema, new Daldalio.Adaxes.Management.AdmAttributeAliasProvider().GetAliases(service));
                expression.ResolveAllAliases(resolver);

                foreach (ValueReference reference in expression.FindAllValueReferences())
                {
                    // Names are compared case-insensitively after alias resolution, so a reference
                    // written as an alias of mail still matches.
                    if (StringComparer.OrdinalIgnoreCase.Equals(fieldPropertyName, reference.ResolvedPropertyName))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <inheritdoc />
        protected override bool DoesFieldHaveToBeRequired()
        {
            var enrollmentParameters = (IAdmPasswordSelfServiceEnrollmentParameters2)this.EnrollmentParameters;
            return !enrollmentParameters.EmailVerificationEmptyAddressBypassed;
        }
    }
}
