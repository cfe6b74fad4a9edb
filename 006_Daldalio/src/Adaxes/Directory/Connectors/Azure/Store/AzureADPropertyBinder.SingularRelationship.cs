/*
 * Binds a single-valued Azure AD relationship to one backend attribute; the base class handles
 * delta data, saving and the setter, and this class only turns backend DNs into one
 * DirectoryObject reference.
 */
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Serialization;
using CollectionExtensions = Daldalio.Adaxes.Utils.CollectionExtensions;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    partial class AzureADPropertyBinder<TAzureADObject>
    {
        protected class AzureADSingleValuedRelationshipInfo
            : AzureADRelationshipInfo<DirectoryObject>
        {
            public AzureADSingleValuedRelationshipInfo(Expression<Func<TAzureADObject, DirectoryObject>> propertyExpression,
                string backendProperty)
                : base(propertyExpression, backendProperty)
            {
            }

            /// <summary>
            /// Only the first DN is used. A DN that does not resolve to an object id gives null,
            /// and the relationship is then cleared.
            /// </summary>
            protected override DirectoryObject ConvertToAzureValue(string[] adsValues,
                Dictionary<string, string> resolveDNsMap)
            {
                // Null and empty arrays both give null, so an empty backend attribute clears the
                // Azure AD reference.
                if (CollectionExtensions.IsNullOrEmpty(adsValues))
                {
                    return null;
                }
                // A DN can be in the map with a null id, which AddReferencedObjectDNs puts there;
                // that case counts as unresolved.
                if (resolveDNsMap.TryGetValue(adsValues[0], out string objId) && (null != objId))
                {
                    // Only Id is filled in.
                    return new DirectoryObject { Id = objId };
                }
                return null;
            }
        }
    }
}
