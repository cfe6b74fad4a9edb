/*
 * Turns the backend's multi-valued DN list into a list of DirectoryObject references for a
 * relationship property. Each DN is looked up in the resolve map that the caller builds
 * beforehand. A null input gives an empty list, not null.
 */
using Microsoft.Graph.Beta.Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    partial class AzureADPropertyBinder<TAzureADObject>
    {
        protected class AzureADMultiValuedRelationshipInfo
            : AzureADRelationshipInfo<List<DirectoryObject>>
        {
            public AzureADMultiValuedRelationshipInfo(Expression<Func<TAzureADObject, List<DirectoryObject>>> propertyExpression,
                string backendProperty)
                : base(propertyExpression, backendProperty)
            {
            }

            protected override List<DirectoryObject> ConvertToAzureValue(string[] adsValues,
                Dictionary<string, string> resolveDNsMap)
            {
                List<DirectoryObject> relationships = new List<DirectoryObject>();
                if (null != adsValues)
                {
                    foreach (string dn in adsValues)
                    {
                        // A DN that is missing from the map, or that still maps to null, is
                        // dropped silently, so the result can be shorter than the input.
                        if (resolveDNsMap.TryGetValue(dn, out string objId) && (null != objId))
                        {
                            relationships.Add(new DirectoryObject { Id = objId });
                        }
                    }
                }
                return relationships;
            }
        }
    }
}
