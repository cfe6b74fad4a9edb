using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.BusinessRules
{
			/// <summary>
			/// Condition checks the destination location of a copy, move or restore operation.
			/// </summary>
    [Guid("571FC184-DEE3-4CD9-9666-FE533E0BBE4D")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class DestinationLocationCondition : ConditionBase, IAdmDestinationLocationCondition, IValueReferenceHolder
    {
        private IAdmObjectReference location;
        private ADM_LOCATIONOPERATOR_ENUM isOperator;

        public DestinationLocationCondition()
        {
        }

        public DestinationLocationCondition(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Creates new instance of the destination location condition.
        /// </summary>
        /// <param name="isOperator">Expected relation between the destination location of the command and the specified location.</param>
        /// <param name="location">Location reference.</param>
        /// <param name="clientContext">Current <see cref="ClientContext">client context</see>.</param>
        /// <param name="pipelined">
        /// Specifies whether this condition will be used in a command pipeline or not.
        /// This value is taken into account while creating initial node of the
        /// <see cref="Daldalio.Adaxes.Utils.ExpressionTree"/> built from the business rule
        /// which contains this condition.
        /// </param>
        public DestinationLocationCondition(
            IAdmObjectReference location,
            ADM_LOCATIONOPERATOR_ENUM isOperator,
            ClientContext clientContext,
            bool pipelined)
            : base(clientContext, pipelined)
        {
            this.location = location;
            this.isOperator = isOperator;
        }

        /// <summary>
        /// Expected relation between the destination location of the command and specified location.
        /// </summary>
        /// <remarks>
        /// For example it could be set to <see cref="ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_EQ"/>
        /// to check that the destination is a specific location or it could be set to
        /// <see cref="ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_UNDER"/> to check ancestry of the
        /// destination location of the command.
        /// </remarks>
        [DirectorySerializableMember("adm-IsOperator")]
        public ADM_LOCATIONOPERATOR_ENUM Operator
        {
            get { return isOperator; }
            set { isOperator = value; }
        }

        /// <summary>
        /// Tested location.
        /// </summary>
        public IAdmObjectReference Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// Tests the condition.
        /// </summary>
        /// <param name="command">
        /// Command to test condition with.
        /// </param>
        /// <returns>
        /// <c>true</c> if condition is satisfied; otherwise, <c>false</c>.
        /// </returns>
        public override bool Test(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            // Whenever the location cannot be determined, the negative operators (NEQ, NOT_UNDER)
            // yield true and the positive ones yield false. This same rule is repeated at every
            // failure point below.
            if (location == null)
                return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT
                    || Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;

            // Resolve the location specified in the condition
            IAdmObjectReference sourceLocationRef;
            try
            {
                // A non-empty template takes precedence over the stored reference and is parsed as
                // a DN. ResolveContainedValueReferences is expected to have substituted value
                // references into it first.
                if (!String.IsNullOrEmpty(location.Template))
                {
                    IAdmObjectReference refFromDN =
                        AdmObjectReference.CreateFromDN(location.Template);

                    sourceLocationRef = refFromDN;
                }
                else
                {
                    sourceLocationRef = location;
                }
            }
            catch (InvalidDNException)
            {
                return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT
                    || Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;
            }

            // Get managed object
            IAdmObject sourceLocation;
            try
            {
                sourceLocation = AdmObjectBinder.BindToObject(
                    AdmObjectReference.ToAdmObjectReference(sourceLocationRef),
                    ClientContext,
                    false,
                    null);
            }
            catch (COMException e)
            {
                // Only this one Win32 error from binding is treated as "location not found". Any
                // other COM error propagates to the caller.
                if (e.ErrorCode == ComHresult.FromWin32(8240))
                {
                    return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT
                        || Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;
                }

                throw;
            }

            // The destination is searched in this order: the copy/move target container object,
            // then the copy/move DN template, then the restore target container, then the deleted
            // object's lastKnownParent. Each later source is tried only while the destination is
            // still null.
            IADsContainer admTargetLocation = null;
            // If this command can be a target for a copy/move action
            IAdmCopyMoveAction admCopyMoveAction = command.Action as IAdmCopyMoveAction;
            if (admCopyMoveAction != null)
            {
                // Try to get the command target container
                try
                {
                    admTargetLocation = admCopyMoveAction.TargetContainer;
                }
                catch (Exception)
                {
                    return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT
                    || Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;
                }

                // If target container isn't set as an object binding
                // (so as a string representing its path)
                if (admTargetLocation == null)
                {
                    IAdmCopyMoveAction2 admCopyMoveAction2 = admCopyMoveAction as IAdmCopyMoveAction2;
                    string targetLocation = admCopyMoveAction2 == null ? null : admCopyMoveAction2.TargetContainerDnTemplate;
                    // If it has been set as a string
                    if (!String.IsNullOrEmpty(targetLocation))
                    {
                        // A bind failure is swallowed on purpose here. The destination stays null,
                        // so the restore branch and then the final null check decide the result.
                        try
                        {
                            // Try to bind to it
                            admTargetLocation = AdmObjectBinder.BindToObject(
                                                    new AdsPath("Adaxes:", null, targetLocation),
                                                    command.ClientContext,
                                                    false,
                                                    null)
                                                as IAdmContainer;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // If the target container is still not specified
            if (admTargetLocation == null)
            {
                // If this command can be a target for a restore action
                IAdmRestoreDeletedObjectAction admRestoreDeletedObjectAction = command.Action as IAdmRestoreDeletedObjectAction;
                if (admRestoreDeletedObjectAction != null)
                {
                    // Try to bind to target container
                    try
                    {
                        admTargetLocation = admRestoreDeletedObjectAction.TargetContainer;
                    }
                    catch (Exception)
                    {
                        return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT
                        || Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;
                    }

                    // If it wasn't specified
                    if (admTargetLocation == null)
                    {
                        // Evaluate it as the last known parent
                        try
                        {
                            // Used when a restore gives no explicit container. Any failure,
                            // including a missing lastKnownParent value, leaves the destination
                            // null.
                            IADs targetObject = (IADs)command.TargetObject;
                            string lastKnownParent = (string)targetObject.Get("lastKnownParent");
                            admTargetLocation = AdmObjectBinder.BindToObject(
                                                    new AdsPath("Adaxes:", null, lastKnownParent),
                                                    command.ClientContext,
                                                    false,
                                                    null)
                                                as IAdmContainer;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // If destination target container hasn't been found
            if (admTargetLocation == null)
                return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT
                    || Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;

            // Here we have the specified and destination locations
            IAdmObject targetLocationObject = (IAdmObject)admTargetLocation;
            Guid targetGuid = targetLocationObject.ObjectInfo.ObjectGuid;

            // EQ and NEQ compare object GUIDs only, so the same object reached through different
            // paths still counts as equal.
            if (Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_IS
                || Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT)
            {
                if (targetGuid != sourceLocation.ObjectInfo.ObjectGuid)
                    return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT;
                return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_IS;
            }

            // For UNDER and NOT_UNDER, a destination equal to the location itself counts as under
            // it. NOT_UNDER therefore yields false in that case.
            if (targetGuid == sourceLocation.ObjectInfo.ObjectGuid)
                return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISUNDER;

            // Check whether the destination is under the specified location
            object[] targetAncestry;
            try
            {
                targetAncestry = (object[])((IAdmTop)targetLocationObject).Ancestors;
            }
            catch (COMException e)
            {
                // This specific COM error is treated as "no ancestry": the result is true only for
                // NOT_UNDER. Other errors are rethrown.
                if (e.ErrorCode == -2147463155)
                {
                    return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;
                }

                throw;
            }

            if (targetAncestry == null || targetAncestry.Length == 0)
            {
                return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;
            }

            // Checking result
            byte[] sourceObjectGuidByteArray = sourceLocation.ObjectInfo.ObjectGuid.ToByteArray();
            // Each ancestor is expected to be a GUID byte array in the same layout as
            // Guid.ToByteArray. The ancestors are compared bytewise against the location's GUID.
            foreach (byte[] guid in targetAncestry)
            {
                if (ByteArrayComparer.Default.Compare(guid, sourceObjectGuidByteArray) == 0)
                {
                    return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISUNDER;
                }
            }

            return Operator == ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER;
        }

        /// <summary>
        /// Replaces value references in the location's DN template using the target object. The
        /// location field is mutated in place, so this must be called on a per-evaluation copy.
        /// </summary>
        public void ResolveContainedValueReferences(
            IAdmTop targetObject, IPropertyValueRetriever customRetriever, out string[] warnings)
        {
            warnings = null;

            if (location != null && !string.IsNullOrEmpty(location.Template))
            {
                ValueReferencesHelper helper = new ValueReferencesHelper(
                    Strings.ErrorInvalidReferenceInDnTemplate,
                    Strings.ErrorInvalidReferencesInDnTemplate,
                    string.Empty);
                string resolvedTemplate = helper.ResolveValueReference(location.Template, targetObject, customRetriever);
                if (string.IsNullOrEmpty(resolvedTemplate))
                {
                    // If the template resolves to an empty string, the location is dropped, and
                    // Test then applies the null-location rule.
                    location = null;
                }
                else
                {
                    location.Template = resolvedTemplate;
                }
                warnings = helper.Warnings;
            }
        }

        /// <summary>
        /// Gets the WhatIsChecked object's description. Used by Administration Console.
        /// </summary>
        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.DestinationLocationConditionWhatIsChecked;
            }
        }

        /// <summary>
        /// Gets the description of the condition.
        /// </summary>
        /// <param name="objectName">
        /// Object to use in the formatting (normally SubjectObject).
        /// </param>
        /// <returns>
        /// Description of the condition.
        /// </returns>
        public override string GetDescription(string objectName)
        {
            return GetDescriptionImpl(false);
        }

        /// <summary>
        /// Gets the XML description of the condition.
        /// </summary>
        /// <param name="objectName">
        /// Object to use in the formatting (normally SubjectObject).
        /// </param>
        /// <returns>
        /// Description of the condition.
        /// </returns>
        public override string GetDescriptionXml(string objectName)
        {
            return FormattedMessageXml.BuildDocument(GetDescriptionImpl(true));
        }

        protected override string[] GetInvolvedProperties()
        {
            return null;
        }

        public override bool Equals(object obj)
        {
            DestinationLocationCondition cond = obj as DestinationLocationCondition;
            if (cond == null)
                return false;

            // base.Equals is called with obj, so base-class state is compared as well. Locations
            // are compared only by Identifier with ordinal comparison; the Template is ignored.
            if (!base.Equals(obj) ||
                Operator != cond.Operator)
            {
                return false;
            }

            if ((location != null) != (cond.location != null))
                return false;

            string condLoc = location == null ? null : location.Identifier;
            string condLocCmp = cond.location == null ? null : cond.location.Identifier;
            // An empty Identifier and a null Identifier are treated as equal.
            if (String.IsNullOrEmpty(condLoc) != String.IsNullOrEmpty(condLocCmp))
                return false;

            if (!String.IsNullOrEmpty(condLoc) && !StringComparer.Ordinal.Equals(condLoc, condLocCmp))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The Identifier is mixed into the hash only when it is non-empty, which keeps the
            // hash consistent with Equals treating empty and null alike.
            int hash = base.GetHashCode() ^ Operator.GetHashCode();

            if (location != null)
            {
                string locId = location.Identifier;
                if (!String.IsNullOrEmpty(locId))
                    hash ^= locId.GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Location identifier.
        /// </summary>
        [DirectorySerializableMember("adm-ObjectIdentifier")]
        public string LocationIdentifier
        {
            get { return location?.Identifier; }
            // Setting this replaces the whole reference, discarding any Template. A null or empty
            // value clears the location.
            set
            {
                location = null;
                if (!string.IsNullOrEmpty(value))
                {
                    location = new AdmObjectReference { Identifier = value };
                }
            }
        }

        private string GetDescriptionImpl(bool forXml)
        {
            XmlEncoder encoder = forXml ? new XmlEncoder() : null;

            // Prepare location name
            string locationName;
            if (location == null)
                locationName = Strings.NotAvailable;
            else if (!String.IsNullOrEmpty(location.Template))
            {
                locationName = FormattedMessageUtils.EncloseObjectName(location.Template, forXml);
            }
            else
            {
                AdsPath locationPath = AdmObjectReference.ToAdsPath(location);
                ObjectNameFormattingOptions options = ObjectNameFormattingOptions.IncludeParentPath;
                // The XML form omits the object class, and the plain form shows the DN instead.
                // Both forms omit the identifier.
                if (forXml)
                {
                    options |= ObjectNameFormattingOptions.FormattedMessageXml;
                }
                else
                {
                    options |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
                }

                locationName = ObjectNameHelper.GetObjectName(locationPath, options);
            }

            string operatorName;
            switch (Operator)
            {
                case ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_IS:
                    operatorName = ConditionNameTemplates.ConditionDescriptionIs;
                    break;
                case ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOT:
                    operatorName = ConditionNameTemplates.ConditionDescriptionIsNot;
                    break;
                case ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISUNDER:
                    operatorName = ConditionNameTemplates.ConditionDescriptionIsUnder;
                    break;
                case ADM_LOCATIONOPERATOR_ENUM.ADM_LOCATIONOPERATOR_ISNOTUNDER:
                    operatorName = ConditionNameTemplates.ConditionDescriptionIsNotUnder;
                    break;
                default:
                    operatorName = ConditionNameTemplates.ComparisonOperatorNameUnknown;
                    break;
            }

            if (forXml)
                operatorName = encoder.XmlElementTextEncode(operatorName);
            // The encoder is null when not building XML, hence the null-conditional call.
            encoder?.Close();

            // return description
            return string.Format(CultureInfo.CurrentCulture,
                ConditionNameTemplates.DestinationLocationConditionDescriptionTemplate,
                                 operatorName, locationName);
        }
    }
}
