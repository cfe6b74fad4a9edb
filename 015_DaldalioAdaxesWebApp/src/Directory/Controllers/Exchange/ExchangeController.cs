using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	/// <summary>
	/// Allows to create web API controllers for Exchange-specific functions.
	/// </summary>
	public abstract class ExchangeController : DirectoryObjectOperationsController
	{
		/// <summary>
		/// All of the routes handled by controllers derived from <see cref="ExchangeController"/> must
		/// start with this prefix.
		/// </summary>
		public const string ExchangeRoutePrefix = "api/directoryObjects/exchange";

		/// <summary>
		/// Creates a new instance of the <see cref="ExchangeController"/> with specified parameters.
		/// </summary>
		protected ExchangeController(
			IDirectoryObjectProvider directoryObjectProvider,
			IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor)
			: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{ }

		/// <summary>
		/// Gets <see cref="IExchangeRecipientOps"/> for <see cref="DirectoryObjectKey"/>.
		/// </summary>
		protected async Task<IExchangeRecipientOps> GetExchangeRecipientOps(DirectoryObjectKey key)
		{
			// Looks up the object first, so a key that can't be resolved fails here before any
			// Exchange cast.
			IDirectoryObject directoryObj = await GetDirectoryObjectAsync(key);

			return GetExchangeRecipientOps(directoryObj);
		}

		/// <summary>
		/// Gets <see cref="IExchangeRecipientOps"/> for <see cref="IDirectoryObject"/>.
		/// </summary>
		protected static IExchangeRecipientOps GetExchangeRecipientOps(IDirectoryObject directoryObject)
		{
			// Throws at once on a null object, so the As<IExchangeRecipientOps>() call never runs
			// on null.
			if (directoryObject == null)
				throw new ArgumentNullException("directoryObject");
			return directoryObject.As<IExchangeRecipientOps>();
		}
	}
}
