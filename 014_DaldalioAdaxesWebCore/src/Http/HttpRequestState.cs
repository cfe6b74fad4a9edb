using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// The http request state for one instance and one session at a time.
/// Stores application state variables.
/// </summary>
[ServiceRegistration(ServiceRegistrationScope.PerLifetimeScope)]
public class HttpRequestState
{
	/// <summary>
	/// These keys are internal, so other code in this assembly can reach the same entries.
	/// </summary>
	internal const string PrincipalKey = "Principal";
	internal const string UserHostKey = "UserHost";
	internal const string TimeZoneInfoKey = "TimeZoneInfo";
	internal const string AdaxesServiceKey = "AdaxesService";

	/// <summary>
	/// Gets or sets the principal of an authorized user for the current request.
	/// </summary>
	public IUserPrincipal? Principal
	{
		get => GetItemValue<IUserPrincipal?>(PrincipalKey);
		set => SetItemValue(PrincipalKey, value);
	}

	/// <summary>
	/// Gets or sets the Adaxes service object to which API calls will be made.
	/// </summary>
	public IAdaxesService? AdaxesService
	{
		get => GetItemValue<IAdaxesService?>(AdaxesServiceKey);
		set => SetItemValue(AdaxesServiceKey, value);
	}

	/// <summary>
	/// Gets or sets the sync execution limit for the current request.
	/// As specified by "Adm-Wait" http header (if not null).
	/// </summary>
	public TimeSpan? SyncExecutionLimit { get; set; }

	/// <summary>
	/// Gets or sets the connection information of the user.
	/// </summary>
	public ClientUserHostInfo? UserHost
	{
		get => GetItemValue<ClientUserHostInfo?>(UserHostKey);
		set => SetItemValue(UserHostKey, value);
	}

	/// <summary>
	/// Gets or sets the browser Time Zone information.
	/// </summary>
	public ClientTimeZoneInfo? TimeZoneInfo
	{
		get => GetItemValue<ClientTimeZoneInfo?>(TimeZoneInfoKey);
		set => SetItemValue(TimeZoneInfoKey, value);
	}

	/// <summary>
	/// Gets or sets whether verification of response signature is enabled for the current request.
	/// </summary>
	public bool SigningVerificationEnabled { get; set; }

	/// <summary>
	/// Ordinal keys, so lookups are case-sensitive.
	/// </summary>
	private Dictionary<string, object?> Items { get; } = new(StringComparer.Ordinal);

	/// <summary>
	/// Gets the value of <see cref="AdaxesService"/> or throws an exception if that value is <c>null</c>.
	/// A value of <see cref="AdaxesService"/> is set after the controller has been selected.
	/// </summary>
	/// <returns>The current Adaxes service.</returns>
	/// <exception cref="InvalidRequestException"><see cref="AdaxesService"/> is <c>null</c>.</exception>
	/// <remarks>
	/// Throw exception if there is no adaxes server specified. Normally we want to search for adaxes server
	/// explicitly and prior to any other processing.
	/// </remarks>
	public IAdaxesService GetAdaxesServiceSafe()
	{
		// The value is read once so that the null check and the return see the same instance.
		var adaxesService = AdaxesService;
		if (adaxesService == null)
		{
			throw new InvalidRequestException(Strings.ErrorNoAssociatedAdaxesService);
		}

		return adaxesService;
	}

	/// <summary>
	/// Gets the value of the specified item cast to type <typeparamref name="T"/>.
	/// </summary>
	/// <typeparam name="T">The type of the value.</typeparam>
	/// <param name="key">The item key.</param>
	/// <param name="defaultValue">The default value if item is unset.</param>
	/// <returns>The item value (optional).</returns>
	protected T? GetItemValue<T>(string key, T? defaultValue = default)
	{
		// A missing key and a stored null both return defaultValue, so setting null acts like
		// clearing the item.
		if (!Items.TryGetValue(key, out var value) || value == null)
		{
			return defaultValue;
		}

		// A stored value of a different type throws InvalidCastException here rather than
		// returning the default.
		return (T)value;
	}

	/// <summary>
	/// Sets the item value.
	/// </summary>
	/// <param name="key">The item key.</param>
	/// <param name="value">The value (optional).</param>
	protected void SetItemValue(string key, object? value)
	{
		Items[key] = value;
	}
}
