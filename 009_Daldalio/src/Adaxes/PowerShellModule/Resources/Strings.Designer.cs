namespace Daldalio.Adaxes.PowerShellModule.Resources {
    using System;
    
    
    /// <summary>
    ///   Represents a strongly typed collection of string resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {}

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.PowerShellModule.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Adding object &apos;{0}&apos; to missing group &apos;{1}&apos; is suppressed..
        /// </summary>
        internal static string AddMemberSchouldProcessDescriptionTemplate {
            get {
                return ResourceManager.GetString("AddMemberSchouldProcessDescriptionTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add Member.
        /// </summary>
        internal static string AddMemberShouldProcessCaption {
            get {
                return ResourceManager.GetString("AddMemberShouldProcessCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the object does not exist:
        ///  Server:  {0}
        ///  Object:  {1}
        ///  Group:   {2}
        ///  This object will be ommited.
        /// </summary>
        internal static string AddMemberShouldProcessWarningTemplate {
            get {
                return ResourceManager.GetString("AddMemberShouldProcessWarningTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operator &apos;{0}&apos; is not supported..
        /// </summary>
        internal static string ADFilterOperatorNotSupported {
            get {
                return ResourceManager.GetString("ADFilterOperatorNotSupported", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Provided Filter string parsing error. Please see the details below.
        /// {0}.
        /// </summary>
        internal static string ADFilterParsingErrorMessage {
            get {
                return ResourceManager.GetString("ADFilterParsingErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property &apos;{0}&apos; was not found in object &apos;{1}&apos;.
        /// </summary>
        internal static string ADFilterPropertyNotFoundInObject {
            get {
                return ResourceManager.GetString("ADFilterPropertyNotFoundInObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Variable &apos;{0}&apos; was not defined..
        /// </summary>
        internal static string ADFilterVariableNotDefinedMessage {
            get {
                return ResourceManager.GetString("ADFilterVariableNotDefinedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure that you want to remove the {0} {1}?.
        /// </summary>
        internal static string AreSureWantRemove {
            get {
                return ResourceManager.GetString("AreSureWantRemove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure that you want to perform this action? This object has children, remove object and it&apos;s children recursively..
        /// </summary>
        internal static string AreSureWantRemoveItemAndChildren {
            get {
                return ResourceManager.GetString("AreSureWantRemoveItemAndChildren", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure that you want to remove these directory object trees?.
        /// </summary>
        internal static string AreYouSureRecursiveRemove {
            get {
                return ResourceManager.GetString("AreYouSureRecursiveRemove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to this command can be executed via Adaxes DataServices..
        /// </summary>
        internal static string CommandCanBeExecutedViaAdaxes {
            get {
                return ResourceManager.GetString("CommandCanBeExecutedViaAdaxes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only objects from ActiveDirectory namespace can be used in this context..
        /// </summary>
        internal static string ErrorAdapterCanBeUsedTemplate {
            get {
                return ResourceManager.GetString("ErrorAdapterCanBeUsedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to add object &apos;{0}&apos; to group &apos;{1}&apos; due to SIDs has not been retrieved.
        /// </summary>
        internal static string ErrorAddObjectToGroupNoSidTemplate {
            get {
                return ResourceManager.GetString("ErrorAddObjectToGroupNoSidTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Answer is not specified..
        /// </summary>
        internal static string ErrorAnswerNotSpecifiedTemplate {
            get {
                return ResourceManager.GetString("ErrorAnswerNotSpecifiedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Argument hash table does not has a key &apos;{0}&apos; or it&apos;s value is not &quot;{1}&quot;, you should also provide a knowledge base answers..
        /// </summary>
        internal static string ErrorArgHasKeyInvalidTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorArgHasKeyInvalidTypeTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Attribute of the type &quot;{0}&quot; can be specified only for object of the type &quot;{1}&quot;..
        /// </summary>
        internal static string ErrorAttributeNotAppliedToTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorAttributeNotAppliedToTypeTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &apos;{0}&apos; and &apos;{1}&apos; can&apos;t be used as the parameters together..
        /// </summary>
        internal static string ErrorBothParamsCanNotSpecifiedTemplate {
            get {
                return ResourceManager.GetString("ErrorBothParamsCanNotSpecifiedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameters &apos;{0}&apos; and &apos;{1}&apos; can`t be true together..
        /// </summary>
        internal static string ErrorBothParamTrueTemplate {
            get {
                return ResourceManager.GetString("ErrorBothParamTrueTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Can not find an object whose identity matches the input string &quot;{0}&quot;..
        /// </summary>
        internal static string ErrorCanNotFindObjectIdentityTemplate {
            get {
                return ResourceManager.GetString("ErrorCanNotFindObjectIdentityTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Can not find an object whose identity matches the input string &quot;{0}&quot; under &quot;{1}&quot;..
        /// </summary>
        internal static string ErrorCanNotFindObjectIdentityUnderTemplate {
            get {
                return ResourceManager.GetString("ErrorCanNotFindObjectIdentityUnderTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Can return only immediate children and search base depth reset to subtree..
        /// </summary>
        internal static string ErrorCanReturnImmediateChildren {
            get {
                return ResourceManager.GetString("ErrorCanReturnImmediateChildren", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to convert &quot;{0}&quot; value to &quot;{1}&quot; type..
        /// </summary>
        internal static string ErrorConvertToTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorConvertToTypeTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incorrect directory object type &quot;{0}&quot; received from the server. Expected directory object type is &quot;{1}&quot;..
        /// </summary>
        internal static string ErrorCreateADObjectTypeIncorrectTemplate {
            get {
                return ResourceManager.GetString("ErrorCreateADObjectTypeIncorrectTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object class &quot;{0}&quot; is not available..
        /// </summary>
        internal static string ErrorCreateADObjectUnavailableObjectClassTemplate {
            get {
                return ResourceManager.GetString("ErrorCreateADObjectUnavailableObjectClassTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to determine directory server..
        /// </summary>
        internal static string ErrorDetermineDirectoryServer {
            get {
                return ResourceManager.GetString("ErrorDetermineDirectoryServer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DirectoryObject of the type &quot;{0}&quot; does not support password change..
        /// </summary>
        internal static string ErrorDirectoryObjectNotSupportPwdSetTemplate {
            get {
                return ResourceManager.GetString("ErrorDirectoryObjectNotSupportPwdSetTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property entry must have only one value..
        /// </summary>
        internal static string ErrorEntryMustHaveOneValue {
            get {
                return ResourceManager.GetString("ErrorEntryMustHaveOneValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Argument &quot;SearchFilter&quot; is invalid. Supported tokens are &quot;(&quot;, &quot;)&quot;, &quot;&amp;&quot;, &quot;|&quot; and &quot;!&quot;..
        /// </summary>
        internal static string ErrorFilterIsInvalid {
            get {
                return ResourceManager.GetString("ErrorFilterIsInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hash table is expected to have only one value association..
        /// </summary>
        internal static string ErrorHashtableValueHamManyItemsTemplate {
            get {
                return ResourceManager.GetString("ErrorHashtableValueHamManyItemsTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hash table has invalid &quot;{0}&quot; value format. Expected format is &quot;{1}&quot;..
        /// </summary>
        internal static string ErrorHashtableValueInvalidFormatTemplate {
            get {
                return ResourceManager.GetString("ErrorHashtableValueInvalidFormatTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incorrect ADSI type &quot;{0}&quot;, expected type is &quot;{1}&quot;..
        /// </summary>
        internal static string ErrorIncorrectAdsiTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorIncorrectAdsiTypeTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incorrect control code &quot;{0}&quot; is specified..
        /// </summary>
        internal static string ErrorIncorrectControlCodeTemplate {
            get {
                return ResourceManager.GetString("ErrorIncorrectControlCodeTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Instance value &apos;{0}&apos; is invalid, use New-DirectoryPartition to create a new instance..
        /// </summary>
        internal static string ErrorInstanceValueIsIvalid {
            get {
                return ResourceManager.GetString("ErrorInstanceValueIsIvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search value &quot;{0}&quot; is invalid..
        /// </summary>
        internal static string ErrorInvalidSearchValueTemplate {
            get {
                return ResourceManager.GetString("ErrorInvalidSearchValueTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only objects with child nodes can be accepted as the Destination, at least one object can not contain a child node..
        /// </summary>
        internal static string ErrorItemCanNotBeMovedDestination {
            get {
                return ResourceManager.GetString("ErrorItemCanNotBeMovedDestination", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Answer key is not &quot;{0}&quot;..
        /// </summary>
        internal static string ErrorKeyIsNotQuestionTemplate {
            get {
                return ResourceManager.GetString("ErrorKeyIsNotQuestionTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to can not add member &apos;{0}&apos; to group &apos;{1}&apos; due to error of getting SIDs. There is no SID for this object..
        /// </summary>
        internal static string ErrorMemberCanNotBeAddedNoSidTemplate {
            get {
                return ResourceManager.GetString("ErrorMemberCanNotBeAddedNoSidTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to can not remove member &apos;{0}&apos; from group &apos;{1}&apos; due to error of getting SIDs. There is no SID for this object..
        /// </summary>
        internal static string ErrorMemberCanNotBeRemovedNoSidTemplate {
            get {
                return ResourceManager.GetString("ErrorMemberCanNotBeRemovedNoSidTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Directory partition container can not be moved..
        /// </summary>
        internal static string ErrorNamingContextCanNotBeMoved {
            get {
                return ResourceManager.GetString("ErrorNamingContextCanNotBeMoved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Directory partition container &quot;{0}&quot; can not be removed..
        /// </summary>
        internal static string ErrorNamingContextCanNotBeRemovedTemplate {
            get {
                return ResourceManager.GetString("ErrorNamingContextCanNotBeRemovedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Directory partition container can not be renamed..
        /// </summary>
        internal static string ErrorNamingContextCanNotBeRenamed {
            get {
                return ResourceManager.GetString("ErrorNamingContextCanNotBeRenamed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object has not been created due to the directory partition container &quot;{0}&quot; can not be renamed..
        /// </summary>
        internal static string ErrorNamingContextCanNotBeRenamedTemplate {
            get {
                return ResourceManager.GetString("ErrorNamingContextCanNotBeRenamedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Adaxes Data Services is not installed or cannot be found..
        /// </summary>
        internal static string ErrorNoInstalledAdaxesService {
            get {
                return ResourceManager.GetString("ErrorNoInstalledAdaxesService", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot find matching host &quot;{0}&quot;..
        /// </summary>
        internal static string ErrorNoMatchingHostTemplate {
            get {
                return ResourceManager.GetString("ErrorNoMatchingHostTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wrong parameter &quot;{0}&quot; is specified..
        /// </summary>
        internal static string ErrorObjectWasFoundCanNotBeUsedTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectWasFoundCanNotBeUsedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You must specify one of parameters: &apos;{0}&apos; or &apos;{1}&apos;..
        /// </summary>
        internal static string ErrorOneParameterRequiredTemplate {
            get {
                return ResourceManager.GetString("ErrorOneParameterRequiredTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operation is not supported for the item..
        /// </summary>
        internal static string ErrorOperationNotSupportedForItem {
            get {
                return ResourceManager.GetString("ErrorOperationNotSupportedForItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operator &apos;{0}&apos; is not supported for property &apos;{1}&apos;..
        /// </summary>
        internal static string ErrorOperatorNotSupportedPropertyTemplate {
            get {
                return ResourceManager.GetString("ErrorOperatorNotSupportedPropertyTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operator &apos;{0}&apos; is not supported..
        /// </summary>
        internal static string ErrorOperatorNotSupportedTemplate {
            get {
                return ResourceManager.GetString("ErrorOperatorNotSupportedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter &apos;{0}&apos; can&apos;t be empty array or collection..
        /// </summary>
        internal static string ErrorParameterCantAcceptEmptyCollectionTemplate {
            get {
                return ResourceManager.GetString("ErrorParameterCantAcceptEmptyCollectionTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter &apos;{0}&apos; is required if no parameter &apos;{1}&apos; is specified nor the current location is set in DirectoryProvider namespace..
        /// </summary>
        internal static string ErrorParameterIsRequiredTemplate {
            get {
                return ResourceManager.GetString("ErrorParameterIsRequiredTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter &apos;{0}&apos; is required if parameter &apos;{1}&apos; is specified..
        /// </summary>
        internal static string ErrorParameterIsRequiredWhenParameterSpecifiedTemplate {
            get {
                return ResourceManager.GetString("ErrorParameterIsRequiredWhenParameterSpecifiedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter &apos;{0}&apos; must be &apos;{1}&apos; type..
        /// </summary>
        internal static string ErrorParameterMustBeTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorParameterMustBeTypeTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property can not set another property of parent object..
        /// </summary>
        internal static string ErrorPropertyCanNotSetAnotherPropTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyCanNotSetAnotherPropTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Property &apos;{0}&apos; Value should be not null..
        /// </summary>
        internal static string ErrorPropertyValueNullTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyValueNullTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DirectorePropertyValue doesn&apos;t support update operation of property &apos;{0}&apos;..
        /// </summary>
        internal static string ErrorPropetySupportUpdateTemplate {
            get {
                return ResourceManager.GetString("ErrorPropetySupportUpdateTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mandatory parameter &apos;{0}&apos; is null or empty..
        /// </summary>
        internal static string ErrorProviderPathInvalid {
            get {
                return ResourceManager.GetString("ErrorProviderPathInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to can not remove member &apos;{0}&apos; from group &apos;{1}&apos; due to error of getting SIDs. There is no SID for this object..
        /// </summary>
        internal static string ErrorRemoveObjectFromGroupNoSidTemplate {
            get {
                return ResourceManager.GetString("ErrorRemoveObjectFromGroupNoSidTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Can not resolve identity &quot;{0}&quot; due to error..
        /// </summary>
        internal static string ErrorResolveIdentityDueToErrorTemplate {
            get {
                return ResourceManager.GetString("ErrorResolveIdentityDueToErrorTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search attribute type &apos;{0}&apos; is not supported..
        /// </summary>
        internal static string ErrorSearchAttributeNotSupportedTemplate {
            get {
                return ResourceManager.GetString("ErrorSearchAttributeNotSupportedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search operation for attribute type &apos;{0}&apos; is not supported..
        /// </summary>
        internal static string ErrorSearchAttrNotSupportTemplate {
            get {
                return ResourceManager.GetString("ErrorSearchAttrNotSupportTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Can not make a global catalog search in the mode of one-by-one execution..
        /// </summary>
        internal static string ErrorSearchCanNotPerformedGC {
            get {
                return ResourceManager.GetString("ErrorSearchCanNotPerformedGC", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incorrect type of &apos;{0}&apos; property..
        /// </summary>
        internal static string ErrorSecurityDescriptorIncorrectType {
            get {
                return ResourceManager.GetString("ErrorSecurityDescriptorIncorrectType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security descriptor of the &apos;{0}&apos; property was not loaded, use -LoadSecurityDescriptor with the -Properties parameter to load it before reading or modifying the object..
        /// </summary>
        internal static string ErrorSecurityDescriptorWasNotLoaded {
            get {
                return ResourceManager.GetString("ErrorSecurityDescriptorWasNotLoaded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ADAXES Service does not support feature &quot;{0}&quot;..
        /// </summary>
        internal static string ErrorServiceNotSupportFeature {
            get {
                return ResourceManager.GetString("ErrorServiceNotSupportFeature", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to set &quot;{0}&quot; property because it&apos;s parent object contains more then one values for this property..
        /// </summary>
        internal static string ErrorSetPropertyParentObjectUnavailableTemplate {
            get {
                return ResourceManager.GetString("ErrorSetPropertyParentObjectUnavailableTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value type &quot;{0}&quot; doesn&apos;t match the item type &quot;{1}&quot; in the collection..
        /// </summary>
        internal static string ErrorTypeCollectionItemMismatchTemplate {
            get {
                return ResourceManager.GetString("ErrorTypeCollectionItemMismatchTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to type &quot;{0}&quot; must be inherited from the type &quot;{1}&quot;..
        /// </summary>
        internal static string ErrorTypeMustBeInheritedTemplate {
            get {
                return ResourceManager.GetString("ErrorTypeMustBeInheritedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Answer value is not specified..
        /// </summary>
        internal static string ErrorValueNotAnswerTemplate {
            get {
                return ResourceManager.GetString("ErrorValueNotAnswerTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} cannot be undefined..
        /// </summary>
        internal static string ErrorValueUndefinedTemplate {
            get {
                return ResourceManager.GetString("ErrorValueUndefinedTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Execution log.
        /// </summary>
        internal static string ExecutionLog {
            get {
                return ResourceManager.GetString("ExecutionLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        internal static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Passwords did not match. Try again..
        /// </summary>
        internal static string PasswordsDidNotMatch {
            get {
                return ResourceManager.GetString("PasswordsDidNotMatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password.  In Active Directory terms, this is the new password. For example, to set the password to equal &apos;zippo&apos;, type &apos;zippo&apos;..
        /// </summary>
        internal static string PromptForCurrentPassword {
            get {
                return ResourceManager.GetString("PromptForCurrentPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to *** Password has no effect, use the imputPasurNew password instead ***.
        /// </summary>
        internal static string PromptForNewPassword {
            get {
                return ResourceManager.GetString("PromptForNewPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to property is read-only and can&apos;t be changed.
        /// </summary>
        internal static string PropertyIsReadOnly {
            get {
                return ResourceManager.GetString("PropertyIsReadOnly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to directory object trees.
        /// </summary>
        internal static string RecursiveRemoveTarget {
            get {
                return ResourceManager.GetString("RecursiveRemoveTarget", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove Member.
        /// </summary>
        internal static string RemoveMemberShouldProcessCaption {
            get {
                return ResourceManager.GetString("RemoveMemberShouldProcessCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Removing object &apos;{0}&apos; from non-existent group &apos;{1}&apos; is suppressed..
        /// </summary>
        internal static string RemoveMemberShouldProcessDescriptionTemplate {
            get {
                return ResourceManager.GetString("RemoveMemberShouldProcessDescriptionTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to the object does not exist:
        ///  Server:  {0}
        ///  Object:  {1}
        ///  Group:   {2}
        ///  This object will be ommited.
        /// </summary>
        internal static string RemoveMemberShouldProcessWarningTemplate {
            get {
                return ResourceManager.GetString("RemoveMemberShouldProcessWarningTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repeat password.
        /// </summary>
        internal static string RepeatPassword {
            get {
                return ResourceManager.GetString("RepeatPassword", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string TitleError {
            get {
                return ResourceManager.GetString("TitleError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        internal static string TitleInformation {
            get {
                return ResourceManager.GetString("TitleInformation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Success.
        /// </summary>
        internal static string TitleSuccess {
            get {
                return ResourceManager.GetString("TitleSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Suspended.
        /// </summary>
        internal static string TitleSuspended {
            get {
                return ResourceManager.GetString("TitleSuspended", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Triggered.
        /// </summary>
        internal static string TitleTriggeredOperation {
            get {
                return ResourceManager.GetString("TitleTriggeredOperation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string TitleWarning {
            get {
                return ResourceManager.GetString("TitleWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The object &apos;{0}&apos; is from a different partition &apos;{1}&apos;..
        /// </summary>
        internal static string WarningObjectFromAnotherPartitionTemplate {
            get {
                return ResourceManager.GetString("WarningObjectFromAnotherPartitionTemplate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Support for using a user&apos;s security access token instead of group memberships has not been implemented..
        /// </summary>
        internal static string WarningStoreAccountToken {
            get {
                return ResourceManager.GetString("WarningStoreAccountToken", resourceCulture);
            }
        }
    }
}
