/*
 * Configuration object for a business unit container. Unlike the business unit, the caller chooses
 * the type code here.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryBusinessUnitContainer : DirectoryConfigurationObject
	{
		public DirectoryBusinessUnitContainer(Guid guid, string dn, string objectType,
			DirectoryObjectTypeCode objectTypeCode, string displayName, string rootContainerDn)
			: base(guid, dn, objectType, objectTypeCode, displayName, rootContainerDn)
		{
		}
	}
}
