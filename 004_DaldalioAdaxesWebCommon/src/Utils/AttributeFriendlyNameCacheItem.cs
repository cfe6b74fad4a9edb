/*
 * Holds an immutable, case-insensitive map from attribute names to friendly names for one
 * language, built from the service's friendly-name records. Each attribute has a generic name and
 * may also have names specific to object types. Lookups prefer the type-specific name and fall
 * back to the generic one. The item also carries the change counter it was built for, combined
 * with the language into one value.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Utils {
    public class AttributeFriendlyNameCacheItem {
        
        public AttributeFriendlyNameCacheItem(string language, IAdmAttributeFriendlyNames[] friendlyNamesArray, long usnChanged) {

            if (friendlyNamesArray == null) {
                throw new ArgumentNullException("friendlyNamesArray");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(language, "language");

            this.language = language;

            var tmpMap = new Dictionary<string, AttributeFriendlyNames>(friendlyNamesArray.Length, StringComparer.OrdinalIgnoreCase);

            // Records with an empty attribute name or an empty generic name are skipped. When the
            // same attribute appears twice (compared ignoring case), the first record wins.
            foreach (IAdmAttributeFriendlyNames admFriendlyNames in friendlyNamesArray) {

                if (string.IsNullOrEmpty(admFriendlyNames.AttributeName)) {
                    continue;
                }

                if (string.IsNullOrEmpty(admFriendlyNames.GenericFriendlyName)) {
                    continue;
                }

                if (tmpMap.ContainsKey(admFriendlyNames.AttributeName)) {
                    continue;
                }

                tmpMap.Add(admFriendlyNames.AttributeName, new AttributeFriendlyNames(admFriendlyNames)); 
            }

            this.namesMap = new ReadOnlyDictionary<string, AttributeFriendlyNames>(tmpMap);
            this.usnChanged = usnChanged;
        }

        public long UsnChanged {
            get {
                // XORs the stored counter with a case-insensitive hash of the language. As a
                // result, the same counter under different languages usually yields different
                // values, and a change in either input usually changes the result.
                return usnChanged ^ StringComparer.OrdinalIgnoreCase.GetHashCode(language);
            }
        }

        public string GetFriendlyName(string attributeName, string objectType) {
            
            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

            AttributeFriendlyNames friendlyNames;
            // An attribute not in the map gives null rather than an exception; only a null or
            // empty attribute name throws.
            if (!namesMap.TryGetValue(attributeName, out friendlyNames)) {

                return null;
            }

            return friendlyNames.GetFriendlyName(objectType);
        }


        private ReadOnlyDictionary<string, AttributeFriendlyNames> namesMap;
        private long usnChanged;
        private string language;


        private class AttributeFriendlyNames {
            
            public AttributeFriendlyNames(IAdmAttributeFriendlyNames admFriendlyNames) {
                genericFriendlyName = admFriendlyNames.GenericFriendlyName;

                // The type-specific map is created only when the record has entries; otherwise it
                // stays null and every lookup returns the generic name. Entries with an empty type
                // or name are skipped, and the first of duplicate types wins.
                if (admFriendlyNames.TypeSpecificFriendlyNames.Length > 0) {
                    
                    var tmpMap = new Dictionary<string, string>(admFriendlyNames.TypeSpecificFriendlyNames.Length, StringComparer.OrdinalIgnoreCase);
                    foreach (IAdmTypeSpecificAttributeFriendlyName admTypeSpecificFriendlyName in admFriendlyNames.TypeSpecificFriendlyNames) {

                        if (string.IsNullOrEmpty(admTypeSpecificFriendlyName.ObjectType)) {
                            continue;
                        }

                        if (string.IsNullOrEmpty(admTypeSpecificFriendlyName.FriendlyName)) {
                            continue;
                        }

                        if (tmpMap.ContainsKey(admTypeSpecificFriendlyName.ObjectType)) {
                            continue;
                        }

                        tmpMap.Add(admTypeSpecificFriendlyName.ObjectType, admTypeSpecificFriendlyName.FriendlyName);
                    }

                    this.objectTypeSpecificNames = new ReadOnlyDictionary<string, string>(tmpMap);
                }
            }

            public string GetFriendlyName(string objectType) {
                
                string typeSpecificFriendlyName;
                // For an attribute with generic name "A" and an entry user → "B", the result is
                // "B" for "user" and also for "USER", because the comparer ignores case. It is "A"
                // for "group" or an empty type.
                if (!string.IsNullOrEmpty(objectType) && 
                    this.objectTypeSpecificNames != null && 
                    this.objectTypeSpecificNames.TryGetValue(objectType, out typeSpecificFriendlyName)) {

                    return typeSpecificFriendlyName;
                }

                return this.genericFriendlyName;
            }

            private string genericFriendlyName;
            private ReadOnlyDictionary<string, string> objectTypeSpecificNames;
        }
    }
}
