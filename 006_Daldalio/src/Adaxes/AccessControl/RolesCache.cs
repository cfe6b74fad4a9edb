/*
 * Keeps one shared, lazily created snapshot of the security roles stored under the
 * AccessControlRoles container and rereads it when the directory changes. The constructor reads
 * the roles once, then a one-shot 5-second timer calls Refresh, which asks the changes tracker
 * whether anything changed, resets the scope caches, rebuilds the list, bumps Version and raises
 * Reloaded. ReadRoles loads roles, permissions, assignments and scope items in one search and
 * hands them to RoleListBuilder, which links them by DN and merges parent-role permissions into
 * composite roles. RolesChangesTracker exposes Version to remote callers as a state snapshot, and
 * service shutdown disposes the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Daldalio.Adaxes.Logging;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils;
using System.Threading;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Readers get a whole ReadOnlyCollection; Refresh swaps in a new collection instead of
    /// changing the old one, so a collection a caller already holds keeps its contents.
    /// </summary>
    internal sealed class RolesCache : IDisposable
    {
        public RolesCache()
        {
            // Points at the same container that ReadRoles searches; Refresh consults it to skip
            // rereading when nothing there has changed.
            changesTracker = new DirectoryChangesTracker(BackendInfo.GetContainerPath("AccessControlRoles"), false);
            // Both scope caches go to every Role through the builder's
            // ActivityScopeCalculationContext and are emptied on each reload so rebuilt roles
            // don't reuse old scope results.
            scopeCache = new ScopeCache(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), "Security Roles");
            scopeItemBaseObjectCache = new ActivityScopeItemBaseObjectCache("Security Roles", new TimerFactory(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(10));
            // An exception here leaves the constructor, so Instance stays null and the next access
            // to Instance tries again.
            roles = ReadRoles();
            refreshTimer = new System.Timers.Timer(refreshTimerInterval);
            // One-shot timer: RefreshTimer_Elapsed re-enables it when it finishes, so refreshes
            // never overlap and the next one starts 5 seconds after the previous one ends, however
            // long that took.
            refreshTimer.AutoReset = false;
            refreshTimer.Elapsed += RefreshTimer_Elapsed;
            refreshTimer.Enabled = true;
            // A managed domain status change is handled by resetting the changes tracker, the same
            // step Refresh takes after a failed read.
            ManagedDomainServices.StatusChanged += ManagedDomain_StatusChanged;
        }

        #region Public Properies and Methods

        /// <summary>
        /// Dispose(bool) ignores repeated calls, so calling this twice is harmless.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public static RolesCache Instance
        {
            // The getter can throw because it runs the constructor, which reads the directory; the
            // attribute silences the analyzer rule against exceptions from property getters.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065")]
            get
            {
                // Unlocked fast path; the lock is taken only while no instance exists, and the
                // second check inside it stops two threads from both constructing one.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            RolesCache newInstance = new RolesCache();
                            // Ensure that no instructions are reordered to execute before the instance
                            // is fully constructed and initialized:
                            Thread.MemoryBarrier();
                            // Published only after full construction, so threads on the unlocked
                            // path never see a half-built cache.
                            instance = newInstance;

                            // Subscribed once, in the same locked block that creates the instance,
                            // so the shutdown handler always finds instance set.
                            Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Read without a lock; a caller may get the collection from before or after a concurrent
        /// Refresh, never a mix of both.
        /// </summary>
        public ReadOnlyCollection<Role> Roles => roles;

        /// <summary>
        /// Interlocked.Read keeps the 64-bit read atomic on 32-bit processes; the value starts at 1
        /// and goes up by one after each successful reload.
        /// </summary>
        public long Version => Interlocked.Read(ref version);

        /// <summary>
        /// Runs on the timer thread, but can also be called directly. Exceptions propagate to the
        /// caller after the tracker is reset, and Version and Reloaded change only when the new
        /// roles were read successfully.
        /// </summary>
        internal void Refresh()
        {
            if (changesTracker.IsUpToDate) {
                return;
            }
            // The tracker is brought up to date before the read, so if the read fails it would
            // otherwise report up to date and the old roles would stay until the next directory
            // change.
            changesTracker.Reload();
            // The caches are cleared before ReadRoles, because the new roles get these same cache
            // objects through the builder.
            scopeCache.Reset();
            scopeItemBaseObjectCache.ResetCache();
            try {
                roles = ReadRoles();
            } catch {
                // Undoes the Reload above so that a later tick does not take the up-to-date
                // shortcut and tries the read again.
                changesTracker.Reset();
                throw;
            }
            // RolesChangesTracker compares snapshots against this number, so remote callers see
            // the change once it is incremented.
            Interlocked.Increment(ref version);
            // Handlers run synchronously on the refreshing thread; an exception from them leaves
            // Refresh after the new roles and version are already in place.
            OnReloaded(EventArgs.Empty);
        }

        #endregion

        #region Reading roles and related objects

        /// <summary>
        /// One uncached search returns all four object types, which are then sorted into four maps
        /// keyed by DN and linked by RoleListBuilder. Results of any other object type are ignored.
        /// </summary>
        private ReadOnlyCollection<Role> ReadRoles()
        {
            // read the following object types under configuration
            DirectorySearcher searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"))
                .AddPropertiesToLoad("objectGuid", "objectClass",
                    "adm-Enabled", "adm-RolePermissions", "adm-RoleAssignments", "adm-ParentRoles",
                    "adm-TrusteeSid", "adm-TrusteeDomainSid", "adm-ActivityScopeItems", "adm-AssignmentRole",
                    "adm-AccessMask", "adm-AccessType", "adm-ObjectTypeGuid",
                    "adm-InheritedObjectTypeGuid", "adm-PermissionRole",
                    "adm-ScopeBaseObjectGuid", "adm-ScopeBaseObjectDomain",
                    "adm-ScopeInheritance", "adm-ScopeType", "adm-ScopeExclude"
                )
                .DoNotCacheResults()
                .Criteria(new Criteria().AddTypes(new[] { admRoleObjectType, admRoleAssigmnentObjectType,
                    admActivityScopeObjectType, admRolePermissionObjectType })).Build();

            // DN keys are compared case-insensitively, so DNs read from the link attributes find
            // their objects whatever their letter case.
            Dictionary<string, AdmSearchResult> rolesMap = new Dictionary<string, AdmSearchResult>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, AdmSearchResult> permissionsMap = new Dictionary<string, AdmSearchResult>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, AdmSearchResult> assignmentsMap = new Dictionary<string, AdmSearchResult>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, AdmSearchResult> scopeItemsMap = new Dictionary<string, AdmSearchResult>(StringComparer.OrdinalIgnoreCase);
            foreach (AdmSearchResult result in searcher) {
                if (StringComparer.OrdinalIgnoreCase.Equals(admRoleObjectType, result.ObjectType)) {
                    // Dictionary.Add throws on a duplicate DN, which ends the whole read with an
                    // exception.
                    rolesMap.Add(result.AdsPath.DN, result);
                } else if (StringComparer.OrdinalIgnoreCase.Equals(admRolePermissionObjectType, result.ObjectType)) {
                    permissionsMap.Add(result.AdsPath.DN, result);
                } else if (StringComparer.OrdinalIgnoreCase.Equals(admRoleAssigmnentObjectType, result.ObjectType)) {
                    assignmentsMap.Add(result.AdsPath.DN, result);
                } else if (StringComparer.OrdinalIgnoreCase.Equals(admActivityScopeObjectType, result.ObjectType)) {
                    scopeItemsMap.Add(result.AdsPath.DN, result);
                }
            }
            // Passing this gives the builder the cache's current scope caches for the roles it
            // creates.
            RoleListBuilder builder = new RoleListBuilder(rolesMap, permissionsMap, assignmentsMap, scopeItemsMap, this);
            return builder.BuildRoles().AsReadOnly();
        }

        /// <remarks>
        /// Implementation note: since the DirectorySearcher intentionally doesn't read
        /// the members of a group we have to obtain access permissions for a group
        /// from our own attribute adm-RolePermission.
        /// Therefore, for composite roles we have to retrieve all their related permission objects in one step.
        /// </remarks>
        private class RoleListBuilder
        {
            /// <summary>
            /// The four maps are only looked up, never changed; one ActivityScopeCalculationContext
            /// is created here and shared by every role this builder creates.
            /// </summary>
            public RoleListBuilder(Dictionary<string, AdmSearchResult> rolesMap,
                Dictionary<string, AdmSearchResult> permissionsMap,
                Dictionary<string, AdmSearchResult> assignmentsMap,
                Dictionary<string, AdmSearchResult> scopeItemsMap,
                RolesCache rolesCache)
            {
                this.rolesMap = rolesMap;
                this.permissionsMap = permissionsMap;
                this.assignmentsMap = assignmentsMap;
                this.scopeItemsMap = scopeItemsMap;
                this.scopeFilterByMembershipContext = new ActivityScopeCalculationContext(rolesCache.scopeCache, rolesCache.scopeItemBaseObjectCache);
            }

            /// <summary>
            /// Every role is built, in any order, through CreateAndInsertRole; parents get built on
            /// demand, so roles already present are skipped.
            /// </summary>
            public List<Role> BuildRoles()
            {
                // Recreated on each call; null values mark roles whose construction is still in
                // progress.
                resultMap = new Dictionary<string, Role>(rolesMap.Count, StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, AdmSearchResult> entry in rolesMap) {
                    CreateAndInsertRole(entry.Key, entry.Value);
                }
                var roles = new List<Role>(resultMap.Count);
                foreach (KeyValuePair<string, Role> entry in resultMap) {
                    Role role = entry.Value;
                    if (role != null) // skip roles with invalid configuration
                    {
                        roles.Add(role);
                    }
                }
                return roles;
            }

            /// <summary>
            /// creates the role object and stores it in the result map (unless it is already there)
            /// </summary>
            private void CreateAndInsertRole(string roleDN, AdmSearchResult roleSearchResult)
            {
                // A role built earlier as some other role's parent is already here and is not
                // built again.
                if (resultMap.ContainsKey(roleDN)) {
                    return;
                }
                // The null placeholder marks this role as in progress, so a parent chain that
                // leads back to it finds the key and stops recursing.
                resultMap.Add(roleDN, null);    // prevent infinite recursion

                Guid roleId = new Guid((byte[])roleSearchResult.Properties["objectGuid"].Value);
                // A role without adm-Enabled counts as enabled.
                bool isDisabled = false;
                if (roleSearchResult.Properties.Contains("adm-Enabled")) {
                    isDisabled = !(bool)roleSearchResult.Properties["adm-Enabled"].Value;
                }

                // The role's own permissions come first; parent permissions are appended after
                // them.
                List<RolePermission> composedPermissions = GetRolePermissions(roleSearchResult);
                List<RoleAssignment> roleAssignments;

                // a composite role can increase its set of permissions using its parent roles
                if (roleSearchResult.Properties.Contains("adm-ParentRoles")) {
                    IList parentDns = roleSearchResult.Properties["adm-ParentRoles"].Values;
                    // Parent permissions already contain their own parents' permissions, so
                    // inheritance is transitive. Example: A has permission P1, B has P2 and parent
                    // A, C has P3 and parent B, so C ends with P3, P2, P1. A parent listed twice,
                    // or reached by two paths, adds its permissions twice; nothing removes
                    // duplicates.
                    foreach (string parentDn in parentDns) {
                        if (!resultMap.ContainsKey(parentDn)) {
                            AdmSearchResult parentRoleSearchResult;
                            if (!rolesMap.TryGetValue(parentDn, out parentRoleSearchResult)) {
                                continue; // Artifacts leave garbage in adm-ParentRoles for the deleted role
                            }

                            // Recursion builds the whole parent chain before this role, so the
                            // lookup below finds a finished Role unless there is a cycle.
                            CreateAndInsertRole(parentDn, parentRoleSearchResult);
                        }

                        // create could take previously inserted (null) value, if there was a circular reference
                        Role parentRole = resultMap[parentDn];
                        // In a cycle the outcome depends on build order. Example: A lists B as
                        // parent and B lists A; if A is built first, B sees A's null placeholder
                        // and gets only its own permissions, and A then gets its own plus B's.
                        if (parentRole != null) {
                            composedPermissions.AddRange(parentRole.Permissions);
                        }
                    }
                }

                // Assignments come only from the role itself; parent roles contribute permissions,
                // not assignments.
                roleAssignments = GetRoleAssignments(roleSearchResult);

                Role role = new Role(roleId, isDisabled, composedPermissions, roleAssignments, scopeFilterByMembershipContext);
                resultMap[roleDN] = role;
            }

            /// <summary>
            /// Resolves each DN in adm-RolePermissions through permissionsMap, skipping DNs that
            /// aren't found and permissions that CreateRolePermission rejects. A permission whose
            /// object type is a key in AccessControlQueries.PropertySetsMap is replaced by one copy
            /// per mapped GUID with the same mask, access type and inherited type; for example, a
            /// type mapped to three GUIDs yields three permissions and the original is not kept.
            /// </summary>
            private List<RolePermission> GetRolePermissions(AdmSearchResult roleSearchResult)
            {
                var rolePermissions = new List<RolePermission>();

                if (roleSearchResult.Properties.Contains("adm-RolePermissions")) {
                    IList permissionDNs = roleSearchResult.Properties["adm-RolePermissions"].Values;
                    foreach (string permissionDn in permissionDNs) {
                        AdmSearchResult permissionSearchResult;
                        if (permissionsMap.TryGetValue(permissionDn, out permissionSearchResult)) {
                            RolePermission rolePermission = CreateRolePermission(permissionSearchResult);
                            if (rolePermission != null) {
                                Guid[] propertySetIds;
                                if (AccessControlQueries.PropertySetsMap.TryGetValue(rolePermission.ObjectType, out propertySetIds)) {
                                    foreach (Guid propertySetId in propertySetIds) {
                                        rolePermissions.Add(new RolePermission(rolePermission.AccessMask,
                                            rolePermission.AccessType, propertySetId, rolePermission.InheritedObjectType));
                                    }
                                } else {
                                    rolePermissions.Add(rolePermission);
                                }
                            }
                        }
                    }
                }
                return rolePermissions;
            }

            /// <summary>
            /// Returns null, so the permission is skipped, when the mask or access type is missing
            /// or either GUID has the wrong byte length. Missing GUID attributes become Guid.Empty.
            /// </summary>
            private static RolePermission CreateRolePermission(AdmSearchResult permissionSearchResult)
            {
                ADS_RIGHTS_ENUM accessMask;
                if (permissionSearchResult.Properties.Contains("adm-AccessMask")) {
                    accessMask = (ADS_RIGHTS_ENUM)permissionSearchResult.Properties["adm-AccessMask"].Value;
                } else {
                    return null;
                }

                // mask out extended generic rights
                if ((accessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_ALL) != 0) {
                    accessMask &= ~ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_ALL;
                    accessMask |= GenericAllRights;
                }
                if ((accessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_WRITE) != 0) {
                    accessMask &= ~ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_WRITE;
                    accessMask |= GenericWriteRights;
                }
                if ((accessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_READ) != 0) {
                    accessMask &= ~ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_READ;
                    accessMask |= GenericReadRights;
                }
                if ((accessMask & ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_EXECUTE) != 0) {
                    accessMask &= ~ADS_RIGHTS_ENUM.ADS_RIGHT_GENERIC_EXECUTE;
                    accessMask |= GenericExecuteRights;
                }

                // A permission without an access type is dropped, like one without a mask.
                ADM_PERMISSION_TYPE_ENUM permissionType;
                if (permissionSearchResult.Properties.Contains("adm-AccessType")) {
                    permissionType = (ADM_PERMISSION_TYPE_ENUM)permissionSearchResult.Properties["adm-AccessType"].Value;
                } else {
                    return null;
                }

                Guid objectTypeId = Guid.Empty;
                if (permissionSearchResult.Properties.Contains("adm-ObjectTypeGuid")) {
                    AdmSearchResultProperty objectGuidProperty = permissionSearchResult.Properties["adm-ObjectTypeGuid"];
                    try {
                        objectTypeId = new Guid((byte[])objectGuidProperty.Value);
                    } catch (ArgumentException) 	/* thrown if byte array not of correct length, never for valid GUID */	{
                        return null;
                    }
                }

                Guid inheritedObjectTypeId = Guid.Empty;
                if (permissionSearchResult.Properties.Contains("adm-InheritedObjectTypeGuid")) {
                    AdmSearchResultProperty inheritedObjectGuidProperty = permissionSearchResult.Properties["adm-InheritedObjectTypeGuid"];
                    try	{
                        inheritedObjectTypeId = new Guid((byte[])inheritedObjectGuidProperty.Value);
                    } catch (ArgumentException) 	/* thrown if byte array not of correct length, never for valid GUID */	{
                        return null;
                    }
                }

                return new RolePermission(accessMask, permissionType, objectTypeId, inheritedObjectTypeId);
            }

            /// <summary>
            /// Each DN in adm-RoleAssignments is resolved through assignmentsMap; DNs that are not
            /// found and assignments that CreateAssignment rejects are skipped.
            /// </summary>
            private List<RoleAssignment> GetRoleAssignments(AdmSearchResult roleSearchResult)
            {
                var roleAssignments = new List<RoleAssignment>(assignmentsMap.Count);

                if (roleSearchResult.Properties.Contains("adm-RoleAssignments"))
                {
                    IList assignmentDNs = roleSearchResult.Properties["adm-RoleAssignments"].Values;
                    foreach (string assignmentDN in assignmentDNs) {
                        AdmSearchResult assignmentSearchResult;
                        if (assignmentsMap.TryGetValue(assignmentDN, out assignmentSearchResult)) {
                            RoleAssignment asgmnt = CreateAssignment(assignmentSearchResult);
                            if (asgmnt != null) {
                                roleAssignments.Add(asgmnt);
                            }
                        }
                    }
                }
                return roleAssignments;
            }

            /// <summary>
            /// Returns null, so the assignment is dropped, when the trustee SID is missing or can't
            /// be parsed, when a domain SID is present but can't be parsed, or when a builtin
            /// trustee has no domain SID.
            /// </summary>
            private RoleAssignment CreateAssignment(AdmSearchResult assignmentSearchResult)
            {
                Sid trusteeSid;
                if (assignmentSearchResult.Properties.Contains("adm-TrusteeSid")) {
                    AdmSearchResultProperty trusteeSidProperty = assignmentSearchResult.Properties["adm-TrusteeSid"];
                    try	{
                        trusteeSid = new Sid((byte[])trusteeSidProperty.Value, 0);
                    } catch (ArgumentException) {
                        return null;
                    }
                } else {
                    return null;
                }

                Sid trusteeDomainSid = null;
                if (assignmentSearchResult.Properties.Contains("adm-TrusteeDomainSid")) {
                    AdmSearchResultProperty trusteeDomainSidProperty = assignmentSearchResult.Properties["adm-TrusteeDomainSid"];
                    try {
                        trusteeDomainSid = new Sid((byte[])trusteeDomainSidProperty.Value, 0);
                    } catch (ArgumentException) {
                        return null;
                    }
                }

                // Builtin SIDs are the same in every domain, so a builtin trustee is qualified
                // with its domain SID; without one the assignment can't be tied to a domain and is
                // dropped.
                if (trusteeSid.IsBuiltin()) {
                    if (trusteeDomainSid == null) {
                        return null;
                    }
                    trusteeSid = new FullQualifiedBuiltinSid(trusteeSid.SecurityIdentifier, trusteeDomainSid.SecurityIdentifier);
                }

                List<AdmSearchResult> scopeItems;
                // Scope item DNs that are not found in scopeItemsMap are skipped, and an
                // assignment without adm-ActivityScopeItems gets an ActivityScope with no items.
                if (assignmentSearchResult.Properties.Contains("adm-ActivityScopeItems")) {
                    IList scopeItemsDNs = assignmentSearchResult.Properties["adm-ActivityScopeItems"].Values;
                    scopeItems = new List<AdmSearchResult>(scopeItemsDNs.Count);
                    foreach (string scopeItemDN in scopeItemsDNs)
                    {
                        AdmSearchResult scopeItemSearchResult;
                        if (scopeItemsMap.TryGetValue(scopeItemDN, out scopeItemSearchResult))
                        {
                            scopeItems.Add(scopeItemSearchResult);
                        }
                    }
                }
                else
                {
                    scopeItems = new List<AdmSearchResult>(0);
                }

                var scope = new ActivityScope(scopeItems);
                return new RoleAssignment(trusteeSid, scope);
            }

            // specific rights that replace the generic ones
            private const ADS_RIGHTS_ENUM GenericReadRights = (ADS_RIGHTS_ENUM)0x20094;
            private const ADS_RIGHTS_ENUM GenericWriteRights = (ADS_RIGHTS_ENUM)0x20028;
            private const ADS_RIGHTS_ENUM GenericExecuteRights = (ADS_RIGHTS_ENUM)0x20004;
            /// <summary>
            /// Used only by CreateRolePermission, where each constant replaces the matching generic
            /// bit.
            /// </summary>
            private const ADS_RIGHTS_ENUM GenericAllRights = (ADS_RIGHTS_ENUM)0x10F0FFF;

            private readonly Dictionary<string, AdmSearchResult> rolesMap;
            private readonly Dictionary<string, AdmSearchResult> permissionsMap;
            private readonly Dictionary<string, AdmSearchResult> assignmentsMap;
            private readonly Dictionary<string, AdmSearchResult> scopeItemsMap;

            /// <summary>
            /// Null until BuildRoles runs.
            /// </summary>
            private Dictionary<string, Role> resultMap;	// the result

            private readonly ActivityScopeCalculationContext scopeFilterByMembershipContext;
        }

        #endregion

        #region Disposing

        /// <summary>
        /// The disposed flag makes repeated calls no-ops. The timer is released under the same lock
        /// that RefreshTimer_Elapsed takes, so a tick that is still running sees null and does not
        /// re-enable it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                lock (refreshTimerSyncRoot)
                {
                    refreshTimer.Dispose();
                    refreshTimer = null;
                }
                if (scopeCache != null)
                {
                    scopeCache.Dispose();
                    scopeCache = null;
                }
                if (scopeItemBaseObjectCache != null)
                {
                    scopeItemBaseObjectCache.Dispose();
                    scopeItemBaseObjectCache = null;
                }
            }
            disposed = true;
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised after every tick, whether the refresh succeeded, was skipped or failed, and after
        /// the timer has been re-enabled.
        /// </summary>
        public event EventHandler RefreshTimerElapsed;
        private void OnRefreshTimerElapsed(EventArgs args)
        {
            var handler = RefreshTimerElapsed;
            if (handler != null)
            {
                handler.Invoke(this, args);
            }
        }

        /// <summary>
        /// Raised only after a successful reread, never when Refresh returns early or fails.
        /// </summary>
        public event EventHandler Reloaded;
        private void OnReloaded(EventArgs args)
        {
            var handler = Reloaded;
            if (handler != null)
            {
                handler.Invoke(this, args);
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Runs on a thread-pool thread. The finally block keeps the refresh loop going after a
        /// failure, so the read is retried 5 seconds later.
        /// </summary>
        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                Refresh();
            }
            catch (Exception exc)
            {
                // Failures after disposal are not logged.
                if (!disposed)
                {
                    Logger.Log(LogMessagesService.ErrorRefreshRolesCache, new LogMessageOptions { Exception = exc }, (object)null);
                }
            }
            finally
            {
                lock (refreshTimerSyncRoot)
                {
                    // Dispose sets the field to null under this lock, so a tick that finishes
                    // after disposal does not restart the timer.
                    if (refreshTimer != null) // RefreshTimer_Elapsed could be invoked after object disposal
                    {
                        refreshTimer.Enabled = true;
                    }
                }
                OnRefreshTimerElapsed(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Marks the tracker the same way a failed Refresh does, so a domain status change is
        /// handled like a change to the roles.
        /// </summary>
        private void ManagedDomain_StatusChanged(object sender, ManagedDomainStatusEventArgs e)
        {
            changesTracker.Reset();
        }

        //for some reason the registration doesn't work when it is made in static consturctor
        private static void Initializer_ServiceShuttingDown(object sender, EventArgs e)
        {
            // Only ever subscribed after instance is assigned, so instance is not null here.
            instance.Dispose();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Matched case-insensitively against each search result's object type in ReadRoles.
        /// </summary>
        private const string admRoleObjectType = "adm-Role";
        private const string admRoleAssigmnentObjectType = "adm-RoleAssignment";
        private const string admActivityScopeObjectType = "adm-ActivityScopeItem";
        private const string admRolePermissionObjectType = "adm-RolePermission";

        private static readonly object instanceSyncRoot = new object();
        private static RolesCache instance;

        /// <summary>
        /// Replaced as a whole by Refresh; read by Roles without a lock.
        /// </summary>
        private ReadOnlyCollection<Role> roles;
        private readonly object refreshTimerSyncRoot = new object();
        private System.Timers.Timer refreshTimer;
        /// <summary>
        /// Milliseconds; the delay runs from the end of one refresh to the start of the next
        /// because the timer is one-shot.
        /// </summary>
        private const int refreshTimerInterval = 5000;
        private long version = 1;

        private readonly DirectoryChangesTracker changesTracker;
        private ScopeCache scopeCache;
        private ActivityScopeItemBaseObjectCache scopeItemBaseObjectCache;
        private bool disposed;

        #endregion
    }
    /// <summary>
    /// Gives remote callers the cache Version as an opaque state snapshot. Any call creates the
    /// cache through Instance if it does not exist yet.
    /// </summary>
    internal class RolesChangesTracker : Daldalio.Adaxes.Remoting.AdmMarshalByRefObject, Daldalio.Adaxes.Interop.Adsi.Utils.IAdmDirectoryChangesTracker
    {
        public object GetStateSnapshot()
        {
            return RolesCache.Instance.Version;
        }
        /// <summary>
        /// Returns true only when the snapshot is a boxed long equal to the current Version;
        /// otherwise it stores the current Version in the argument and returns false. Example:
        /// snapshot 3, Version 4 gives false and the argument becomes 4, and the next call with 4
        /// returns true until another reload.
        /// </summary>
        public bool IsUpToDate(ref object stateSnapshotArg)
        {
            long currentVersion = RolesCache.Instance.Version;
            {
                object snapshotObj = stateSnapshotArg;
                if (snapshotObj is long) {
                    long snapshotVersion = (long)snapshotObj;
                    if (snapshotVersion == currentVersion)
                    {
                        return true;
                    }
                }
            }
            stateSnapshotArg = currentVersion;
            return false;
        }
    }
}
