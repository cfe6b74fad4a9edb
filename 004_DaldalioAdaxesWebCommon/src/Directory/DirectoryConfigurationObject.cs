/*
 * Adds to the directory object the DN of a root container. That DN has a public setter, so it can
 * be replaced after construction.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryConfigurationObject : DirectoryObject
	{
		private string rootContainerDn;

		public DirectoryConfigurationObject(Guid guid, string dn, string objectType,
			DirectoryObjectTypeCode objectTypeCode, string displayName, string rootContainerDn)
			: base(guid, dn, objectType, objectTypeCode, displayName)
		{
			this.rootContainerDn = rootContainerDn;
		}

		public string RootContainerDN
		{
			get
			{
				return this.rootContainerDn;
			}
			set
			{
				this.rootContainerDn = value;
			}
		}
	}
}
