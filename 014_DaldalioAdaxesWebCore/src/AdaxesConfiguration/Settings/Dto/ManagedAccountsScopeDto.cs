/*
 * Managed-accounts search scope, identified by the TypeName constant and adding no other members.
 */
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;

public class ManagedAccountsScopeDto : DirectorySearchScopeDto
{
    public const string TypeName = "ManagedAccounts";
}
