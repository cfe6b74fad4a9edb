using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Api.UserAdvancedParams
{
	/// <summary>
	/// Sets the advanced parameters for the specified user.
	/// </summary>
	public class SetUserAdvancedParamsRequest : DirectoryObjectRequestBase,
		IRequest<OperationResult>
	{
		private UserAdvancedParameterSettings value;

		/// <summary>
		/// A <see cref="UserAdvancedParameterSettings"/> value object
		/// </summary>
		[Required]
		public UserAdvancedParameterSettings Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}
}
