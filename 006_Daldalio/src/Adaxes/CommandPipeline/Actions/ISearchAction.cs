/*
 * Search action that also carries extra property names as a set, so without duplicates, and extra
 * security descriptor parts.
 */
#nullable enable
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

public interface ISearchAction : IAdmSearchAction, IAdmGetPropertiesAction, IAdmAction
{
    HashSet<string> AdditionalRequestedProperties { get; }
    ADS_SECURITY_INFO_ENUM AdditionalSecurityDescriptorInfo { get; set; }
}
