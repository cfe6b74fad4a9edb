/*
 * Applies advanced parameter settings to one user as a directory operation: the constructor passes
 * the user to the base and keeps the settings, and execution hands them to the user's asynchronous
 * setter.
 */
using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Api.UserAdvancedParams
{
	/// <summary>
	/// Represents an operation which sets user advanced parameters
	/// </summary>
	public class SetUserAdvancedParametersOperation : DirectoryOperation
	{
		private readonly UserAdvancedParameterSettings userAdvancedParameters;

		public SetUserAdvancedParametersOperation(IDirectoryUser admUser,
			UserAdvancedParameterSettings userAdvancedParameters)
			: base(admUser)
		{
			if (userAdvancedParameters == null)
			{
				throw new ArgumentNullException(nameof(userAdvancedParameters));
			}

			this.userAdvancedParameters = userAdvancedParameters;
		}

		public override Task<OperationResult> ExecuteAsync()
		{
			// The cast relies on the base holding the user given to the constructor, which accepts
			// only that user type.
			return ((IDirectoryUser)DirectoryObject).SetUserAdvancedParametersAsync(userAdvancedParameters);
		}
	}
}
