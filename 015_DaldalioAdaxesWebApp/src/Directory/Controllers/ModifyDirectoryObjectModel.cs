/*
 * Request model for changing a directory object: property modifications, O365 account changes, a
 * photo as raw bytes and group membership info. The create models pass these values through this
 * constructor.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.GroupMembership;
using Daldalio.Adaxes.Web.Core.Directory.O365;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class ModifyDirectoryObjectModel
	{
		private DirectoryPropertyModification[] properties;
		private O365AccountPropertiesModification o365;
		private byte[] photo;
		private MembershipTypeInfo membershipTypeInfo;

		public ModifyDirectoryObjectModel(
			DirectoryPropertyModification[] properties,
			O365AccountPropertiesModification o365,
			byte[] photo, MembershipTypeInfo membershipTypeInfo )
		{
			// A null properties array becomes an empty one, so Properties can be iterated without
			// a null check. O365, Photo and MembershipTypeInfo may still be null.
			this.properties = properties ?? new DirectoryPropertyModification[0];
			this.o365 = o365;
			this.photo = photo;
			this.membershipTypeInfo = membershipTypeInfo;
		}

		public DirectoryPropertyModification[] Properties { get { return properties; } }
		public O365AccountPropertiesModification O365 { get { return o365; } }
		public byte[] Photo { get { return photo; } }
		public MembershipTypeInfo MembershipTypeInfo { get { return membershipTypeInfo; } }
	}
}
