/*
 * Runs Get-RecipientPermission for one identity and turns each returned object into a
 * RecipientPermissionPropertySet. The list is only available after ProcessResult has run, and
 * Permissions throws InvalidOperationException before then.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetRecipientPermissionCommand : IdentityPowerShellCommand
{
    public const string CmdletName = "Get-RecipientPermission";

    List<RecipientPermissionPropertySet> permissions;

    public override string Name
    {
        get { return CmdletName; }
    }

    public override void ProcessResult(IList<PSObject> results)
    {
        // Each call replaces the list, so only the latest output is kept.
        permissions = [];

        // Output order is kept, and an empty output gives an empty list.
        foreach (PSObject result in results)
        {
            var recipientPermissions = new RecipientPermissionPropertySet();
            recipientPermissions.LoadFromPSObject(result);

            permissions.Add(recipientPermissions);
        }
    }

    #region Parameters

    public IList<RecipientPermissionPropertySet> Permissions
    {
        get
        {
            if (permissions == null)
            {
                throw new InvalidOperationException();
            }

            // The internal list itself is returned, not a read-only copy, so changes by a caller
            // show up here.
            return permissions;
        }
    }
    #endregion Parameters
}
