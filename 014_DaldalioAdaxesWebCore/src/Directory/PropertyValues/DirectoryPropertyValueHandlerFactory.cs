/*
 * Builds the property value handler chain by wrapping the default handler in the specialised
 * handlers one after another, each wrapper receiving the previous one as its next handler.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues;

/// <summary>
/// Factory for <see cref="IDirectoryPropertyValueHandler"/> chains.
/// </summary>
[ServiceRegistration(typeof(IDirectoryPropertyValueHandlerFactory))]
public class DirectoryPropertyValueHandlerFactory : IDirectoryPropertyValueHandlerFactory
{
	public required DefaultDirectoryPropertyValueHandler DefaultHandler { get; init; }

	public required Func<IDirectoryPropertyValueHandler, UserAccountControlHandler> CreateUserAccountControl
	{
		get; init;
	}

	public required Func<IDirectoryPropertyValueHandler, CountryHandler> CreateCountry { get; init; }
	
	public required Func<IDirectoryPropertyValueHandler, ExchangeOnlinePropertiesHandler> CreateExchangeOnlineProps
	{
		get; init;
	}

	public required Func<IDirectoryPropertyValueHandler, M365PropertiesHandler> CreateM365Props { get; init; }
	
	public required Func<IDirectoryPropertyValueHandler, AccountExpiresHandler> CreateAccountExpires { get; init; }

	public required Func<IDirectoryPropertyValueHandler, ForceDefaultValuePropertiesValueHandler> CreateForceDefaultValues { get; init; }

	public required Func<IDirectoryPropertyValueHandler, RuleBasedMembershipPropertiesHandler> CreateRuleBasedMembership { get; init; }

	/// <inheritdoc/>
	public IDirectoryPropertyValueHandler Create()
	{
		// The default handler goes innermost and each later wrapper sits outside the previous one,
		// so ForceDefaultValues is entered first and, for handlers that forward to Next, calls
		// reach UserAccountControl just before the default handler. Reordering these lines changes
		// which handler sees a modification first.
		var handler = (IDirectoryPropertyValueHandler)DefaultHandler;

		handler = CreateUserAccountControl(handler);
		handler = CreateCountry(handler);
		handler = CreateExchangeOnlineProps(handler);
		handler = CreateM365Props(handler);
		handler = CreateAccountExpires(handler);
		handler = CreateRuleBasedMembership(handler);
		handler = CreateForceDefaultValues(handler);

		return handler;
	}
}
