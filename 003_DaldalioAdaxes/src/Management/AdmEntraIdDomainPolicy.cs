/*
 * Serializable pair of a policy identifier and its display name, both freely settable and not
 * validated.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management;

[Serializable]
public class AdmEntraIdDomainPolicy : IAdmEntraIdDomainPolicy
{
    public string Id { get; set; }
    public string DisplayName { get; set; }
}
