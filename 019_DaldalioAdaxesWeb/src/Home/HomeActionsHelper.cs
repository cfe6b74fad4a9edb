namespace Daldalio.Adaxes.Web.Home
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Interop.Adsi.Schema;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Search;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Provides common methods and collections useful when working with Home Page configuration settings.
    /// </summary>
    internal static class HomeActionsHelper
    {
        /// <summary>
        /// Merges the default form view configuration element and the user form view configuration element.
        /// </summary>
        /// <param name="controlElement">The configuration form view control element.</param>
        /// <param name="useCustomizedFormView">Indicates whether to use the customized configuration element.</param>
        /// <param name="customizedFormViewElement">The customized configuration form view element.</param>
        /// <param name="defaultControlPath">The default path to the form view control for the creating or copying object operation.</param>
        /// <returns>A merged configuration form view control element.</returns>
        public static DirectoryObjectFormViewControlElement MergeFormViewControlElement(
            DirectoryObjectFormViewControlElement controlElement,
            bool useCustomizedFormView,
            DirectoryObjectFormViewElement customizedFormViewElement,
            string defaultControlPath)
        {
            // Returns null when the control element is absent from configuration and no customized
            // view is requested, so callers fall back to their own default.
            if (!controlElement.ElementInformation.IsPresent && !useCustomizedFormView)
            {
                return null;
            }

            DirectoryObjectFormViewControlElement mergedFormViewControlElement = new DirectoryObjectFormViewControlElement();
            // An empty configured path falls back to the supplied default control path.
            if (!String.IsNullOrEmpty(controlElement.ControlPath))
            {
                mergedFormViewControlElement.ControlPath = controlElement.ControlPath;
            }
            else
            {
                mergedFormViewControlElement.ControlPath = defaultControlPath;
            }

            // The customized form view replaces the configured one entirely; the two are not
            // combined section by section.
            if (useCustomizedFormView)
            {
                mergedFormViewControlElement.FormView = customizedFormViewElement;
            }
            else
            {
                mergedFormViewControlElement.FormView = controlElement.FormView;
            }

            return mergedFormViewControlElement;
        }


        /// <summary>
        /// Merges the default details view configuration element and the user details view configuration element.
        /// </summary>
        /// <param name="controlElement">The configuration directory object viewer control element.</param>
        /// <param name="useCustomizedDetailsView">Indicates whether to use the customized configuration element.</param>
        /// <param name="customizedDetailsViewElement">The customized configuration directory object details view element.</param>
        /// <returns>A merged configuration directory object viewer control element.</returns>
        public static DirectoryObjectViewerElement MergeObjectViewerElement(
            DirectoryObjectViewerElement controlElement,
            bool useCustomizedDetailsView,
            DirectoryObjectDetailsViewElement customizedDetailsViewElement)
        {
            // Same rule as for form views: absent element and no customized view yields null.
            if (!controlElement.ElementInformation.IsPresent && !useCustomizedDetailsView)
            {
                return null;
            }

            DirectoryObjectViewerElement mergedObjectViewerControlElement = new DirectoryObjectViewerElement();
            if (!String.IsNullOrEmpty(controlElement.ControlPath))
            {
                mergedObjectViewerControlElement.ControlPath = controlElement.ControlPath;
            }
            else
            {
                mergedObjectViewerControlElement.ControlPath = "~/ManageDirectory/UserControls/PlainDirectoryObjectViewer.ascx";
            }

            // The customized details view wins over the configured one whenever it is requested.
            if (useCustomizedDetailsView)
            {
                mergedObjectViewerControlElement.DetailsView = customizedDetailsViewElement;
            }
            else
            {
                mergedObjectViewerControlElement.DetailsView = controlElement.DetailsView;
            }

            return mergedObjectViewerControlElement;
        }

        /// <summary>
        /// Resolves the DN to a directory object and returns its ADsPath.
        /// </summary>
        /// <param name="dn">DN to resolve.</param>
        /// <param name="httpContext">The current HTTP context.</param>
        /// <returns>The resolved ADsPath.</returns>
        /// <exception cref="ConfigurationErrorsException">Invalid DN specified in the configuration settings.</exception>
        /// <exception cref="ResolveValueReferenceException">Failed to resolve referenced value.</exception>
        public static AdsPath ResolveDN(string dn, IHttpContext httpContext)
        {
            IAdmTop adminObject = ResolveDNAsAdmObject(dn, httpContext);
            // The ADsPath is read through the IADs interface of the resolved object.
            return new AdsPath(((IADs)adminObject).ADsPath);
        }

        /// <summary>
        /// Checks that the object class specified by its name is a structural object class.
        /// </summary>
        /// <param name="objectClass">Examined object class name.</param>
        /// <param name="admService">Adaxes service.</param>
        /// <exception cref="ConfigurationErrorsException">Object class is not structural.</exception>
        /// <exception cref="COMException">Failed to read an Adaxes schema object.</exception>
        public static void ValidateStructuralObjectClass(string objectClass, IAdmService admService)
        {
            if (String.IsNullOrEmpty(objectClass))
            {
                throw new ConfigurationErrorsException(Strings.ErrorNoObjectType);
            }
            // COM failures from reading the schema are turned into ConfigurationErrorsException so
            // callers handle one configuration error type.
            try
            {
                IAdmClass objectSchemaClass =
                    AdsiSchemaHelper.GetObjectClassByName(admService.Schema, objectClass);

                //Check for the copied object correctness.
                if (objectSchemaClass.Abstract || objectSchemaClass.Auxiliary)
                {
                    string message = String.Format(CultureInfo.CurrentCulture,
                        Strings.ObjectTypeNotStructuralTemplate, objectClass);
                    throw new ConfigurationErrorsException(message);
                }
            }
            catch (COMException ex)
            {
                throw new ConfigurationErrorsException(ex.Message);
            }
        }

        /// <summary>
        /// Resolves value references in the DN, checks the result is a valid DN, and binds to it
        /// through the "Adaxes" provider.
        /// </summary>
        public static IAdmTop ResolveDNAsAdmObject(string dn, IHttpContext httpContext)
        {
            string resolvedDn;
            try
            {
                // A failed resolution is rethrown with a message naming the original, unresolved
                // DN.
                resolvedDn = ValueReferenceUtils.ResolveOnCurrentUser(dn, httpContext, false);
            }
            catch (ResolveValueReferenceException ex)
            {
                string message = String.Format(CultureInfo.CurrentCulture, Strings.ErrorResolveDNTemplate, dn);
                message = FormattedMessageUtils.EnsureAccuracy(message + " " + ex.Message);
                throw new ResolveValueReferenceException(message);
            }
            // An empty result or malformed DN becomes a configuration error naming the resolved
            // text.
            if (String.IsNullOrEmpty(resolvedDn) || !DN.IsValid(resolvedDn))
            {
                string message = String.Format(CultureInfo.CurrentCulture, Strings.ErrorDNInvalidTemplate, resolvedDn);
                throw new ConfigurationErrorsException(message);
            }
            return AdmObjectFactory.GetObject<IAdmTop>(new AdsPath("Adaxes", null, resolvedDn), httpContext, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
        }

        /// <summary>
        /// Resolves value references contained inside the specified expression.
        /// </summary>
        /// <remarks>
        /// For more info concerning value references and resolving algorithm peculiarities see <see cref="ValueReferenceUtils.ResolveOnCurrentUser"/> method.
        /// Can be safely used to resolve values to be shown to the user because throws exception with user-friendly message in case of errors.
        /// </remarks>
        /// <param name="source">The source expression that contains value references of "source" types and "segment" type with index value only.
        /// May also contain common strings which will not be modified.</param>
        /// <param name="context">A current Http context.</param>
        /// <returns>A string that contains resolved values.</returns>
        /// <exception cref="ResolveValueReferenceException">Resolving of some or all value references with the specified type has failed,
        /// details and resolved portion of the source are not included into the exception.</exception>
        /// <exception cref="ObjectAccessDeniedException">Failed to retrieve request values of a specified type because of insufficient access rights.
        /// This error may occur when resolving either Active Directory values, Adaxes configuration values, Adaxes schema values, Adaxes policy values or custom policy values.</exception>
        public static string ResolveValueReferences(string source, IHttpContext context)
        {
            try
            {
                return ValueReferenceUtils.ResolveOnCurrentUser(source, context, false);
            }
            catch (ResolveValueReferenceException ex)
            {
                // The message includes the source expression so users can see which configured
                // value failed.
                string message = String.Format(CultureInfo.CurrentCulture, Strings.ErrorResolveValueReferenceTemplate, source, ex.Message);
                message = FormattedMessageUtils.EnsureAccuracy(message);
                throw new ResolveValueReferenceException(message);
            }
        }

        /// <summary>
        /// Initializes the default values dictionary.
        /// </summary>
        /// <param name="source">The configuration collection of default values.</param>
        /// <param name="targetObjectClass">The LDAP name of target object class.</param>
        /// <param name="httpContext">The Http context.</param>
        /// <exception cref="ResolveValueReferenceException">Resolving of some or all value references with the specified type has failed
        /// or failed to convert resolved value to a corresponding type, the name of the attribute is included into the exception</exception>
        /// <exception cref="ConfigurationErrorsException">Cannot resolve property type</exception>
        /// <exception cref="ObjectAccessDeniedException">Failed to retrieve request values of a specified type because of insufficient access rights.</exception>
        public static IDictionary<string, object> ResolveDefaultValues(
            KeyValueConfigurationCollection source, string targetObjectClass, IHttpContext httpContext)
        {
            // Fill default values dictionary.
            Dictionary<string, object> resultDefaultValues = new Dictionary<string, object>(source.Count, StringComparer.OrdinalIgnoreCase);
            // The nearest service schema detects each property syntax, so values are converted to
            // the attribute types.
            IAdmService adaxesService = AdaxesServiceFactory.Instance.GetNearestService(httpContext);
            IPropertySyntaxDetector syntaxDetector = new ServiceSchemaPropertySyntaxDetector((Daldalio.Adaxes.Directory.Schema.IServiceDirectorySchema)adaxesService.Schema);
            foreach (KeyValueConfigurationElement element in source)
            {
                string key = element.Key;
                string lexeme = element.Value;
                // Duplicate keys, compared case-insensitively, are skipped so the first configured
                // value wins.
                if (!resultDefaultValues.ContainsKey(key))
                {
                    // Resolve possible policy or any other reference.
                    try
                    {
                        lexeme = ValueReferenceUtils.ResolveOnCurrentUser(lexeme, httpContext, false);
                    }
                    catch (ResolveValueReferenceException ex)
                    {
                        // The resolve error names the property by its schema display name rather
                        // than its LDAP name.
                        string propertyDisplayName = AdsiSchemaHelper.GetPropertyDisplayName(key, targetObjectClass, AdsiSchemaHelper.GetNearestServiceSchema(httpContext));
                        string message = String.Format(CultureInfo.CurrentCulture, Strings.ErrorResolvePredefinedValueTemplate, propertyDisplayName);
                        message = FormattedMessageUtils.EnsureAccuracy(message + " " + ex.Message);
                        throw new ResolveValueReferenceException(message);
                    }

                    // Convert to the specified type.
                    object resultValue = lexeme;
                    // A null resolved value is stored as null without conversion.
                    if (resultValue != null)
                    {
                        PropertyValueConverter converter = PropertyValueConverter.GetConverter(key, syntaxDetector);
                        try
                        {
                            resultValue = converter.ConvertFromOtherAdsType(resultValue);
                        }
                        catch (Exception)
                        {
                            string message = String.Format(CultureInfo.CurrentCulture, Strings.ErrorConvertStrToPropertyValueTemplate, lexeme, key);
                            throw new ResolveValueReferenceException(message);
                        }
                    }

                    // Save the result value.
                    resultDefaultValues.Add(key, resultValue);
                }
            }

            return resultDefaultValues;
        }
    }
}
