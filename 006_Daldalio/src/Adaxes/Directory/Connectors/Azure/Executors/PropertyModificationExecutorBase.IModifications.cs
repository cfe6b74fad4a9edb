/*
 * Sorts one batch of ADSI property modifications into the routes the executor applies them by.
 * These are the main Graph update (PropertyMods), extra Graph requests with one list per request
 * (ExternalPropertyMods), properties with their own handlers (SpecialPropertyMods), and changes
 * written to the on-premises source of a synced object (OnPremisesMods). The executor calls Split,
 * then Normalize, then Validate on the same instance, returned by each for chaining. Split fills
 * the lists that the other two read, so that order is required. The user and group subclasses
 * differ in their routing tables, and only the user subclass normalises pwdLastSet and c.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;
using AttributeType = Daldalio.Adaxes.Directory.Schema.AttributeType;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    partial class PropertyModificationExecutorBase
    {
        internal abstract class PropertyModifications
        {
            private readonly IReadOnlyCollection<PropertyModification> mods;
            private readonly AzureADOperationData data;

            private List<PropertyModification> propertyMods;
            private List<PropertyModification>[] externalPropertyMods;
            private List<PropertyModification> specialPropertyMods;
            private List<PropertyModification> onPremisesMods;

            /// <summary>
            /// Clear or Delete of these properties is rejected by Validate even where the schema
            /// allows it.
            /// </summary>
            private readonly HashSet<string> propertiesThatCannotBeDeleted = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "pwdLastSet"
            };

            protected PropertyModifications(IReadOnlyCollection<PropertyModification> mods, AzureADOperationData data)
            {
                ExceptionHelper.ThrowIfNull(mods, nameof(mods));
                ExceptionHelper.ThrowIfNull(data, nameof(data));

                this.mods = mods;
                this.data = data;
            }

            public List<PropertyModification> PropertyMods
            {
                get { return propertyMods; }
                protected set { propertyMods = value; }
            }

            public List<PropertyModification>[] ExternalPropertyMods
            {
                get { return externalPropertyMods; }
                protected set { externalPropertyMods = value; }
            }

            public List<PropertyModification> SpecialPropertyMods
            {
                get { return specialPropertyMods; }
                protected set { specialPropertyMods = value; }
            }

            /// <summary>
            /// The only route list with a setter that is not protected; Split fills it, and the
            /// executor reads it after the Graph updates.
            /// </summary>
            internal List<PropertyModification> OnPremisesMods
            {
                get { return onPremisesMods; }
                set { onPremisesMods = value; }
            }

            protected IReadOnlyCollection<PropertyModification> Mods
            {
                get { return mods; }
            }

            protected AzureADOperationData Data
            {
                get { return data; }
            }

            public abstract PropertyModifications Split(bool exchangeOnline);

            public abstract PropertyModifications Normalize();

            /// <summary>
            /// Checks only PropertyMods and ExternalPropertyMods; special and on-premises
            /// modifications pass unchecked. A schema attribute that isReadOnly flags is rejected.
            /// For Clear or Delete, the class's RDN attribute is rejected, as are the attributes
            /// the AzureAD queries list as required for the class and pwdLastSet. The RDN name and
            /// the required set are looked up only once a Clear or Delete appears.
            /// </summary>
            public PropertyModifications Validate(Func<AttributeType, bool> isReadOnly)
            {
                List<List<PropertyModification>> allMods = null;
                if (!PropertyMods.IsNullOrEmpty())
                {
                    allMods = new List<List<PropertyModification>> { PropertyMods };
                }
                if (!ExternalPropertyMods.IsNullOrEmpty())
                {
                    if (allMods == null)
                    {
                        allMods = new List<List<PropertyModification>>();
                    }

                    allMods.AddRange(ExternalPropertyMods);
                }

                if (allMods == null)
                {
                    return this;
                }

                string rdnAttribute = null;
                ISet<string> objClassMandatoryAttrs = null;
                IServiceDirectorySchema schema = ServiceDirectorySchemaProvider.Schema;
                foreach (List<PropertyModification> mods in allMods)
                {
                    foreach (PropertyModification mod in mods)
                    {
                        if (schema.ContainsAttributeType(mod.PropertyName))
                        {
                            AttributeType attrType = schema.GetAttributeType(mod.PropertyName);
                            if (isReadOnly(attrType))
                            {
                                throw new ComExceptionBuilder(Daldalio.Adaxes.Interop.ComHresult.FromWin32(8311)).CreateException();
                            }
                        }

                        if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ||
                            mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                        {
                            if (rdnAttribute == null)
                            {
                                // When the class is unknown to the schema, rdnAttribute stays
                                // null, so the RDN check is skipped and the lookup repeats on each
                                // later Clear or Delete.
                                rdnAttribute = schema.TryGetObjectClass(((IADs)Data.Object).Class)?.RdnAttribute.ItemName;
                            }

                            if (rdnAttribute != null && string.Equals(rdnAttribute, mod.PropertyName, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new ComExceptionBuilder(Daldalio.Adaxes.Interop.ComHresult.FromWin32(8214)).CreateException();
                            }

                            if (objClassMandatoryAttrs == null)
                            {
                                objClassMandatoryAttrs = schema.GetQueries("AzureAD").CollectAttributes(((IADs)Data.Object).Class, QueryAttributeOptions.GetRequiredAttributes);
                            }

                            if (objClassMandatoryAttrs.Contains(mod.PropertyName))
                            {
                                // The error names the property by its display name for the
                                // object's class rather than by its LDAP name.
                                string displayName = PropertyNameHelper.GetDisplayName(mod.PropertyName, AdsiHelper.GetObjectClassName(Data.Object), ServiceContext.Instance);
                                throw new Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException(
                                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.DirectoryStrings.ErrorPropertyIsRequiredTemplate, displayName),
                                    Daldalio.Adaxes.Interop.ComHresult.FromWin32(8212));
                            }

                            if (propertiesThatCannotBeDeleted.Contains(mod.PropertyName))
                            {
                                throw new ComExceptionBuilder(Daldalio.Adaxes.Interop.ComHresult.FromWin32(8311)).CreateException();
                            }
                        }
                    }
                }

                return this;
            }
        }

        internal class UserPropertyModifications : PropertyModifications
        {
            /// <summary>
            /// Graph names of the profile properties that Split sends together as one external
            /// request instead of with the main user patch.
            /// </summary>
            private static readonly HashSet<string> sharePointProperties = new HashSet<string>(
                AzureADExtensions.ExtractPropertyNames<User>(user => new
                {
                    user.AboutMe,
                    user.Birthday,
                    user.Interests,
                    user.MySite,
                    user.PastProjects,
                    user.Responsibilities,
                    user.Schools,
                    user.Skills
                }, false),
                StringComparer.OrdinalIgnoreCase);

            private static readonly HashSet<string> specialProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "thumbnailPhoto",
                "manager",
                "msExchResourceCapacity"
            };

            /// <summary>
            /// ADSI properties that, for a user synced from on-premises, are written to the
            /// on-premises source instead of Azure. A non-null action is invoked first, and its
            /// failure is reported through ThrowUnableToUpdateProperty, so for synced users those
            /// properties stop the operation here.
            /// </summary>
            private static readonly Dictionary<string, Action> onPremisesProperties = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase)
            {
                { "name", null },
                { "facsimileTelephoneNumber", null },
                { "l", null },
                { "physicalDeliveryOfficeName", null },
                { "postalCode", null },
                { "st", null },
                { "telephoneNumber", null },
                { "company", null },
                { "department", null },
                { "employeeID", null },
                { "employeeType", null },
                { "givenName", null },
                { "mail", null },
                { "mailNickname", null },
                { "msExchHideFromAddressLists", null },
                { "preferredLanguage", null },
                { "sn", null },
                { "streetAddress", null },
                { "title", null },
                { "manager", null },
                { "c", null },
                { "co", null },
                { "costCenter", AzureADExceptionHelper.ThrowNotSupportedByGraphApiForSynced },
                { "division", AzureADExceptionHelper.ThrowNotSupportedByGraphApiForSynced },
                { "employeeHireDate", AzureADExceptionHelper.ThrowNotSupportedByGraphApiForSynced },
                { "mobile", AzureADExceptionHelper.ThrowNotSupportedByGraphApiForSynced },
                { "wWWHomePage", AzureADExceptionHelper.ThrowNotSupportedByGraphApiForSynced },
            };

            public UserPropertyModifications(IReadOnlyCollection<PropertyModification> mods, AzureADOperationData data)
                : base(mods, data)
            {
            }

            /// <summary>
            /// Each modification lands in exactly one route, with this precedence: on-premises
            /// (only when Data.SyncedWithOnPrem is set), then the profile set, then the special
            /// properties, else the main update. For example, "manager" on a synced user goes
            /// on-premises, while on a cloud-only user it goes to SpecialPropertyMods.
            /// </summary>
            public override PropertyModifications Split(bool exchangeOnline)
            {
                List<PropertyModification> sharePointMods = null;
                // Reference equality keeps two modifications that compare equal by value as
                // separate entries.
                var movedMods = new HashSet<PropertyModification>(ObjectReferenceEqualityComparer<PropertyModification>.Instance);
                foreach (PropertyModification mod in Mods)
                {
                    if (onPremisesProperties.ContainsKey(mod.PropertyName) && Data.SyncedWithOnPrem)
                    {
                        Action throwIfUnavailable = onPremisesProperties[mod.PropertyName];
                        try
                        {
                            throwIfUnavailable?.Invoke();
                        }
                        catch (Exception exc)
                        {
                            AzureADExceptionHelper.ThrowUnableToUpdateProperty(mod.PropertyName, "user", exc);
                        }
                        if (OnPremisesMods == null)
                        {
                            OnPremisesMods = new List<PropertyModification>();
                        }
                        OnPremisesMods.Add(mod);
                        movedMods.Add(mod);
                        continue;
                    }

                    string[] azurePropertyNames = UserPropertyBinder.Instance.AdsiToAzurePropertyNames(mod.PropertyName);
                    if (!azurePropertyNames.IsNullOrEmpty() &&
                        azurePropertyNames.Any(p => sharePointProperties.Contains(p)))
                    {
                        if (sharePointMods == null)
                        {
                            sharePointMods = new List<PropertyModification>();
                        }
                        sharePointMods.Add(mod);
                        movedMods.Add(mod);
                        continue;
                    }

                    if (specialProperties.Contains(mod.PropertyName))
                    {
                        if (SpecialPropertyMods == null)
                        {
                            SpecialPropertyMods = new List<PropertyModification>();
                        }
                        SpecialPropertyMods.Add(mod);
                        movedMods.Add(mod);
                    }
                }

                // PropertyMods is null rather than empty when every modification was moved. The
                // remaining modifications keep their input order.
                PropertyMods = movedMods.Count == Mods.Count ? null : Mods.Where(m => !movedMods.Contains(m)).ToList();
                if (!sharePointMods.IsNullOrEmpty())
                {
                    // All profile modifications share one list, so together they make a single
                    // extra request.
                    ExternalPropertyMods = new[] { sharePointMods };
                }

                return this;
            }

            /// <summary>
            /// Works only on PropertyMods and does nothing when Split left it null.
            /// </summary>
            public override PropertyModifications Normalize()
            {
                if (PropertyMods != null)
                {
                    NormalizeMustChangePassword();
                    NormalizeCountry();
                }

                return this;
            }

            /// <summary>
            /// A single-valued pwdLastSet Update whose value is "unspecified" or -1 is replaced by
            /// a userAccountControl Update. Unspecified sets bit 0x80000000, and -1 clears it. The
            /// base value comes from a userAccountControl modification in the same batch, else from
            /// the object's current value, else 0. For example, a current value of 0x200 with
            /// unspecified becomes 0x80000200.
            /// </summary>
            private void NormalizeMustChangePassword()
            {
                foreach (PropertyModification mod in PropertyMods)
                {
                    if (mod.PropertyName.Equals("pwdLastSet", StringComparison.OrdinalIgnoreCase) &&
                        mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
                        !mod.Values.IsNullOrEmpty() &&
                        mod.Values.Count == 1)
                    {
                        var lg = mod.Values[0] as IADsLargeInteger;
                        if (lg != null)
                        {
                            if (AdsLargeInteger.IsUnspecified(lg) ||
                                AdsLargeInteger.ToInt64(lg) == -1L)
                            {
                                PropertyModification existingUacMod = PropertyMods.FirstOrDefault(
                                    m => m.PropertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase));
                                int uac;
                                if (existingUacMod != null)
                                {
                                    uac = existingUacMod.GetValue<int>();
                                }
                                else
                                {
                                    try
                                    {
                                        uac = Data.Object.GetPropertyValue("userAccountControl") as int? ?? 0;
                                    }
                                    catch (System.Runtime.InteropServices.COMException exc) when (exc.ErrorCode == ComHresult.FromWin32(8240))
                                    {
                                        uac = 0;
                                    }
                                }

                                if (AdsLargeInteger.IsUnspecified(lg))
                                {
                                    uac |= unchecked((int)0x80000000);
                                }
                                else
                                {
                                    uac &= unchecked((int)0x7fffffff);
                                }
                                var newMod = new PropertyModification("userAccountControl", ADSTYPEENUM.ADSTYPE_INTEGER,
                                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, uac);
                                // The pwdLastSet modification and any earlier userAccountControl
                                // modification are both dropped. The list is rebuilt rather than
                                // edited, which is why the loop breaks right after.
                                PropertyMods = PropertyMods.Where(m => m != mod && m != existingUacMod).ToList();
                                PropertyMods.Add(newMod);
                                break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Removes the c modification from the Graph update. If no co modification exists, one
            /// is derived from c: Clear clears co, and otherwise the two-letter value is converted
            /// with TwoLetterIsoNameToEnglishName and sent with the same control code. A c with no
            /// value, several values or a non-string value is refused. When co is already present,
            /// it wins and c is simply dropped.
            /// </summary>
            private void NormalizeCountry()
            {
                foreach (PropertyModification mod in PropertyMods)
                {
                    if (mod.PropertyName.Equals("c", StringComparison.OrdinalIgnoreCase))
                    {
                        PropertyMods = PropertyMods.Where(m => m != mod).ToList();
                        PropertyModification coMod = PropertyMods.FirstOrDefault(
                            m => m.PropertyName.Equals("co", StringComparison.OrdinalIgnoreCase));
                        if (coMod == null)
                        {
                            string countryName = null;
                            if (mod.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                            {
                                if (mod.Values.Count != 1 || !(mod.Values[0] is string))
                                {
                                    Exception exc = new ComExceptionBuilder(ComHresult.FromWin32(0x00000057)).CreateException();
                                    AzureADExceptionHelper.ThrowUnableToUpdateProperty(mod.PropertyName, "user", exc);
                                }
                                try
                                {
                                    countryName = CountryPropertyHelper.TwoLetterIsoNameToEnglishName(mod.GetValue<string>());
                                }
                                catch (Exception exc)
                                {
                                    throw AzureADExceptionHelper.ToComException(exc);
                                }
                            }

                            coMod = new PropertyModification(
                                "co",
                                ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                                mod.ControlCode,
                                countryName);
                            PropertyMods.Add(coMod);
                        }
                        break;
                    }
                }
            }
        }

        internal class GroupPropertyModifications : PropertyModifications
        {
            /// <summary>
            /// Graph group properties that Split sends each in its own request when the group is
            /// not handled through Exchange Online.
            /// </summary>
            private static readonly HashSet<string> separateRequestProperties = new HashSet<string>(
                AzureADExtensions.ExtractPropertyNames<Group>(group => new
                {
                    group.AllowExternalSenders,
                    group.AutoSubscribeNewMembers,
                    group.HideFromAddressLists,
                    group.HideFromOutlookClients,
                    group.IsSubscribedByMail,
                    group.UnseenCount,
                    group.Mail
                }, false),
                StringComparer.OrdinalIgnoreCase);

            private static readonly HashSet<string> specialProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "member",
                "adm-ManagedByList"
            };

            /// <summary>
            /// ADSI properties written to the on-premises source when the group is synced. member
            /// and adm-ManagedByList appear here as well as among the special properties, and this
            /// set is checked first.
            /// </summary>
            private static readonly HashSet<string> onPremisesProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "name",
                "mailNickname",
                "description",
                "member",
                "adm-ManagedByList",
                "allowExternalSenders"
            };

            public GroupPropertyModifications(IReadOnlyCollection<PropertyModification> mods, AzureADOperationData data)
                : base(mods, data)
            {
            }

            /// <summary>
            /// Uses the same precedence as the user version, except that the separate-request step
            /// is skipped when exchangeOnline is true. For Exchange-backed groups those properties
            /// therefore stay in PropertyMods and reach UpdateInExchange. member and
            /// adm-ManagedByList go on-premises for synced groups and to SpecialPropertyMods
            /// otherwise.
            /// </summary>
            public override PropertyModifications Split(bool exchangeOnline)
            {
                List<List<PropertyModification>> separateReqMods = null;
                var movedMods = new HashSet<PropertyModification>(ObjectReferenceEqualityComparer<PropertyModification>.Instance);
                foreach (PropertyModification mod in Mods)
                {
                    if (onPremisesProperties.Contains(mod.PropertyName) && Data.SyncedWithOnPrem)
                    {
                        if (OnPremisesMods == null)
                        {
                            OnPremisesMods = new List<PropertyModification>();
                        }
                        OnPremisesMods.Add(mod);
                        movedMods.Add(mod);
                        continue;
                    }
                    
                    if (!exchangeOnline)
                    {
                        string[] azurePropertyNames = GroupPropertyBinder.Instance.AdsiToAzurePropertyNames(mod.PropertyName);
                        if (!azurePropertyNames.IsNullOrEmpty() &&
                            azurePropertyNames.Any(p => separateRequestProperties.Contains(p)))
                        {
                            if (separateReqMods == null)
                            {
                                separateReqMods = new List<List<PropertyModification>>();
                            }
                            // Each such modification gets a list of its own, so three of them
                            // produce three separate Graph requests.
                            separateReqMods.Add(new List<PropertyModification> { mod });
                            movedMods.Add(mod);
                            continue;
                        }
                    }

                    if (specialProperties.Contains(mod.PropertyName))
                    {
                        if (SpecialPropertyMods == null)
                        {
                            SpecialPropertyMods = new List<PropertyModification>();
                        }
                        SpecialPropertyMods.Add(mod);
                        movedMods.Add(mod);
                    }
                }

                PropertyMods = movedMods.Count == Mods.Count ? null : Mods.Where(m => !movedMods.Contains(m)).ToList();
                if (!separateReqMods.IsNullOrEmpty())
                {
                    ExternalPropertyMods = separateReqMods.ToArray();
                }

                return this;
            }

            public override PropertyModifications Normalize()
            {
                return this;
            }
        }
    }
}
