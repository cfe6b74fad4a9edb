/*
 * Base for Web API controllers whose actions run through the brute force executor. It checks and
 * exposes the executor, the crypto manager used to decrypt client-sent secrets, and the resource
 * provider for localized messages.
 */
using System;
using System.Web.Http;

using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	/// <summary>
	/// The filter unwraps a ProtectableOperationResult returned by an action into its plain result
	/// and adds the temporary ticket as a response header when one is set.
	/// </summary>
	[ProtectableOperationResultFilter]
	public abstract class BruteForceProtectedController : ApiController
	{
		private IBruteForceProtectedOperationExecutor operationExecutor;
		private ICryptoManager cryptoManager;
		private IResourceProvider resourceProvider;

		protected BruteForceProtectedController(
			IBruteForceProtectedOperationExecutor operationExecutor,
			ICryptoManager cryptoManager,
			IResourceProvider resourceProvider)
		{
			if (operationExecutor == null)
			{
				throw new ArgumentNullException("operationExecutor");
			}

			if (cryptoManager == null)
			{
				throw new ArgumentNullException("cryptoManager");
			}

			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}

			this.operationExecutor = operationExecutor;
			this.cryptoManager = cryptoManager;
			this.resourceProvider = resourceProvider;
		}

		protected IBruteForceProtectedOperationExecutor OperationExecutor
		{
			get { return operationExecutor; }
		}

		protected ICryptoManager CryptoManager
		{
			get { return this.cryptoManager; }
		}

		protected IResourceProvider ResourceProvider
		{
			get { return this.resourceProvider; }
		}
	}
}
