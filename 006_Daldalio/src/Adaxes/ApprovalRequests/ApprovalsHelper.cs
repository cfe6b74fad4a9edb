/*
 * Builds directory search criteria for approval request objects and runs them. It also answers
 * whether a user counts as an approver through managing or owning a target object or its parent
 * container. The GetRequestsForApproval, GetAllApprovalRequests, GetApprovals and
 * GetProcessedApprovals methods each build an AND compound. It holds an approval-state equality,
 * an optional identity filter and an optional date range from AddDateRangeCriteria, and is passed
 * to SearchForApprovalRequests, which returns objectGuid values from the requests container.
 * GetParamsToFindApprovalRequest instead returns search parameters for a one-level search wrapped
 * in an aggregate result source. The approver checks prefer cached trustee lists from approver
 * info and otherwise bind the manager, owners or parent container live, turning selected COM bind
 * errors into null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{

    /// <summary>
    /// Stateless helper: every member is static and no fields are shared, so calls need no
    /// particular order.
    /// </summary>
    internal static class ApprovalsHelper
    {

        /// <summary>
        /// Finds requests the user created in the given state by ANDing the state with
        /// adm-ApprovalRequestorGuid equal to the user's GUID, plus optional creation-time bounds;
        /// returns an object[] of objectGuid values, empty when nothing matches.
        /// </summary>
        public static object GetRequestsForApproval( IAdmTop user, ADM_APPROVALSTATE_ENUM state, DateTime? dateFrom, DateTime? dateTo )
        {
            // The pipelined user is the object whose ObjectInfo.ClientContext
            // SearchForApprovalRequests later uses for the search.
            user = AdsiHelper.GetPipelined( user );

            CompoundCriteriaItem stateItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        Property = "adm-ApprovalState",
                        Operator = "eq",
                        Values = { (int)state }
                    },
                    new SimpleCriteriaItem
                    {
                        Property = "adm-ApprovalRequestorGuid",
                        Operator = "eq",
                        Values = { ((IAdmObject)user).ObjectInfo.ObjectGuid}
                    }
                }
            };
            // Creation time is the filtered date here; GetProcessedApprovals filters on processing
            // time instead.
            AddDateRangeCriteria( stateItem, "adm-ApprovalRequestCreationTime", dateFrom, dateTo );

            Criteria criteria = new Criteria()
                .AddType( "adm-ApprovalRequest", stateItem );
            return SearchForApprovalRequests( user, criteria );
        }

        /// <summary>
        /// Same as GetRequestsForApproval but with no requestor filter, so any request in the given
        /// state and creation-time range under the requests container can match.
        /// </summary>
        public static object GetAllApprovalRequests( IAdmTop user, ADM_APPROVALSTATE_ENUM state, DateTime? dateFrom, DateTime? dateTo )
        {
            user = AdsiHelper.GetPipelined( user );

            CompoundCriteriaItem stateItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        Property = "adm-ApprovalState",
                        Operator = "eq",
                        Values = { (int)state }
                    }
                }
            };
            AddDateRangeCriteria( stateItem, "adm-ApprovalRequestCreationTime", dateFrom, dateTo );

            Criteria criteria = new Criteria()
                .AddType( "adm-ApprovalRequest", stateItem );
            return SearchForApprovalRequests( user, criteria );
        }

        /// <summary>
        /// Finds requests tied to the user as approver; the user's sync partner, when one exists,
        /// is matched as well, so requests recorded under either identity are returned.
        /// </summary>
        public static object GetApprovals( IAdmTop user, ADM_APPROVALSTATE_ENUM state, DateTime? dateFrom, DateTime? dateTo )
        {
            user = AdsiHelper.GetPipelined( user );

            // Pending requests match on the stamped approver list, any other state on who
            // processed the request.
            string propName = state == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING
                ? "adm-ApproversGuidStamped"
                : "adm-ProcessedByGuid";

            IAdmObject admUser = (IAdmObject)user;

            var guids = new List<Guid> { admUser.ObjectInfo.ObjectGuid };

            
            // The pattern match adds the partner's GUID only when GetSyncPartner returns an
            // IAdmObject; otherwise the list holds just the user's GUID.
            if (admUser.GetSyncPartner(false) is IAdmObject admUserPartner)
            {
                  guids.Add(admUserPartner.ObjectInfo.ObjectGuid);
            }

            // CombineWithOr builds the identity test on propName from the GUID list, which is then
            // ANDed with the state equality.
            CompoundCriteriaItem criterionStates = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        Property = "adm-ApprovalState",
                        Operator = "eq",
                        Values = { (int)state }
                    },
                    SimpleCriteriaItem.CombineWithOr( propName, guids )
                }
            };
            AddDateRangeCriteria( criterionStates, "adm-ApprovalRequestCreationTime", dateFrom, dateTo );

            Criteria criteria = new Criteria()
                .AddType( "adm-ApprovalRequest", criterionStates );
            return SearchForApprovalRequests( user, criteria );
        }

        /// <summary>
        /// A PENDING state returns an empty array before any search runs; other states are filtered
        /// by state and by processing time, with no user identity filter.
        /// </summary>
        public static object GetProcessedApprovals( IAdmTop user, ADM_APPROVALSTATE_ENUM state, DateTime? dateFrom, DateTime? dateTo )
        {
            if ( state == ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING )
                return new object[0];

            user = AdsiHelper.GetPipelined( user );

            CompoundCriteriaItem stateItem = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
                Items =
                {
                    new SimpleCriteriaItem
                    {
                        Property = "adm-ApprovalState",
                        Operator = "eq",
                        Values = { (int)state }
                    }
                }
            };
            // Unlike the other query methods, the range here applies to processing time rather
            // than creation time.
            AddDateRangeCriteria( stateItem, "adm-ApprovalRequestProcessingTime", dateFrom, dateTo );

            Criteria criteria = new Criteria().AddType( "adm-ApprovalRequest", stateItem );
            return SearchForApprovalRequests( user, criteria );
        }

        /// <summary>
        /// Builds parameters for a one-level search directly under container, using criteria from
        /// BuildFindApprovalsCriteria, and wraps them in an AggregateSearchResultSourceFactory. The
        /// returned SearchParameters carry only the base path, that factory, a page size of 500 and
        /// no referral chasing, so the inner criteria are reached only through the factory.
        /// </summary>
        public static SearchParameters GetParamsToFindApprovalRequest( IAdmObject container, ApprovalRequestQueryParams parameters )
        {
            // Only the SearchParameters of the built searcher are kept; the searcher object itself
            // is not used further.
            SearchParameters paramsToFind = DirectorySearcherBuilder
				.Default( container.ObjectInfo.Path )
				.Criteria( BuildFindApprovalsCriteria( container, parameters ) )
				.Scope( ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL )
				.Build()
				.SearchParameters;

		    AggregateSearchResultSourceFactory multisearchFactory = new AggregateSearchResultSourceFactory( new List<SearchParameters> { paramsToFind }, false );
	        SearchParameters parameterForfining = new SearchParameters
	        {
		        BaseObjectPath = container.ObjectInfo.Path,
		        SearchResultSourceFactory = multisearchFactory,
		        PageSize = 500,
		        ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER
	        };
	        return parameterForfining;
		}

        /// <summary>
        /// Reads the manager attribute of the pipelined object and binds to that path in the Adaxes
        /// namespace with the given client context. Returns null for a null object, an empty
        /// manager value, or a bind failing with the one COM code tested below; any other
        /// COMException is rethrown.
        /// </summary>
        internal static IAdmObject GetObjectManager( IAdmTop obj, ClientContext clientContext )
        {
            if ( obj == null )
                return null;

            obj = AdsiHelper.GetPipelined( obj );

            string managerPath = AdsiHelper.GetAttributeValue( ( IAdmObject ) obj, "manager", string.Empty );
            // The string.Empty default means a missing manager attribute also ends here and
            // returns null.
            if ( Utils.CollectionExtensions.IsNullOrEmpty( managerPath ) )
                return null;

            try
            {
                return AdmObjectBinder.BindToObject( new AdsPath( "Adaxes", null, managerPath ), clientContext );
            }
            catch ( COMException e )
            {                
                // Only this HRESULT is treated as having no manager; other bind failures propagate
                // to the caller.
                if ( e.ErrorCode == ComHresult.FromWin32( 8240 ) )
                    return null;
                else
                    throw;
            }
        }

        /// <summary>
        /// A null object yields an empty list rather than null, so callers can iterate without a
        /// null check.
        /// </summary>
        internal static IList<IAdmObject> GetObjectOwners( IAdmTop obj, ClientContext clientContext )
        {
            if ( obj == null )
                return Array.Empty<IAdmObject>();

            return AdsiHelper.GetObjectOwners( ( IAdmObject ) obj, clientContext, false, null );
        }

        /// <summary>
        /// Binds to the object's parent container in the same namespace, loading
        /// requiredAttributes. Returns null when obj is null, its path is not DN-based, no parent
        /// DN exists, or the bind fails with either COM code checked below.
        /// </summary>
        internal static IAdmObject BindToParentContainer( IAdmObject obj, 
			ClientContext clientContext, string[] requiredAttributes )
        {
            if ( obj == null )
                return null;

            // The parent is derived from the DN, so objects addressed by any other path type
            // cannot be walked and give null.
            if ( obj.ObjectInfo.Path.PathType != AdsPathType.DN )
                return null;

            DN dn = AdsiHelper.GetObjectParent( obj.ObjectInfo.DN );
            if ( dn == null )
                return null;

            // Only the namespace is carried over from the child path; the server part is left
            // null.
            AdsPath parentPath = new AdsPath( obj.ObjectInfo.Path.Namespace, null, dn.ToString() );
            try
            {
                return AdmObjectBinder.BindToObject( parentPath, clientContext, requiredAttributes: requiredAttributes );
            }
            catch ( COMException e )
            {
                // Either of these two codes makes the parent count as absent; any other
                // COMException still propagates.
                if ( e.ErrorCode == unchecked( ( int ) 0x8000500D ) ||
                     e.ErrorCode == ComHresult.FromWin32( 8240 ) )
                    return null;
                else
                    throw;
            }
        }

        /// <summary>
        /// Binds the requestor's parent container with managedBy and adm-ManagedByList preloaded,
        /// then checks the user against its owners; a missing parent gives false.
        /// </summary>
        internal static bool IsApproverAsRequestorOuOwner( AdmObjectWithParentGroups user, IAdmObject requestor, ClientContext clientContext )
        {
            IAdmObject objParent = BindToParentContainer( requestor, clientContext, new[] { "managedBy", "adm-ManagedByList" } );
            if ( objParent == null )
                return false;

            return IsApproverAsOwner( user, objParent, clientContext );
        }

        /// <summary>
        /// Checks if the approver is the manager of the targetObject
        /// </summary>
        /// <param name="user">The approver.</param>
        /// <param name="targetObject">The targetObject.</param>
        /// <returns>true if the user is approver (manager of the targetObject), otherwise false.</returns>
        internal static bool IsApproverAsManagerOrOwnerOfTargetObject( AdmObjectWithParentGroups user, IAdmObject targetObject,
                                                                       IAdmRequestApproversInfo2 approversInfo, ClientContext clientContext )
        {
            // A non-empty cached manager list decides alone; an empty cache falls back to a live
            // lookup instead of meaning no approvers.
            if ( approversInfo != null && approversInfo.CachedManagersOfTargetObject.Count > 0 )
            {
                return ( ( IApproverTrustees ) approversInfo.CachedManagersOfTargetObject ).IsApprover( user );
            }
            else
            {
                if ( targetObject != null )
                {
                    // When the target's class has a manager attribute, only the manager is checked
                    // and owners are ignored; otherwise ownership of the target is checked
                    // instead.
                    if ( IsManagerPropertyAllowed( AdsiHelper.GetPipelined( targetObject ) ) )
                    {
                        IAdmObject targetObjectManager = GetObjectManager( targetObject, clientContext );
                        // A missing or unbindable manager gives false without falling back to
                        // owners.
                        if ( targetObjectManager == null )
                            return false;
                        return user.IsSameObjectOrParentGroup( targetObjectManager );
                    }
                    return IsApproverAsOwner( user, targetObject, clientContext );
                }
            }
            return false;
        }

        /// <summary>
        /// Same cache-then-live pattern as the manager check, but for owners of the target object's
        /// parent container.
        /// </summary>
        internal static bool IsApproverAsOwnerOfTargetObjectOu( AdmObjectWithParentGroups user, IAdmTop targetObject,
                                                                IAdmRequestApproversInfo2 approversInfo, ClientContext clientContext )
        {
            if ( approversInfo != null && approversInfo.CachedOwnersOfTargetObjectOU.Count > 0 )
            {
                return ( ( IApproverTrustees ) approversInfo.CachedOwnersOfTargetObjectOU ).IsApprover( user );
            }
            else
            {
                if ( targetObject != null )
                {
                    // The parent is bound with a null client context here; clientContext is passed
                    // only to the owner lookup.
                    var objParent = BindToParentContainer( ( IAdmObject ) AdsiHelper.GetPipelined( targetObject ), null, new[] { "managedBy", "adm-ManagedByList" } );
                    return objParent != null && IsApproverAsOwner( user, objParent, clientContext );
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the specified user is an owner (i.e. performs managing) of the specified object.
        /// </summary>
        /// <param name="obj">The object whose owner is checking.</param>
        /// <returns>
        /// true if the user is owner of the specified emploee;             otherwise, false.
        /// </returns>
        private static bool IsApproverAsOwner( AdmObjectWithParentGroups user, IAdmObject obj, ClientContext clientContext )
        {
            if ( user == null || obj == null )
                return false;

            // The first owner for which IsSameObjectOrParentGroup holds returns true; a null or
            // empty owner list returns false.
            IList<IAdmObject> owners = GetObjectOwners( AdsiHelper.GetPipelined( obj ), clientContext );

            if ( owners != null )
            {
                foreach ( IAdmObject owner in owners )
                {
                    if ( user.IsSameObjectOrParentGroup( owner ) )
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For a group obj, true when one of the user's memberOf entries has the group's GUID; for
        /// any other class, true when AdsiHelper.IsEqualObject says both are the same object. A
        /// null on either side gives false.
        /// </summary>
        internal static bool IsApprover( IAdmObject user, IAdmObject obj )
        {
            if ( user == null || obj == null )
            {
                return false;
            }

            if ( StringComparer.OrdinalIgnoreCase.Equals( obj.Class, "group" ) )
            {
                var adsiUser = ( IAdmTop ) AdsiHelper.GetPipelined( user );
                object[] userGroups;
                try
                {
                    // Any COMException while reading MemberOf ends the check with false.
                    userGroups = ( object[] ) adsiUser.MemberOf;
                }
                catch ( COMException e )
                {
                    var _ = e.ErrorCode;
                    return false;
                }
                foreach ( byte[] g in userGroups )
                {
                    // new Guid(byte[]) needs exactly 16 bytes, so each memberOf entry must be a
                    // raw GUID byte array.
                    if ( new Guid( g ) == obj.ObjectInfo.ObjectGuid )
                        return true;
                }

                return false;
            }
            else
            {
                return AdsiHelper.IsEqualObject( user, obj );
            }
        }

        /// <summary>
        /// Computers always give false; other classes give true only if the schema for the server's
        /// forest lists manager among the class's attributes, and a null object gives false.
        /// </summary>
        internal static bool IsManagerPropertyAllowed( IAdmObject obj )
        {
            if ( obj == null )
                return false;

            bool managerPropertyAllowed = false;

            // special case for computer. Computers have manager property but it's usage is restricted on the AD level.
			// but Lorverio can build a query with it assuming that the property is available, and then it fails.
			if ( !StringComparer.OrdinalIgnoreCase.Equals( obj.Class, "computer" ) ) 
            {
                // The schema is looked up per forest, found from the server named in the object's
                // path.
                IDirectoryServerInfo server = ServerInfoFactory.GetServerInfo( obj.ObjectInfo.Path.Server );
                ISet<string> attributes = ServiceDirectorySchemaProvider.Schema.GetQueries( server.ForestName ).CollectAttributes( obj.Class, QueryAttributeOptions.GetEverything );
                if ( attributes.Contains( "manager" ) )
                    managerPropertyAllowed = true;
            }
            return managerPropertyAllowed;
        }


        /// <summary>
        /// Searches the shared requests container under the caller's client context and keeps the
        /// first objectGuid value of each result. Results lacking the property or holding an empty
        /// value are skipped; the user object supplies only the client context, not the search
        /// base.
        /// </summary>
        private static object[] SearchForApprovalRequests( IAdmTop user, Criteria criteria )
        {
            IAdmObject container = ( IAdmObject ) ApprovalRequestsCommandProcessor.RequestsContainer;
            DirectorySearcher searcher = DirectorySearcherBuilder.Default( ( (IAdmObject)user ).ObjectInfo.ClientContext, false, container.ObjectInfo.Path )
                .AddPropertiesToLoad( "objectGuid" )
                .Criteria( criteria )
                .Build();
            var typedResult = new List<object>();
            foreach ( AdmSearchResult item in searcher )
            {
                if ( item.Properties.Contains( "objectGuid" ) )
                {
                    var value = item.Properties[ "objectGuid" ].Values;
                    if ( !Utils.CollectionExtensions.IsNullOrEmpty( value ) )
                        typedResult.Add( value[ 0 ] );
                }
            }
            return typedResult.ToArray();
        }

        /// <summary>
        /// Appends date bounds to item, using ge for dateFrom and le for dateTo, so both ends are
        /// inclusive. A null date, or one not later than Transform.MinDATE, is ignored. With both
        /// valid, e.g. from A to B, a nested group (prop ge A AND prop le B) is added; with neither
        /// valid, item is left unchanged.
        /// </summary>
        private static void AddDateRangeCriteria( CompoundCriteriaItem item, string propertyName, DateTime? dateFrom, DateTime? dateTo )
        {
			// item is changed in place, so it must be non-null.
			ExceptionHelper.ThrowIfNull( item, nameof(item) );

            SimpleCriteriaItem criterionDateFrom = null;
            if ( dateFrom != null && dateFrom > Transform.MinDATE )
            {
                criterionDateFrom = new SimpleCriteriaItem
                {
                    Property = propertyName,
                    Operator = "ge",
                    Values = { dateFrom.Value }
                };
            }
            SimpleCriteriaItem criterionDateTo = null;
            if ( dateTo != null && dateTo > Transform.MinDATE )
            {
                criterionDateTo = new SimpleCriteriaItem
                {
                    Property = propertyName,
                    Operator = "le",
                    Values = { dateTo.Value }
                };
            }
            if ( criterionDateFrom != null && criterionDateTo != null )
            {
                item.Add( new CompoundCriteriaItem
                {
                    LogicalOperator = LogicalOperator.And,
                    Items = { criterionDateFrom, criterionDateTo }
                } );
            }
            else if ( criterionDateFrom != null )
            {
                item.Add( criterionDateFrom );
            }
            else if ( criterionDateTo != null )
            {
                item.Add( criterionDateTo );
            }
        }

        /// <summary>
        /// Starts from an empty AND and adds identity filters only for MyRequests and MyApprovals,
        /// based on the authenticated caller from the container's client context. It then adds the
        /// state, creation-time range and the optional initiator and processed-by tests for every
        /// query type, targeting adm-ApprovalRequest.
        /// </summary>
        private static Criteria BuildFindApprovalsCriteria( IAdmObject container, ApprovalRequestQueryParams parameters )
        {
            var criteria = new CompoundCriteriaItem
            {
                LogicalOperator = LogicalOperator.And,
            };

            if ( parameters.Type == ApprovalRequestQueryType.MyRequests ||
                 parameters.Type == ApprovalRequestQueryType.MyApprovals )
            {
                AccessToken accessToken = container.ObjectInfo.ClientContext?.AccessToken;
                // A missing context or token, or an unauthenticated token, returns
                // Criteria.CreateVoid() and skips every other filter, including state and dates.
                if ( accessToken?.IsAuthenticated != true )
                {
                    return Criteria.CreateVoid();
                } 

                IAdmObject requestor = accessToken.UserInfo.GetUser();

                // The list holds the caller plus the sync partner, if any, so requests under
                // either identity are included.
                var guids = new List<Guid>( 2 ) { requestor.ObjectInfo.ObjectGuid };
                if ( accessToken.UserInfo.GetUserSyncPartner() is IAdmObject syncPartner )
                {
                    guids.Add( syncPartner.ObjectInfo.ObjectGuid );
                }
                
                if ( parameters.Type == ApprovalRequestQueryType.MyRequests )
                {
                    criteria.Add( SimpleCriteriaItem.CombineWithOr( "adm-ApprovalRequestorGuid", guids ) );
                }
                else if ( parameters.Type == ApprovalRequestQueryType.MyApprovals )
                {
                    // As in GetApprovals, pending approvals match on stamped approvers and other
                    // states on who processed the request.
                    if ( parameters.RequestState == ApprovalRequestState.Pending ||
                         parameters.RequestState == ApprovalRequestState.Pending )
                    {
                        criteria.Add( SimpleCriteriaItem.CombineWithOr( "adm-ApproversGuidStamped", guids ) );
                    }
                    else
                    {
                        criteria.Add( SimpleCriteriaItem.CombineWithOr( "adm-ProcessedByGuid", guids ) );
                    }
                }
            }

            {
                // These filters apply to every query type and are ANDed with any identity filter
                // added above.
                criteria.Add( SimpleCriteriaItem.CreateEqual( "adm-ApprovalState", ( int ) parameters.RequestState ) );
	            AddDateRangeCriteria( criteria, "adm-ApprovalRequestCreationTime", parameters.StartDateUtc, parameters.EndDateUtc );
	            // Initiator and ProcessedBy are exact GUID matches, e.g. MyRequests with an
	            // Initiator must satisfy both the requestor OR-group and this equality.
	            if ( parameters.Initiator.HasValue )
	            {
		            criteria.Add( SimpleCriteriaItem.CreateEqual( "adm-ApprovalRequestorGuid", parameters.Initiator.Value ) );
	            }

	            if ( parameters.ProcessedBy.HasValue )
	            {
		            criteria.Add( SimpleCriteriaItem.CreateEqual( "adm-ProcessedByGuid", parameters.ProcessedBy.Value ) );
	            }
            }  

            return new Criteria( criteria, "adm-ApprovalRequest" );
        }
    }
}
