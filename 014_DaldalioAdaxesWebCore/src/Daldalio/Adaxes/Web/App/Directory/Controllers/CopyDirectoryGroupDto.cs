using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Actions.Requests;
using Daldalio.Adaxes.Web.Core.Directory.GroupMembership;
using Daldalio.Adaxes.Web.Core.Directory.Managers;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	/// <summary>
	/// Represents the data transfer object for copying a group.
	/// 
	/// For more information see 
	/// Adaxes API documentation. 
	/// Start topic: CopyObject method (Directory interface).
	/// </summary>
	public class CopyDirectoryGroupDto : CopyDirectoryObjectDto
	{
		private MembershipTypeInfo membershipTypeInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="CopyDirectoryGroupDto"/> class.
		/// </summary>
		/// <param name="properties">A collection of properties to copy.</param>
		/// <param name="membershipTypeInfo">Specifies whether to copy one or all the types of group members. Optional.</param>
		public CopyDirectoryGroupDto(DirectoryPropertyCollection properties, MembershipTypeInfo membershipTypeInfo) : base(properties)
		{
			// Null is accepted and stored as is.
			this.membershipTypeInfo = membershipTypeInfo;
		}

		/// <summary>
		/// Gets the membership type information.
		/// </summary>
		public MembershipTypeInfo MembershipTypeInfo => membershipTypeInfo;
	}
}
