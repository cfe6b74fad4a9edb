using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Ldap
{
    /// <summary>
    /// Well-known objects.
    /// </summary>
    public static class WellKnownObjects
    {
        /// <summary>
        /// These are 32-digit hex strings in the format new Guid(string) accepts; Initialize parses
        /// them into the dictionary keys.
        /// </summary>
        public const string Users = "a9d1ca15768811d1aded00c04fd8d5cd";
        public const string Computers = "aa312825768811d1aded00c04fd8d5cd";
        public const string Systems = "ab1d30f3768811d1aded00c04fd8d5cd";
        public const string DomainControllers = "a361b2ffffd211d1aa4b00c04fd7d83a";
        public const string Infrastructure = "2fbac1870ade11d297c400c04fd8d5cd";
        public const string DeletedObjects = "18e2ea80684f11d2b9aa00c04f79f805";
        public const string LostAndFound = "ab8153b7768811d1aded00c04fd8d5cd";
        public const string ForeignSecurityPrincipals = "22b70c67d56e4efb91e9300fca3dc1aa";
        public const string ProgramData = "09460c08ae1e4a4ea0f64aee7daa1e5a";
        public const string MicrosoftProgramData = "f4be92a4c777485e878e9421d53087db";
        public const string NtdsQuotas = "6227f0af1fc2410d8e3bb10615bb5b0f";

        #region FriendlyNames
        private const string UsersFriendlyName = "Users";
        private const string ComputersFriendlyName = "Computers";
        private const string SystemsFriendlyName = "Systems";
        private const string DomainControllersFriendlyName = "DomainControllers";
        private const string InfrastructureFriendlyName = "Infrastructure";
        private const string DeletedObjectsFriendlyName = "DeletedObjects";
        private const string LostAndFoundFriendlyName = "LostAndFound";
        private const string ForeignSecurityPrincipalsFriendlyName = "ForeignSecurityPrincipals";
        private const string ProgramDataFriendlyName = "ProgramData";
        private const string MicrosoftProgramDataFriendlyName = "MicrosoftProgramData";
        private const string NtdsQuotasFriendlyName = "NtdsQuotas";
        #endregion

        /// <summary>
        /// Dictionary for matching well-known object IDs and known names
        /// (Users, Computers, DomainControllers ...)
        /// </summary>
        private static readonly Dictionary<Guid, string> wellKnownObjects = new Dictionary<Guid, string>(11);

        #region IsWellKnown
        /// <summary>
        /// Checks whether a given object is a well-known object.
        /// </summary>
        /// <param name="wkObject">An object identifier that needs to be checked.</param>
        /// <returns><c>True</c> if object is a well-known object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="wkObject"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="wkObject"/> length is not 32 characters.</exception>
        public static bool IsWellKnown(string wkObject)
        {
            // new Guid throws ArgumentNullException or FormatException on bad input, instead of
            // returning false.
            return IsWellKnown(new Guid(wkObject));
        }

        /// <summary>
        /// Checks whether a given object is a well-known object.
        /// </summary>
        /// <param name="wkObject">An object identifier that needs to be checked.</param>
        /// <returns><c>True</c> if object is a well-known object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="wkObject"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="wkObject"/> length is not 16 bytes.</exception>
        public static bool IsWellKnown(byte[] wkObject)
        {
            return IsWellKnown(new Guid(wkObject));
        }

        /// <summary>
        /// Checks whether a given object is a well-known object.
        /// </summary>
        /// <param name="wkObject">An object identifier that needs to be checked.</param>
        /// <returns><c>True</c> if object is a well-known object.</returns>
        public static bool IsWellKnown(Guid wkObject)
        {
            // The table is filled lazily on first use by any lookup.
            Initialize();
            return wellKnownObjects.ContainsKey(wkObject);
        }

        #endregion

        #region GetFriendlyName
        /// <summary>
        /// Retrieves a well-known object friendly name by its identifier.
        /// </summary>
        /// <exception cref="ArgumentException">A given object id is not well-known.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="wkObject"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="wkObject"/> length is not 32 characters.</exception>
        public static string GetFriendlyName(string wkObject)
        {
            return GetFriendlyName(new Guid(wkObject));
        }

        /// <summary>
        /// Retrieves a well-known object friendly name by its identifier.
        /// </summary>
        /// <exception cref="ArgumentException">A given object id is not well-known.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="wkObject"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="wkObject"/> length is not 16 bytes.</exception>
        public static string GetFriendlyName(byte[] wkObject)
        {
            return GetFriendlyName(new Guid(wkObject));
        }

        /// <summary>
        /// Retrieves a well-known object friendly name by its identifier.
        /// </summary>
        public static string GetFriendlyName(Guid wkObject)
        {
            Initialize();
            if (wellKnownObjects.ContainsKey(wkObject))
            {
                return wellKnownObjects[wkObject];
            }
            // An unknown id is an error rather than a null result, so callers check IsWellKnown
            // first.
            throw new ArgumentException(Strings.ErrorGuidIsNotWellKnown, "wkObject");
        }
        #endregion

        #region GetWellKnownObjectDn
        /// <summary>
        /// Retrieves the DN of the well-known object by its identifier.
        /// </summary>
        /// <param name="wkObjectId">Well-known object identifier.</param>
        /// <exception cref="ArgumentException">A given object id is not well-known.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="connection"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="wkObjectId"/> is not valid.</exception>
        public static string GetWellKnownObjectDN(LdapConnection connection, string wkObjectId)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // First, we have to make sure wkObjectId is valid an GUID string
            try
            {
                // IsWellKnown both validates the format, by throwing while parsing the Guid, and
                // checks membership. The not-well-known case is also thrown as ArgumentException
                // so that all failures below are wrapped the same way.
                if (!IsWellKnown(wkObjectId))
                {
                    throw new ArgumentException(Strings.ErrorGuidIsNotWellKnown);
                }
            }
            catch (ArgumentException exc)
            {
                // This also catches the ArgumentException thrown just above, so an unknown id is
                // reported with the invalid-id message, with the specific reason kept as the inner
                // exception.
                throw new ArgumentException(Strings.ErrorWellKnownIdIsInvalid, "wkObjectId", exc);
            }
            catch (FormatException exc)
            {
                throw new ArgumentException(Strings.ErrorWellKnownIdIsInvalid, "wkObjectId", exc);
            }
            catch (OverflowException exc)
            {
                throw new ArgumentException(Strings.ErrorWellKnownIdIsInvalid, "wkObjectId", exc);
            }

            LdapSearchHelper helper = new LdapSearchHelper(connection);
            // The rootDSE, read with an empty base, supplies the domain's default naming context.
            // The well-known objects of that context are searched, not those of the configuration
            // or schema partitions.
            string defaultNamingContext = helper.GetTextValue("", "defaultNamingContext", true);

            string[] wkObjects = helper.GetTextValues(defaultNamingContext, "wellKnownObjects", true);
            // Each wellKnownObjects value is DN-with-binary text. The id's hex digits are compared
            // byte for byte with the binary part, which is why the raw hex string is converted
            // here instead of a Guid.
            byte[] wkObject = Transform.FromHexString(wkObjectId);

            foreach (string item in wkObjects)
            {
                DNWithBinary dnb = new DNWithBinary(item);
                if (ByteArrayComparer.Default.Equals(dnb.Data, wkObject))
                {
                    return dnb.DN;
                }
            }

            // errorcode 32 - no such object
            string message = ExceptionHelper.FormatMessage(Strings.ErrorWellKnownObjectWasNotFoundTemplate, GetFriendlyName(wkObjectId));
            // Reports "no such object" (result code 32) so that callers can handle a missing
            // container like any other failed LDAP lookup.
            throw new LdapException(32, message);
        }
        #endregion

        /// <summary>
        /// Initializes the static wellKnownObjects dictionary with all known
        /// objects.
        /// </summary>
        private static void Initialize()
        {
            // The first check avoids taking the lock once the table is filled. Because Count
            // becomes non-zero after the first Add, another thread can see a partly filled table
            // without waiting.
            if (wellKnownObjects.Count == 0)
            {
                lock (wellKnownObjects)
                {
                    // The check is repeated under the lock so that two threads that both saw an
                    // empty table do not add the same keys twice, which would throw on the
                    // duplicate key.
                    if (wellKnownObjects.Count == 0)
                    {
                        wellKnownObjects.Add(new Guid(Users), UsersFriendlyName);
                        wellKnownObjects.Add(new Guid(Computers), ComputersFriendlyName);
                        wellKnownObjects.Add(new Guid(Systems), SystemsFriendlyName);
                        wellKnownObjects.Add(new Guid(DomainControllers), DomainControllersFriendlyName);
                        wellKnownObjects.Add(new Guid(Infrastructure), InfrastructureFriendlyName);
                        wellKnownObjects.Add(new Guid(DeletedObjects), DeletedObjectsFriendlyName);
                        wellKnownObjects.Add(new Guid(LostAndFound), LostAndFoundFriendlyName);
                        wellKnownObjects.Add(new Guid(ForeignSecurityPrincipals), ForeignSecurityPrincipalsFriendlyName);
                        wellKnownObjects.Add(new Guid(ProgramData), ProgramDataFriendlyName);
                        wellKnownObjects.Add(new Guid(MicrosoftProgramData), MicrosoftProgramDataFriendlyName);
                        wellKnownObjects.Add(new Guid(NtdsQuotas), NtdsQuotasFriendlyName);
                    }
                }
            }
        }
    }
}
