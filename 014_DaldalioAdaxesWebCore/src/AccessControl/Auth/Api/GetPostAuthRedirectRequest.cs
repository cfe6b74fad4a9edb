using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	/// <summary>
	/// Gets post auth redirect request
	/// </summary>
	public class GetPostAuthRedirectRequest : MediatR.IRequest<AuthSessionResponse>
	{
		/// <summary>
		/// Temp ticket id
		/// </summary>
		[Required]
		public string Token { get; set; }
	}
}
