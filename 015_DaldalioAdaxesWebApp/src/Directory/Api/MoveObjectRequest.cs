using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Represents a request to move a directory object
	/// </summary>
	public class MoveObjectRequest : DirectoryObjectRequestBase
	{
		private DirectoryObjectKey targetContainer;

		#region Construction

		/// <summary>
		/// Move request; the target container can also be set later through the property.
		/// </summary>
		public MoveObjectRequest(DirectoryObjectKey directoryObject, DirectoryObjectKey targetContainer)
			: base(directoryObject)
		{
			this.targetContainer = targetContainer;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Container to move the object to
		/// </summary>
		[Required]
		public DirectoryObjectKey TargetContainer
		{
			get => targetContainer; 
			set => targetContainer = value; 
		}
		#endregion
	}
}
