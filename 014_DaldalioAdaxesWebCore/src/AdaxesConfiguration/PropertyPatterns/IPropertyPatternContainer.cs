/*
 * A directory object holding property patterns that returns the constraints applying to a named
 * property of a given object.
 */
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns
{
	public interface IPropertyPatternContainer : IDirectoryObject
	{
		IAdmPropertyPatternConstraint[] GetPropertyConstraints(IDirectoryObject obj, string propertyName);
	}
}
