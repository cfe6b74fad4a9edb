/*
 * Answers the current user's permission questions against a wrapped aggregate allowed-operations
 * object: create, move, delete and restore by object type, property changes, rename, extended
 * rights and Exchange operations. Type-based answers come from four lazily filled
 * AllowedObjectTypesInfo caches. Extended rights and Exchange operations come from two lazily
 * filled hash sets, each fetched from the adaptee on the first query that needs it. Property,
 * modify-any and rename checks go to the adaptee on every call. Each adaptee call is traced on
 * entry and exit, and any exception it raises is traced and then rethrown after
 * Context.AdsiConvert.NormalizeException.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

/// <summary>
/// Represents a wrapper for the <see cref="IAdmAggregateAllowedOperationsInfo"/> and the related interfaces.
/// </summary>
[ServiceRegistration(typeof(IAggregateAllowedOperations))]
public class AggregateAllowedOperations
    : BaseAdsiAdapter<IAdmAggregateAllowedOperationsInfo4>, IAggregateAllowedOperations
{
    /// <summary>
    /// Per-operation object type caches. Each stays null until its matching property below first
    /// needs it. It is left null if the adaptee call throws, so the next query tries the fetch
    /// again.
    /// </summary>
    private AllowedObjectTypesInfo? createInfo;
    private AllowedObjectTypesInfo? moveInfo;
    private AllowedObjectTypesInfo? deleteInfo;
    private AllowedObjectTypesInfo? restoreInfo;
    /// <summary>
    /// Granted extended-right GUIDs, built on first use by CanExtendedRightOperationBeExecuted and
    /// then only read.
    /// </summary>
    private HashSet<Guid>? allowedExtendedRights;
    /// <summary>
    /// Granted Exchange operations, built on first use by CanExchangeOperationBeExecuted;
    /// CanAnyExchangePropertyBeModified reads them through that method.
    /// </summary>
    private HashSet<ADM_EXCHANGEOPS_ENUM>? allowedExchangeOps;

    /// <summary>
    /// The adaptee is cast to the fourth interface version here. An object that does not implement
    /// IAdmAggregateAllowedOperationsInfo4 therefore fails with InvalidCastException at
    /// construction rather than at a later query.
    /// </summary>
    public AggregateAllowedOperations(IAdmAggregateAllowedOperationsInfo adaptee, AdsiAdapterContext context) :
            base((IAdmAggregateAllowedOperationsInfo4)adaptee, context)
    {
    }

    public bool CanObjectOfTypeBeCreated(string objectType)
    {
        // The argument check runs before CreateInfo is read, so a call that fails it never
        // triggers the adaptee fetch.
        ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

        // With a cached list of ["user", "group"], "User" gives true and "computer" gives false. A
        // null list from the adaptee makes every type true.
        return CreateInfo.IsAllowed(objectType);
    }

    public bool CanAnyObjectBeCreated()
    {
        // True when the adaptee returned null (all types allowed) or a non-empty list; an empty
        // array gives false.
        return CreateInfo.IsAnyAllowed();
    }

    public bool CanObjectOfTypeBeMoved(string objectType)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

        // Same rules as creation, applied to the list fetched by MoveInfo.
        return MoveInfo.IsAllowed(objectType);
    }

    public bool CanAnyObjectBeMoved()
    {
        return MoveInfo.IsAnyAllowed();
    }

    public bool CanPropertyOfObjectTypeBeModified(string objectType, string propertyName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

        Context.Logger.Trace(LogStrings.EnterMethodTemplate,
            nameof(IAdmAggregateAllowedOperationsInfo4) + "." + nameof(CanPropertyOfObjectTypeBeModified));
        try
        {
            // Not cached: each call asks the adaptee, so the answer reflects the adaptee at call
            // time.
            bool result = Adaptee.CanPropertyOfObjectTypeBeModified(objectType, propertyName);
            Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                nameof(IAdmAggregateAllowedOperationsInfo4) + "." + nameof(CanPropertyOfObjectTypeBeModified));

            return result;
        }
        catch (Exception e)
        {
            Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                nameof(IAdmAggregateAllowedOperationsInfo4) + "." + nameof(CanPropertyOfObjectTypeBeModified), e);
            // NormalizeException returns the exception to throw, so callers see the converted
            // form; the trace above logs the original exception.
            throw Context.AdsiConvert.NormalizeException(e);
        }
    }

    public bool CanAnyObjectBeModified()
    {
        Context.Logger.Trace(LogStrings.EnterMethodTemplate,
            nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(Adaptee.CanPropertyBeModified));
        try
        {
            // Passes null as the property name and returns whatever the adaptee reports for it;
            // nothing is cached.
            bool result = Adaptee.CanPropertyBeModified(null);
            Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(Adaptee.CanPropertyBeModified));

            return result;
        }
        catch (Exception e)
        {
            Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(Adaptee.CanPropertyBeModified), e);
            throw Context.AdsiConvert.NormalizeException(e);
        }
    }

    public bool CanAnyObjectBeRenamed()
    {
        Context.Logger.Trace(LogStrings.EnterMethodTemplate,
            nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(CanAnyObjectBeRenamed));
        try
        {
            // The trace label uses this method's own name, which is the same as the adaptee method
            // it calls.
            bool result = Adaptee.CanAnyObjectBeRenamed();
            Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(CanAnyObjectBeRenamed));

            return result;
        }
        catch (Exception e)
        {
            Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(CanAnyObjectBeRenamed), e);
            throw Context.AdsiConvert.NormalizeException(e);
        }
    }

    public bool CanExtendedRightOperationBeExecuted(Guid extendedRight)
    {
        // note: ignoring concurrency errors, because they are not critical
        if (allowedExtendedRights == null)
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(Adaptee.GetGrantedExtendedRights));
            string[] rightsGuids;
            try
            {
                rightsGuids = Adaptee.GetGrantedExtendedRights();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                    nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(Adaptee.GetGrantedExtendedRights));
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                    nameof(IAdmAggregateAllowedOperationsInfo) + "." + nameof(Adaptee.GetGrantedExtendedRights), e);
                throw Context.AdsiConvert.NormalizeException(e);
            }

            // The set is sized to the returned array. Each string is parsed by the Guid
            // constructor, so later lookups compare GUID values rather than text casing or brace
            // formatting.
            allowedExtendedRights = new HashSet<Guid>(rightsGuids.Length);
            foreach (var rightGuid in rightsGuids)
            {
                allowedExtendedRights.Add(new Guid(rightGuid));
            }
        }

        // After the first fill, calls skip the fetch and answer from the set; a GUID that was not
        // granted gives false.
        return allowedExtendedRights.Contains(extendedRight);
    }

    public bool CanObjectOfTypeBeDeleted(string objectType)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

        // Same rules as creation, applied to the list fetched by DeleteInfo.
        return DeleteInfo.IsAllowed(objectType);
    }

    public bool CanAnyObjectBeDeleted()
    {
        return DeleteInfo.IsAnyAllowed();
    }

    public bool CanObjectOfTypeBeRestored(string objectType)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(objectType, nameof(objectType));

        // Same rules as creation, applied to the list fetched by RestoreInfo.
        return RestoreInfo.IsAllowed(objectType);
    }

    public bool CanAnyObjectBeRestored()
    {
        return RestoreInfo.IsAnyAllowed();
    }

    public bool CanExchangeOperationBeExecuted(ADM_EXCHANGEOPS_ENUM operation)
    {
        // NOTE: ignoring concurrency errors, because they are not critical
        if (allowedExchangeOps == null)
        {
            // note: need to cast it to the second interface, because the first one doesn't support these operations
            var info = (IAdmAggregateExchangeAllowedOperationsInfo)Adaptee;
            Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                nameof(IAdmAggregateExchangeAllowedOperationsInfo) + "." +
                nameof(IAdmAggregateExchangeAllowedOperationsInfo.GetAllowedExchangeOperations));
            ADM_EXCHANGEOPS_ENUM[] ops;
            try
            {
                // The result is stored as a hash set below, so every later check is a lookup
                // rather than an array scan.
                ops = info.GetAllowedExchangeOperations();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                    nameof(IAdmAggregateExchangeAllowedOperationsInfo) + "." +
                    nameof(IAdmAggregateExchangeAllowedOperationsInfo.GetAllowedExchangeOperations));
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                    nameof(IAdmAggregateExchangeAllowedOperationsInfo) + "." +
                    nameof(IAdmAggregateExchangeAllowedOperationsInfo.GetAllowedExchangeOperations), e);
                throw Context.AdsiConvert.NormalizeException(e);
            }

            // Duplicate operations in the returned array collapse into one entry.
            allowedExchangeOps = new HashSet<ADM_EXCHANGEOPS_ENUM>(ops);
        }

        return allowedExchangeOps.Contains(operation);
    }

    /// <summary>
    /// Only single property-level operations count here; the create and delete values are skipped
    /// so they cannot make this return true (the declared enum holds no none, all or grouped modify
    /// values).
    /// </summary>
    public bool CanAnyExchangePropertyBeModified()
    {
        // not the most efficient way to get the info, but it should be rarely needed anyway
        foreach (ADM_EXCHANGEOPS_ENUM op in Enum.GetValues(typeof(ADM_EXCHANGEOPS_ENUM)))
        {
            // The first call that reaches CanExchangeOperationBeExecuted fills the cached set;
            // later iterations and later calls only look it up. The loop stops at the first
            // allowed operation.
            if (op != ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX &&
                op != ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX &&
                CanExchangeOperationBeExecuted(op))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fetches and caches the creatable object types. MoveInfo, DeleteInfo and RestoreInfo below
    /// follow the same pattern with their own adaptee methods.
    /// </summary>
    private AllowedObjectTypesInfo CreateInfo
    {
        get
        {
            if (createInfo == null)
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                    nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                    nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeCreated) + "()");
                string[]? idsOrClassesOfAllowedObjects;
                try
                {
                    // The adaptee may return null, which AllowedObjectTypesInfo reads as all types
                    // allowed. That is distinct from an empty array, which means none.
                    idsOrClassesOfAllowedObjects = Adaptee.GetObjectTypesAllowedToBeCreated();
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeCreated) + "()");
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeCreated) + "()", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }

                // Assigned only after a successful fetch, so a throwing adaptee call leaves the
                // cache null for a retry.
                createInfo = new AllowedObjectTypesInfo(idsOrClassesOfAllowedObjects);
            }

            return createInfo;
        }
    }

    private AllowedObjectTypesInfo MoveInfo
    {
        get
        {
            if (moveInfo == null)
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                    nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                    nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeMoved) + "()");
                string[]? idsOrClassesOfAllowedObjects;
                try
                {
                    idsOrClassesOfAllowedObjects = Adaptee.GetObjectTypesAllowedToBeMoved();
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeMoved) + "()");
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeMoved) + "()", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }

                // As with creation, the cache is set only after the fetch succeeds.
                moveInfo = new AllowedObjectTypesInfo(idsOrClassesOfAllowedObjects);
            }

            return moveInfo;
        }
    }

    private AllowedObjectTypesInfo DeleteInfo
    {
        get
        {
            if (deleteInfo == null)
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                    nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                    nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeDeleted) + "()");
                string[]? idsOrClassesOfAllowedObjects;
                try
                {
                    idsOrClassesOfAllowedObjects = Adaptee.GetObjectTypesAllowedToBeDeleted();
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeDeleted) + "()");
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeDeleted) + "()", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }

                // As with creation, the cache is set only after the fetch succeeds.
                deleteInfo = new AllowedObjectTypesInfo(idsOrClassesOfAllowedObjects);
            }

            return deleteInfo;
        }
    }

    private AllowedObjectTypesInfo RestoreInfo
    {
        get
        {
            if (restoreInfo == null)
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate,
                    nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                    nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeRestoredFromDeleted) + "()");
                string[]? idsOrClassesOfAllowedObjects;
                try
                {
                    // Uses the restore-from-deleted list; RestoreInfo has no other source.
                    idsOrClassesOfAllowedObjects = Adaptee.GetObjectTypesAllowedToBeRestoredFromDeleted();
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeRestoredFromDeleted) + "()");
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate,
                        nameof(IAdmAggregateAllowedOperationsInfo4) + "." +
                        nameof(IAdmAggregateAllowedOperationsInfo4.GetObjectTypesAllowedToBeRestoredFromDeleted) + "()", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }

                // As with creation, the cache is set only after the fetch succeeds.
                restoreInfo = new AllowedObjectTypesInfo(idsOrClassesOfAllowedObjects);
            }

            return restoreInfo;
        }
    }

    /// <summary>
    /// Holds one fetched type list under a null-means-all rule. Names match with an ordinal,
    /// case-insensitive comparison.
    /// </summary>
    private class AllowedObjectTypesInfo
    {
        private readonly HashSet<string> allowedObjectTypes =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private readonly bool allAreAllowed;

        public AllowedObjectTypesInfo(string[]? allowedObjectTypes)
        {
            if (allowedObjectTypes == null)
            {
                // A null list bypasses the set check entirely, and the set stays empty.
                allAreAllowed = true;
            }
            else
            {
                // Under the case-insensitive comparer, "User" and "user" in the input count as one
                // entry.
                this.allowedObjectTypes.UnionWith(allowedObjectTypes);
            }
        }

        public bool IsAllowed(string objectType)
        {
            if (allAreAllowed)
            {
                return true;
            }

            // For an allowed list of ["Contact"], IsAllowed("contact") is true and
            // IsAllowed("user") is false.
            return allowedObjectTypes.Contains(objectType);
        }

        public bool IsAnyAllowed()
        {
            // Returns false only for an empty, non-null list.
            return allAreAllowed || allowedObjectTypes.Count > 0;
        }
    }
}
