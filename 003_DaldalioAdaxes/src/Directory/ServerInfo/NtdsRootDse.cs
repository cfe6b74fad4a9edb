/*
 * Reads an LDAP server's root DSE entry and exposes its attributes as typed, read-only values.
 * GetRootDse either opens a short-lived connection from a directory identifier or uses a given
 * connection. In both cases FetchRootDseEntry sends a base-scope search on the empty DN, and the
 * first entry returned goes to the constructor. The constructor pulls each attribute through
 * GetObject, which enforces required attributes and parses their text into strings, ints, longs or
 * bools. ServerKind, DomainName, ForestName and the internal context identifier are recomputed on
 * every read from the stored capabilities and naming contexts. Directory errors raised during the
 * fetch are rethrown through DirectoryErrorExceptionBuilder.
 */
using System;
using System.Collections.ObjectModel;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
   public sealed class NtdsRootDse
   {
      /// <summary>
      /// Optional attributes stay null when the server omits them. Required ones cannot be null,
      /// because GetObject throws while the object is being built.
      /// </summary>
      private readonly string[] altServers;
      private readonly string subschemaSubentry;
      private readonly string[] namingContexts;
      private readonly string[] supportedControls;
      private readonly string[] supportedExtensions;
      private readonly string[] supportedFeatures;
      private readonly string[] supportedSaslMechanisms;
      private readonly int[] supportedLdapVersions;
      private readonly string configurationNamingContext;
      private readonly string schemaNamingContext;
      private readonly string defaultNamingContext;
      private readonly string rootDomainNamingContext;
      private readonly string[] supportedCapabilities;
      private readonly string[] supportedLdapPolicies;
      private readonly string dsServiceName;
      private readonly string dnsHostname;
      private readonly string ldapServiceName;
      private readonly string serverName;
      private readonly bool isSynchronized;
      /// <summary>
      /// Nullable, so that a missing attribute can be told apart from an explicit false.
      /// </summary>
      private readonly bool? isGlobalCatalogReady;
      /// <summary>
      /// The three functionality levels hold 0 when the attribute is absent, not null.
      /// </summary>
      private readonly int domainFunctionality;
      private readonly int forestFunctionality;
      private readonly int domainControllerFunctionality;
      private readonly long highestCommittedUsn;

      /// <summary>
      /// Attributes are read one after another, and the first required attribute that is missing
      /// aborts construction with an ArgumentException naming it. Values that cannot be parsed fail
      /// with the parse method's own exception, so no partly built instance escapes.
      /// </summary>
      public NtdsRootDse(SearchResultEntry entry)
      {
         var value = this.GetObject(entry, "altServer", false, typeof(string[]));
         this.altServers = (string[])value;

         value = this.GetObject(entry, "subschemaSubentry", true, typeof(string));
         this.subschemaSubentry = (string)value;

         value = this.GetObject(entry, "namingContexts", true, typeof(string[]));
         this.namingContexts = (string[])value;

         value = this.GetObject(entry, "supportedControl", false, typeof(string[]));
         this.supportedControls = (string[])value;

         value = this.GetObject(entry, "supportedExtension", false, typeof(string[]));
         this.supportedExtensions = (string[])value;

         value = this.GetObject(entry, "supportedFeatures", false, typeof(string[]));
         this.supportedFeatures = (string[])value;

         value = this.GetObject(entry, "supportedSaslMechanisms", false, typeof(string[]));
         this.supportedSaslMechanisms = (string[])value;

         value = this.GetObject(entry, "supportedLDAPVersion", false, typeof(int[]));
         this.supportedLdapVersions = (int[])value;

         value = this.GetObject(entry, "defaultNamingContext", false, typeof(string));
         this.defaultNamingContext = (string)value;

         value = this.GetObject(entry, "schemaNamingContext", true, typeof(string));
         this.schemaNamingContext = (string)value;

         value = this.GetObject(entry, "configurationNamingContext", true, typeof(string));
         this.configurationNamingContext = (string)value;

         value = this.GetObject(entry, "rootDomainNamingContext", false, typeof(string));
         this.rootDomainNamingContext = (string)value;

         value = this.GetObject(entry, "supportedLdapPolicies", true, typeof(string[]));
         this.supportedLdapPolicies = (string[])value;

         value = this.GetObject(entry, "supportedCapabilities", true, typeof(string[]));
         this.supportedCapabilities = (string[])value;

         value = this.GetObject(entry, "dsServiceName", true, typeof(string));
         this.dsServiceName = (string)value;

         value = this.GetObject(entry, "dnsHostName", true, typeof(string));
         this.dnsHostname = (string)value;

         value = this.GetObject(entry, "ldapServiceName", false, typeof(string));
         this.ldapServiceName = (string)value;

         value = this.GetObject(entry, "serverName", true, typeof(string));
         this.serverName = (string)value;

         // The cast to a non-nullable bool is safe only because the attribute is required; a
         // missing value has already thrown inside GetObject.
         value = this.GetObject(entry, "isSynchronized", true, typeof(bool));
         this.isSynchronized = (bool)value;

         value = this.GetObject(entry, "isGlobalCatalogReady", false, typeof(bool));
         // Unboxing null to bool? yields null, so a missing attribute gives null instead of an
         // exception.
         this.isGlobalCatalogReady = (bool?)value;

         value = this.GetObject(entry, "domainFunctionality", false, typeof(int));
         // The explicit null check is needed because unboxing null straight to int throws; a
         // missing attribute becomes level 0.
         if (value == null)
         {
            this.domainFunctionality = 0;
         }
         else
         {
            this.domainFunctionality = (int)value;
         }

         value = this.GetObject(entry, "forestFunctionality", false, typeof(int));
         if (value == null)
         {
            this.forestFunctionality = 0;
         }
         else
         {
            this.forestFunctionality = (int)value;
         }

         value = this.GetObject(entry, "domainControllerFunctionality", false, typeof(int));
         if (value == null)
         {
            this.domainControllerFunctionality = 0;
         }
         else
         {
            this.domainControllerFunctionality = (int)value;
         }

         value = this.GetObject(entry, "highestCommittedUSN", true, typeof(long));
         this.highestCommittedUsn = (long)value;
      }

      /// <summary>
      /// Each read wraps the field in a new read-only view, so callers cannot change the stored
      /// array. A null field is shown as an empty collection.
      /// </summary>
      public ReadOnlyCollection<string> AlternativeServers => new ReadOnlyCollection<string>(this.altServers ?? Array.Empty<string>());

      public string SubschemaSubentry => this.subschemaSubentry;

      public ReadOnlyCollection<string> NamingContexts => new ReadOnlyCollection<string>(this.namingContexts ?? Array.Empty<string>());

      public ReadOnlyCollection<string> SupportedControls => new ReadOnlyCollection<string>(this.supportedControls ?? Array.Empty<string>());

      public ReadOnlyCollection<string> SupportedExtensions => new ReadOnlyCollection<string>(this.supportedExtensions ?? Array.Empty<string>());

      public ReadOnlyCollection<string> SupportedFeatures => new ReadOnlyCollection<string>(this.supportedFeatures ?? Array.Empty<string>());

      public ReadOnlyCollection<string> SupportedSaslMechanisms => new ReadOnlyCollection<string>(this.supportedSaslMechanisms ?? Array.Empty<string>());

      public ReadOnlyCollection<int> SupportedLdapVersions => new ReadOnlyCollection<int>(this.supportedLdapVersions ?? Array.Empty<int>());

      public string DefaultNamingContext => this.defaultNamingContext;
      public string SchemaNamingContext => this.schemaNamingContext;
      public string ConfigurationNamingContext => this.configurationNamingContext;

      public string RootDomainNamingContext => this.rootDomainNamingContext;

      /// <summary>
      /// There is no null fallback here, because this attribute and supportedCapabilities are
      /// required and always set after construction.
      /// </summary>
      public ReadOnlyCollection<string> SupportedLdapPolicies => new ReadOnlyCollection<string>(this.supportedLdapPolicies);

      public ReadOnlyCollection<string> SupportedCapabilities => new ReadOnlyCollection<string>(this.supportedCapabilities);

      public string DSServiceName => this.dsServiceName;

      public string DnsHostname => this.dnsHostname;

      public string LdapServiceName => this.ldapServiceName;

      public string ServerName => this.serverName;

      public bool IsSynchronized => this.isSynchronized;

      public bool? IsGlobalCatalogReady => this.isGlobalCatalogReady;

      public int DomainControllerFunctionality => this.domainControllerFunctionality;

      public int ForestFunctionality => this.forestFunctionality;

      public int DomainFunctionality => this.domainFunctionality;

      public long HighestCommittedUsn => this.highestCommittedUsn;

      /// <summary>
      /// The capability tied to ActiveDirectoryApplicationMode is tested first, so an entry listing
      /// both capabilities is reported as that mode. An entry with neither is Unknown. The
      /// capability list is scanned again on every read.
      /// </summary>
      public NtdsServerKind ServerKind
      {
         get
         {
            NtdsServerKind serverKind;
            if (this.SupportedCapabilities.Contains("1.2.840.113556.1.4.1851"))
            {
               serverKind = NtdsServerKind.ActiveDirectoryApplicationMode;
            }
            else if (this.SupportedCapabilities.Contains("1.2.840.113556.1.4.800"))
            {
               serverKind = NtdsServerKind.ActiveDirectory;
            }
            else
            {
               serverKind = NtdsServerKind.Unknown;
            }
            return serverKind;
         }
      }

      /// <summary>
      /// Only ActiveDirectory servers qualify; any other kind throws InvalidOperationException. The
      /// name is built by joining with dots the strings that DN.Explode returns for
      /// defaultNamingContext.
      /// </summary>
      public string DomainName
      {
         get
         {
            if (this.ServerKind != NtdsServerKind.ActiveDirectory)
            {
               throw new InvalidOperationException(ServerInfoStrings.ErrorServerIsNotAd);
            }
            return string.Join(".", DN.Explode(this.defaultNamingContext, true));
         }
      }

      /// <summary>
      /// Follows the same rule as DomainName but works on rootDomainNamingContext.
      /// </summary>
      public string ForestName
      {
         get
         {
            if (this.ServerKind != NtdsServerKind.ActiveDirectory)
            {
               throw new InvalidOperationException(ServerInfoStrings.ErrorServerIsNotAd);
            }
            return string.Join(".", DN.Explode(this.rootDomainNamingContext, true));
         }
      }

      /// <summary>
      /// For ActiveDirectory the text matches ForestName. For ActiveDirectoryApplicationMode it is
      /// the element at index 1 of the exploded configuration naming context. Any other kind
      /// throws. The result compares without regard to case.
      /// </summary>
      internal NtdsContextIdentifier NtdsContextIdentifier
      {
         get
         {
            string context;
            switch (this.ServerKind)
            {
               case NtdsServerKind.ActiveDirectory:
                  context = string.Join(".", DN.Explode(this.rootDomainNamingContext, true));
                  break;
               case NtdsServerKind.ActiveDirectoryApplicationMode:
                  context = DN.Explode(this.configurationNamingContext, true)[1];
                  break;
               default:
                  throw new InvalidOperationException(ServerInfoStrings.ErrorServerIsNeitherAdNorAdam);
            }
            return new NtdsContextIdentifier(context);
         }
      }

      /// <summary>
      /// The connection is built with the AutoBind and RootDseCache options turned off, and the
      /// using block disposes it once the entry has been read and parsed.
      /// </summary>
      public static NtdsRootDse GetRootDse(LdapDirectoryIdentifier directoryId)
      {
         if (directoryId == null)
         {
            throw new ArgumentNullException("directoryId");
         }
         using (var connection = new LdapConnectionBuilder(directoryId).AutoBind(false).RootDseCache(false).Build())
         {
            return GetRootDse(new LdapConnectionImpl(connection, false));
         }
      }

      /// <summary>
      /// Only DirectoryException is translated; the first server of the connection's directory goes
      /// into the new exception. Exceptions from parsing inside the constructor pass through
      /// unchanged.
      /// </summary>
      public static NtdsRootDse GetRootDse(ILdapConnection connection)
      {
         ExceptionHelper.ThrowIfNull(connection, "connection");
         try
         {
            var entry = FetchRootDseEntry(connection);
            return new NtdsRootDse(entry);
         }
         catch (DirectoryException ex)
         {
            var directoryId = (LdapDirectoryIdentifier)connection.Directory;
            throw new DirectoryErrorExceptionBuilder(ex, directoryId.Servers[0]).CreateException();
         }
      }

      /// <summary>
      /// Missing attributes give null when optional and ArgumentException when required. For
      /// single-value types only the first value is read. Array types read every value:
      /// supportedLDAPVersion values "3" and "2" become {3, 2}. Numbers are parsed with the
      /// invariant culture, and bool.Parse ignores case, so "TRUE" becomes true. A type outside the
      /// six handled here throws ArgumentException.
      /// </summary>
      private object GetObject(SearchResultEntry entry, string attributeName, bool isRequired, Type type)
      {
         if (entry == null)
         {
            throw new ArgumentNullException("entry");
         }
         if (type == null)
         {
            throw new ArgumentNullException("type");
         }
         var attr = entry.Attributes[attributeName];
         if (attr == null)
         {
            if (isRequired)
            {
               throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ServerInfoStrings.ErrorExpectedLdapAttributeNotFoundTemplate, attributeName));
            }
            return null;
         }
         if (type == typeof(string))
         {
            return attr[0].ToString();
         }
         if (type == typeof(string[]))
         {
            var array = new string[attr.Count];
            for (int i = 0; i < attr.Count; i++)
            {
               array[i] = attr[i].ToString();
            }
            return array;
         }
         if (type == typeof(int))
         {
            return int.Parse(attr[0].ToString(), CultureInfo.InvariantCulture);
         }
         if (type == typeof(int[]))
         {
            var array = new int[attr.Count];
            for (int i = 0; i < attr.Count; i++)
            {
               array[i] = int.Parse(attr[i].ToString(), CultureInfo.InvariantCulture);
            }
            return array;
         }
         if (type == typeof(long))
         {
            return long.Parse(attr[0].ToString(), CultureInfo.InvariantCulture);
         }
         if (type == typeof(bool))
         {
            return bool.Parse(attr[0].ToString());
         }
         throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ServerInfoStrings.ErrorUnexpectedTypeTemplate, type));
      }

      /// <summary>
      /// A base-scope search on the empty DN with an objectClass=* filter targets the root DSE as
      /// LDAP defines it. The single expected entry is taken from index 0.
      /// </summary>
      private static SearchResultEntry FetchRootDseEntry(ILdapConnection connection)
      {
         if (connection == null)
         {
            throw new ArgumentNullException("connection");
         }
         var request = new SearchRequest
            {
               DistinguishedName = string.Empty,
               Filter = "(objectClass=*)",
               Scope = SearchScope.Base
            };
         var response = (SearchResponse)connection.SendRequest(request);
         return response.Entries[0];
      }
   }
}
