/*
 * Manages per-user account tokens kept as directory objects in a cn=AccountTokens container under
 * the user's extending object. CreateToken generates 128 random bytes and stores only their
 * SHA-256 hash, with the owner's SID and dates. It hands the raw value back once, as a prefixed
 * Base64 string. Later, TryGetTokenValueHash turns a presented string back into that hash, and
 * TryGetToken or UpdateLastActivity find the token by searching the whole extending-objects
 * container for it. Per-user reads and deletes never create the container, so a user without
 * tokens gets null, an empty array or a no-op. DeleteToken and DeleteAllTokens raise TokenDeleted
 * before each deletion, and a nested task removes expired tokens in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = Daldalio.Adaxes.Utils.Task;
using SystemLog = Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Static class whose only state is the TokenDeleted event; every call works directly against
    /// the directory.
    /// </summary>
    internal static class AccountTokenManager
    {
        #region Constants and Fields


        /// <summary>
        /// Number of random bytes in a token value. Base64 of 128 bytes is 172 characters, so with
        /// the prefix a token string is 175 characters long.
        /// </summary>
        public const int TokenLength = 128;

        /// <summary>
        /// RDN of the child container, under the user's extending object, that holds that user's
        /// token objects.
        /// </summary>
        private const string containerName = "cn=AccountTokens";
        /// <summary>
        /// Marks a token string. It is checked by ordinal comparison, so "at." with lowercase
        /// letters is rejected.
        /// </summary>
        private const string tokenPrefix = "AT.";

        /// <summary>
        /// Win32 code compared with COM HRESULTs to detect that an object being created already
        /// exists.
        /// </summary>
        private const int errorObjectExists = 5010;
        /// <summary>
        /// Win32 code compared with COM HRESULTs to detect that an object being bound does not
        /// exist.
        /// </summary>
        private const int errorNoSuchObject = 8240;

        /// <summary>
        /// Attributes loaded for each token before an AccountToken is built, both by the hash
        /// search and by GetInfoEx in CreateTokenFromObject.
        /// </summary>
        private static readonly string[] requiredProps =
        { 
            "adm-AccountSid",
            "description",
            "adm-CreationDateTime",
            "adm-ExpirationDateTime",
            "adm-LastActivityDateTime",
        };

        #endregion


        #region Events


        /// <summary>
        /// Raised with the token's hash just before DeleteToken or DeleteAllTokens removes a token
        /// object. The sender is the AccountTokenManager type because the class is static.
        /// </summary>
        public static event EventHandler<AccountTokenDeletedArgs> TokenDeleted;


        #endregion


        #region Functions

        /// <summary>
        /// Returns the plain token string, which is the only place the raw value exists, because
        /// the directory keeps just its hash. The name becomes the cn of the token object, so a
        /// second token with the same name for the same user fails with ErrorAccountTokenExists.
        /// The description and expiration are stored only when they are given.
        /// </summary>
        public static string CreateToken(AdmUser user, string name, string description, DateTime? expiresAt)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");


            // The owner's SID is stored on the token so that a lookup by hash can tell which
            // account the token belongs to.
            byte[] userSid = (byte[])user.Get("objectSid");
            IADsContainer tokenContainer = BindToTokenContainer(user, true);

            byte[] tokenValue = GenerateTokenValue();
            byte[] tokenValueHash = GetTokenValueHash(tokenValue);

            string rdn = CreateRdn(name);

            IAdmObject tokenObj = (IAdmObject)tokenContainer.Create("adm-AccountToken", rdn);

            tokenObj.Put("adm-CreationDateTime", DateTime.UtcNow);
            tokenObj.Put("adm-TokenHash", tokenValueHash);
            tokenObj.Put("adm-AccountSid", userSid);

            if (!string.IsNullOrEmpty(description))
                tokenObj.Put("description", description);

            if (expiresAt.HasValue)
                tokenObj.Put("adm-ExpirationDateTime", expiresAt.Value);

            try
            {
                // Nothing is written until SetInfo. A duplicate name shows up here as the
                // object-exists HRESULT and is rethrown with a token-specific message but the same
                // HRESULT.
                tokenObj.SetInfo();
            }
            catch (System.Runtime.InteropServices.COMException ex) 
                when (ex.HResult == ComHresult.FromWin32(errorObjectExists))
            {
                throw new DirectoryComException(AccessControlStrings.ErrorAccountTokenExists, ComHresult.FromWin32(errorObjectExists));
            }

            return ConvertTokenValueToString(tokenValue);
        }

        /// <summary>
        /// Returns null when the user has no token container yet. When the container exists but
        /// holds no token of that name, it throws DirectoryComException with AccountTokenNotExist.
        /// </summary>
        public static AccountToken GetToken(AdmUser user, string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");


            IADsContainer tokenContainer = BindToTokenContainer(user, false);

            if (tokenContainer == null)
                return null;

            IAdmObject tokenObj = BindToTokenObject(name, tokenContainer);

            return CreateTokenFromObject(tokenObj);
        }

        /// <summary>
        /// The list is created on the first child, so a missing container and an empty one both
        /// give an empty array.
        /// </summary>
        public static AccountToken[] GetAllTokens(AdmUser user)
        {
            IADsContainer tokenContainer = BindToTokenContainer(user, false);

            if (tokenContainer == null)
                return Array.Empty<AccountToken>();


            List<AccountToken> result = null;

            foreach (IAdmObject tokenObj in tokenContainer)
            {
                if (result == null)
                    result = new List<AccountToken>();

                result.Add(CreateTokenFromObject(tokenObj));
            }

            return result?.ToArray() ?? Array.Empty<AccountToken>();
        }

        /// <summary>
        /// A missing container means there is nothing to delete, so it returns quietly. A missing
        /// token inside an existing container throws, as in GetToken.
        /// </summary>
        public static void DeleteToken(AdmUser user, string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");


            IADsContainer tokenContainer = BindToTokenContainer(user, false);

            if (tokenContainer == null)
                return;

            IAdmObject token = BindToTokenObject(name, tokenContainer);

            DeleteTokenObject(token);
        }

        /// <summary>
        /// Collects all children first and deletes them afterwards, so the enumeration of the
        /// container has finished before any child is removed.
        /// </summary>
        public static void DeleteAllTokens(AdmUser user)
        {
            IADsContainer tokenContainer = BindToTokenContainer(user, false);

            if (tokenContainer == null)
                return;

            List<IAdmObject> items = null;

            foreach (IAdmObject tokenObj in tokenContainer)
            {
                if (items == null)
                    items = new List<IAdmObject>();

                items.Add(tokenObj);
            }

            if (items == null)
                return;

            foreach (IAdmObject tokenObj in items)
            {
                DeleteTokenObject(tokenObj);
            }
        }

        /// <summary>
        /// Repeats what CreateToken stored: strip the prefix, decode the Base64, then take the
        /// SHA-256 hash. It returns false when the prefix is missing or the Base64 is invalid. Any
        /// well-formed string, whatever its length, yields a 32-byte hash.
        /// </summary>
        public static bool TryGetTokenValueHash(string token, out byte[] result)
        {
            byte[] tokenValue;

            if (!TryConvertTokenValueFromString(token, out tokenValue))
            {
                result = null;
                return false;
            }

            result = GetTokenValueHash(tokenValue);
            return true;
        }

        /// <summary>
        /// Finds a token anywhere in the extending-objects container by its hash. It returns false
        /// when no token, or more than one token, has that hash.
        /// </summary>
        public static bool TryGetToken(byte[] tokenValueHash, out AccountToken result)
        {
            result = null;

            IAdmObject tokenObj = FindTokenObject(tokenValueHash);

            if (tokenObj == null)
                return false;


            result = CreateTokenFromObject(tokenObj);
            return true;
        }

        /// <summary>
        /// Stamps the current UTC time as the last activity of the token with this hash. An unknown
        /// or ambiguous hash is ignored.
        /// </summary>
        public static void UpdateLastActivity(byte[] tokenValueHash)
        {
            IAdmObject token = FindTokenObject(tokenValueHash);

            if (token == null)
                return;

            token.Put("adm-LastActivityDateTime", DateTime.UtcNow);
            token.SetInfo();
        }

        /// <summary>
        /// Each call returns a new task instance.
        /// </summary>
        public static ITask GetCleanupExpiredAccountTokensTask()
        {
            return new CleanupExpiredAccountTokensTask();
        }

        /// <summary>
        /// Uses cryptographic random bytes; GetNonZeroBytes gives every byte a value from 1 to 255.
        /// </summary>
        private static byte[] GenerateTokenValue()
        {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] randomNumber = new byte[TokenLength];
                rng.GetNonZeroBytes(randomNumber);
                return randomNumber;
            }
        }

        /// <summary>
        /// SHA-256 always yields 32 bytes; this is the value stored in adm-TokenHash and searched
        /// for.
        /// </summary>
        private static byte[] GetTokenValueHash(byte[] tokenValue)
        {
            using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return sha256.ComputeHash(tokenValue);
            }
        }

        private static string ConvertTokenValueToString(byte[] tokenValue)
        {
            return tokenPrefix + Convert.ToBase64String(tokenValue);
        }

        /// <summary>
        /// Reverses ConvertTokenValueToString. For example, "AT.QUJD" yields the bytes 0x41 0x42
        /// 0x43, while "QUJD" (no prefix) or "AT.%%" (invalid Base64) return false.
        /// </summary>
        private static bool TryConvertTokenValueFromString(string str, out byte[] result)
        {
            result = null;
            
            if (!str.StartsWith(tokenPrefix, StringComparison.Ordinal))
                return false;

            string tmp = str.Substring(tokenPrefix.Length);

            try
            {
                result = Convert.FromBase64String(tmp);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// CreateToken and BindToTokenObject both build the name through this method, so the two
        /// always agree on the object's RDN.
        /// </summary>
        private static string CreateRdn(string name)
        {
            return new Rdn("cn", name).ToString();
        }

        /// <summary>
        /// Only the no-such-object HRESULT is turned into AccountTokenNotExist; any other COM error
        /// passes through unchanged.
        /// </summary>
        private static IAdmObject BindToTokenObject(string name, IADsContainer container)
        {
            string rdn = CreateRdn(name);

            try
            {
                return (IAdmObject)container.GetObject(null, rdn);
            }
            catch (System.Runtime.InteropServices.COMException ex)
                when (ex.HResult == ComHresult.FromWin32(errorNoSuchObject))
            {
                throw new DirectoryComException(AccessControlStrings.AccountTokenNotExist,
                    ComHresult.FromWin32(errorNoSuchObject));
            }
        }

        /// <summary>
        /// Searches for adm-AccountToken objects whose adm-TokenHash equals the given hash, loading
        /// the identity attributes and requiredProps, then binds the single match. No match and
        /// more than one match both return null, so an ambiguous hash counts as no token.
        /// </summary>
        private static IAdmObject FindTokenObject(byte[] tokenValueHash)
        {
            Criteria criteria = Criteria.Create("adm-TokenHash", new []{tokenValueHash}, "adm-AccountToken");

            AdmSearchResult[] results = DirectorySearcherBuilder
                .Default(BackendInfo.Instance.ExtendingObjectsContainerPath)
                .AddPropertiesToLoad(new [] {"objectGuid", "objectClass"})
                .AddPropertiesToLoad(requiredProps)
                .Criteria(criteria)
                .Build()
                .ToArray();

            if (results.Length == 0)
                return null;

            if (results.Length > 1)
            {
                // multiple tokens with the same hash
                return null; 
            }

            return AdmObjectBinder.BindToObject(results[0], null, false);
        }

        /// <summary>
        /// Reloads requiredProps, then builds the token. The name is the leaf value of the DN,
        /// which is the cn given at creation. A missing creation time becomes DateTime.MinValue,
        /// and a missing expiration or last activity stays null.
        /// </summary>
        private static AccountToken CreateTokenFromObject(IAdmObject tokenObj)
        {
            tokenObj.GetInfoEx(requiredProps, 0);

            return new AccountToken(
                new Sid(tokenObj.GetAttributeValue<byte[]>("adm-AccountSid", null), 0), 
                tokenObj.ObjectInfo.DN.Leaf.Value,
                tokenObj.GetAttributeValue<string>("description", null),
                tokenObj.GetAttributeValue<DateTime>("adm-CreationDateTime", DateTime.MinValue),
                tokenObj.GetAttributeValue<DateTime?>("adm-ExpirationDateTime", null),
                tokenObj.GetAttributeValue<DateTime?>("adm-LastActivityDateTime", null)
            );
        }

        /// <summary>
        /// Fetches the user's extending object, passing createIfNotExist through, then binds its
        /// cn=AccountTokens child. A missing container gives null unless creation is requested, in
        /// which case the container is created.
        /// </summary>
        private static IADsContainer BindToTokenContainer(AdmUser user, bool createIfNotExist)
        {
            IADsContainer result = (IADsContainer)user.FetchExtendingObject(null, createIfNotExist);

            if (result == null)
                return null;

            IAdmObject tokenContainer;
            
            try
            {
                tokenContainer = (IAdmObject)result.GetObject(null, containerName);
            }
            catch (System.Runtime.InteropServices.COMException ex) 
                when (ex.HResult == ComHresult.FromWin32(errorNoSuchObject))
            {
                tokenContainer = null;
            }

            // The container was found, or it is absent and creation was not requested, in which
            // case the result is null.
            if (tokenContainer != null || !createIfNotExist)
                return (IADsContainer)tokenContainer;

            
            try
            {
                tokenContainer = (IAdmObject)result.Create("adm-AccountTokenContainer", containerName);
                tokenContainer.SetInfo();

                return (IADsContainer)tokenContainer;
            }
            catch (System.Runtime.InteropServices.COMException ex) 
                when (ex.HResult == ComHresult.FromWin32(errorObjectExists))
            {
                // Another caller created the container between the lookup and SetInfo, so the
                // existing one is bound instead of failing.
                return (IADsContainer)result.GetObject(null, containerName);
            }
        }

        /// <summary>
        /// The delegate is copied first, so a handler removed on another thread between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private static void OnTokenDeleted(AccountTokenDeletedArgs args)
        {
            var handler = TokenDeleted;

            if (handler != null)
                handler(typeof(AccountTokenManager), args);
        }

        /// <summary>
        /// The hash is read before the delete so listeners still receive it. The subtree flag
        /// removes the token together with any children it has.
        /// </summary>
        private static void DeleteTokenObject(IAdmObject tokenObject)
        {
            // Listeners run before the deletion, so an exception from a handler propagates and the
            // object is not deleted.
            OnTokenDeleted(new AccountTokenDeletedArgs(
                tokenObject.GetAttributeValue<byte[]>("adm-TokenHash", null)));

            ((IADsDeleteOps)tokenObject).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
        }

        #endregion


        #region Nested Classes


        /// <summary>
        /// Background job that deletes tokens whose adm-ExpirationDateTime is earlier than the
        /// current UTC time.
        /// </summary>
        class CleanupExpiredAccountTokensTask : Task
        {
            public override TaskExecutionMode ExecutionMode
            {
                get { return TaskExecutionMode.ThreadPool; }
            }

            /// <summary>
            /// Search results are loaded into an array before any deletion, and Aborted is checked
            /// before each token so a stop request ends the loop. A failed delete is logged and the
            /// next token is tried, while a failed search is logged and ends the run.
            /// </summary>
            public override void Execute()
            {
                try
                {
                    // The comparison time is read once, when the criteria is built, and is not
                    // refreshed during the loop.
                    Criteria criteria = new Criteria();
                    SimpleCriteriaItem item = new SimpleCriteriaItem
                    {
                        Property = "adm-ExpirationDateTime",
                        Operator = "lt",
                        Values = { DateTime.UtcNow }
                    };
                    criteria.AddType("adm-AccountToken", item);

                    foreach (AdmSearchResult result in DirectorySearcherBuilder
                        .Default(BackendInfo.Instance.ExtendingObjectsContainerPath)
                        .AddPropertiesToLoad(new[] { "objectGuid", "objectClass" })
                        .Criteria(criteria)
                        .Build()
                        .ToArray())
                    {
                        if (Aborted) 
                            return;

                        IAdmObject tokenObj = AdmObjectBinder.BindToObject(result, null, false);

                        try
                        {
                            ((IADsDeleteOps)tokenObj).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(1506, new SystemLog.LogMessageOptions { Exception = ex }, (object)null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(1506, new SystemLog.LogMessageOptions { Exception = ex }, (object)null);
                }
            }
        }


        #endregion
    }
}
