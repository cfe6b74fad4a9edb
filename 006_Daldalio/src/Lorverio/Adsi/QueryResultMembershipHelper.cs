/*
 * Answers membership questions for an LDAP filter evaluated under a base path and scope: whether
 * one object matches, which objects match, and which of a given set of distinguished names match.
 * Each method builds a DirectorySearcher that never chases referrals, uses the server's maximum
 * page size and searches from a virtual root when the base path is null. A fixed set of COM error
 * codes and InvalidSearchBaseException yield an empty answer rather than an error; because the set
 * includes unavailable and down servers, a false or empty result cannot tell no match from an
 * unreachable directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Lorverio.Adsi.Search;
using Daldalio.Lorverio.Interop;
using Daldalio.Lorverio.Interop.Adsi;
using Daldalio.Lorverio.Ldap;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Adsi
{
   internal static class QueryResultMembershipHelper
   {
      public static bool IsMember(AdsPath baseObjectPath, string filter, ADS_SCOPEENUM scope, IAdmObject objToCheck)
      {
         ExceptionHelper.ThrowIfNullOrEmpty( filter, "filter" );
         if ( objToCheck == null ) {
            throw new ArgumentNullException( "objToCheck" );
         }
         IAdmObject objToCheckNonPipelined = objToCheck.AsNonPipelined();
         // An object with an empty GUID has no objectGuid to put in the filter, so it is reported
         // as a non-member without any search.
         if ( objToCheckNonPipelined.ObjectInfo.ObjectGuid == Guid.Empty ) {
            return false;
         }
         DirectorySearcher searcher = new DirectorySearcher( null, false );
         searcher.SearchParameters.BaseObjectPath = baseObjectPath;
         searcher.SearchParameters.SearchScope = scope;
         searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
         // The attribute name "1.1" asks LDAP to return no attributes, since only the number of
         // hits matters.
         searcher.SearchParameters.PropertiesToLoad.Add( "1.1" );
         // The filter argument is appended as-is, so it must itself be a parenthesized filter; for
         // "(objectClass=user)" the result is (&(objectGuid=<GUID bytes from
         // ToRfc2254HexString>)(objectClass=user)).
         searcher.SearchParameters.Filter = string.Format( CultureInfo.InvariantCulture,  "(&({0}={1}){2})",
            ObjectGuidAttribute, Transform.ToRfc2254HexString( objToCheckNonPipelined.ObjectInfo.ObjectGuid.ToByteArray() ), filter );
         searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize( baseObjectPath );
         searcher.SearchParameters.VirtualRoot = baseObjectPath == null;

         int resultscount;
         try {
            using ( ISearchResultIterator results = searcher.ExecuteSearch() ) {
                resultscount = results.Count;
            }
         } catch ( COMException e ) {
            // Check if object is not in scope. return false but not error.
            if ( (e.ErrorCode == ComHresult.FromWin32( ErrorDsNoSuchObject ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsFilterUnknown ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsUnavailable ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsServerDown ))
               || (e.ErrorCode == AdsBadPathnameErrorCode)) {
               return false;
            }
            throw;
         } catch ( InvalidSearchBaseException ) {
            return false;
         }

         return resultscount != 0;
      }


      public static IDictionary<byte[], AdsPath> GetMembers( AdsPath baseObjectPath, string filter, ADS_SCOPEENUM scope )
      {
         ExceptionHelper.ThrowIfNullOrEmpty( filter, "filter" );
         DirectorySearcher searcher = new DirectorySearcher( null, false );
         searcher.SearchParameters.SearchScope = scope;
         searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
         searcher.SearchParameters.PropertiesToLoad.Add( ObjectGuidAttribute );
         searcher.SearchParameters.Filter = filter;
         searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize( baseObjectPath );
         searcher.SearchParameters.VirtualRoot = baseObjectPath == null;

         try {
            if ( baseObjectPath == null ) {
               searcher.SearchParameters.BaseObjectPath = null;
            } else {
               // A non-null base path is first bound through AdmObjectBinder and the search uses
               // the path the binder reports, so a bind failure with one of the listed codes also
               // lands in the catch below and yields an empty dictionary.
               IAdmObject baseObject = AdmObjectBinder.BindToObject( baseObjectPath, null, false, null );
               searcher.SearchParameters.BaseObjectPath = baseObject.ObjectInfo.Path;
            }

            // Keys are byte arrays, which Dictionary compares by reference, so a lookup with a
            // newly built array holding the same GUID bytes finds nothing; the map is usable by
            // enumeration or with the array instances it holds.
            Dictionary<byte[], AdsPath> members = new Dictionary<byte[], AdsPath>();
            
            foreach ( AdmSearchResult result in searcher ) {
               System.Collections.IList value = null;
               if ( result.Properties.Contains( ObjectGuidAttribute ) ) {
                  value = result.Properties[ObjectGuidAttribute].Values;
               }
               // Results without an objectGuid value are skipped; when the attribute has values
               // only the first is used.
               if ( value != null && value.Count != 0 ) {
                  members.Add( (byte[])value[0], result.AdsPath );
               }
            }

            return members;
         
         } catch ( COMException e ) {
            // Check if object is not in scope. Don't error, return empty dictionary.
            if ( (e.ErrorCode == ComHresult.FromWin32( ErrorDsNoSuchObject ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsFilterUnknown ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsUnavailable ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsServerDown ))
               || (e.ErrorCode == AdsBadPathnameErrorCode)) {
               return new Dictionary<byte[], AdsPath>();
            }
            throw;
         } catch ( InvalidSearchBaseException ) {
            return new Dictionary<byte[], AdsPath>();
         }

      }

      public static ICollection<string> FilterByMembership( AdsPath baseObjectPath, string filter, ADS_SCOPEENUM scope, ICollection<string> dns,
         IDirectoryRequestErrorHandler requestErrorHandler )
      {
         ExceptionHelper.ThrowIfNullOrEmpty( filter, "filter" );
         if ( dns == null ) {
            throw new ArgumentNullException( "dns" );
         }

         List<string> addedDns = new List<string>();
         // An empty DN set returns at once without contacting the server.
         if ( dns.Count == 0 ) {
            return addedDns;
         }

         DirectorySearcher searcher = new DirectorySearcher( null, false );
         searcher.SearchParameters.BaseObjectPath = baseObjectPath;
         searcher.SearchParameters.SearchScope = scope;
         // Only this method hands a request error handler to the searcher; the other two search
         // without one.
         searcher.SearchParameters.ErrorHandler = requestErrorHandler;
         searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
         searcher.SearchParameters.PropertiesToLoad.Add( "1.1" );
         StringBuilder sb = new StringBuilder();
         // The final filter is (&filter<clause FilterBuilder.CreateOrred builds from
         // distinguishedName and dns>), so only DNs from dns that also match filter within the
         // base and scope come back; filter must be a parenthesized expression for the
         // concatenation to parse.
         sb.Append( "(&" + filter );
         sb.Append( FilterBuilder.CreateOrred( "distinguishedName" , dns ) );
         sb.Append( ")" );
         searcher.SearchParameters.Filter = sb.ToString();
         searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize( baseObjectPath );
         searcher.SearchParameters.VirtualRoot = baseObjectPath == null;

         try {
            foreach ( AdmSearchResult result in searcher ) {
               addedDns.Add( result.AdsPath.DN );
            }
         } catch ( COMException e ) {
            if ( (e.ErrorCode == ComHresult.FromWin32( ErrorDsNoSuchObject ))
               || (e.ErrorCode == AdsBadPathnameErrorCode)
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsFilterUnknown ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsUnavailable ))
               || (e.ErrorCode == ComHresult.FromWin32( ErrorDsServerDown ))) {
               // Results are added while the searcher is enumerated, so a listed error raised
               // partway returns the DNs already collected rather than an empty list.
               return addedDns;
            }
            throw;
         } catch ( InvalidSearchBaseException ) {
            return addedDns;
         }

         return addedDns;
      }


      private const string ObjectGuidAttribute = "objectGuid";

      private const int ErrorDsNoSuchObject = 8240;
      private const int ErrorDsFilterUnknown = 8254;
      private const int ErrorDsUnavailable = 8207;
      private const int ErrorDsServerDown = 8250;
      /// <summary>
      /// The Win32 codes above are turned into HRESULTs with ComHresult.FromWin32 before
      /// comparison, while this code is compared directly, written unchecked because the literal
      /// exceeds int.MaxValue.
      /// </summary>
      private const int AdsBadPathnameErrorCode = unchecked( (int)0x80005001 );
   }
}
