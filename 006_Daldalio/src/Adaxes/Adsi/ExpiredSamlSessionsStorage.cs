/*
 * Keeps a per-user list of expired SAML session keys in a multi-valued property on the user's
 * extending directory object. The user is either given directly as a bound object or looked up
 * from a principal name on first use. The extending object is fetched once and cached for the
 * instance. MarkAsExpired appends a key and RemoveMark deletes one, each committing at once, while
 * IsMarkedAsExpired re-reads the property on every call.
 */
using System;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal class ExpiredSamlSessionsStorage
    {
        public ExpiredSamlSessionsStorage(AdmObject admObject)
        {
            user = admObject;
        }

        public ExpiredSamlSessionsStorage(String userPrincipalName)
        {
            this.userPrincipalName = userPrincipalName;
        }


        /// <summary>
        /// Reads without creating the extending object, so a user that never had a mark gets false
        /// instead of a new object. Keys match ordinally, ignoring case.
        /// </summary>
        public Boolean IsMarkedAsExpired(String sessionKey)
        {
            var expiredSessionKeysExtendingObject = FetchExtendingObject(false);
            if (expiredSessionKeysExtendingObject == null)
            {
                return false;
            }

            var expiredSessionKeys = GetExpiredSessionKeys(expiredSessionKeysExtendingObject);
            if (expiredSessionKeys.IsNullOrEmpty())
            {
                return false;
            }

            for (var i = 0; i < expiredSessionKeys.Length; i++)
            {
                var expiredSessionKey = expiredSessionKeys[i];

                if (StringComparer.OrdinalIgnoreCase.Equals(sessionKey, expiredSessionKey))
                {
                    // subject is found
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates the extending object if it does not exist. The append and the SetInfo commit go
        /// straight to the directory, so no separate save step follows.
        /// </summary>
        public void MarkAsExpired(String sessionKey)
        {
            var expiredSessionKeysExtendingObject = FetchExtendingObject(true);

            expiredSessionKeysExtendingObject.PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                ExpiredSessionKeysPropertyName,
                new Object[] { sessionKey });

            expiredSessionKeysExtendingObject.SetInfo();
        }

        /// <summary>
        /// Also creates the extending object when it is absent, so this writes to the directory
        /// even for a user with no marks, as the session constructor does on every login.
        /// </summary>
        public void RemoveMark(String sessionKey)
        {
            var expiredSessionKeysExtendingObject = FetchExtendingObject(true);

            expiredSessionKeysExtendingObject.PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                ExpiredSessionKeysPropertyName,
                new Object[] { sessionKey });

            expiredSessionKeysExtendingObject.SetInfo();
        }


        /// <summary>
        /// GetInfo reloads the property cache, so marks written since the object was cached are
        /// seen. A missing property yields null, which the caller treats as no marks.
        /// </summary>
        private static String[] GetExpiredSessionKeys(AdmObject extendingObject)
        {
            extendingObject.GetInfo();
            var propertyCache = extendingObject.PropertyList;

            if (!propertyCache.ContainsEntry(ExpiredSessionKeysPropertyName))
            {
                return null;
            }

            var entry = propertyCache.Item(ExpiredSessionKeysPropertyName);
            return AdsPropertyEntry.ExtractRawValues<String>((IADsPropertyEntry)entry);
        }


        /// <summary>
        /// Caches only a non-null result: if a read-only fetch found nothing, a later call tries
        /// again and may create the object. The principal-name lookup runs only when no user object
        /// was given.
        /// </summary>
        private AdmObject FetchExtendingObject(Boolean createIfNotExist)
        {
            if (extendingObject != null)
            {
                return extendingObject;
            }

            if (user == null &&
                !String.IsNullOrEmpty(userPrincipalName))
            {
                user = FindUser(userPrincipalName);
            }

            extendingObject = (AdmObject)user.FetchExtendingObject(
                new[] { ExpiredSessionKeysPropertyName },
                createIfNotExist);

            return extendingObject;
        }

        /// <summary>
        /// Resolves the name and binds to the account it finds. When no account matches, this
        /// throws DirectoryComException carrying ErrorDsNoSuchObject converted to an HRESULT, with
        /// the normalized name in the message.
        /// </summary>
        private static AdmObject FindUser(String userPrincipalName)
        {
            var resolvedUsername = Daldalio.Adaxes.AccessControl.Auth.ResolvedUsername.Resolve(userPrincipalName);
            var normalizedUsername = resolvedUsername.NormalizedName;
            var admSearchResult = resolvedUsername.GetProperties(null);

            if (admSearchResult == null)
            {
                String errorText = ExceptionHelper.FormatMessage(AccessControlStrings.ErrorAccountNotFoundTemplate,
                    normalizedUsername);

                throw new DirectoryComException(
                    errorText,
                    ComHresult.FromWin32(ErrorDsNoSuchObject));
            }

            return (AdmObject)AdmObjectBinder.BindToObject(admSearchResult);
        }


        private AdmObject user;
        private readonly String userPrincipalName;

        private AdmObject extendingObject;

        private const String ExpiredSessionKeysPropertyName = "adm-ExpiredSamlSessionKeys";
        private const Int32 ErrorDsNoSuchObject = 8240;
    }
}
