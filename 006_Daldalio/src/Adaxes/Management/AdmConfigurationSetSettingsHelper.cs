/*
 * Static helpers that read and write settings kept on a configuration settings directory object:
 * license presence, unmanaged account SIDs stored in child holder objects, user-defined attribute
 * aliases, per-language attribute friendly names, JSON access to named configuration parameters,
 * and a migration of a spell-out dictionary file. Unmanaged accounts live in child objects found
 * by a one-level search, each holding up to 500 binary SIDs; the writer deletes every holder,
 * recreates them in batches and then reloads the shared cache. Aliases and friendly names are
 * merged the same way: a predefined set is read from defaults, and a user-defined entry with an
 * empty value removes the default entry. All friendly-name languages share one multi-valued
 * attribute, where each value starts with a three-character language code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Licensing;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management {
   internal static class AdmConfigurationSetSettingsHelper {
      public static string[] GetServicesDnsHostNames() {
         return AdamInfrastructureQueries.Instance.GetInstancesDnsHostNames();
      }

      /// <summary>
      /// Returns false for a null settings object. Otherwise it works on the object returned by
      /// GetPipelined(false), loads only the license attribute through GetInfoEx and reports
      /// whether LicenseVerifier considers the stored bytes non-empty.
      /// </summary>
      public static bool IsLicenseActivated(IAdmObject settings) {
         if (settings == null) {
            return false;
         }

         IAdmObject config = settings.GetPipelined(false);
         config.GetInfoEx(new string[] { "adm-LicenseInfo" }, 0);

         return !LicenseVerifier.IsEmptyLicense(
            config.GetAttributeValue<byte[]>("adm-LicenseInfo", null, false));
      }

      public static bool IsUnmanagedAccount(IAdmObject admObject, string accountSidArg) {
         // The SID string is parsed into a Sid and looked up in the shared UnmanagedAccountsCache;
         // the admObject argument is not read here.
         Sid accountSid = new Sid(accountSidArg);
         return UnmanagedAccountsCache.Instance.IsAccountUnmanaged(accountSid);
      }

      /// <summary>
      /// Returns one key/value pair per distinct SID found across all holders: the key is the SID
      /// string, and the value is the matching user or inetOrgPerson search result. It stays null
      /// when no account matched or the lookup failed.
      /// </summary>
      public static IAdmKeyValuePair[] GetUnmanagedAccounts(IAdmObject obj, string[] propertiesToLoad) {
         List<AdmSearchResult> hostsList = GetUnmanagedAccountHolders(obj, true);

         // Maps each SID to its account result; null marks a SID that has been collected but not
         // yet resolved.
         Dictionary<Sid, AdmSearchResult> sidMap = new Dictionary<Sid, AdmSearchResult>();
         foreach (AdmSearchResult holder in hostsList) {
            if (holder.Properties.Contains("adm-UnmanagedAccountsSid")) {
               List<byte[]> listUnprocessedSids = new List<byte[]>(); //unprocessed sids for this holder
               foreach (byte[] value in holder.Properties["adm-UnmanagedAccountsSid"].Values) {
                  Sid sid = new Sid(value, 0);
                  // A SID stored in several holders is searched only once, on the first holder
                  // where it appears; later holders skip it.
                  if (!sidMap.ContainsKey(sid)) {
                     sidMap.Add(sid, null);
                     listUnprocessedSids.Add(value);
                  }
               }

               // One directory search is run per holder and matches only that holder's new SIDs.
               // For example, holders with 500 and 200 unseen SIDs produce two searches.
               if (listUnprocessedSids.Count > 0) {
                  try {
                     // A single OR-ed equality item over objectSid matches any of the collected
                     // binary SIDs.
                     SimpleCriteriaItem criteriaItem = new SimpleCriteriaItem {
                        Property = "objectSid",
                        Operator = "eq",
                        ValueLogicalOperator = LogicalOperator.Or
                     };
                     criteriaItem.AddValues(listUnprocessedSids.ToArray());

                     // The same criteria item is reused for both the user and inetOrgPerson types,
                     // so accounts of either class are matched.
                     Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria(
                              new Dictionary<string, CompoundCriteriaItem> {
                                 {
                                    "user", new CompoundCriteriaItem {
                                       Items = {criteriaItem}
                                    }
                                 },
                                 {
                                    "inetOrgPerson", new CompoundCriteriaItem {
                                       Items = {criteriaItem}
                                    }
                                 },
                              });

                     DirectorySearcher searcher = DirectorySearcherBuilder
                        .Everywhere(obj.ObjectInfo.ClientContext, false)
                        .DoNotCacheResults()
                        .Criteria(criteria)
                        .Build();

                     // objectSid is requested with the caller's properties because the loop below
                     // needs it to find each result's entry in the map.
                     if (propertiesToLoad != null) {
                        searcher.SearchParameters.PropertiesToLoad.AddRange(propertiesToLoad);
                        searcher.SearchParameters.PropertiesToLoad.Add("objectSid");
                     }

                     foreach (AdmSearchResult accountResult in searcher) {
                        if (accountResult.Properties.Contains("objectSid")) {
                           Sid sid = new Sid((byte[]) accountResult.Properties["objectSid"].Value, 0);
                           // Only SIDs already in the map are updated, so results that match no
                           // stored SID are ignored.
                           if (sidMap.ContainsKey(sid)) {
                              sidMap[sid] = accountResult;
                           }
                        }
                     }
                  }
                  catch (Exception exc) {
                     //not a big deal in case of errors here. just logging it
                     Logger.Log(Utils.SystemLog.LogMessagesService.UnhandledExceptionId, new Utils.SystemLog.LogMessageOptions {
                        Exception = exc
                     });
                  }
               }
            }
         }

         // The result array has one slot per distinct SID, resolved or not.
         IAdmKeyValuePair[] result = new IAdmKeyValuePair[sidMap.Count];
         int index = 0;
         foreach (KeyValuePair<Sid, AdmSearchResult> item in sidMap) {
            result[index++] = new AdmKeyValuePair {Key = item.Key.ToString(), Value = item.Value};
         }
         return result;
      }

      private const int unmanagedAccountsPageSize = 500;

      /// <summary>
      /// Replaces the whole set of unmanaged accounts. Every SID is checked first, then all
      /// existing holders are deleted, and new holders are created from the given SIDs. A null or
      /// empty array leaves no holders at all. The cache is reloaded in every case, including when
      /// an exception escapes.
      /// </summary>
      public static void SetUnmanagedAccounts(IAdmObject admObject, string[] unmanagedAccountSids) {
         try {
            //validate all sids before existing holders are touched
            foreach (string sidString in unmanagedAccountSids ?? Array.Empty<string>()) {
               try {
                  new Sid(sidString);
               }
               catch (Exception e) {
                  //replace original exception with exception with message saying that sid was wrong
                  throw new Adsi.Exceptions.DirectoryComException(e.Message, unchecked ((int) 0x80005008));
               }
            }

            // SIDs are not needed here because the holders are only deleted.
            List<AdmSearchResult> holdersList = GetUnmanagedAccountHolders(admObject, false);

            //delete existing holders
            foreach (AdmSearchResult holder in holdersList) {
               AdmObjectBinder
                  .BindToObject(holder, admObject.ObjectInfo.ClientContext, admObject.Pipelined)
                  .DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_AUTO);
            }

            // Deletion has already happened, so an empty input clears the list.
            if (unmanagedAccountSids == null || unmanagedAccountSids.Length == 0) {
               //no information for new holders
               return;
            }

            //create new holders
            List<object> sidPortion = new List<object>();
            foreach (string sidString in unmanagedAccountSids) {
               Sid sid;
               try {
                  sid = new Sid(sidString);
               }
               catch (Exception e) {
                  //replace original exception with exception with message saying that sid was wrong
                  throw new Adsi.Exceptions.DirectoryComException(e.Message, unchecked ((int) 0x80005008));
               }

               // Holders store SIDs in binary form, so each parsed SID is copied into a buffer
               // sized to its binary length.
               byte[] sidValue = new byte[sid.BinaryLength];
               sid.GetBinaryForm(sidValue, 0);

               sidPortion.Add(sidValue);
               //create no more than 500 sids in group
               if (sidPortion.Count > 499) {
                  CreateUnmanagedAccountHolder(admObject, sidPortion);
                  sidPortion.Clear();
               }
            }

            // Writes the last partial batch, if any.
            if (sidPortion.Count > 0) {
               CreateUnmanagedAccountHolder(admObject, sidPortion);
               sidPortion.Clear();
            }
         }
         finally {
            // Runs even when validation or a directory call throws, so the cache reflects whatever
            // holders exist after a partial update.
            UnmanagedAccountsCache.Instance.ReloadCache();
         }
      }

      /// <summary>
      /// Creates one holder child under the container, named with a new GUID so names do not
      /// collide, and commits it with SetInfo. The container must also implement IADsContainer or
      /// the cast throws.
      /// </summary>
      private static void CreateUnmanagedAccountHolder(IAdmObject container, List<object> unmanagedAccountSids) {
         // An empty format string gives the GUID's default hyphenated 32-digit form.
         string cn = new Rdn("cn", Guid.NewGuid().ToString("", CultureInfo.CurrentCulture)).ToString();

         IADs holder = (IADs)((IADsContainer)container).Create("adm-UnmanagedAccountsHolder", cn);
         holder.Put("adm-UnmanagedAccountsSid", unmanagedAccountSids.ToArray());
         holder.SetInfo();
      }

      /// <summary>
      /// Finds the holder objects that sit directly under the given object, one level down. The SID
      /// attribute is loaded only when fetchSids is true.
      /// </summary>
      private static List<AdmSearchResult> GetUnmanagedAccountHolders(IAdmObject obj, bool fetchSids) {
         DirectorySearcher searcher = DirectorySearcherBuilder
            .Default(obj.ObjectInfo.Path)
            .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
            .DoNotCacheResults()
            .AddPropertiesToLoad("objectClass", "objectGuid")
            .AddPropertiesToLoad(fetchSids ? new[] { "adm-UnmanagedAccountsSid" } : null)
            .Criteria(new Directory.Criteria.Criteria()
                         .AddType("adm-UnmanagedAccountsHolder"))
            .Build();

         // Results are copied into a list, so callers can delete holders after the search has
         // finished rather than while it is still being enumerated.
         List<AdmSearchResult> hostsList = new List<AdmSearchResult>();
         foreach (AdmSearchResult item in searcher) {
            hostsList.Add(item);
         }
         return hostsList;
      }

      /// <summary>
      /// Picks one of three alias sets by mode: predefined defaults, user-defined entries stored on
      /// the object, or the two merged. Any other mode throws ArgumentOutOfRangeException.
      /// </summary>
      public static IAdmAttributeAlias[] GetAliases(IAdmObject admObj, ADM_GETATTRALIASMODE_ENUM modeArg) {
         switch (modeArg) {
            case ADM_GETATTRALIASMODE_ENUM.ADM_GETATTRALIASMODE_MERGED:
               return GetMergedAttributeAliases(admObj);

            case ADM_GETATTRALIASMODE_ENUM.ADM_GETATTRALIASMODE_PREDEFINED:
               return AttributeAliasesDocument.ReadDefault();

            case ADM_GETATTRALIASMODE_ENUM.ADM_GETATTRALIASMODE_USERDEF:
               return GetUserDefinedAttributeAliases(admObj);

            default:
               throw new ArgumentOutOfRangeException("modeArg");
         }
      }

      /// <summary>
      /// Only the user-defined aliases are written, serialized into a single attribute with Put.
      /// The predefined set is never stored.
      /// </summary>
      public static void SetAliases(IAdmObject admObj, IAdmAttributeAlias[] userDefinedAliasesArg) {
         string document = AttributeAliasesDocument.Serialize(userDefinedAliasesArg);
         admObj.Put("adm-AttributeAliases", document);
      }

      private static IAdmAttributeAlias[] GetUserDefinedAttributeAliases(IAdmObject admObj) {
         return AttributeAliasesDocument.Deserialize(
            admObj.GetAttributeValue<string>("adm-AttributeAliases", null, false));
      }

      /// <summary>
      /// Builds the effective alias set. Defaults are keyed by alias name without regard to case,
      /// and user-defined entries then override or remove them.
      /// </summary>
      private static IAdmAttributeAlias[] GetMergedAttributeAliases(IAdmObject admObj) {
         // First read the default aliases.

         Dictionary<string, IAdmAttributeAlias> merged =
            new Dictionary<string, IAdmAttributeAlias>(StringComparer.OrdinalIgnoreCase);

         foreach (IAdmAttributeAlias alias in AttributeAliasesDocument.ReadDefault()) {
            // Dictionary.Add throws if two default aliases share a name that differs only in case.
            merged.Add(alias.AliasName, alias);
         }

         // Merge the default set with the user-defined aliases.

         foreach (IAdmAttributeAlias userDefinedAlias in GetUserDefinedAttributeAliases(admObj)) {
            // User-defined entries without a name are skipped.
            if (string.IsNullOrEmpty(userDefinedAlias.AliasName)) {
               continue;
            }

            // An alias with no attribute names removes any default of that name. For example, a
            // user entry "mobile" with an empty list drops a default "Mobile".
            if (userDefinedAlias.AttributeNames.Length == 0) {
               merged.Remove(userDefinedAlias.AliasName);
            }
            else {
               // Otherwise the user entry replaces the default, or is added if no default has that
               // name.
               merged[userDefinedAlias.AliasName] = userDefinedAlias;
            }
         }

         return merged.Values.ToArray();
      }


      #region Attribute friendly names

      /// <summary>
      /// One parsed value of the friendly-names attribute: a three-character language code followed
      /// by a serialized document. ToString joins them back into the stored form.
      /// </summary>
      private class AttributeFriendlyNamesValue {
         public AttributeFriendlyNamesValue(string language, string document) {
            // The language is lower-cased so that stored values use one case.
            this.language = language.ToLowerInvariant();
            this.document = document;
         }


         public override string ToString() {
            return language + document;
         }


         public string Language {
            get { return language; }
         }

         public string Document {
            get { return document; }
         }


         /// <summary>
         /// Splits a stored value at FriendlyNamesLangLength. For example, "abc&lt;doc&gt;" gives
         /// language "abc" and document "&lt;doc&gt;". A null, empty or shorter value fails, and a
         /// value of exactly three characters parses with an empty document.
         /// </summary>
         public static bool TryParse(string value, out AttributeFriendlyNamesValue result) {
            if (string.IsNullOrEmpty(value) || (value.Length < FriendlyNamesLangLength)) {
               result = null;
               return false;
            }

            string language = value.Substring(0, FriendlyNamesLangLength);
            string document = value.Substring(FriendlyNamesLangLength);

            result = new AttributeFriendlyNamesValue(language, document);
            return true;
         }


         private readonly string language;
         private readonly string document;
      }


      /// <summary>
      /// The length of the language prefix in each stored friendly-names value; it is used for both
      /// parsing and validation.
      /// </summary>
      public const int FriendlyNamesLangLength = 3;


      /// <summary>
      /// Throws for a null or empty language and for any length other than exactly three
      /// characters.
      /// </summary>
      public static void ValidateFriendlyNamesLanguage(string languageArg) {
         ExceptionHelper.ThrowIfNullOrEmpty(languageArg, "languageArg");

         if (languageArg.Length != FriendlyNamesLangLength) {
            throw new ArgumentException(
               string.Format(CultureInfo.CurrentCulture,
                 Strings.ErrorArgumentStringLengthTemplate, FriendlyNamesLangLength),
               "languageArg");
         }
      }

      /// <summary>
      /// Returns the default languages plus every language stored on the object, with
      /// case-insensitive duplicates removed.
      /// </summary>
      public static string[] GetLanguages(IAdmObject admObject) {
         HashSet<string> langs = new HashSet<string>(AttributeFriendlyNamesDocument.DefaultLanguages,
            StringComparer.OrdinalIgnoreCase);

         var settings = GetFriendlyNamesValues(admObject);
         langs.UnionWith(settings.Keys);

         return langs.ToArray();
      }

      /// <summary>
      /// Picks predefined, user-defined or merged friendly names for one language by mode; any
      /// other mode throws ArgumentOutOfRangeException.
      /// </summary>
      public static IAdmAttributeFriendlyNames[] GetAttributeFriendlyNames(IAdmObject admObject,
          string languageArg, ADM_GETATTRFRIENDLYNAMESMODE_ENUM modeArg) {
         switch (modeArg) {
            case ADM_GETATTRFRIENDLYNAMESMODE_ENUM.ADM_GETATTRFRIENDLYNAMESMODE_MERGED:
               return GetMergedFriendlyNames(admObject, languageArg);

            case ADM_GETATTRFRIENDLYNAMESMODE_ENUM.ADM_GETATTRFRIENDLYNAMESMODE_PREDEFINED:
               return AttributeFriendlyNamesDocument.ReadDefault(languageArg);

            case ADM_GETATTRFRIENDLYNAMESMODE_ENUM.ADM_GETATTRFRIENDLYNAMESMODE_USERDEF:
               return GetUserDefinedFriendlyNames(admObject, languageArg);

            default:
               throw new ArgumentOutOfRangeException("modeArg");
         }
      }

      /// <summary>
      /// Rewrites the whole multi-valued attribute: the values for other languages are read back,
      /// this language's entry is replaced or removed, and every remaining value is written with
      /// Put.
      /// </summary>
      public static void SetAttributeFriendlyNames(IAdmObject admObject,
          string languageArg, IAdmAttributeFriendlyNames[] userDefAttributeFriendlyNamesArg) {
         var valuesPerLanguage = GetFriendlyNamesValues(admObject);

         string document = AttributeFriendlyNamesDocument.Serialize(userDefAttributeFriendlyNamesArg);
         // An empty serialized document removes the language's entry instead of storing a bare
         // language prefix.
         if (string.IsNullOrEmpty(document)) {
            valuesPerLanguage.Remove(languageArg);
         }
         else {
            valuesPerLanguage[languageArg] = new AttributeFriendlyNamesValue(languageArg, document);
         }

         // When no language is left, the attribute is cleared by putting null.
         if (valuesPerLanguage.Count == 0) {
            admObject.Put("adm-AttributeFriendlyNames", null);
         }
         else {
            object[] newMultiValue = new object[valuesPerLanguage.Count];

            int index = 0;
            foreach (var value in valuesPerLanguage) {
               newMultiValue[index] = value.Value.ToString();
               index++;
            }

            admObject.Put("adm-AttributeFriendlyNames", newMultiValue);
         }
      }

      /// <summary>
      /// Builds the effective friendly names for one language: defaults first, then user-defined
      /// overrides and removals, then a derived entry for adm-AzureGroupType.
      /// </summary>
      private static IAdmAttributeFriendlyNames[] GetMergedFriendlyNames(IAdmObject admObject,
          string languageArg) {
         Dictionary<string, IAdmAttributeFriendlyNames> merged =
            new Dictionary<string, IAdmAttributeFriendlyNames>(StringComparer.OrdinalIgnoreCase);

         // Add the default attribute friendly names to the merged set.

         foreach (var friendlyNames in AttributeFriendlyNamesDocument.ReadDefault(languageArg)) {
            // If the defaults repeat an attribute name, the first entry is kept.
            if (!merged.ContainsKey(friendlyNames.AttributeName)) {
               merged.Add(friendlyNames.AttributeName, friendlyNames);
            }
         }

         // Merge the default set with the custom attribute friendly names.

         foreach (var userDefined in GetUserDefinedFriendlyNames(admObject, languageArg)) {
            if (string.IsNullOrEmpty(userDefined.AttributeName)) {
               continue;
            }

            // A user entry with no generic friendly name removes the default for that attribute.
            if (string.IsNullOrEmpty(userDefined.GenericFriendlyName)) {
               merged.Remove(userDefined.AttributeName);
            }
            else {
               //Remove all invalid type specific friendly names.
               if (userDefined.TypeSpecificFriendlyNames.Length > 0) {
                  // Type-specific names lacking an object type or a friendly name are dropped. The
                  // filtered array is written back onto the user entry itself.
                  List<IAdmTypeSpecificAttributeFriendlyName> typeSpecificFriendlyNames = new List<IAdmTypeSpecificAttributeFriendlyName>(userDefined.TypeSpecificFriendlyNames.Length);
                  foreach (var typeSpecificFriendlyName in userDefined.TypeSpecificFriendlyNames) {
                     if (!string.IsNullOrEmpty(typeSpecificFriendlyName.ObjectType) && !string.IsNullOrEmpty(typeSpecificFriendlyName.FriendlyName)) {
                        typeSpecificFriendlyNames.Add(typeSpecificFriendlyName);
                     }
                  }
                  userDefined.TypeSpecificFriendlyNames = typeSpecificFriendlyNames.ToArray();
               }
               merged[userDefined.AttributeName] = userDefined;
            }
         }

         // The Azure group type uses the friendly names of the group type.

         IAdmAttributeFriendlyNames groupTypeNames;
         // The copy shares groupType's type-specific array and replaces any existing
         // adm-AzureGroupType entry. If a user entry removed groupType, no copy is made.
         if (merged.TryGetValue("groupType", out groupTypeNames)) {
            merged["adm-AzureGroupType"] = new AdmAttributeFriendlyNames {
               AttributeName = "adm-AzureGroupType",
               GenericFriendlyName = groupTypeNames.GenericFriendlyName,
               TypeSpecificFriendlyNames = groupTypeNames.TypeSpecificFriendlyNames
            };
         }

         return merged.Values.ToArray();
      }

      /// <summary>
      /// Returns an empty array when the object holds no value for the language; otherwise it
      /// deserializes that language's document.
      /// </summary>
      private static IAdmAttributeFriendlyNames[] GetUserDefinedFriendlyNames(
          IAdmObject admObject, string languageArg) {
         var valuesPerLanguage = GetFriendlyNamesValues(admObject);

         AttributeFriendlyNamesValue namesValue;
         if (!valuesPerLanguage.TryGetValue(languageArg, out namesValue)) {
            return Array.Empty<IAdmAttributeFriendlyNames>();
         }

         return AttributeFriendlyNamesDocument.Deserialize(namesValue.Document);
      }

      /// <summary>
      /// Parses every stored value into a case-insensitive map keyed by language. Values that
      /// cannot be parsed are skipped, and when a language appears twice the first value is kept.
      /// </summary>
      private static Dictionary<string, AttributeFriendlyNamesValue> GetFriendlyNamesValues(IAdmObject admObject) {
         Dictionary<string, AttributeFriendlyNamesValue> valuesPerLanguage =
            new Dictionary<string, AttributeFriendlyNamesValue>(StringComparer.OrdinalIgnoreCase);

         string[] values = admObject.GetAttributeValues<string>("adm-AttributeFriendlyNames", false);
         if (values != null) {
            foreach (var value in values) {
               AttributeFriendlyNamesValue namesValue;
               if (AttributeFriendlyNamesValue.TryParse(value, out namesValue) &&
                      !valuesPerLanguage.ContainsKey(namesValue.Language)) {
                  valuesPerLanguage.Add(namesValue.Language, namesValue);
               }
            }
         }
         return valuesPerLanguage;
      }

      #endregion Attribute friendly names


      #region JSON

      /// <summary>
      /// Gets the value of the specified configuration parameter in JSON-serialized form.
      /// </summary>
      public static string ToJson(IAdmObject obj, string paramsJson) {
         // A null or empty parameter argument throws before any lookup.
         ExceptionHelper.ThrowIfNullOrEmpty(paramsJson, "paramsJson");

         string parameterId = GetParameterFromJsonParams(paramsJson);
         object parameterValue = ConfigurationParameterProvider.GetValue(obj, parameterId);

         return ConfigurationParameterProvider.ConvertValueToJson(parameterId, parameterValue);
      }

      /// <summary>
      /// Sets the value of the specified configuration parameter.
      /// </summary>
      /// <param name="dataJson">The string containing the new value in JSON form;
      ///     null means that current value of the parameter must be removed.</param>
      public static void FromJson(IAdmObject obj, string paramsJson, string dataJson) {
         ExceptionHelper.ThrowIfNullOrEmpty(paramsJson, "paramsJson");

         string parameterId = GetParameterFromJsonParams(paramsJson);
         // Both null and empty data pass null to SetValue, which the documentation above treats as
         // removing the current value.
         object parameterValue = string.IsNullOrEmpty(dataJson)
               ? null
               : ConfigurationParameterProvider.ConvertValueFromJson(parameterId, dataJson);

         ConfigurationParameterProvider.SetValue(obj, parameterId, parameterValue);
      }


      /// <summary>
      /// Gets the name of the configuration parameter from the specified JSON-serialized arguments.
      /// </summary>
      /// <remarks>Currently, the paremter name can be specified in two forms:
      /// <list type="bullet">
      ///   <item>
      ///     <description>Just a parameter name;</description>
      ///   </item>
      ///   <item>
      ///     <description>JSON-serialized arguments list of <see cref="ConfigObjectJsonParamsBase"/> type.</description>
      ///   </item>
      /// </list></remarks>
      private static string GetParameterFromJsonParams(string paramsJson) {
         // An exact, case-sensitive match with a supported parameter name is used as is; anything
         // else is parsed as serialized arguments.
         if (Array.Exists(ConfigurationParameterProvider.GetSupportedParameters(),
               parameter => paramsJson == parameter)) {
            return paramsJson;
         }

         return ConfigObjectJsonParamsBase.FromJson<string>(paramsJson);
      }


      #endregion JSON


      #region Migration

      /// <summary>
      /// Migrates a spell out dictionary from the SpellOutDictionary.xml file to the XML structure adopted in Adaxes 2022.0.
      /// </summary>
      /// <remarks>The old file is only deleted during the first start in lack of parameters
      ///   in the configuration set settings - to prevent its deleting if it has been restored from backup.</remarks>
      /// <param name="context">The Adaxes initialization context.</param>
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
          Justification = "Any error on migration should be intercepted and logged.")]
      public static void MigrateSpellOutDictionaryFromFile(InitializationContext context) {
         // A null context does nothing.
         if (context == null) {
            return;
         }

         try {
            // The presence of restore information marks a start from a restored backup.
            bool isRestoreFromBackup = context.RestoreConfigurationInfo != null;

            // Migrate.

            if ((context.IsFirstStart && context.ConfigurationSetMaxVersion < AdaxesVersions.Adaxes2022) || isRestoreFromBackup) {
               string xmlPath = FileFinder.FindFile("SpellOutDictionary.xml");
               if (!string.IsNullOrEmpty(xmlPath)) {
                  // The file is read leniently: no validation or character checking, and comments,
                  // whitespace and processing instructions are skipped.
                  XmlReaderSettings readerSettings = new XmlReaderSettings {
                     ValidationType = ValidationType.None,
                     ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None,
                     IgnoreComments = true,
                     IgnoreWhitespace = true,
                     CheckCharacters = false,
                     IgnoreProcessingInstructions = true,
                  };

                  using (XmlReader reader = XmlReader.Create(xmlPath, readerSettings)) {
                     System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SpellOutMap));
                     SpellOutMap spellOutFromFile = (SpellOutMap)serializer.Deserialize(reader);

                     // The default map is cloned before words are added, so the shared default
                     // value is not changed.
                     SpellOutMap defaultSpellOut = (SpellOutMap)ConfigurationParameterProvider.GetDefaultValue("Adsi.PasswordSpellOut");
                     // Copy the default SpellOut map to not update the original object.
                     defaultSpellOut = (SpellOutMap)defaultSpellOut.Clone();
                     // Update the default dictionary with the mappings the old file was compared against.
                     defaultSpellOut.AddWords(new CultureInfo("en"), new Dictionary<char, string>() {
                        { 'G', "Gulf" },
                        { '9', "Niner" },
                        { '`', "Acute accent" },
                     });

                     // Nothing is written when the file matches the extended default map, because
                     // the file then holds no custom mappings.
                     if (!spellOutFromFile.Equals(defaultSpellOut)) {
                        IAdmObject rwConfig = AdmObjectBinder.BindToObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, null, false);

                        // On a normal first start, a parameter that has already been modified is
                        // left alone; on a restore, the file's map overwrites it.
                        if (isRestoreFromBackup || !ConfigurationParameterProvider.GetModifiedParameters(rwConfig).ContainsKey("Adsi.PasswordSpellOut")) {
                           ConfigurationParameterProvider.SetValue(rwConfig, "Adsi.PasswordSpellOut", spellOutFromFile);
                        }
                     }
                  }
               }
            }

            // Remove files.

            if (context.IsFirstStart || isRestoreFromBackup) {
               string[] files = new[] { "SpellOutDictionary.xml", "SpellOutDictionary.xsd" };
               foreach (string fileName in files) {
                  try {
                     string filePath = FileFinder.FindFile(fileName);
                     if (!string.IsNullOrEmpty(filePath)) {
                        File.Delete(filePath);
                     }
                  }
                  catch (Exception) {
                  }
               }
            }
         }
         catch (Exception ex) {
            new InitializationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToMigrateFromTemplate, "SpellOutDictionary.xml"), ex);
            Logger.Log(Utils.SystemLog.LogMessagesService.ErrorFailedToMigrateFromTemplate, "SpellOutDictionary.xml", new Utils.SystemLog.LogMessageOptions { Exception = ex });
         }
      }

      #endregion Migration
   }
}
