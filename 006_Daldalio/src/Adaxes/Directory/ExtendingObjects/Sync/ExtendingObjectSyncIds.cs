/*
 * Builds the list of synchronization identifiers for a user object as strings: binary attribute
 * values become Base64 text, string values pass through, and an optional primary GUID is placed
 * first. For on-premise objects the attributes are the source anchors configured on the object's
 * managed domain and the primary id is the object's own GUID; for Azure AD objects two fixed
 * attributes are read and there is no primary id. The public overloads all funnel into one private
 * method that reads values through a delegate, so search results and bound objects follow the same
 * ordering and de-duplication rule. ToGuid reverses the Base64 encoding for GUID-shaped ids.
 */
using System;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal static class ExtendingObjectSyncIds
    {
        /// <summary>
        /// Read in this order for Azure AD users, so a value from the first attribute lands before
        /// one from the second.
        /// </summary>
        private static readonly string[] azureSyncIdAttributes = ["onPremisesObjectGuid", "onPremisesImmutableId"];

        public static Guid? ToGuid(string syncId)
        {
            try
            {
                // Any failure returns null rather than throwing: null input, text that is not
                // Base64, or a decoded length other than the 16 bytes a Guid needs.
                return new Guid(Convert.FromBase64String(syncId));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string ToSyncId(Guid value)
        {
            // Encodes Guid.ToByteArray output, so ToGuid(ToSyncId(g)) returns g again.
            return ToSyncId(value.ToByteArray());
        }

        /// <summary>
        /// Any other type, including null, yields null, which the private Get treats as "no value"
        /// and skips.
        /// </summary>
        public static string ToSyncId(object value) => value switch
        {
            // SourceAnchor type is binary for configured domain
            byte[] bytes => Convert.ToBase64String(bytes),

            // In most cases SourceAnchor type is string
            string str => str,

            _ => null
        };

        public static string[] Get(IAdmObject directoryObj)
        {
            // Only users get sync ids; every other object type yields null.
            if (directoryObj is not IAdmUser)
            {
                return null;
            }

            directoryObj = directoryObj.AsNonPipelined();

            if (((IAdmTop)directoryObj).DirectoryType == DirectoryType.OnPremise)
            {
                var managedDomain = ManagedDomainServices.GetManagedDomainFor(directoryObj);
                // With no managed domain the anchors are null, and Get then returns only the
                // object GUID as a one-element array.
                string[] sourceAnchors = managedDomain?.Settings.GetSourceAnchors();

                return Get(directoryObj, sourceAnchors, directoryObj.ObjectInfo.ObjectGuid);
            }
            else if (((IAdmTop)directoryObj).DirectoryType == DirectoryType.AzureAD)
            {
                return Get(directoryObj, azureSyncIdAttributes, primaryId: null);
            }

            return null;
        }

        public static string[] Get(AdmSearchResult obj, string[] propNames, Guid? primaryId)
        {
            // The search result's own value getter is passed as the delegate, so no property cache
            // has to be filled first.
            return Get(obj.GetValue<object>, propNames, primaryId);
        }

        private static string[] Get(IAdmObject directoryObj, string[] propNames, Guid? primaryId)
        {
            if (propNames != null && propNames.Length > 0)
            {
                // Loads every requested attribute into the cache before the per-name reads below.
                AdsiHelper.EnsureAllPropertiesInCache(directoryObj, propNames);
            }

            return Get(name => AdsiHelper.GetAttributeValue<object>(directoryObj, name), propNames, primaryId);
        }

        /// <summary>
        /// The list is created only when the first property yields a value, with room for every
        /// name plus the primary id, which is added first. Duplicates are skipped by exact string
        /// comparison. Example: primary GUID g, names [a, b], a holds the same bytes as g and b
        /// holds "x" gives [ToSyncId(g), "x"]. If no property yields a value, the result is just
        /// the primary id, or null when there is none.
        /// </summary>
        private static string[] Get(Func<string, object> valueProvider, string[] propNames, Guid? primaryId)
        {
            System.Collections.Generic.List<string> list = null;

            if (propNames != null)
            {
                foreach (string name in propNames)
                {
                    object val = valueProvider(name);

                    string strVal = ToSyncId(val);

                    if (strVal != null)
                    {
                        if (list == null)
                        {
                            int capacity = propNames.Length;

                            if (primaryId != null)
                            {
                                ++capacity;
                            }

                            list = new System.Collections.Generic.List<string>(capacity);

                            if (primaryId != null)
                            {
                                list.Add(ToSyncId(primaryId.Value));
                            }
                        }

                        if (!list.Contains(strVal))
                        {
                            list.Add(strVal);
                        }
                    }
                }
            }

            if (list != null)
            {
                return list.ToArray();
            }

            if (primaryId != null)
            {
                return [ToSyncId(primaryId.Value)];
            }

            return null;
        }
    }
}
