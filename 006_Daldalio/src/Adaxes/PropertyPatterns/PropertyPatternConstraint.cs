using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{

#region PropertyPatternConstraint

    /// <summary>
    /// Abstract base class for classes that implement a COM-visible property 
    /// pattern constraint.
    /// </summary>
    /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.PropertyPatterns.IAdmPropertyPatternConstraint">IAdmPropertyPatternConstraint Interface</seealso>
    /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.PropertyPatterns.ADM_PROPERTYCONSTRAINTTYPE_ENUM">ADM_PROPERTYCONSTRAINTTYPE_ENUM Enumeration</seealso>
    [
    ComVisible(true)
    ]
    public abstract class PropertyPatternConstraint
        : AdmMarshalByRefObject
        , IConstraint
        , IAdmPropertyPatternConstraint
        , IValueValidatorProvider
        , IXmlSerializable
    {
        /// <summary>
        /// Written into the version attribute of every constraint element by WriteXml; readers of
        /// stored constraint XML see this value.
        /// </summary>
        private const string currentVersion = "1.0";


        /// <summary>
        /// Set once by Init; every public member calls EnsureInitialized, so a constraint is
        /// unusable until it has been given an owning collection.
        /// </summary>
        private IConstraintCollection parentCollection;
        

        #region Constraint verification

        /// <summary>
        /// Gets a value validator by property name.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public abstract IValueValidator GetValidator(string propertyName);

        #endregion Constraint verification

        #region IAdmPropertyPatternConstraint Members

        /// <summary>
        /// Gets the constraint type as <see cref="ADM_PROPERTYCONSTRAINTTYPE_ENUM"/>.
        /// </summary>
        /// <value>A constraint type as <em>ADM_PROPERTYCONSTRAINTTYPE_ENUM</em> enumeration value. 
        /// This should be one of the <em>ADM_PROPERTYCONSTRAINTTYPE_ENUM</em> interface constants.</value>
        /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.PropertyPatterns.ADM_PROPERTYCONSTRAINTTYPE_ENUM">ADM_PROPERTYCONSTRAINTTYPE_ENUM Enumeration</seealso>
        public abstract ADM_PROPERTYCONSTRAINTTYPE_ENUM Type
        {
            get;
        }

        /// <summary>
        /// Gets the constraint category as <see cref="ADM_PROPERTYCONSTRAINTCATEGORY_ENUM"/>.
        /// </summary>
        /// <value>A constraint type as <em>ADM_PROPERTYCONSTRAINTCATEGORY_ENUM</em> enumeration value. 
        /// This should be one of the <em>ADM_PROPERTYCONSTRAINTCATEGORY_ENUM</em> interface constants.</value>
        /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.PropertyPatterns.ADM_PROPERTYCONSTRAINTCATEGORY_ENUM">ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Enumeration</seealso>
        public abstract ADM_PROPERTYCONSTRAINTCATEGORY_ENUM Category
        {
            get;
        }

        #endregion IAdmPropertyPatternConstraint Members

        #region IXmlSerializable Members

        /// <summary>
        /// Gets data from XML document.
        /// </summary>
        /// <param name="reader">XML reader positioned on the start tag of a constraint element.</param>
        public abstract void ReadXml(XmlReader reader);
        
        /// <summary>
        /// Gets the XSD type name for serialization.
        /// </summary>
        protected abstract XmlQualifiedName XsdType
        {
            get;
        }

        #endregion IXmlSerializable Members

        #region IConstraint Members

        /// <summary>
        /// Builds the constraint plain text description.
        /// </summary>
        /// <param name="forXml">A value indicating whether to provide XML special characters escaping.</param>
        /// <returns>The constraint plain text description.</returns>
        protected abstract string BuildDescription(bool forXml);
        
        /// <summary>
        /// See <see cref="IConstraint.ParentCollection"/> for details.
        /// </summary>
        public IConstraintCollection ParentCollection
        {
            get 
            {
                // Throws rather than returning null, so callers never see a constraint without an
                // owner.
                EnsureInitialized();
                return parentCollection;
            }
        }
        
        /// <summary>
        /// See <see cref="IConstraint.Init(IConstraintCollection)"/> for details.
        /// </summary>
        /// <param name="parentCollectionArg">A <see cref="IConstraintCollection"/> object which owns the given constraint.</param>
        public void Init(IConstraintCollection parentCollectionArg)
        {
            // Init may be called only once with a non-null owner; a second call throws, which
            // keeps a constraint bound to exactly one collection.
            if (parentCollectionArg == null)
            {
                throw new ArgumentNullException("parentCollectionArg");
            }
            // PropertyPatternConstraints.Add compares ParentCollection against itself, so
            // rebinding would let a constraint created by one list be added to another.
            if (parentCollection != null)
            {
                throw new InvalidOperationException(Strings.ErrorObjectInitialized);
            }
            parentCollection = parentCollectionArg;
        }

        /// <summary>
        /// See <see cref="IConstraint.Description"/> for details.
        /// </summary>
        public string Description
        {
            get
            {
                EnsureInitialized();
                return BuildDescription(false);
            }
        }

        /// <summary>
        /// See <see cref="IConstraint.DescriptionXml"/> for details.
        /// </summary>
        public string DescriptionXml
        {
            get
            {
                EnsureInitialized();
                // BuildDescription(true) escapes XML special characters, so the result can be
                // embedded as document content.
                return FormattedMessageXml.BuildDocument(BuildDescription(true));
            }
        }

        /// <summary>
        /// See <see cref="IConstraint.Check(IADsPropertyEntry, IAdmTop, out string)"/> for details.
        /// </summary>
        /// <param name="propertyEntry">A <see cref="IADsPropertyEntry"/> object containing the property to check.</param>
        /// <param name="targetObjectArg">A <see cref="IAdmTop"/> object from which the property has been taken.</param>
        /// <param name="errorMessageArg">A human-readable description of error condition.</param>
        public virtual bool Check(IADsPropertyEntry propertyEntry, IAdmTop targetObjectArg, out string errorMessageArg)
        {
            // Initialization is checked before the argument checks, so an uninitialized constraint
            // throws InvalidOperationException even when given null arguments.
            EnsureInitialized();
            if (propertyEntry == null)
            {
                throw new ArgumentNullException("propertyEntry");
            }
            if (targetObjectArg == null)
            {
                throw new ArgumentNullException("targetObjectArg");
            }

            // Skip validating the property if its values are cleared or deleted
            if (
                propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
                propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE ||
                propertyEntry.ControlCode == 0)
            {
                errorMessageArg = null;
                return true;
            }

            // Build the validator and check the values.
            IValueValidator validator = GetValidator(propertyEntry.Name);
            // Stops at the first failing value; the message names the property and the constraint,
            // not the offending value.
            foreach (object value in ExtractValues(propertyEntry))
            {
                DirectoryValueFormatErrorDto formatError;
                // The format error detail is discarded; only the pass or fail result is used.
                if (!validator.Validate(value, out formatError))
                {
                    errorMessageArg = GetErrorMessage(propertyEntry.Name, targetObjectArg);
                    return false;
                }
            }

            errorMessageArg = null;
            return true;
        }

        #endregion IConstraint Members

        #region Helpers

        /// <summary>
        /// Gets an error message.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="targetObj">The object to set the property value.</param>
        /// <returns>An error message.</returns>
        protected virtual string GetErrorMessage(string propertyName, IADs targetObj)
        {
            // Throws on a null or empty property name and on a null target before any schema
            // lookup.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            if (targetObj == null)
            {
                throw new ArgumentNullException("targetObj");
            }

            // Resolves a display name using the object class of the target, so the same attribute
            // may be shown differently for different classes.
            string displayName = PropertyNameHelper.GetDisplayName(
                propertyName,
                AdsiHelper.GetObjectClassName(targetObj),
                ServiceContext.Instance,
                null);
            // The template takes the enclosed display name first and the constraint description
            // second.
            return FormattedMessageUtils.EnsureAccuracy(string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                PropertyPatternsStrings.ErrorConstraintViolationTemplate,
                FormattedMessageUtils.EnclosePropertyName(displayName, false),
                Description));
        }

        /// <summary>
        /// Tries to get an attribute syntax from the schema by the attribute name.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <returns>The attribute syntax.</returns>
        protected static Syntax GetPropertySyntax(string propertyName)
        {
            return ServiceDirectorySchemaProvider.Schema.GetAttributeSyntax(propertyName);
        }

        /// <summary>
        /// See <see cref="IXmlSerializable.GetSchema"/> for details.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Must return null.
            return null;
        }

        /// <summary>
        /// See <see cref="IXmlSerializable.WriteXml"/> for details.
        /// </summary>
        /// <param name="writer"></param>
        public virtual void WriteXml(XmlWriter writer)
        {
            // Derived classes call this first to write the xsi:type and version attributes, then
            // add their own content.
            EnsureInitialized();

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlSerializationHelper.WriteXsiTypeAttribute(writer, XsdType);
            XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);
        }

        /// <summary>
        /// Checks whether the object is initialized.
        /// </summary>
        protected void EnsureInitialized()
        {
            if (parentCollection == null)
            {
                throw new InvalidOperationException(Strings.ErrorObjectNotInitialized);
            }
        }

        /// <summary>
        /// Retrieves raw values from the ADSI property entry.
        /// </summary>
        /// <param name="propertyEntry">The ADSI property entry.</param>
        /// <returns>A list of raw values where each is either <see cref="string"/> or <see cref="byte"/>[].</returns>
        protected static object[] ExtractValues(IADsPropertyEntry propertyEntry)
        {
            // Each raw value is either a string or a byte array; the array is changed in place by
            // the steps below and then returned.
            object[] values = AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, false);
            // Returns an empty array when there are no values, so Check accepts an entry with no
            // values.
            if (values.Length == 0)
            {
                return Array.Empty<object>();
            }

            // Convert "adm-UserOrGroupThatCanJoinComputerToDomain" property value from
            // SID to DN format (see #11850).
            if (StringComparer.OrdinalIgnoreCase.Equals(
                    propertyEntry.Name,
                    "adm-UserOrGroupThatCanJoinComputerToDomain"))
            {
                // Only string values that parse as a SID are replaced with a DN; others, such as
                // values already in DN form, are kept as they are.
                for (int index = 0; index < values.Length; index++)
                {
                    string stringValue = values[index] as string;
                    if (stringValue != null && Sid.TryParse(stringValue, out Sid sid))
                    {
                        values[index] = Adsi.Utils.AdsiHelper.ConvertSidToDN(sid);
                    }
                }
            }

            // Validate "userPrincipalName" without the domain suffix. This is needed
            // in order to allow such UPNs that contain characters specific to another
            // domain, but not to this one (see #14065).
            if (StringComparer.OrdinalIgnoreCase.Equals("userPrincipalName", propertyEntry.Name))
            {
                for (int index = 0; index < values.Length; index++)
                {
                    string stringValue = values[index] as string;
                    if (stringValue != null)
                    {
                        int indexOfSuffixSeparator = stringValue.LastIndexOf('@');
                        if (indexOfSuffixSeparator >= 0)
                        {
                            values[index] = stringValue.Substring(0, indexOfSuffixSeparator);
                        }
                    }
                }
            }

            return values;
        }

        #endregion Helpers
    }

#endregion PropertyPatternConstraint
}
