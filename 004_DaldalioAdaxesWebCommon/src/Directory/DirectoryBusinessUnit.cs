/*
 * Configuration object for a business unit. The constructor fixes the type code to BusinessUnit
 * and passes every other value through.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryBusinessUnit : DirectoryConfigurationObject
	{
		public DirectoryBusinessUnit(Guid guid, string dn, string objectType,
			string displayName, string rootContainerDn)
			:
			base(guid, dn, objectType, DirectoryObjectTypeCode.BusinessUnit,
			displayName, rootContainerDn)
		{
		}
	}
}
