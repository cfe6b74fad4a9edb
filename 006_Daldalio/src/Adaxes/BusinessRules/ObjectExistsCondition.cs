using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Globalization;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// An object that defines the condition based on existence of an an object.
    /// </summary>
    [DirectorySerializable]
    [ComVisible(true)]
    [GuidAttribute("9C75CBFA-5E82-4BAE-8C0A-49AC4EAD4F75")]
    public class ObjectExistsCondition : ConditionBase, IAdmObjectExistsCondition, IValueReferenceHolder
    {
        #region Public Properties

        /// <summary>
        /// An IAdmObjectReference object that defines the object that is checked 
        /// for existence by this condition.
        /// </summary>
        public IAdmObjectReference ObjectToCheck
        {
            get
            {
                return objectToCheck;
            }
            set
            {
                objectToCheck = value;
            }
        }

        /// <summary>
        /// An ADM_ISOPERATOR_ENUM value that defines the operator how the condition
        /// checks for the existense of a directory object.
        /// </summary>
        [DirectorySerializableMember("adm-IsOperator")]
        public ADM_ISOPERATOR_ENUM IsOperator
        {
            get
            {
                return isOperator;
            }
            set
            {
                isOperator = value;
            }
        }

        #endregion

        #region Constructors

        //----------------------------------------------------------------------
        /// <summary>
        /// Constructs a new ObjectExistsCondition object. 
        /// </summary>
        //----------------------------------------------------------------------
        public ObjectExistsCondition()
        {
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Constructs a new ObjectExistsCondition object.
        /// </summary>
        /// <param name="clientContext">An instance of ClientContext class that 
        /// defines the credentials of the current user.</param>
        /// <param name="pipelined">True if the condition is pipelined, otherwise - false.</param>
        //----------------------------------------------------------------------
        public ObjectExistsCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Constructs a new ObjectExistsCondition object. 
        /// </summary>
        /// <param name="objectToCheck">An IAdmObjectReference object that defines 
        /// the object that is checked for existence.</param>
        /// <param name="isOperator">An ADM_ISOPERATOR_ENUM value that defines the operator
        /// how the condition checks for the existense of a directory object.</param>
        /// <param name="clientContext">An instance of ClientContext class that 
        /// defines the credentials of the current user.</param>
        /// <param name="pipelined">True if the condition is pipelined, otherwise - false.</param>
        //----------------------------------------------------------------------
        public ObjectExistsCondition(
            IAdmObjectReference objectToCheck,
            ADM_ISOPERATOR_ENUM isOperator,
            ClientContext clientContext,
            bool pipelined)
            : base(clientContext, pipelined)
        {
            // Both values go through the public setters, so a subclass override of either property
            // sees them here too.
            ObjectToCheck = objectToCheck;
            IsOperator = isOperator; 
        }

        #endregion

        #region IAdmCondition Members

        //----------------------------------------------------------------------
        /// <summary>
        /// Gets a non-localized user readable descripion of what this condition checks.
        /// Can also contain a pair of percent-characters to signify where the 
        /// IAdmObject.Name should be inserted when displaying the condition info to the user.
        /// </summary>
        //----------------------------------------------------------------------
        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.ObjectExistsConditionWhatIsChecked;
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Checks whether this condition allows a command to pass through or blocks it.
        /// </summary>
        /// <param name="command">An ICommand object that defines the command
        /// that is being checked.</param>
        /// <returns>True if the command passes, False otherwise.</returns>
        //----------------------------------------------------------------------
        public override bool Test(CommandPipeline.ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // If the object is not specified -> test if operator is "object doesn't exist"
            if (objectToCheck == null)
            {
                // With nothing to check, the object counts as absent. This also covers a template
                // that resolved to an empty DN, where ResolveContainedValueReferences clears the
                // reference.
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            IAdmObjectReference objectToCheckReference;

            try
            {
                // A non-empty Template is expected to hold a DN already resolved by
                // ResolveContainedValueReferences; otherwise the reference is bound as stored, by
                // its identifier.
                objectToCheckReference = string.IsNullOrEmpty(objectToCheck.Template) ?
                    objectToCheck :
                    AdmObjectReference.CreateFromDN(objectToCheck.Template);
            }
            catch (InvalidDNException)
            {
                // A template that does not parse as a DN is treated like a missing object, so the
                // condition passes only for the "doesn't exist" operator instead of throwing.
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
            }

            try
            {
                // Binding is used only as an existence probe; the bound object is discarded and
                // only success or the failure code matters.
                AdmObjectBinder.BindToObject(AdmObjectReference.ToAdsPath(objectToCheckReference), null, false, null);

                // The object exists
                return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS;
            }
            catch (COMException ex)
            {
                // Only the "no such object" Win32 error, wrapped as an HRESULT, means absence. Any
                // other COM failure, such as access denied or an unreachable server, is rethrown
                // rather than read as "doesn't exist".
                if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    // The object doesn't exist
                    return IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_ISNOT;
                }

                throw;
            }
        }

        #endregion

        #region ICommandPipelineCondition Members


        //----------------------------------------------------------------------
        /// <summary>
        /// Returns a non-localized user readable descripion of how this condition behaves.
        /// </summary>
        /// <param name="objectName">The name of the object involved in the condition test.
        /// If this parameter is null or empty string the message returned from
        /// WhatIsChecked property will be used as the name of the object.</param>
        //----------------------------------------------------------------------
        public override string GetDescription(string objectName)
        {
            // objectName is ignored; the description always names the configured object, not the
            // object under test.
            return string.Format(
                CultureInfo.CurrentCulture,
                ConditionNameTemplates.ObjectExistsConditionDescriptionTemplate,
                FormattedMessageUtils.EncloseObjectName(ObjectToCheckName, false),
                OperatorName);
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Same as GetDescription(string).  Except the result is represented as an XML.
        /// The format of the XML Document is defined by a commong XML Schema
        /// for this kind of information.
        /// </summary>
        //----------------------------------------------------------------------
        public override string GetDescriptionXml(string objectName)
        {
            // The object name is enclosed in its XML form and the operator text is encoded,
            // because both end up inside the XML document.
            return FormattedMessageXml.BuildDocument(string.Format(
                CultureInfo.CurrentCulture,
                ConditionNameTemplates.ObjectExistsConditionDescriptionTemplate,
                FormattedMessageUtils.EncloseObjectName(ObjectToCheckName, true),
                FormattedMessageUtils.XmlEncode(OperatorName, null)));
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// Resolves value references contained within this condition by retrieving their actual values 
        /// from the <i>targetObject</i>. The actual values of references are then stored within 
        /// the condition instead of the references.
        /// </summary>
        /// <param name="targetObject">Specifies the object containing the property values 
        /// that will replace the value references.</param>
        /// <param name="customRetriever">Specifies the custom value retriever that will be used to 
        /// retrieve property values.</param>
        /// <param name="warnings">Stores the list of warnings that occurred while the references 
        /// were resolved. If no warning occured, the warnings will be set to null.</param>
        //----------------------------------------------------------------------
        public void ResolveContainedValueReferences(
            IAdmTop targetObject, IPropertyValueRetriever customRetriever, out string[] warnings)
        {
            warnings = null;

            // Only templated references carry value references; a reference given by identifier
            // alone is left untouched and warnings stay null.
            if (objectToCheck != null && !string.IsNullOrEmpty(objectToCheck.Template))
            {
                ValueReferencesHelper helper = new ValueReferencesHelper(
                    Strings.ErrorInvalidReferenceInDnTemplate,
                    Strings.ErrorInvalidReferencesInDnTemplate,
                    string.Empty);

                string resolvedDn = helper.ResolveValueReference(
                    objectToCheck.Template, targetObject, customRetriever);

                // Clearing the reference makes Test treat the object as absent. It also makes
                // ObjectToCheckIdentifier null, so a condition serialized after this step loses
                // the reference.
                if (string.IsNullOrEmpty(resolvedDn))
                {
                    // If resolved DN is empty, set the object to check to null. 
                    // If the object is not specified, the condition evaluates to true (passes) 
                    // only when operator is "object doesn't exist".
                    objectToCheck = null;
                }
                else
                {
                    // The template is overwritten in place with the filled-in DN, so this works
                    // once per instance; the original template text is not kept.
                    objectToCheck.Template = resolvedDn;
                }

                // Warnings come from the helper and may be null when nothing went wrong, matching
                // the documented contract.
                warnings = helper.Warnings;
            }
        }

        /// <summary>
        /// Returns all the properties that are involved in the evaluation
        /// of the condition which needn't to request the server for info on these properties.
        /// Return NULL if all the properties are involved and thus the object should be requested.
        /// Returns empty array if no properties are involved
        /// </summary>
        protected override string[] GetInvolvedProperties()
        {
            // Null asks for the whole target object; this condition reads no specific target
            // properties.
            return null;
        }

        #endregion

        #region Overriden Methods
        //-------------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the specified Object is equal to the current condition. 
        /// </summary>
        /// <param name="obj">The Object to compare with the current condition.</param>
        /// <returns>true if the specified Object is equal to the current condition; 
        /// otherwise, false.</returns>
        //-------------------------------------------------------------------------------------
        [
            SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
              Justification="Implicit validation via calling base class method and explicit validation for object cast to.")
        ]
        public override bool Equals(object obj)
        {
            ObjectExistsCondition condition = obj as ObjectExistsCondition;
            if (condition == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            if (IsOperator != condition.IsOperator)
            {
                return false;
            }

            // One side having a reference and the other not makes them unequal, even if the
            // present reference has an empty identifier.
            if ((objectToCheck == null) != (condition.objectToCheck == null))
            {
                return false;
            }

            string toCheckIdentifier = objectToCheck == null ? null : objectToCheck.Identifier;
            string compareToIdentifier = condition.objectToCheck == null ? null : condition.objectToCheck.Identifier;

            // Null and empty identifiers are treated as the same value; Template is not compared,
            // so two references that differ only in template compare equal.
            if (string.IsNullOrEmpty(toCheckIdentifier) != string.IsNullOrEmpty(compareToIdentifier))
            {
                return false;
            }

            // Identifiers compare case-sensitively and culture-insensitively.
            if (!string.IsNullOrEmpty(toCheckIdentifier)
              && !StringComparer.Ordinal.Equals(toCheckIdentifier, compareToIdentifier))
            {
                return false;
            }

            return true;
        }

        //-------------------------------------------------------------------------------------
        /// <summary>
        /// GetHashCode override.
        /// </summary>
        /// <returns>Object hash code.</returns>
        //-------------------------------------------------------------------------------------
        public override int GetHashCode()
        {
            // Hash uses the same fields as Equals (operator and non-empty identifier), so equal
            // conditions hash equally.
            int result = base.GetHashCode() ^ IsOperator.GetHashCode();

            if (objectToCheck != null)
            {
                string identifier = objectToCheck.Identifier;
                // Empty identifiers are skipped to match Equals, which treats null and empty
                // alike.
                if (!string.IsNullOrEmpty(identifier))
                {
                    result ^= identifier.GetHashCode();
                }
            }

            return result;
        }

        #endregion

        #region Serialization support

        //--------------------------------------------------------------
        /// <summary>
        /// The identifier of the <i>ObjectToCheck</i> property that is serialized.
        /// </summary>
        //--------------------------------------------------------------
        [
        DirectorySerializableMember("adm-ObjectIdentifier"),
        ]
        public string ObjectToCheckIdentifier
        {
            get
            {
                // Only the identifier is persisted; Template is not part of this serialized
                // member.
                return objectToCheck == null ? null : objectToCheck.Identifier;
            }
            set
            {
                // Setting null or empty clears the reference. Any other value replaces the whole
                // reference with a fresh one holding only the identifier, dropping any template.
                objectToCheck = null;
                if (!string.IsNullOrEmpty(value))
                {
                    objectToCheck = new AdmObjectReference() { Identifier = value };
                }
            }
        }
        #endregion

        #region Private

        //--------------------------------------------------------------
        /// <summary>
        /// The text desrcibing <i>IsOperator</i> selection.
        /// </summary>
        //--------------------------------------------------------------
        private string OperatorName
        {
            get
            {
                // Any operator value other than EXISTS is described as "doesn't exist".
                if (IsOperator == ADM_ISOPERATOR_ENUM.ADM_ISOPERATOR_IS)
                {
                    return ConditionNameTemplates.ObjectExistsConditionDescriptionExists;
                }

                return ConditionNameTemplates.ObjectExistsConditionDescriptionDoesntExist;
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// The text describing checking object.
        /// </summary>
        //--------------------------------------------------------------
        private string ObjectToCheckName
        {
            get
            {
                if (objectToCheck == null)
                {
                    return Strings.NotAvailable;
                }

                // Showing the template text avoids binding to a DN that may still hold unresolved
                // value references.
                if (!string.IsNullOrEmpty(objectToCheck.Template))
                {
                    return objectToCheck.Template;
                }

                // This path may contact the directory to format the name from the reference's ADS
                // path.
                return ObjectNameHelper.GetObjectName(
                    AdmObjectReference.ToAdsPath(objectToCheck), ObjectNameFormattingOptions.UseObjectTypeName);
            }
        }

        #endregion

        #region Private Fields

        //--------------------------------------------------------------
        /// <summary>
        /// The Win32 error code returned when the directory object doesn't exist.
        /// </summary>
        //--------------------------------------------------------------
        private const int ErrorDsNoSuchObject = 8240;

        //--------------------------------------------------------------
        /// <summary>
        /// An IAdmObjectReference object that defines the object that is checked 
        /// for existence by this condition.
        /// </summary>
        //--------------------------------------------------------------
        private IAdmObjectReference objectToCheck;

        //--------------------------------------------------------------
        /// <summary>
        /// An ADM_ISOPERATOR_ENUM value that defines the operator how the condition
        /// checks for the existense of a directory object.
        /// </summary>
        //--------------------------------------------------------------
        private ADM_ISOPERATOR_ENUM isOperator;

        #endregion
    }
}
