/*
 * Defaults for the mailbox creation form: an alias and a database id, each with an enable flag,
 * plus flags that hide the alias and target database fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Defaults for creating a mailbox.
    /// </summary>
    [ComVisible(true)]
    [Guid("202C2255-8496-5A0A-B97B-FEA1D86FDD51")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICreateExchangeMailboxSettings
    {
        bool CustomAliasEnabled { get; set; }

        string CustomAlias { get; set; }

        bool AliasHidden { get; set; }

        bool DefaultMailboxDBEnabled { get; set; }

        string DefaultMailboxDBId { get; set; }

        bool TargetMailboxDBHidden { get; set; }
    }
}
