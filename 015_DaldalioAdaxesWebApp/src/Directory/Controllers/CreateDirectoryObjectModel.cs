/*
 * Adds an object type to the modify model, so that one request describes a new object. The shared
 * values go through ModifyDirectoryObjectModel, which turns a null properties array into an empty
 * one.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.GroupMembership;
using Daldalio.Adaxes.Web.Core.Directory.O365;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class CreateDirectoryObjectModel : ModifyDirectoryObjectModel
	{
		private string objectType;

		public CreateDirectoryObjectModel(
			DirectoryPropertyModification[] properties,
			O365AccountPropertiesModification o365,
			byte[] photo, MembershipTypeInfo membershipTypeInfo,
			string objectType) : base( properties, o365, photo, membershipTypeInfo )
		{
			this.objectType = objectType;
		}

		/// <summary>
		/// [Required] marks ObjectType for DataAnnotations validation, but the constructor itself
		/// still accepts null.
		/// </summary>
		[Required]
		public string ObjectType { get { return objectType; } }
	}
}
