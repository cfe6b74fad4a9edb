/*
 * Edits the pending set-properties action held by an approval request, so that an approver can
 * change the values before the request runs, and checks whether a given approver may make such
 * changes. ApplyModifications walks the incoming property list and sends each entry to a handler
 * chosen by attribute name: userAccountControl, c, name or the target class's RDN attribute, or
 * any other attribute. Each handler writes the merged result back into the action's own property
 * list. Integer flag properties are merged bit by bit through the nested FlagsValue helper, using
 * an optional per-property mask. The target object is loaded lazily and shared by all the checks
 * that read current directory values.
 */
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Works on a single approval request; a new instance is built per request, and the lazily
    /// cached target object belongs to that request only.
    /// </summary>
    internal class ActionToApproveModificationApplier
    {
        /// <summary>
        /// The value is cast with unchecked because it does not fit a signed int; it is only used
        /// as a userAccountControl-style bit that this class turns into a pwdLastSet write and
        /// never leaves in the merged flags.
        /// </summary>
        private const ADS_USER_FLAG_ENUM MustChangePasswordFlag = unchecked((ADS_USER_FLAG_ENUM)0x80000000);

        /// <summary>
        /// The request whose ActionToApprove is read and edited; it is also the source of the
        /// target object type used for RDN lookups.
        /// </summary>
        private readonly IAdmObject approvalRequest;
        /// <summary>
        /// Supplies the per-user lists of properties that may be modified and object types that may
        /// be created, which drive the permission checks.
        /// </summary>
        private readonly IAllowedOperationsInfoProvider allowedOpsProvider;

        //lazy loaded
        private IAdmObject targetObject;

        /// <summary>
        /// The operations provider is taken from the shared singleton, so only the approval request
        /// varies between instances.
        /// </summary>
        public ActionToApproveModificationApplier(IAdmObject approvalRequest)
        {
            this.approvalRequest = approvalRequest;
            allowedOpsProvider = AllowedOperationsInfoProvider.Instance;
        }

        /// <summary>
        /// Fetched on first use and then reused; if GetTargetObject returns null, the ?? operator
        /// makes every later access call it again.
        /// </summary>
        IAdmObject TargetObject
        {
            get { return targetObject ?? (targetObject = AdmApprovalRequestHelper.GetTargetObject(approvalRequest)); }
        }


        /// <summary>
        /// Merges the modifications into the request's pending action and returns that same action
        /// object, now changed in place; any unsupported input throws before the method returns.
        /// </summary>
        public IAdmAction ApplyModifications(IAdmPropertyList modifications)
        {
            var request = (IAdmApprovalRequest4)approvalRequest;

            var action = request.ActionToApprove;
            ApplyModifications(action, modifications);

            return action;
        }

        /// <summary>
        /// Checks, for this client, whether the approver may approve or deny the request, whether a
        /// pending action exists, and whether it is a set-properties action; only then does it
        /// compare permissions. Any other kind of action yields false.
        /// </summary>
        public bool CanApplyModifications(IAdmPropertyList modifications, ClientContext clientContext)
        {
            var request = (IAdmApprovalRequest4)approvalRequest;

            if (!ApprovalRequestsCommandProcessor.CanApproveOrDeny(clientContext, request))
                return false;

            var action = request.ActionToApprove;
            if (action == null)
                return false;

            var propSetAction = action as IAdmSetPropertiesAction;
            if (propSetAction != null)
            {
                // For a create operation only the right to create the object type under its parent
                // matters, so the modifications themselves are not examined on that path.
                if (action.IsOperationOfType((IAdmTop)TargetObject, "create"))
                {
                    return CanApplyModificationsToCreateObjectAction(clientContext);
                }
                else
                {
                    // This path edits propSetAction's property list, both by trimming it and by
                    // applying the merge, before it returns.
                    return CanApplyModificationsToSetPropertiesAction(propSetAction, modifications, clientContext);
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Throws UnwillingToPerformException for any action that is not a set-properties action,
        /// because only property lists can be merged.
        /// </summary>
        private void ApplyModifications(IAdmAction action, IAdmPropertyList modifications)
        {
            var setPropAction = action as IAdmSetPropertiesAction;
            if (setPropAction == null)
                throw new Adaxes.Adsi.Exceptions.UnwillingToPerformException();

            // This is the same live list that the handlers change, so its count reflects each
            // modification right after it is applied.
            var cache = setPropAction.PropertyList;

            var schema = Daldalio.Adaxes.Directory.Schema.ServiceDirectorySchemaProvider.Schema;
            var syntaxDetector = new ServiceSchemaPropertySyntaxDetector(schema);
            int count = modifications.PropertyCount;
            for (int i = 0; i < count; i++)
            {
                var prop = (AdsPropertyEntry)modifications.Item(i);
                // Values are converted to the types the service schema declares before use, so the
                // ADsType check below sees the schema syntax rather than whatever type the caller
                // sent.
                prop = AdsiHelper.ConvertEntryValuesToCorrectType(prop, syntaxDetector);
                // A mask is looked up only for integer properties; when the list holds no mask for
                // the entry, the value stays null and the whole value is treated as significant.
                int? propertyMask = null;
                if (prop.ADsType == ADSTYPEENUM.ADSTYPE_INTEGER)
                {
                    try
                    {
                        propertyMask = modifications.GetPropertyItemMask(prop.Name);
                    }
                    catch (COMException ex) when (ex.HResult == unchecked((int)0x80005015)) //E_ADS_PROPERTY_NOT_FOUND
                    {
                    }
                }
                ApplyPropertyModification(setPropAction, prop, propertyMask);

                // Checked after every entry: if a clear has reset the last remaining property, the
                // action would change nothing, so the merge stops with an error.
                if (cache.PropertyCount == 0)
                {
                    throw new Adaxes.Adsi.Exceptions.UnwillingToPerformException(
                        Strings.ErrorLastModificationCannotBeRemoved);
                }
            }
        }

        /// <summary>
        /// Routes by attribute name, compared case-insensitively. userAccountControl and c each get
        /// a dedicated handler. The generic name attribute and the target class's RDN attribute
        /// share one handler, and everything else is merged by the default algorithm.
        /// </summary>
        private void ApplyPropertyModification(IAdmSetPropertiesAction action,
                                                       IADsPropertyEntry modification,
                                                       int? modificationMask)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(modification.Name, "userAccountControl"))
            {
                ApplyUserAccountControlModification(action, modification, modificationMask);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(modification.Name, "c"))
            {
                ApplyCountryModification(action, modification);
            }
            else
            {
                // The RDN attribute is looked up for every entry that reaches this branch, and it
                // may be null when the request stores no usable object type.
                string rdnType = GetRdnType();
                if (StringComparer.OrdinalIgnoreCase.Equals(modification.Name, "name") ||
                    rdnType != null && StringComparer.OrdinalIgnoreCase.Equals(modification.Name, rdnType))
                {
                    ApplyNameModification(action, modification, rdnType);
                }
                else
                {
                    ApplyPropertyModificationDefault(action, modification, modification.Name, modificationMask);
                }
            }
        }

        /// <summary>
        /// Reads the target object type stored on the approval request and finds the matching
        /// schema class. It returns null when that attribute is empty or the class is unknown to
        /// the schema, and otherwise returns the name of the class's RDN attribute.
        /// </summary>
        private string GetRdnType()
        {
            string targetObjectType = AdsiHelper.GetAttributeValue<string>(approvalRequest,
                                                                           Ldap.AttributeNames.
                                                                               AdmTargetObjectType,
                                                                           null, false);
            if (String.IsNullOrEmpty(targetObjectType))
            {
                return null;
            }

            ObjectClass objectClass = ServiceDirectorySchemaProvider.Schema.TryGetObjectClass(targetObjectType);
            if (objectClass == null)
            {
                return null;
            }

            return objectClass.RdnAttribute.ItemName;
        }

        /// <summary>
        /// Splits a userAccountControl change into its parts. Password-related bits are moved out
        /// into pwdLastSet and adm-CanNotChangePassword entries, conflicting flags are cleared, and
        /// whatever bits remain are merged into the action's userAccountControl entry.
        /// </summary>
        private void ApplyUserAccountControlModification(IAdmSetPropertiesAction action, IADsPropertyEntry modification,
                                                            int? modificationMask)
        {
            // Only whole-value updates are accepted, because the merge works bit by bit on one
            // integer.
            if (modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                throw new System.NotSupportedException(
                    String.Format(CultureInfo.CurrentCulture,
                                  AdsiStrings.ErrorControlCodeCanNotBeTemplate, modification.ControlCode)
                    );
            }

            FlagsValue<ADS_USER_FLAG_ENUM> modificationValue;
            // An entry with no readable integer value is refused with UnwillingToPerformException
            // rather than being treated as zero.
            if (!FlagsValue<ADS_USER_FLAG_ENUM>.TryLoadFrom(modification, modificationMask, out modificationValue))
            {
                throw new Adaxes.Adsi.Exceptions.UnwillingToPerformException(
                    String.Format(CultureInfo.CurrentCulture,
                                  Strings.ErrorPropertyNotSpecifiedOrInvalidTemplate,
                                  modification.Name));
            }
            
            // Only the first matching branch runs. Turning on MustChangePasswordFlag clears the
            // cannot-change and never-expires flags, while turning on either of those clears
            // MustChangePasswordFlag. With a null mask, IsBeingModified is true for every bit, so
            // only the value bits decide the branch.
            if (modificationValue.IsBeingModified(MustChangePasswordFlag) &&
                modificationValue.GetValue(MustChangePasswordFlag))
            {
                ResetCannotChangePasswordIfNeed(modificationValue, action);
                ResetPasswordNeverExpireIfNeed(modificationValue, action);
            }
            else if (modificationValue.IsBeingModified(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE) &&
                     modificationValue.GetValue(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE))
            {
                ResetPasswordMustBeChangedIfNeed(modificationValue, action);
            }
            else if (modificationValue.IsBeingModified(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) &&
                     modificationValue.GetValue(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD))
            {
                ResetPasswordMustBeChangedIfNeed(modificationValue, action);
            }

            // MustChangePasswordFlag is never written into userAccountControl. It becomes a
            // pwdLastSet update instead and is then removed from both the pending entry and this
            // modification.
            if (modificationValue.IsBeingModified(MustChangePasswordFlag))
            {
                if (modificationValue.GetValue(MustChangePasswordFlag))
                {
                    // In Active Directory, a pwdLastSet of 0 is the usual way to require a
                    // password change at next logon.
                    AdsPropertyEntry pwdLastSetEntry = new AdsPropertyEntry("pwdLastSet", ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
                                                   ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, 0L);
                    action.PropertyList.PutPropertyItem(pwdLastSetEntry);
                }
                else
                {
                    // Writing -1 instead of 0 turns the requirement off; the value is wrapped in
                    // AdsLargeInteger, unlike the plain long used just above.
                    AdsPropertyEntry pwdLastSetEntry = new AdsPropertyEntry("pwdLastSet", ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
                                                   ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new AdsLargeInteger(-1L));
                    action.PropertyList.PutPropertyItem(pwdLastSetEntry);
                }

                // Any copy of the bit already in the action's userAccountControl entry is removed
                // too, so the pending action does not keep an old request to change it.
                ResetModificationInUserAccountControl(action, MustChangePasswordFlag);
                modificationValue.ResetModification(MustChangePasswordFlag);
            }

            // The cannot-change flag is likewise written to the adm-CanNotChangePassword boolean
            // and then removed from userAccountControl on both sides.
            if (modificationValue.IsBeingModified(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE))
            {
                bool cannotChangePassword = modificationValue.GetValue(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                
                // The boolean carries the bit's new value: true when the flag is being set and
                // false when it is being cleared.
                AdsPropertyEntry cannotChangePasswordEntry = new AdsPropertyEntry("adm-CanNotChangePassword", ADSTYPEENUM.ADSTYPE_BOOLEAN,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, cannotChangePassword);
                action.PropertyList.PutPropertyItem(cannotChangePasswordEntry);

                ResetModificationInUserAccountControl(action, ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                modificationValue.ResetModification(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
            }

            // A mask of 0 means every changed bit has already been moved elsewhere, so nothing is
            // left for userAccountControl. A null mask does not match here, so a full value still
            // goes on.
            int? mask = modificationValue.Mask;
            if (mask == 0)
            {
                return;
            }

            // The default merge throws when the action lacks the property, so a missing
            // userAccountControl entry is added directly with the remaining value and mask.
            if (!AdmPropertyList.IsEntryInCache(action.PropertyList, "userAccountControl"))
            {
                AdsPropertyEntry uacEntry = new AdsPropertyEntry("userAccountControl", ADSTYPEENUM.ADSTYPE_INTEGER,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, modificationValue.Value);
                action.PropertyList.PutPropertyItem(uacEntry);
                if (modificationValue.Mask != null)
                {
                    action.PropertyList.PutPropertyItemMask("userAccountControl", modificationValue.Mask.Value);
                }
            }
            else
            {
                //fall back to default modification algorithm
                ApplyPropertyModificationDefault(action,
                    new AdsPropertyEntry("userAccountControl", ADSTYPEENUM.ADSTYPE_INTEGER,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, modificationValue.Value),
                        "userAccountControl", modificationValue.Mask
                    );
            }
        }

        /// <summary>
        /// Clears the cannot-change flag from the modification when a must-change request would
        /// conflict with it. It checks in order: whether this modification touches the flag,
        /// whether the action already sets adm-CanNotChangePassword, and whether the stored target
        /// value is true. The first check that matches wins.
        /// </summary>
        private void ResetCannotChangePasswordIfNeed(FlagsValue<ADS_USER_FLAG_ENUM> modificationValue, IAdmSetPropertiesAction action)
        {
            // - if UACFlags contains ADS_UF_PASSWD_CANT_CHANGE, reset it because the property pwdLastSet is being explicitly set
            if (modificationValue.IsBeingModified(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE))
            {
                modificationValue.ResetFlags(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                return;
            }

            // - same if modification of attribute "adm-CanNotChangePassword" is in modification list
            if (AdmPropertyList.IsEntryInCache(action.PropertyList, "adm-CanNotChangePassword"))
            {
                modificationValue.ResetFlags(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
                return;
            }

            // When TargetObject.ObjectInfo.Bound is false there is no stored value to read, so no
            // further reset is made.
            if (!TargetObject.ObjectInfo.Bound)
            {
                return;
            }

            // Defaults to false when the attribute cannot be read, so a missing value never forces
            // the reset.
            if (AdsiHelper.GetAttributeValue(TargetObject, "adm-CanNotChangePassword", false, false))
            {
                modificationValue.ResetFlags(ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_CANT_CHANGE);
            }
        }

        /// <summary>
        /// Applies the same three-step check as the cannot-change case, but for the never-expires
        /// flag. The second step looks at the flag inside the action's pending userAccountControl
        /// entry and its mask.
        /// </summary>
        private void ResetPasswordNeverExpireIfNeed(FlagsValue<ADS_USER_FLAG_ENUM> propertyModification,
                                                    IAdmSetPropertiesAction action)
        {
            // - if UACFlags contains ADS_UF_DONT_EXPIRE_PASSWD, reset it because the property pwdLastSet is being explicitly set
            if (propertyModification.IsBeingModified(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD))
            {
                propertyModification.ResetFlags(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);
                return;
            }

            FlagsValue<ADS_USER_FLAG_ENUM> lastModifiedValue;
            // When the pending userAccountControl has no mask, IsBeingModified returns true, so
            // any pending full value leads to the reset.
            if (FlagsValue<ADS_USER_FLAG_ENUM>.TryLoadFrom(action.PropertyList, "userAccountControl", out lastModifiedValue))
            {
                if (lastModifiedValue.IsBeingModified(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD))
                {
                    propertyModification.ResetFlags(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);
                    return;
                }
            }

            // - same if "password never expires" flag is set
            if (!TargetObject.ObjectInfo.Bound)
            {
                return;
            }

            // A missing userAccountControl reads as 0, which has no bits set, so no reset happens
            // in that case.
            if ((AdsiHelper.GetAttributeValue(TargetObject, "userAccountControl", 0, false) &
                    (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0)
            {
                propertyModification.ResetFlags(ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD);
            }
        }

        /// <summary>
        /// Clears MustChangePasswordFlag from the modification when cannot-change or never-expires
        /// is being turned on. It checks the modification itself, then the action's pending
        /// pwdLastSet, then the target's stored pwdLastSet.
        /// </summary>
        private void ResetPasswordMustBeChangedIfNeed(FlagsValue<ADS_USER_FLAG_ENUM> modificationValue, IAdmSetPropertiesAction action)
        {
            // - if UACFlags contains the "must change password" flag, reset it because the property pwdLastSet is being explicitly set
            if (modificationValue.IsBeingModified(MustChangePasswordFlag))
            {
                modificationValue.ResetFlags(MustChangePasswordFlag);
                return;
            }

            // - if new value of "pwdLastSet" is being set to 0, reset
            IADsLargeInteger newPwdLastSetValue = AdsiHelper.GetAttributeValue<IADsLargeInteger>(action.PropertyList,
                                                                                         "pwdLastSet", null);
            if (newPwdLastSetValue != null && AdsLargeInteger.IsUnspecified(newPwdLastSetValue))
            {
                modificationValue.ResetFlags(MustChangePasswordFlag);
                return;
            }

            // - if original value of "pwdLastSet" is set to 0, reset
            if (!TargetObject.ObjectInfo.Bound)
            {
                return;
            }

            // When the target has no pwdLastSet, the default AdsLargeInteger(0) is passed to
            // IsUnspecified in its place.
            if (AdsLargeInteger.IsUnspecified(AdsiHelper.GetAttributeValue<IADsLargeInteger>(
                TargetObject, "pwdLastSet", new AdsLargeInteger(0), false)))
            {
                modificationValue.ResetFlags(MustChangePasswordFlag);
            }
        }

        /// <summary>
        /// Clears one flag from the action's pending userAccountControl entry, if there is one.
        /// Example: value 0x202, mask 0x2, option 0x2 gives value 0x200 and mask 0. Since nothing
        /// is left to change, the entry is reset entirely.
        /// </summary>
        private void ResetModificationInUserAccountControl(IAdmSetPropertiesAction action, ADS_USER_FLAG_ENUM option)
        {
            FlagsValue<ADS_USER_FLAG_ENUM> value;
            if (!FlagsValue<ADS_USER_FLAG_ENUM>.TryLoadFrom(action.PropertyList, "userAccountControl", out value))
            {
                return;
            }

            // The value bit is cleared even when the mask is null, so a full-value entry ends up
            // writing that flag as off.
            var newFlags = value.Value & ~(int)option;
            AdsPropertyEntry entry = new AdsPropertyEntry("userAccountControl", ADSTYPEENUM.ADSTYPE_INTEGER,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, newFlags);

            action.PropertyList.PutPropertyItem(entry);

            if (value.Mask != null)
            {
                var newMask = value.Mask.Value & ~(int)option;
                if (newMask == 0)
                {
                    action.PropertyList.ResetPropertyItem("userAccountControl");
                }
                else
                {
                    action.PropertyList.PutPropertyItemMask("userAccountControl", newMask);
                }
            }
        }

        /// <summary>
        /// Handles a change to c. If the action's country attributes cannot be treated as one
        /// consistent set, only c is merged. Otherwise the same country is carried into each of c,
        /// co and countryCode that the action already contains, keeping them in step.
        /// </summary>
        private void ApplyCountryModification(IAdmSetPropertiesAction action,
                                              IADsPropertyEntry modification)
        {
            // When LoadIfAllSimilar returns null, the default merge runs on c and throws if the
            // action has no c entry.
            if (CountryModificationsHelper.LoadIfAllSimilar(action.PropertyList) == null)
            {
                ApplyPropertyModificationDefault(action, modification, modification.Name, null);
                return;
            }

            if (AdmPropertyList.IsEntryInCache(action.PropertyList, "c"))
            {
                ApplyPropertyModificationDefault(action, modification, "c", null);
            }
            if (AdmPropertyList.IsEntryInCache(action.PropertyList, "co"))
            {
                var coModification = ConvertToCountryNameModification(modification);
                ApplyPropertyModificationDefault(action, coModification, "co", null);
            }
            if (AdmPropertyList.IsEntryInCache(action.PropertyList, "countryCode"))
            {
                ApplyCountryCodeModification(action, modification);
            }
        }

        /// <summary>
        /// Builds a co entry from a c entry by swapping each string code for its display name in
        /// the current UI culture. Values that are not strings are copied unchanged, and the
        /// control code is kept as it was.
        /// </summary>
        private static IADsPropertyEntry ConvertToCountryNameModification(IADsPropertyEntry cModification)
        {
            object[] codes = AdsPropertyEntry.ExtractRawValues<object>(cModification, false);
            var names = new object[codes.Length];

            for (int i = 0; i < codes.Length; i++)
            {
                string countryCode = codes[i] as string;
                if (countryCode == null)
                {
                    names[i] = codes[i];
                }
                else
                {
                    names[i] = CountryDisplayNames.GetDisplayName(countryCode, CultureInfo.CurrentCulture);
                }
            }

            return new AdsPropertyEntry("co", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, cModification.ControlCode, names);
        }

        /// <summary>
        /// Translates the c values into numeric countryCode values. A clear removes the entry for
        /// create operations, or sets 0 for other operations.
        /// </summary>
        private void ApplyCountryCodeModification(IAdmSetPropertiesAction action, IADsPropertyEntry cModification)
        {
            if (cModification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
                cModification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                throw new System.NotSupportedException(
                    String.Format(CultureInfo.CurrentCulture,
                                  AdsiStrings.ErrorControlCodeCanNotBeTemplate, cModification.ControlCode)
                    );
            }

            // The pending countryCode entry supplies the control code for the new entry, so the
            // operation type of the existing action is kept.
            var lastModificationCountryEntry = (IADsPropertyEntry)action.PropertyList.Item("countryCode");
            if (cModification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                if (action.IsOperationOfType((IAdmTop)TargetObject, "create"))
                {
                    action.PropertyList.ResetPropertyItem("countryCode");
                }
                else
                {
                    AdsPropertyEntry defaultCountry = new AdsPropertyEntry("countryCode", ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, 0);
                    action.PropertyList.PutPropertyItem(defaultCountry);
                }
            }
            else
            {
                // The array holds the raw c values, which are codes passed to
                // IsoNameToCountryCode, despite the variable name.
                object[] names = AdsPropertyEntry.ExtractRawValues<object>(cModification, false);
                var codes = new List<object>(names.Length);
                foreach (object name in names)
                {
                    string countryCode = name as string;
                    int code;
                    // Values that are not strings, and codes that the map cannot resolve, are
                    // dropped without raising an error.
                    if (countryCode != null && CountryCodeMap.Instance.IsoNameToCountryCode(countryCode, out code))
                    {
                        codes.Add(code);
                    }
                }

                // If nothing maps, 0 is written, matching what a clear writes on a non-create
                // action.
                if (codes.Count == 0)
                {
                    codes.Add(0);
                }

                AdsPropertyEntry defaultCountry = new AdsPropertyEntry("countryCode", ADSTYPEENUM.ADSTYPE_INTEGER,
                    lastModificationCountryEntry.ControlCode, codes.ToArray());
                action.PropertyList.PutPropertyItem(defaultCountry);
            }
        }

        /// <summary>
        /// Applies one value to both the generic name attribute and the RDN attribute, for
        /// whichever of them the action already holds. It throws a property-not-in-cache error for
        /// name when neither is present.
        /// </summary>
        private void ApplyNameModification(IAdmSetPropertiesAction action, IADsPropertyEntry modification,
                                           string rdnType)
        {
            if (modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
                modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                throw new System.NotSupportedException(
                    String.Format(CultureInfo.CurrentCulture,
                                  AdsiStrings.ErrorControlCodeCanNotBeTemplate, modification.ControlCode)
                    );
            }

            bool containsNameEntry = AdmPropertyList.IsEntryInCache(action.PropertyList, "name");
            bool containsRdnEntry = !String.IsNullOrEmpty(rdnType) &&
                                    AdmPropertyList.IsEntryInCache(action.PropertyList, rdnType);

            if (!containsNameEntry && !containsRdnEntry)
            {
                throw new PropertyNotInCacheExceptionBuilder("name").CreateException();
            }

            if (containsNameEntry)
            {
                ApplyPropertyModificationDefault(action, modification, "name", null);
            }
            if (containsRdnEntry)
            {
                ApplyPropertyModificationDefault(action, modification, rdnType, null);
            }
        }

        /// <summary>
        /// Merges one modification into the action entry named by actionProperty. That name may
        /// differ from modification.Name, as it does for co and the RDN attribute. The action must
        /// already contain that property, and only UPDATE and CLEAR are accepted.
        /// </summary>
        private void ApplyPropertyModificationDefault(IAdmSetPropertiesAction action,
                                                      IADsPropertyEntry modification,
                                                      string actionProperty,
                                                      int? modificationMask)
        {
            if (modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
                modification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                throw new System.NotSupportedException(
                    String.Format(CultureInfo.CurrentCulture,
                                  AdsiStrings.ErrorControlCodeCanNotBeTemplate, modification.ControlCode)
                    );
            }
            if (!AdmPropertyList.IsEntryInCache(action.PropertyList, actionProperty))
            {
                throw new PropertyNotInCacheExceptionBuilder(actionProperty).CreateException();
            }

            var lastModifiedValueEntry = (IADsPropertyEntry)action.PropertyList.Item(actionProperty);
            // For a clear on a create operation, or when the pending entry appends or deletes
            // values, the entry is simply dropped, because there is nothing left to write.
            // Otherwise an explicit CLEAR is stored so that the stored value is removed.
            if (modification.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                if (action.IsOperationOfType((IAdmTop)TargetObject, "create") ||
                    lastModifiedValueEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND ||
                    lastModifiedValueEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    action.PropertyList.ResetPropertyItem(actionProperty);
                }
                else
                {
                    AdsPropertyEntry entry = new AdsPropertyEntry(actionProperty, ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR);

                    action.PropertyList.PutPropertyItem(entry);
                }
            }
            else
            {
                // A mask means a bitwise merge. Bits outside the mask keep the pending value, and
                // bits inside it take the new value. Example: pending 10 (1010), mask 6 (0110),
                // new value 4 (0100) gives (1010 & 1001) | 0100 = 1100, which is 12.
                if (modificationMask != null)
                {
                    FlagsValue<int> lastModifiedValue;
                    // If the pending value is not a readable integer, the merge starts from 0 with
                    // mask 0.
                    if (!FlagsValue<int>.TryLoadFrom(action.PropertyList, actionProperty, out lastModifiedValue))
                    {
                        lastModifiedValue = new FlagsValue<int>(0, 0);
                    }

                    FlagsValue<int> modificationValue;
                    if (!FlagsValue<int>.TryLoadFrom(modification, modificationMask, out modificationValue))
                    {
                        throw new Adaxes.Adsi.Exceptions.UnwillingToPerformException(
                            String.Format(CultureInfo.CurrentCulture,
                                          Strings.ErrorPropertyNotSpecifiedOrInvalidTemplate,
                                          modification.Name));
                    }

                    int newValue = (lastModifiedValue.Value & ~modificationMask.Value) | modificationValue.Value;

                    AdsPropertyEntry entry = new AdsPropertyEntry(actionProperty, ADSTYPEENUM.ADSTYPE_INTEGER,
                                                         ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, newValue);
                    action.PropertyList.PutPropertyItem(entry);

                    // The merged mask is the union of the old and new masks. If the pending entry
                    // had no mask, none is written, so the entry stays a full-value update.
                    if (lastModifiedValue.Mask != null)
                    {
                        action.PropertyList.PutPropertyItemMask(actionProperty,
                            lastModifiedValue.Mask.Value | modificationMask.Value);
                    }
                }
                else
                {
                    // The pending entry's control code is kept, except that CLEAR becomes UPDATE
                    // because values are now being supplied.
                    var newControlCode = lastModifiedValueEntry.ControlCode;
                    if (newControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                    {
                        newControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                    }

                    AdsPropertyEntry entry = new AdsPropertyEntry(actionProperty, modification.ADsType,
                                                                  newControlCode,
                                                                  AdsPropertyEntry.ExtractRawValues<object>(
                                                                      modification));

                    action.PropertyList.PutPropertyItem(entry);
                }
            }
        }

        /// <summary>
        /// Binds to the target's parent with the client's credentials; a COMException or a null
        /// result yields false. Otherwise it checks, case-insensitively, whether the target's class
        /// is among the types this user may create under that parent.
        /// </summary>
        private bool CanApplyModificationsToCreateObjectAction(ClientContext clientContext)
        {
            IAdmObject parent;
            try
            {
                parent = AdmObjectBinder.BindToParent(TargetObject.ObjectInfo.Path, clientContext, false, null);
            }
            catch (COMException)
            {
                parent = null;
            }

            if (parent == null)
            {
                return false;
            }

            string targetObjectType = AdsiHelper.GetObjectClassName(TargetObject);
            return Array.FindIndex(allowedOpsProvider.GetObjectTypesAllowedToBeCreated(parent, clientContext.AccessToken.UserSid),
                                    objType => StringComparer.OrdinalIgnoreCase.Equals(objType, targetObjectType)) >= 0;
        }

        /// <summary>
        /// First drops every pending property that the approver's list does not mention, walking
        /// backwards so that removals do not shift the indexes still to be visited. It then merges
        /// the modifications and requires that every resulting property name be modifiable by this
        /// user.
        /// </summary>
        private bool CanApplyModificationsToSetPropertiesAction(IAdmSetPropertiesAction action,
                                                                IAdmPropertyList modifications,
                                                                ClientContext clientContext)
        {
            for (int i = action.PropertyList.PropertyCount - 1; i >= 0; i--)
            {
                IADsPropertyEntry propEntry = (IADsPropertyEntry)action.PropertyList.Item(i);
                if (!AdmPropertyList.IsEntryInCache(modifications, propEntry.Name))
                {
                    action.PropertyList.ResetPropertyItem(i);
                }
            }

            IAdmPropertyList combinedModifications;
            try
            {
                // If the merge fails with a COMException, only the approver's own modifications
                // are checked for permission.
                ApplyModifications(action, modifications);
                combinedModifications = action.PropertyList;
            }
            catch (COMException)
            {
                // Possible errors:
                // - changes in properties are incompatible with each other
                combinedModifications = modifications;
            }

            // The comparison ignores case, matching how attribute names are compared elsewhere in
            // this class.
            var allowedPropNames = new HashSet<string>(
                                        allowedOpsProvider.GetPropertiesAllowedToBeModified(TargetObject,
                                                                                    clientContext.AccessToken.UserSid),
                                        StringComparer.OrdinalIgnoreCase);

            int count = combinedModifications.PropertyCount;
            for (int i = 0; i < count; i++)
            {
                IADsPropertyEntry propEntry = (IADsPropertyEntry)combinedModifications.Item(i);
                if (!allowedPropNames.Contains(propEntry.Name))
                {
                    return false;
                }
            }
            return true;
        }

        #region FlagsValue<T> internal class

        /// <summary>
        /// Pairs an integer value with an optional mask of the bits that are meant to change. A
        /// null mask means the whole value is significant. T is the flag type, and each flag is
        /// converted to an int before any bit test.
        /// </summary>
        private class FlagsValue<T> where T : struct
        {
            private int value;
            private int? mask;

            public FlagsValue(int value, int? mask)
            {
                this.mask = mask;
                this.value = value;
            }

            public int Value
            {
                get { return value; }
            }

            public int? Mask
            {
                get { return mask; }
            }

            /// <summary>
            /// True when every bit of the flag is in the mask; with no mask, every flag counts as
            /// modified.
            /// </summary>
            public bool IsBeingModified(T bit)
            {
                if (mask == null)
                {
                    return true;
                }

                int bitInt32 = ToInt32(bit);

                return (mask & bitInt32) == bitInt32;
            }

            /// <summary>
            /// Tests the value only and ignores the mask, so it should be read together with
            /// IsBeingModified.
            /// </summary>
            public bool GetValue(T bit)
            {
                int bitInt32 = ToInt32(bit);

                return (value & bitInt32) == bitInt32;
            }

            /// <summary>
            /// Forces the flag to 0 and adds it to the mask, so the flag is actively written as
            /// cleared. Compare ResetModification, which removes the flag from the mask instead.
            /// </summary>
            public void ResetFlags(T flagsToReset)
            {
                int flagsToResetInt32 = ToInt32(flagsToReset);

                value &= ~flagsToResetInt32;
                if (mask != null)
                {
                    mask = mask.Value | flagsToResetInt32;
                }
            }

            /// <summary>
            /// Clears the flag and removes it from the mask, so a masked merge leaves that flag's
            /// current value alone.
            /// </summary>
            public void ResetModification(T flagsToReset)
            {
                int flagsToResetInt32 = ToInt32(flagsToReset);

                value &= ~flagsToResetInt32;
                if (mask != null)
                {
                    mask = mask.Value & ~flagsToResetInt32;
                }
            }

            /// <summary>
            /// Fails, returning a null result, when the entry's value cannot be read as an int. The
            /// mask is stored exactly as passed in.
            /// </summary>
            public static bool TryLoadFrom(IADsPropertyEntry entry, int? mask, out FlagsValue<T> result)
            {
                int val;
                if (!AdsPropertyEntry.TryExtractValue(entry, out val))
                {
                    result = null;
                    return false;
                }

                result = new FlagsValue<T>(val, mask);
                return true;
            }

            /// <summary>
            /// Returns false when the list lacks the property. The mask is read from the list, and
            /// a missing mask is left as null.
            /// </summary>
            public static bool TryLoadFrom(IAdmPropertyList propertyList, string propertyName, out FlagsValue<T> result)
            {
                if (!AdmPropertyList.IsEntryInCache(propertyList, propertyName))
                {
                    result = null;
                    return false;
                }

                var entry = (IADsPropertyEntry)propertyList.Item(propertyName);
                int? mask = null;
                try
                {
                    mask = propertyList.GetPropertyItemMask(propertyName);
                }
                catch (COMException ex) when (ex.HResult == unchecked((int)0x80005015)) //E_ADS_PROPERTY_NOT_FOUND
                {
                }

                return TryLoadFrom(entry, mask, out result);
            }

            /// <summary>
            /// Uses Convert with the invariant culture, so enum flags and plain ints pass through
            /// the same path.
            /// </summary>
            private static int ToInt32(T value)
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
        }

        #endregion
    }
}
