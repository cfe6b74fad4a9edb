/*
 * Wraps the root DSE object and exposes its password, search, permission, list-item and Exchange
 * operations. Each operation casts the wrapped AdmTop to the interface it needs, so a wrapped
 * object that lacks that interface throws InvalidCastException. The three injected factories turn
 * raw aggregators, list-item builders and Exchange servers into wrapper types. Password-policy
 * data comes back in seconds and is converted to TimeSpan values, with overflow mapped to zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class AdmRootDseWrapper : AdmTopWrapper, IAdmRootDseWrapper
	{
		#region Static methods

		/// <summary>
		/// Returns true only when the object implements IAdmChangePasswordOps3 and its ADsPath
		/// parses as a root DSE path. A null argument throws instead of returning false.
		/// </summary>
		public static bool IsRootDse( IAdmTop admTop )
		{
			if ( admTop == null )
				throw new ArgumentNullException( "admTop" );

			Type admTopType = admTop.GetType();

			// The interface test runs first, so an object without the password interface returns
			// false without its ADsPath ever being parsed.
			if ( !typeof( IAdmChangePasswordOps3 ).IsAssignableFrom( admTopType ) )
				return false;

			var adsPath = new AdsPath ( admTop.ADsPath );

			return ( adsPath.PathType == AdsPathType.RootDse );
		}

		#endregion Static methods

		#region Constructor and private fields

		/// <summary>
		/// The three factories are checked for null in the constructor, so later methods call them
		/// without checking again. Each one wraps the raw object returned from the matching root
		/// DSE call.
		/// </summary>
		private readonly Func<IAdmDirectorySearchAggregator, IDirectorySearcherAggregator>
			aggregatorFactory;
		private readonly Func<IAdmListItemsBuilder, IAdmListItemsBuilderWrapper>
			listItemsBuilderFactory;
		private readonly Func<IAdmExchangeServer, AdmExchangeServerWrapper> exchangeServerWrapperCreator;

		public AdmRootDseWrapper(
			IAdmTop admTop,
			AdmTopWrapperContext context,
			Func<IAdmDirectorySearchAggregator, IDirectorySearcherAggregator>
				aggregatorFactory,
			Func<IAdmListItemsBuilder, IAdmListItemsBuilderWrapper>
				listItemsBuilderFactory,
			Func<IAdmExchangeServer, AdmExchangeServerWrapper> exchangeServerWrapperCreator )
			: base ( admTop, context )
		{
			if ( aggregatorFactory == null )
				throw new ArgumentNullException ( "aggregatorFactory" );
			if ( listItemsBuilderFactory == null )
				throw new ArgumentNullException ( "listItemsBuilderFactory" );
			if ( exchangeServerWrapperCreator == null )
				throw new ArgumentNullException ( "exchangeServerWrapperCreator" );

			this.aggregatorFactory = aggregatorFactory;
			this.listItemsBuilderFactory = listItemsBuilderFactory;
			this.exchangeServerWrapperCreator = exchangeServerWrapperCreator;
		}

		#endregion

		#region IAdmRootDseWrapper methods

		/// <summary>
		/// Passes trackDuplicates through unchanged and hands the raw aggregator to the injected
		/// factory to be wrapped.
		/// </summary>
		public IDirectorySearcherAggregator CreateAggregator(bool trackDuplicates)
		{
			IAdmDirectorySearchAggregator admAggregator =
				((IAdmAggregateDirectorySearch) AdmTop).CreateAggregator ( trackDuplicates );

			return aggregatorFactory ( admAggregator );
		}

		public void ChangeUserPassword(
			SelfChangePasswordParameters parameters, UsernameParameters usernameParameters )
		{
			ExceptionHelper.ThrowIfNull ( parameters, "parameters" );
			ExceptionHelper.ThrowIfNull ( usernameParameters, "usernameParameters" );

			// The Exit trace is written on both the success path and the failure path, so every
			// Enter has a matching Exit.
			Context.Logger.Trace ( "Enter {0}", "AdmRootDseWrapper.ChangeUserPassword" );

			try
			{
				var changePwdOps = (IAdmChangePasswordOps3) AdmTop;

				// The arguments go in this order: username, default domain, username properties,
				// answer template, user answer, current password, new password. The current
				// password comes from the authentication parameters, not from the new-password
				// field.
				changePwdOps.ChangeUserPasswordEx2(
					parameters.AuthenticationParameters.Username,
					usernameParameters.DefaultDomain,
					usernameParameters.UsernameProperties,
					parameters.SecurityQuestionParameters.SecurityAnswerTemplate,
					parameters.SecurityQuestionParameters.SecurityUserAnswer,
					parameters.AuthenticationParameters.Password,
					parameters.NewPassword );

				Context.Logger.Trace ( "Exit {0}", "AdmRootDseWrapper.ChangeUserPassword" );
			}
			catch ( Exception e )
			{
				Context.Logger.Trace ( "Exit {0}. Exception {1}",
					"AdmRootDseWrapper.ChangeUserPassword", e );
				// The catch also covers an InvalidCastException from the cast above. Callers
				// receive the normalized exception in place of the original one.
				throw Context.AdsiConvert.NormalizeException ( e );
			}
		}

		public string GetPasswordPolicyRequirementsForUser(
			IAdmTopWrapper user )
		{
			if ( user == null )
				throw new ArgumentNullException ( "user" );

			// Looks up the policy for the user's unwrapped object, then casts the result to the
			// version-3 interface to get the requirements as HTML.
			var passwordOps = ( IAdmPasswordOps ) AdmTop;
			IAdmPasswordPolicyInfo policyInfo =
				passwordOps.GetPasswordPolicyInfoForUser (
				( IADs ) user.GetWrappedObject() );

			var policyInfo3 = ( IAdmPasswordPolicyInfo3 ) policyInfo;
			bool friendlyPolicy;

			// The friendlyPolicy out value is not used; only the HTML string is returned.
			return policyInfo3.GetPolicyRequirementsHtml ( out friendlyPolicy );
		}

		public string GetPasswordPolicyRequirementsForNewUser(
			DNDirectoryObjectKey newUserKey )
		{
			if ( newUserKey == null )
				throw new ArgumentNullException ( "newUserKey" );

			var passwordOps = ( IAdmPasswordOps ) AdmTop;
			IAdmPasswordPolicyInfo policyInfo =
				passwordOps.GetPasswordPolicyInfoForNewUser (
				newUserKey.ToAdsPath().ToString(), null );

			var policyInfo3 = ( IAdmPasswordPolicyInfo3 ) policyInfo;
			bool friendlyPolicy;

			return policyInfo3.GetPolicyRequirementsHtml ( out friendlyPolicy );
		}

		public PasswordPolicyInfo GetPasswordPolicyInfoForNewUser(
			DNDirectoryObjectKey newUserKey )
		{
			if ( newUserKey == null )
				throw new ArgumentNullException ( "newUserKey" );

			var passwordOps = ( IAdmPasswordOps ) AdmTop;
			// Casts to the version-2 interface, which exposes the numeric policy fields that
			// CreatePolicyInfo reads.
			var policyInfo = ( IAdmPasswordPolicyInfo2 )
				passwordOps.GetPasswordPolicyInfoForNewUser (
					newUserKey.ToAdsPath().ToString(), null );

			return CreatePolicyInfo ( policyInfo );
		}

		public string GeneratePassword( IAdmTopWrapper user )
		{
			var passwordOps = ( IAdmPasswordOps ) AdmTop;

			// from IDL: If NULL is passed as the parameter, 
			// this method uses the ADsPath of the object the method is called on.
			if ( user == null )
				return passwordOps.GeneratePassword ( null );

			// A non-null user is unwrapped to its underlying IADs object before the call.
			return passwordOps.GeneratePassword (
				( IADs ) user.GetWrappedObject() );
		}

		public string GeneratePasswordForNewUser( DNDirectoryObjectKey newUserKey )
		{
			var passwordOps = ( IAdmPasswordOps ) AdmTop;

			// Unlike the policy methods, a null key does not throw. It is passed through as null.
			if ( newUserKey == null )
				return passwordOps.GeneratePasswordForNewUser ( null );

			return passwordOps.GeneratePasswordForNewUser (
				newUserKey.ToAdsPath().ToString() );
		}

		public IDictionary<char, string> GetSpellOutMap()
		{
			// Creates a new spell-out map on every call and returns all of its entries as a
			// char-to-string dictionary.
			return ((ISpellOutMap)((IAdmPasswordOps)AdmTop).CreatePasswordSpellOutMap()).GetAll();
		}

		public IDirectorySearcher FindInAllDomains()
		{
			var searcher = ( IAdmDirectorySearcher2 ) AdmTop;

			// These settings are written to the wrapped root object itself. The searcher returned
			// by the context factory is built over that same object, so it searches the subtree
			// under the virtual root.
			searcher.VirtualRoot = true;
			searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			return Context.SearcherFactory ( searcher );
		}

		public AggregateAllowedOperations GetAggregateAllowedOperations( string[] allowedObjectType )
		{
			try
			{
				// allowedObjectType is passed through unchanged. Only a COMException is
				// normalized; any other exception from the steps below propagates as it is.
				IAdmAggregateAllowedOperationsInfo allowedOperations =
					((IAdmAggregateAllowedOperationsProvider) AdmTop).GetCurrentUserAllowedOperationsInfo(
						allowedObjectType );

				var result = new AggregateAllowedOperations();
				result.CanAnyObjectBeMoved = allowedOperations.CanAnyObjectBeMoved();
				result.CanAnyObjectBeRenamed = allowedOperations.CanAnyObjectBeRenamed();
				result.CanAnyObjectBeCreated = allowedOperations.CanAnyObjectBeCreated();
				result.CanAnyObjectBeDeleted = allowedOperations.CanAnyObjectBeDeleted();

				// The version-3 interface is optional. When it is absent,
				// CanAnyDeletedObjectBeRestored keeps its default value.
				var allowedOperations3 = allowedOperations as IAdmAggregateAllowedOperationsInfo3;
				if (allowedOperations3 != null)
				{
					result.CanAnyDeletedObjectBeRestored = allowedOperations3.CanAnyDeletedObjectBeRestored();
				}

				// we should have at least one object.
				result.CanAnyObjectBeModified = allowedOperations.CanPropertyBeModified ( null );

				result.CanUserAccountControlBeModified =
					allowedOperations.CanPropertyBeModified ( "userAccountControl" );

				result.CanMemberBeModified =
					allowedOperations.CanPropertyBeModified ( "member" );

				// "unlocking" means resetting lockoutTime
				result.CanUnlockAccount =
					allowedOperations.CanPropertyBeModified ( "lockoutTime" );

				// Each extended right string is parsed as a GUID. An empty array gives an empty
				// GUID array, and a malformed string throws FormatException, which the
				// COMException handler does not catch.
				string[] extendedRights = allowedOperations.GetGrantedExtendedRights();
				int extendedRigntsCount = extendedRights.Length;

				result.GrantedExtendedRights = new Guid[extendedRigntsCount];

				for ( int i = 0; i < extendedRigntsCount; ++i )
					result.GrantedExtendedRights[i] = new Guid ( extendedRights[i] );


				// note the absence of an error check: IAdmAggregateExchangeAllowedOperationsInfo is always
				// present in IAdmRootDse.GetAggregateAllowedOperations()

				var aggregateExchangeAllowedOperationsInfo =
					(IAdmAggregateExchangeAllowedOperationsInfo)allowedOperations;

				// The Exchange permissions are copied as returned, with no conversion.
				result.ExchangeAllowedOperations =
					aggregateExchangeAllowedOperationsInfo.GetAllowedExchangeOperations ();

				return result;
			}
			catch ( COMException exc )
			{
				throw Context.AdsiConvert.NormalizeException ( exc );
			}
		}

		#endregion IAdmRootDseWrapper methods

		#region IAdmListItemsBuilderFactoryWrapper methods

		public IAdmListItemsBuilderWrapper CreateListItemsBuilder()
		{
			IAdmListItemsBuilder builder =
				((IAdmListItemsBuilderFactory) AdmTop).Create();

			return listItemsBuilderFactory( builder );
		}

		public IAdmListItemsBuilderWrapper CreateListItemsBuilder(
			IAdmListItemsWrapper listItems )
		{
			if ( listItems == null )
				throw new ArgumentNullException ( "listItems" );

			var factory = (IAdmListItemsBuilderFactory) AdmTop;

			var tmp = listItems.GetRawValue();

			IAdmListItemsBuilder builder = factory.CreateFor ( tmp.Items );

			return listItemsBuilderFactory( builder );
		}

		#endregion IAdmListItemsBuilderFactoryWrapper methods

		/// <summary>
		/// Returns null rather than an empty array when the interface is missing or the ping fails.
		/// Callers must handle null separately from an empty result.
		/// </summary>
		public MailboxDatabase[] GetMailboxStorageDatabases(string[] recipientPaths)
		{
			IAdmExchangeMailboxDatabaseQueries adm;

			// Workaround for an issue with AD Web Services
			try
			{
				adm = (IAdmExchangeMailboxDatabaseQueries)AdmTop;
				// The ping result is ignored. Any exception from the cast or the ping sends the
				// method to the null return.
				adm.PingIAdmExchangeMailboxDatabaseQueries();
			}
			catch (Exception)
			{
				return null;
			}

			var admDatabases = adm.GetMailboxStorageDatabases(recipientPaths);
			int count = admDatabases.Count;

			var result = new List<MailboxDatabase>();
			// Server paths are compared case-insensitively, so each owning server is queried only
			// once.
			var processed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			int i;

			// For example, three databases owned by two servers give two wrapper calls. The result
			// then holds every database of those two servers, which can include databases that did
			// not match the recipients.
			for (i = 0; i < count; i++)
			{
				IAdmExchangeServer server = ((IAdmExchangeStorageDatabase)admDatabases.GetObject(i)).GetOwningExchangeServer();
				if (processed.Add(server.ADsPath))
				{
					AdmExchangeServerWrapper serverWrapper = exchangeServerWrapperCreator(server);
					result.AddRange(serverWrapper.GetMailboxStorageDatabases());
				}
			}

			return result.ToArray();
		}

		private PasswordPolicyInfo CreatePolicyInfo( IAdmPasswordPolicyInfo2 admPolicyInfo )
		{
			// Negative maximum and minimum ages are not filtered out; they convert to negative
			// TimeSpans.
			TimeSpan maximumPasswordAge = CreateFromSecondsSafe ( admPolicyInfo.MaxPasswordAgeSec );
			TimeSpan minimumPasswordAge = CreateFromSecondsSafe ( admPolicyInfo.MinPasswordAgeSec );

			TimeSpan? lockoutDuration = null;
			int admLockoutDurationSec = admPolicyInfo.LockoutDurationSec;

			// A negative lockout duration means no duration and yields null. Zero gives
			// TimeSpan.Zero, and 1800 gives 30 minutes.
			if ( admLockoutDurationSec >= 0 )
				lockoutDuration = CreateFromSecondsSafe ( admLockoutDurationSec );

			return new PasswordPolicyInfo ( maximumPasswordAge,
				minimumPasswordAge, admPolicyInfo.MinPasswordLength, admPolicyInfo.PasswordComplexityEnabled,
				admPolicyInfo.PasswordHistoryLength, lockoutDuration, admPolicyInfo.LockoutThreshold );
		}

		/// <summary>
		/// Converts whole seconds to a TimeSpan; for example, 86400 gives one day. If
		/// TimeSpan.FromSeconds throws OverflowException, the method returns TimeSpan.Zero instead
		/// of propagating the exception.
		/// </summary>
		private static TimeSpan CreateFromSecondsSafe( int valueSec )
		{
			try
			{
				// TimeSpan allows a range of -10675199.02:48:05.4775808 to
				// 10675199.02:48:05.4775807 days, in terms of seconds this is
				// a range of approximately -922,337,203,680.3 to 922,337,203,680.4

				return TimeSpan.FromSeconds ( valueSec );
			}
			catch ( OverflowException )
			{
				return TimeSpan.Zero;
			}
		}
	}
}
