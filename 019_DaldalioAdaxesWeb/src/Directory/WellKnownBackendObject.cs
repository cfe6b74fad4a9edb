/*
 * Names five fixed backend containers: business units, managed domains, access control roles,
 * business rules and property patterns.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Directory
{
	public enum WellKnownBackendObject
	{
		BusinessUnitsContainer,
		ManagedDomainsContainer,
		AccessControlRolesContainer,
		BusinessRulesContainer,
		PropertyPatternsContainer
	}
}
