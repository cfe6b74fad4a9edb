/*
 * Group-specific query options: a group type filter and the property names pending sync, on top of
 * the base object options.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    internal class GetAzureGroupsParams: GetAzureObjectsParams
    {
        public AzureADGroupType[] GroupTypes { get; set; }
        public string[] SyncPendingProperties { get; set; }
    }
}
