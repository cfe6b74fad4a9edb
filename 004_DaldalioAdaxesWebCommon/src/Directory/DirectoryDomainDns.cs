/*
 * Directory object with the DomainDns type code. Its domain details are filled in after
 * construction through setters: forest name, domain and forest functional levels, NetBIOS name,
 * and managed status.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryDomainDns : DirectoryObject
	{
		private string		forestName;
		private ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode;
		private ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestMode;
		private string		netbiosName;
		private ADM_MANAGEDDOMAINSTATUS_ENUM status;

		public DirectoryDomainDns(Guid guid, string dn, string objectType, string displayName)
			: base(guid, dn, objectType, DirectoryObjectTypeCode.DomainDns, displayName)
		{
			// Everything starts unset: the names are null and the three enum values are zero. A
			// zero level or status therefore means nothing was assigned yet, unless a caller
			// stored zero on purpose.
			this.forestName = null;
			this.mode = 0;
			this.forestMode = 0;
			this.netbiosName = null;
			this.status = 0;
		}

		public string ForestName
		{
			get
			{
				return this.forestName;
			}
			set
			{
				this.forestName = value;
			}
		}

		public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
			}
		}

		public ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ForestMode
		{
			get
			{
				return this.forestMode;
			}
			set
			{
				this.forestMode = value;
			}
		}

		public string NetbiosName
		{
			get
			{
				return this.netbiosName;
			}
			set
			{
				this.netbiosName = value;
			}
		}

		public ADM_MANAGEDDOMAINSTATUS_ENUM Status
		{
			get
			{
				return this.status;
			}
			set
			{
				this.status = value;
			}
		}
	}
}
