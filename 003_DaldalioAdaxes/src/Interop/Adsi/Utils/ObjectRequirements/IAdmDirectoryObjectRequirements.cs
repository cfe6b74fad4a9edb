/*
 * Read-only requirements for picking directory objects: a default domain, the allowed domains,
 * default criteria, per-domain criteria as IAdmKeyValuePair entries, and a SearchFromRoot flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;
using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements
{
	[ComVisible(true)]  
	[Guid("032B6B90-88F6-45CD-8FFB-349A9A728A48")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmDirectoryObjectRequirements
	{
        string DefaultDomain { get; }

        string[] AllowedDomains { get; }

        IAdmCriteria DefaultCriteria { get; }

        IAdmKeyValuePair[] DomainCriteria { get; }

        bool SearchFromRoot { get; }
    }
}
