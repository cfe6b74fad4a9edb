using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Object types (directory class names) that the Office 365 tenant manager searches for and
	/// creates; the same names <see cref="ObjectClassNames"/> holds.
	/// </summary>
	internal static class ObjectTypeNames
	{
		public const string O365Tenant = ObjectClassNames.AdmO365Tenant;
	}
}
