/*
 * Base for security principals such as ADGroup. It adds a read-write SamAccountName and a
 * read-only Sid over the inherited property bag, and its constants name further principal
 * properties.
 */
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	[TypeDescriptor(typeof(ADPrincipalTypeDescriptor))]
	public class ADPrincipal : ADObject
	{
		public ADPrincipal()
		{ }

		public ADPrincipal(AdsPath adsPath)
			: base(adsPath)
		{ }

		#region Properties

		public string SamAccountName
		{
			get
			{ return (string)GetPropertyValue(SamAccountNamePropertyName); }
			set
			{ SetPropertyValue(SamAccountNamePropertyName, value); }
		}

		/// <summary>
		/// There is no setter; the cast throws if the stored value is not a SecurityIdentifier.
		/// </summary>
		public SecurityIdentifier Sid
		{
			get
			{
				return (SecurityIdentifier)GetPropertyValue(SidPropertyName);
			}
		}

		internal const string SamAccountNamePropertyName = "SamAccountName";
		internal const string SidPropertyName = "SID";
		internal const string SidHistoryPropertyName = "SIDHistory";

		internal const string HomePagePropertyName = "HomePage";
		internal const string MemberOfPropertyName = "MemberOf";
		#endregion
	}
}
