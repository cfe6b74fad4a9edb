/*
 * Interprets a directory's dSHeuristics string, in which each position holds one character that
 * switches a behavior. CreateInstance reads the string from the directory service object in the
 * configuration partition and wraps it. Each property reads its fixed position through
 * GetHeuristics, which treats any position past the end of the string as '0'. As a result, a null
 * or empty value behaves like a string of zeros.
 */
using System;
using System.DirectoryServices.Protocols;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
    internal class NtdsHeuristics
    {
        /// <summary>
        /// Never null, because the constructor replaces null with an empty string; GetHeuristics
        /// can therefore read Length without a check.
        /// </summary>
        private readonly string heuristics;

        private const int AnrGivenNameSurnameExpansionIndex = 0;
        private const int AnrSurnameGivenNameExpansionIndex = 1;
        private const int ListObjectRightsIndex = 2;
        private const int AnrPreEmptiveNicknameResolutionIndex = 3;
        /// <summary>
        /// Positions are zero-based indexes into heuristics. No property reads positions 4, 5, 7,
        /// 9, 10 or 11.
        /// </summary>
        private const int AnonymousAccessIndex = 6;
        private const int UserPasswordAttributeBehaviorIndex = 8;
        private const int NonSecurePasswordOperationsIndex = 12;


        /// <summary>
        /// Ends with a comma so that appending the configuration naming context yields a complete
        /// distinguished name.
        /// </summary>
        internal const string NtdsServicePrefix = "CN=Directory Service,CN=Windows NT,CN=Services,";


        public NtdsHeuristics(string heuristics)
        {
            this.heuristics = (!String.IsNullOrEmpty(heuristics)) ? heuristics : String.Empty;
        }
        
        public bool IsAnrGivenNameSurnameExpansionDisabled
        {
            get
            {
                return GetHeuristics(AnrGivenNameSurnameExpansionIndex) == '1';
            }
        }

        public bool IsAnrSurnameGivenNameExpansionDisabled
        {
            get
            {
                return GetHeuristics(AnrSurnameGivenNameExpansionIndex) == '1';
            }
        }

        public bool IsPainstakingListObjectRightsCheck
        {
            get
            {
                return GetHeuristics(ListObjectRightsIndex) == '1';
            }
        }

        public bool IsAnrPreEmptiveNicknameResolution
        {
            get
            {
                return GetHeuristics(AnrPreEmptiveNicknameResolutionIndex) == '1';
            }
        }

        public bool IsAnonymousAccessEnabled
        {
            get
            {
                // Unlike the switches above, which are on for '1', this one is on only for '2'.
                // For example, "0000002" has '2' at index 6 and enables it.
                return GetHeuristics(AnonymousAccessIndex) == '2';
            }
        }

        public UserPasswordAttributeBehavior UserPasswordAttributeBehavior
        {
            get
            {
                // Subtracting '0' turns the digit character into its number; for example, '1'
                // becomes 1. Any result outside the enum's Read to Prohibited range makes the
                // getter throw InvalidOperationException.
                UserPasswordAttributeBehavior behavior = 
                    (UserPasswordAttributeBehavior)(GetHeuristics(UserPasswordAttributeBehaviorIndex) - '0');
                if (behavior < UserPasswordAttributeBehavior.Read || behavior > UserPasswordAttributeBehavior.Prohibited)
                {
                    throw new InvalidOperationException();
                }
                return behavior;
            }
        }

        public bool IsNonSecurePasswordOperationsEnabled
        {
            get
            {
                // Any character other than '0' counts as enabled. A string shorter than 13
                // characters yields '0' here, and therefore false.
                return (GetHeuristics(NonSecurePasswordOperationsIndex) != '0');
            }
        }

        internal static NtdsHeuristics CreateInstance(NtdsServerInfo serverInfo)
        {
            // dSHeuristics is situated in the ntds service object
            using (LdapConnection connection = new LdapConnectionBuilder(
                serverInfo.DirectoryIdentifier,
                serverInfo.Credential
                ).Build())
            {
                try
                {
                    LdapSearchHelper searcher = new LdapSearchHelper(connection);

                    // The distinguished name is the service prefix followed by the configuration
                    // naming context taken from the server's root DSE.
                    string ntdsServiceDn = NtdsServicePrefix + serverInfo.RootDse.ConfigurationNamingContext;
                    string heuristics = searcher.GetTextValue(ntdsServiceDn, "dSHeuristics", false);

                    return new NtdsHeuristics(heuristics);
                }
                catch (DirectoryException exception)
                {
                    throw new DirectoryErrorExceptionBuilder(exception, serverInfo.DirectoryIdentifier.Server).CreateException();
                }
            }
        }

        
        // from Microsoft documentation: http://msdn2.microsoft.com/en-us/library/ms675928(VS.85).aspx
        private char GetHeuristics(int index)
        {
            // A position past the end reads as '0', so a short or missing dSHeuristics value
            // leaves each switch at its default. For example, with "001", index 2 gives '1' and
            // index 8 gives '0'.
            if (index >= heuristics.Length)
            {
                return '0';
            }
            else
            {
                return heuristics[index];
            }
        }
    }
}
