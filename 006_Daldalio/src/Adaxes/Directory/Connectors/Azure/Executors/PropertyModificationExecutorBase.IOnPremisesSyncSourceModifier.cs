/*
 * Writes modifications of a synced Azure AD object to its on-premises source object instead of to
 * Azure. Modify binds the source on the first modification and translates each modification into
 * one or more property entries on it, such as name and displayName, Exchange owner and sender
 * attributes, country attributes and DN values. It then commits them with a single SetInfo after
 * the loop. DN values may name Azure objects, so they are translated to the DNs of the matching
 * on-premises objects, with forest checks where needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using static Daldalio.Adaxes.Directory.Connectors.Azure.Executors.PropertyModificationExecutorBase;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    partial class PropertyModificationExecutorBase
    {
        private class OnPremisesSyncSourceModifier
        {
            private readonly AzureADOperationData data;
            /// <summary>
            /// Converts DN values to an internal form so that values naming the same object through
            /// different directories compare equal.
            /// </summary>
            private readonly AzureADDNConvert dnConvert;

            public OnPremisesSyncSourceModifier(AzureADOperationData data, AzureADDNConvert dnConvert)
            {
                this.data = data ?? throw new ArgumentNullException(nameof(data));
                this.dnConvert = dnConvert ?? throw new ArgumentNullException(nameof(dnConvert));
            }

            /// <summary>
            /// An empty or null list returns without binding anything. A missing source raises
            /// InvalidOperationException inside the try, so it is handled like any other failure,
            /// and only "member" failures are rethrown unchanged. Specific property names are
            /// dispatched first, then any attribute with DN syntax, then a plain copy of the entry.
            /// </summary>
            public void Modify(List<PropertyModification> mods)
            {
                if (mods.IsNullOrEmpty())
                {
                    return;
                }

                IAdmObject onPremObj = null;
                IAdmPropertyList propList = null;
                foreach (PropertyModification mod in mods)
                {
                    try
                    {
                        if (onPremObj == null)
                        {
                            onPremObj = data.Object.GetOnPremiseSyncSource(true);
                        }
                        if (onPremObj == null)
                        {
                            throw new InvalidOperationException();
                        }
                        if (propList == null)
                        {
                            // ReSharper disable once SuspiciousTypeConversion.Global
                            propList = (IAdmPropertyList)onPremObj;
                        }

                        if (mod.PropertyName.Equals("name", StringComparison.OrdinalIgnoreCase))
                        {
                            AddNameModification(onPremObj, mod);
                        }
                        else if (mod.PropertyName.Equals("member", StringComparison.OrdinalIgnoreCase))
                        {
                            EnsureCanUpdateMember(onPremObj, mod);
                            AddDNModification(onPremObj, mod, mod.PropertyName);
                        }
                        else if (mod.PropertyName.Equals("adm-ManagedByList", StringComparison.OrdinalIgnoreCase))
                        {
                            AddManagedByListModification(onPremObj, mod);
                        }
                        else if (mod.PropertyName.Equals("co", StringComparison.OrdinalIgnoreCase))
                        {
                            AddCountryModification(propList, mod);
                        }
                        else if (mod.PropertyName.Equals("allowExternalSenders", StringComparison.OrdinalIgnoreCase))
                        {
                            AddAllowExternalSendersModification(onPremObj, mod);
                        }
                        else if (AzureADDirectorySchema.Instance.GetAttributeType(mod.PropertyName).Syntax.Type == SyntaxType.DN)
                        {
                            AddDNModification(onPremObj, mod, mod.PropertyName);
                        }
                        else
                        {
                            propList.PutPropertyItem(mod.ToPropertyEntry());
                        }
                    }
                    catch (Exception exc)
                    {
                        if (NeedToWrapUpdatePropertyException(mod))
                        {
                            AzureADExceptionHelper.ThrowUnableToUpdateProperty(mod.PropertyName, "user", exc);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                if (onPremObj == null)
                {
                    throw new InvalidOperationException();
                }

                // Commits every entry put on the source above in one write.
                onPremObj.SetInfo();
            }

            /// <summary>
            /// Keeps displayName in step with the name. For Clear, or when displayName is empty,
            /// only name changes. When displayName equals the current RDN value (case-sensitive),
            /// both name and displayName get the new value; otherwise only displayName changes and
            /// name is left alone. Example: RDN "Sales Team" with displayName "Sales Team" and new
            /// value "Sales" sets both, but displayName "Sales Group" means only displayName
            /// becomes "Sales".
            /// </summary>
            private static void AddNameModification(IAdmObject onPremObj, PropertyModification mod)
            {
                var propList = (IADsPropertyList)onPremObj;
                if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    propList.PutPropertyItem(mod.ToPropertyEntry());
                    return;
                }

                string displayName = AdsiHelper.GetAttributeValue(onPremObj, "displayName", (string)null);
                if (string.IsNullOrEmpty(displayName))
                {
                    propList.PutPropertyItem(mod.ToPropertyEntry());
                    return;
                }

                if (displayName.Equals(onPremObj.ObjectInfo.DN.Leaf.Value, StringComparison.Ordinal))
                {
                    propList.PutPropertyItem(mod.ToPropertyEntry());
                    var displayNameMod = new PropertyModification(
                        "displayName", mod.PropertyType, mod.ControlCode, mod.Values.ToArray());
                    propList.PutPropertyItem(displayNameMod.ToPropertyEntry());
                }
                else
                {
                    var nameMod = new PropertyModification("displayName", mod.PropertyType, mod.ControlCode, mod.Values.ToArray());
                    propList.PutPropertyItem(nameMod.ToPropertyEntry());
                }
            }

            /// <summary>
            /// Handles a co modification. Clear clears only co. Otherwise co is written as given,
            /// and the value is resolved through CountryNameResolver: c gets the resolved name, or
            /// is cleared when nothing resolves, and countryCode gets the code mapped from that
            /// name, or is cleared when there is none.
            /// </summary>
            private static void AddCountryModification(IADsPropertyList propertyList, PropertyModification mod)
            {
                if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    propertyList.PutPropertyItem(mod.ToPropertyEntry());
                    return;
                }

                var isoName = mod.GetValue<string>();
                CountryNameResolver.Instance.TryResolve(isoName, out string countryFullName);
                PropertyModification coMod = string.IsNullOrEmpty(countryFullName)
                    ? new PropertyModification("c", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                    : new PropertyModification("c", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, countryFullName);

                int? countryCode = null;
                if (!string.IsNullOrEmpty(countryFullName) && CountryCodeMap.Instance.IsoNameToCountryCode(countryFullName, out var code))
                {
                    countryCode = code;
                }
                PropertyModification countryCodeMod = countryCode == null
                    ? new PropertyModification("countryCode", ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                    : new PropertyModification("countryCode", ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, countryCode);

                propertyList.PutPropertyItem(mod.ToPropertyEntry());
                propertyList.PutPropertyItem(coMod.ToPropertyEntry());
                propertyList.PutPropertyItem(countryCodeMod.ToPropertyEntry());
            }

            /// <summary>
            /// Writes the group's owners to msExchCoManagedByLink on the source. This needs the
            /// Azure group to be mailbox-enabled and the source's schema to contain that attribute.
            /// For Update and Append, each value is bound; an Azure object is replaced by its
            /// on-premises source and skipped when it has none, and each value must pass
            /// CanBeOwnerOfSyncedGroup. Afterwards, the managedBy removals are added with their
            /// errors ignored.
            /// </summary>
            private void AddManagedByListModification(IAdmObject onPremObj, PropertyModification mod)
            {
                EnsureCanModifyExchangeProperty(onPremObj, "msExchCoManagedByLink");

                PropertyModification newMod;
                if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
                    mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND)
                {
                    var values = mod.Values;
                    for (int i = 0; i < values.Count; i++)
                    {
                        if (!(values.ElementAt(i) is string dn))
                        {
                            // A non-string owner value raises a COM error before anything is
                            // written.
                            throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                        }

                        IAdmObject adaxesObj = AdmObjectBinder.BindToObject(new AdsPath("Adaxes:", null, dn));
                        if (adaxesObj.DirectoryType == DirectoryType.AzureAD)
                        {
                            adaxesObj = adaxesObj.GetOnPremiseSyncSource(true);
                            if (adaxesObj == null)
                            {
                                continue;
                            }
                        }

                        if (!CanBeOwnerOfSyncedGroup(adaxesObj))
                        {
                            string displayName = ObjectNameHelper.GetObjectNameForErrorMessage(dn);
                            throw new DirectoryComException(
                                ExceptionHelper.FormatMessage(DirectoryStrings.ErrorAssignOwnerTemplate, displayName, string.Empty),
                                Daldalio.Adaxes.Interop.ComHresult.FromWin32(8245));
                        }
                    }
                }

                newMod = new PropertyModification(
                    "msExchCoManagedByLink",
                    mod.PropertyType,
                    mod.ControlCode,
                    mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ? null : mod.Values.ToArray());
                // adm-ManagedByList is passed as the Azure property name, so the multi-value check
                // and the current-value lookup use the Azure attribute, not the on-premises one.
                AddDNModification(onPremObj, newMod, "adm-ManagedByList");

                try
                {
                    AddClearManagedByModification(onPremObj, mod);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Removes from managedBy the owners that the change takes away. Update removes current
            /// owners missing from the new list, Delete removes the given owners, Clear removes all
            /// current owners, and Append removes nothing. Example: current {A,B} with Update {B,C}
            /// deletes the on-premises DN of A.
            /// </summary>
            private void AddClearManagedByModification(IAdmObject onPremObj, PropertyModification mod)
            {
                if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    string[] currentValues = AdsiHelper.GetAttributeValues<string>(data.Object, "adm-ManagedByList");
                    var newValues = new HashSet<string>(ExtractDNsFromModification(mod), StringComparer.OrdinalIgnoreCase);
                    if (!currentValues.IsNullOrEmpty())
                    {
                        List<string> toDelete = currentValues.Where(c => !newValues.Contains(c)).ToList();
                        if (toDelete.Count > 0)
                        {
                            var mod2 = new PropertyModification(
                                "managedBy",
                                mod.PropertyType,
                                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                                toDelete.Select(GetOnPremisesDN).ToArray());
                            // ReSharper disable once SuspiciousTypeConversion.Global
                            ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(mod2.ToPropertyEntry());
                        }
                    }
                }
                else if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    List<string> values = ExtractDNsFromModification(mod);
                    if (!values.IsNullOrEmpty())
                    {
                        var mod2 = new PropertyModification(
                            "managedBy",
                            mod.PropertyType,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                            values.Select(GetOnPremisesDN).ToArray());
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(mod2.ToPropertyEntry());
                    }
                }
                else if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    string[] values = AdsiHelper.GetAttributeValues<string>(data.Object, "adm-ManagedByList");
                    if (!values.IsNullOrEmpty())
                    {
                        var deleteValues = new List<string>(values.Length);
                        deleteValues.AddRange(values.Select(GetOnPremisesDN));
                        var mod2 = new PropertyModification(
                            "managedBy",
                            mod.PropertyType,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                            deleteValues.ToArray());
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(mod2.ToPropertyEntry());
                    }
                }
            }

            /// <summary>
            /// Non-string values are dropped, and special DNs are converted to regular ones so they
            /// compare with the stored values.
            /// </summary>
            private static List<string> ExtractDNsFromModification(PropertyModification mod)
            {
                var values = new List<string>();
                foreach (object value in mod.Values)
                {
                    if (value is string dn)
                    {
                        values.Add(DN.IsSpecial(dn) ? AdsiHelper.ConvertToRegularDN(dn) : dn);
                    }
                }

                return values;
            }

            /// <summary>
            /// allowExternalSenders maps to msExchRequireAuthToSendTo with the value inverted, so
            /// true writes false; Clear clears it.
            /// </summary>
            private void AddAllowExternalSendersModification(IAdmObject onPremObj, PropertyModification mod)
            {
                EnsureCanModifyExchangeProperty(onPremObj, "msExchRequireAuthToSendTo");

                PropertyModification rsaMod;
                if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    rsaMod = new PropertyModification(
                        "msExchRequireAuthToSendTo",
                        mod.PropertyType,
                        mod.ControlCode);
                }
                else
                {
                    bool rsaValue = !mod.GetValue<bool>();
                    rsaMod = new PropertyModification(
                        "msExchRequireAuthToSendTo",
                        mod.PropertyType,
                        mod.ControlCode,
                        rsaValue);
                }

                // ReSharper disable once SuspiciousTypeConversion.Global
                ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(rsaMod.ToPropertyEntry());
            }

            /// <summary>
            /// Each value is checked first. An on-premises DN from a forest other than that of the
            /// object's onPremisesDomainName is rejected, and a value with no internal DN is
            /// rejected too. The value's on-premises DN is recorded. Single-valued attributes get
            /// the translated values with the original control code. Multi-valued attributes become
            /// add and delete lists, written as Append or Delete alone, or combined into one Update
            /// when both lists are present.
            /// </summary>
            private void AddDNModification(IAdmObject onPremObj, PropertyModification mod, string azureADPropertyName)
            {
                // mods.Values may contain azure ids
                // make new values replacing azure ids with by corresponding dns on prem

                string[] newValues = null;
                HashSet<string> newValuesInternal = null;
                if (mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    newValues = new string[mod.Values.Count];
                    newValuesInternal = new HashSet<string>(mod.Values.Count, StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < mod.Values.Count; i++)
                    {
                        if (!(mod.Values.ElementAt(i) is string val))
                        {
                            throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                        }

                        // check forest
                        string domainObject = GetDomainFromDN(val);
                        if (!string.IsNullOrEmpty(domainObject) && ManagedDomainServices.TryGetManagedDomain(domainObject, out ManagedDomain domainObj))
                        {
                            if (domainObj.DirectoryType == DirectoryType.OnPremise)
                            {
                                string domainObj2 = AdsiHelper.GetAttributeValue(data.Object, "onPremisesDomainName", string.Empty);
                                if (!string.IsNullOrEmpty(domainObj2) && ManagedDomainServices.IsManagedDomain(domainObj2))
                                {
                                    ManagedDomain domainObj3 = ManagedDomainServices.GetManagedDomain(domainObj2);
                                    if (!domainObj.ForestName.Equals(domainObj3.ForestName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        AzureADExceptionHelper.ThrowNotAvailableInDomain(val, data.Domain);
                                    }
                                }
                            }
                        }

                        string dnInternal = dnConvert.ToInternalDN(val);
                        if (string.IsNullOrEmpty(dnInternal))
                        {
                            AzureADExceptionHelper.ThrowNotAvailableInDomain(val, data.Domain);
                        }

                        // The set is used below to match current values against new ones by
                        // internal DN.
                        if (!newValuesInternal.Contains(dnInternal))
                        {
                            newValuesInternal.Add(dnInternal);
                        }

                        newValues[i] = GetOnPremisesDN(val);
                    }
                }

                // Unknown attributes count as single-valued and take this branch.
                if (!IsMultiValuedAzureProperty(azureADPropertyName))
                {
                    if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                    {
                        var pm = new PropertyModification(mod.PropertyName, mod.PropertyType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR);
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(pm.ToPropertyEntry());
                    }
                    else
                    {
                        var pm = new PropertyModification(mod.PropertyName, mod.PropertyType, mod.ControlCode, newValues.Cast<object>().ToArray());
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(pm.ToPropertyEntry());
                    }

                    return;
                }

                IReadOnlyCollection<string> onPremModValues = null;
                IReadOnlyCollection<string> onPremDelValues = null;

                // Clear deletes the on-premises DNs of the values the Azure object currently
                // holds, not every value on the source.
                if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    string[] onPremMicrosoftAdUsers = AdsiHelper.GetAttributeValues<string>(data.Object, azureADPropertyName);
                    if (!onPremMicrosoftAdUsers.IsNullOrEmpty())
                    {
                        var deleteValues = new List<string>(onPremMicrosoftAdUsers.Length);
                        deleteValues.AddRange(onPremMicrosoftAdUsers.Select(GetOnPremisesDN));
                        onPremDelValues = deleteValues.ToArray();
                    }
                }
                else if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    onPremDelValues = newValues;
                }
                else
                {
                    onPremModValues = newValues;
                    // For Update, current values that are also in the new set are removed from the
                    // additions, and the other current values are deleted. Example: current {A,B}
                    // and new {B,C} give add {C} and delete {A}.
                    if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                    {
                        string[] removeSourceValis = AdsiHelper.GetAttributeValues<string>(data.Object, azureADPropertyName);
                        if (!removeSourceValis.IsNullOrEmpty())
                        {
                            List<string> deleteValues = null;
                            foreach (string row in removeSourceValis)
                            {
                                string domainInternalDN = dnConvert.ToInternalDN(row);
                                if (newValuesInternal.Contains(domainInternalDN))
                                {
                                    newValuesInternal.Remove(domainInternalDN);
                                    string existingOnPremDN = GetOnPremisesDN(row);
                                    onPremModValues = onPremModValues
                                        .Where(v => !string.Equals(v, existingOnPremDN, StringComparison.OrdinalIgnoreCase))
                                        .ToArray();
                                    continue;
                                }

                                if (deleteValues == null)
                                {
                                    deleteValues = new List<string>();
                                }

                                deleteValues.Add(GetOnPremisesDN(row));
                            }

                            onPremDelValues = deleteValues?.ToArray();
                        }
                    }
                }

                // With both lists present, the result is the source's current values minus the
                // deletions plus the additions, written as one Update. For example, source {A,B,X}
                // with delete {A} and add {C} gives {B,X,C}.
                if (!onPremModValues.IsNullOrEmpty() && !onPremDelValues.IsNullOrEmpty())
                {
                    var delHash = new HashSet<string>(onPremModValues, StringComparer.OrdinalIgnoreCase);
                    var modHash = new HashSet<string>(onPremDelValues, StringComparer.OrdinalIgnoreCase);
                    string[] currentOnPremValues = AdsiHelper.GetAttributeValues<string>(onPremObj, mod.PropertyName) ?? Array.Empty<string>();
                    var valNew = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string value in currentOnPremValues)
                    {
                        if (!modHash.Contains(value))
                        {
                            valNew.Add(value);
                        }
                    }

                    foreach (string val in delHash.Where(val => !valNew.Contains(val)))
                    {
                        valNew.Add(val);
                    }

                    var pm = new PropertyModification(
                        mod.PropertyName, mod.PropertyType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, valNew.Cast<object>().ToArray());
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(pm.ToPropertyEntry());
                }
                else if (!onPremModValues.IsNullOrEmpty())
                {
                    var pm = new PropertyModification(
                        mod.PropertyName, mod.PropertyType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, onPremModValues.Cast<object>().ToArray());
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(pm.ToPropertyEntry());
                }
                else if (!onPremDelValues.IsNullOrEmpty())
                {
                    var pm = new PropertyModification(
                        mod.PropertyName, mod.PropertyType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, onPremDelValues.Cast<object>().ToArray());
                    // ReSharper disable once SuspiciousTypeConversion.Global
                    ((IADsPropertyList)(IAdmPropertyList)onPremObj).PutPropertyItem(pm.ToPropertyEntry());
                }
            }

            /// <summary>
            /// Special DNs are converted to regular form first so that the domain name can be
            /// extracted.
            /// </summary>
            private static string GetDomainFromDN(string dn)
            {
                if (DN.IsSpecial(dn))
                {
                    dn = AdsiHelper.ConvertToRegularDN(dn);
                }

                return Transform.ExtractDomainNameFromDN(new DN(dn));
            }

            /// <summary>
            /// Checks if the specified on-premises object can be an owner of a synced Exchange group.
            /// </summary>
            /// <param name="onPremObj">An on-premises object to check.</param>
            /// <returns>True if the object can be an owner of a synced Exchange group, false otherwise.</returns>
            private static bool CanBeOwnerOfSyncedGroup(IAdmObject onPremObj)
            {
                if (!onPremObj.Class.Equals("user", StringComparison.OrdinalIgnoreCase) &&
                    !onPremObj.Class.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase) &&
                    !onPremObj.Class.Equals("adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // Objects without msExchRecipientTypeDetails are accepted. Otherwise only the
                // exact values listed pass, so a value that combines several of them fails.
                var typeValue = AdsiHelper.GetAttributeValue<IADsLargeInteger>(onPremObj, "msExchRecipientTypeDetails", null);
                if (typeValue == null)
                {
                    return true;
                }

                long type = AdsLargeInteger.ToInt64(typeValue);
                switch (type)
                {
                    case 0x00000001:
                    case 0x00000002:
                    case 0x00000004:
                    case 0x00000008:
                    case 0x00000040:
                    case 0x00000080:
                    case 0x00000400:
                    case 0x00010000:
                    case 0x00080000:
                    case 0x80000000:
                    case 0x800000000:
                    case 0x2000000000:
                    case 0x4000000000:
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Finds DN of an on-premises object sync source by DN of Azure AD object.
            /// </summary>
            /// <param name="dn">A DN of Azure AD object.</param>
            /// <returns>An on-premises DN that corresponds to specified Azure AD DN.</returns>
            private string GetOnPremisesDN(string dn)
            {
                IAdmObject adaxesObj = AdmObjectBinder.BindToObject(new AdsPath("Adaxes:", null, dn));
                // An on-premises object is returned under the DN it is bound with.
                if (adaxesObj.DirectoryType == DirectoryType.OnPremise)
                {
                    return adaxesObj.ObjectInfo.DN.ToString();
                }

                IAdmObject onPremSource = adaxesObj.GetOnPremiseSyncSource(true);
                if (onPremSource == null)
                {
                    // It is not expected to be here but just in case
                    string domainName = AdsiHelper.GetAttributeValue(data.Object, "onPremisesDomainName", string.Empty);
                    AzureADExceptionHelper.ThrowNotAvailableInOnPremWhileObjSynced(dn, data.Object, ManagedDomainServices.GetManagedDomain(domainName));
                }

                return onPremSource.ObjectInfo.DN.ToString();
            }

            /// <summary>
            /// Returns null when the DN's domain is not a managed domain.
            /// </summary>
            private static string GetForestNameFromDN(string dn)
            {
                return !ManagedDomainServices.TryGetManagedDomain(GetDomainFromDN(dn), out ManagedDomain group) ? null : group.ForestName;
            }

            private static bool IsMultiValuedAzureProperty(string propertyName)
            {
                AttributeType attr = AzureADDirectorySchema.Instance.TryGetAttributeType(propertyName);
                return attr != null && !attr.SingleValued;
            }

            /// <summary>
            /// The Azure object must expose mail operations and be mailbox-enabled, and the source
            /// server's schema must contain the attribute. Otherwise the error names the domain and
            /// the missing attribute.
            /// </summary>
            private void EnsureCanModifyExchangeProperty(IAdmObject onPremObj, string propertyName)
            {
                if (!(data.Object is IAdmExchangeMailOps mailOps) || mailOps.RecipientType != ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED)
                {
                    throw new DirectoryComException(
                        DirectoryStrings.ErrorAssignOwnersSyncedGroupNotMailEnabled, Daldalio.Adaxes.Interop.ComHresult.FromWin32(8245));
                }

                if (!ServerInfoFactory.GetServerInfo(onPremObj.ObjectInfo.Path.Server).DirectorySchema.ContainsAttributeType(propertyName))
                {
                    ManagedDomain domainObj = ManagedDomainServices.GetManagedDomainFor(onPremObj);
                    string domainLabel = ObjectNameHelper.GetDomainNameForErrorMessage(domainObj?.Name, domainObj?.DisplayName);

                    throw new DirectoryComException(
                        ExceptionHelper.FormatMessage(DirectoryStrings.ErrorAssignOwnersSchemaNotExtendedTemplate, domainLabel, propertyName),
                        unchecked((int)0x80005008));
                }
            }

            private void EnsureCanUpdateMember(IAdmObject onPremGroup, PropertyModification mod)
            {
                if (IsAddingMemberFromDifferentForestToLocalGroup(onPremGroup, mod))
                {
                    throw new DirectoryComException(DirectoryStrings.ErrorUnableToAddMember, Daldalio.Adaxes.Interop.ComHresult.FromWin32(8245));
                }
            }

            /// <summary>
            /// Only Append and Update on a group whose groupType has bit 0x4 set are checked.
            /// Returns true when any value's on-premises DN lies in a managed forest other than the
            /// group's; values whose forest is unknown pass.
            /// </summary>
            private bool IsAddingMemberFromDifferentForestToLocalGroup(IAdmObject group, PropertyModification mod)
            {
                if (mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND &&
                    mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    return false;
                }

                int type = AdsiHelper.GetAttributeValue(group, "groupType", 0);
                if ((type & 0x4) == 0)
                {
                    return false;
                }

                string forestName = null;
                foreach (object value in mod.Values)
                {
                    if (value is string s)
                    {
                        string dn2 = GetOnPremisesDN(s);
                        if (!string.IsNullOrEmpty(dn2))
                        {
                            string forestName2 = GetForestNameFromDN(dn2);
                            if (!string.IsNullOrEmpty(forestName2))
                            {
                                if (forestName == null)
                                {
                                    forestName = GetForestNameFromDN(group.ObjectInfo.DN.ToString());
                                }
                                if (!forestName2.Equals(forestName, StringComparison.OrdinalIgnoreCase))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
        }
    }
}
