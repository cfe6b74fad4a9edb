/*
 * Recovers LDAP requests that failed because their target DN no longer exists, by finding a new DN
 * for the same object and returning the edited request. HandleError reads the result code from a
 * DirectoryOperationException. On NoSuchObject it rewrites the DN of a search, modify, delete or
 * compare request. On NoSuchObject, or on Other with additional error code 8329, it rewrites both
 * the DN and the new parent DN of a modify-DN request. TryRecoverDN maps the old DN to an object
 * GUID through dnRecover, searches the connector's queries for that GUID, and reports any new DN
 * back to dnRecover. A null result means no rewritten request is offered.
 */
using System;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise;

internal class DirectoryRequestErrorHandler : IDirectoryRequestErrorHandler
{
    /// <summary>
    /// Supplies the Queries object that TryRecoverDN uses to look up an object by GUID in a domain,
    /// a forest or the backend.
    /// </summary>
    private readonly OnPremiseDirectoryConnector connector;
    /// <summary>
    /// Maps an old DN to an object GUID, and is told of each DN that was successfully recovered.
    /// </summary>
    private readonly IDirectoryObjectDNRecover dnRecover;

    public DirectoryRequestErrorHandler(
        OnPremiseDirectoryConnector connector,
        IDirectoryObjectDNRecover dnRecover
    )
    {
        this.connector = connector;
        this.dnRecover = dnRecover;
    }

    public virtual DirectoryRequest HandleError(
        DirectoryRequest failedRequest,
        DirectoryException exception
    )
    {
        // because we are catching all directory exceptions
        DirectoryOperationException operationException = exception as DirectoryOperationException;

        // Only an operation exception carries a server response with a result code, so any other
        // DirectoryException yields null.
        if (operationException == null)
        {
            return null;
        }

        if (operationException.Response.ResultCode == ResultCode.NoSuchObject)
        {
            switch (failedRequest)
            {
                // The failed request instance itself is mutated and returned, so the caller gets
                // the same object back with the recovered DN.
                case SearchRequest searchRequest:
                    string recoveredSearchDN = TryRecoverDN(searchRequest.DistinguishedName);

                    if (recoveredSearchDN != null)
                    {
                        searchRequest.DistinguishedName = recoveredSearchDN;
                        return searchRequest;
                    }

                    return null;

                case ModifyRequest modifyRequest:
                    string recoveredModifyDN = TryRecoverDN(modifyRequest.DistinguishedName);

                    if (recoveredModifyDN != null)
                    {
                        modifyRequest.DistinguishedName = recoveredModifyDN;
                        return modifyRequest;
                    }

                    return null;

                case DeleteRequest deleteRequest:
                    string recoveredDeleteDN = TryRecoverDN(deleteRequest.DistinguishedName);

                    if (recoveredDeleteDN != null)
                    {
                        deleteRequest.DistinguishedName = recoveredDeleteDN;
                        return deleteRequest;
                    }

                    return null;

                case CompareRequest compareRequest:
                    string recoveredCompareDN = TryRecoverDN(compareRequest.DistinguishedName);

                    if (recoveredCompareDN != null)
                    {
                        compareRequest.DistinguishedName = recoveredCompareDN;
                        return compareRequest;
                    }

                    return null;

                // Other request types, including ModifyDNRequest, fall through to the combined
                // result-code check below.
                default:
                    break;
            }
        }

        // NoSuchObject - ldap port bind
        // Other - BindHandle on GC port
        if (
            operationException.Response.ResultCode == ResultCode.NoSuchObject
            || (
                operationException.Response.ResultCode == ResultCode.Other
                && DirectoryErrorExceptionBuilder.GetAdditionalErrorCode(operationException)
                    == 8329
            )
        )
        {
            // Both the source DN and the target parent DN may be stale, so each is recovered on
            // its own. The request is returned if at least one of them changed, and null if
            // neither did.
            if (failedRequest is ModifyDNRequest modifyDNRequest)
            {
                bool requestChanged = false;

                // try recover DN attribute
                string recoveredDN = TryRecoverDN(modifyDNRequest.DistinguishedName);

                if (recoveredDN != null)
                {
                    modifyDNRequest.DistinguishedName = recoveredDN;
                    requestChanged = true;
                }

                // try recover NewParentDN attribute
                string recoveredParentDN = TryRecoverDN(modifyDNRequest.NewParentDistinguishedName);

                if (recoveredParentDN != null)
                {
                    modifyDNRequest.NewParentDistinguishedName = recoveredParentDN;
                    requestChanged = true;
                }

                if (requestChanged)
                {
                    return modifyDNRequest;
                }

                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null when dnRecover knows no GUID for the DN, when no object is found, or when the
    /// object's current DN equals the original.
    /// </summary>
    private string TryRecoverDN(string originalDN)
    {
        // try find in cache by old dn
        Guid? objectId = dnRecover.GetObjectIdForDN(originalDN);

        if (!objectId.HasValue)
        {
            return null;
        }

        // retrieve object domain
        DN originalObjectDN = new DN(originalDN);
        string domainName = AdsiHelper.GetObjectDomain(originalObjectDN);

        AdmSearchResult searchResult;

        if (string.IsNullOrEmpty(domainName))
        {
            // we are connected to GC only
            searchResult = connector.Queries.FindObjectOnBackend(objectId.Value);
        }
        else
        {
            // try find new dn in domain
            searchResult = connector.Queries.FindObjectInDomain(domainName, objectId.Value);

            // The forest-wide search is a fallback, run only when the domain search finds nothing
            // and a forest name can be derived from the original DN.
            if (searchResult == null)
            {
                // try find in forest
                string forestName = AdsiHelper.GetObjectForest(originalObjectDN);

                if (!string.IsNullOrEmpty(forestName))
                {
                    searchResult = connector.Queries.FindObjectInForest(
                        forestName,
                        objectId.Value
                    );
                }
            }
        }

        if (searchResult == null)
        {
            // cannot resolve object
            return null;
        }

        string newDN = searchResult.AdsPath.DN;

        // If the lookup still reports the old DN, returning it would resend an unchanged request,
        // so null is returned instead.
        if (new DN(newDN).Equals(originalObjectDN))
        {
            // ldap locator service return object with old dn, recover impossible
            return null;
        }

        // notify
        dnRecover.NotifyDNChanged(originalDN, newDN);

        return newDN;
    }
}
