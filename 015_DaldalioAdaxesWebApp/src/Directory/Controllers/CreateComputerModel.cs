/*
 * Request model for creating a computer. It extends the generic create model with three
 * computer-specific values: a principal key, a flag saying whether that key has a value, and a
 * pre-Windows 2000 flag. Properties, O365 changes, photo, membership info and object type pass
 * straight to the base constructor.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.GroupMembership;
using Daldalio.Adaxes.Web.Core.Directory.O365;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class CreateComputerModel : CreateDirectoryObjectModel
	{
		private DirectoryObjectKey principalKeyCanJoinComputer;
		/// <summary>
		/// This flag is stored separately from principalKeyCanJoinComputer. The constructor does
		/// not check that a true flag comes with a non-null key, or that a false flag comes with a
		/// null one.
		/// </summary>
		private bool hasPrincipalKeyCanJoinComputerValue;
		private bool isPreWindows2000Computer;

		public CreateComputerModel(
			DirectoryPropertyModification[] properties,
			O365AccountPropertiesModification o365,
			byte[] photo,
			MembershipTypeInfo membershipTypeInfo,
			string objectType,
			DirectoryObjectKey principalKeyCanJoinComputer,
			bool hasPrincipalKeyCanJoinComputerValue,
			bool isPreWindows2000Computer ) : base( properties, o365, photo, membershipTypeInfo, objectType )
		{
			this.principalKeyCanJoinComputer = principalKeyCanJoinComputer;
			this.hasPrincipalKeyCanJoinComputerValue = hasPrincipalKeyCanJoinComputerValue;
			this.isPreWindows2000Computer = isPreWindows2000Computer;
		}

		public DirectoryObjectKey PrincipalKeyCanJoinComputer { get { return principalKeyCanJoinComputer; } }
		public bool HasPrincipalKeyCanJoinComputerValue { get { return hasPrincipalKeyCanJoinComputerValue; } }
		public bool IsPreWindows2000Computer { get { return isPreWindows2000Computer; } }
	}
}
