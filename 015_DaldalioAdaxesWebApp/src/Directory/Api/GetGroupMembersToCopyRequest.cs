using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.Common.Directory.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Represents a request to get members list from one directory object to copy
	/// it into another directory object
	/// </summary>
	public class GetGroupMembersToCopyRequest : DirectoryObjectRequestBase,
		IRequest<DirectoryObjectDto[]>
	{
		/// <summary>
		/// Target directory object to copy to
		/// </summary>
		[Required]
		public NewDirectoryObjectInfoDto To
		{
			get;
			set;
		}

		/// <summary>
		/// Optional fetch parameters for the returned members; the request stays valid when this is
		/// null.
		/// </summary>
		public DirectoryObjectFetchParametersClientData Select
		{
			get;
			set;
		}
	}
}
