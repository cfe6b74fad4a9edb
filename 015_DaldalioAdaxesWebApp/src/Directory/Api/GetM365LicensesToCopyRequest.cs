using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Represents a request to get Microsoft 365 licenses from one directory object to copy
	/// it into another directory object
	/// </summary>
#pragma warning disable CS0618 // Type or member is obsolete
	public class GetM365LicensesToCopyRequest : DirectoryObjectRequestBase,
		IRequest<M365LicensesValueDto>
#pragma warning restore CS0618 // Type or member is obsolete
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
	}
}
