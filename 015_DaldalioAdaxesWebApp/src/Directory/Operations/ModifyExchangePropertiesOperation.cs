namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	using System.Threading.Tasks;

	using Web.Core.OperationExecution;
	using Exchange = Web.Core.Directory.Exchange;

	/// <summary>
	/// Represents a directory operation: 'modify Mail-enabled properties".
	/// </summary>
	public class ModifyExchangePropertiesOperation : ExchangeRecipientOperation
	{
		private readonly Exchange.Dto.Properties.ExchangeMailParameters modifications;

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyExchangePropertiesOperation"/> class.
		/// </summary>
		public ModifyExchangePropertiesOperation(Exchange.IExchangeRecipientOps recipientOps,
			Exchange.Dto.Properties.ExchangeMailParameters modifications)
			:base(recipientOps)
		{
			// The modifications are stored by reference and read only at execution, so changes
			// made to them before then are what get applied.
			this.modifications = modifications;
		}

		/// <inheritdoc/>
		public override Task<OperationResult> ExecuteAsync()
		{
			// Applies all stored mail parameters in one call through the recipient operations from
			// the base class.
			return this.RecipientOps.SetMailParametersAsync(this.modifications);
		}
	}
}
