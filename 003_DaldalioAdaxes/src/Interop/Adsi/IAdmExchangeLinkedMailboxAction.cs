/*
 * Extends the Exchange task action with settings for a linked mailbox: storage database, domain,
 * name, logon name, organizational unit and address book policy, the last two given as object
 * references.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("758AD0B3-DB15-4C72-A037-5EA017078583"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeLinkedMailboxAction : IAdmExchangeTaskAction, IAdmAction
  {
    IADs MailboxStorageDatabase { get; set; }

    string MailboxDomain { get; set; }

    string Name { get; set; }

    string UserLogonName { get; set; }

    IAdmObjectReference OrganizationalUnit { get; set; }

    IAdmObjectReference AddressBookPolicy { get; set; }

    bool NeedBuildUniqueNames { get; set; }
  }
}
