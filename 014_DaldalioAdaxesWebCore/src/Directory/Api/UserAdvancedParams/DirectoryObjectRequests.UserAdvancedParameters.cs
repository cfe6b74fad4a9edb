/*
 * Reads and writes a directory user's advanced parameters. Reading checks the host-app permission,
 * loads the user and returns its settings directly. Writing goes through the operation executor
 * with SetUserAdvancedParametersOperation. That operation checks the same permission, validates
 * the remote desktop profile and dial-in settings, expands the home directory, and then stores the
 * value. Validation stops at the first bad field and throws InvalidRequestException, which names
 * the field or carries a formatted, culture-aware message.
 */
using MediatR;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace Daldalio.Adaxes.Web.Core.Directory.Api.UserAdvancedParams
{
	/// <summary>
	/// Request to retrieve user's advanced parameters
	/// </summary>
	public class GetUserAdvancedParamsRequest : DirectoryObjectRequestBase, IRequest<UserAdvancedParameterSettings>
	{
	}

	/// <summary>
	/// Request handler for <see cref="GetUserAdvancedParamsRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetUserAdvancedParamsRequest, UserAdvancedParameterSettings>))]
	public class GetUserAdvancedParamsRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<GetUserAdvancedParamsRequest, UserAdvancedParameterSettings>
	{
		public GetUserAdvancedParamsRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
		{
		}

		public async Task<UserAdvancedParameterSettings> Handle(GetUserAdvancedParamsRequest request,
			CancellationToken cancellationToken)
		{
			if (request is null)
				throw new ArgumentNullException(nameof(request));

			// The permission check runs before the object is loaded, so a forbidden request never
			// touches the directory.
			EnsureOperationIsAllowed(HostAppOperationsSettings.ModifyUserAdvancedParams);

			IDirectoryUser obj = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
			// GetUserAdvancedParameters is synchronous; Task.FromResult only wraps its value so
			// the method keeps its awaitable shape.
			return await Task.FromResult(obj.GetUserAdvancedParameters());
		}
	}

	/// <summary>Operation to set user's advanced parameters</summary>
	/// <seealso cref="Daldalio.Adaxes.Web.Core.OperationExecution.DirectoryRequestOperation&lt;Daldalio.Adaxes.Web.Core.Directory.Api.UserAdvancedParams.SetUserAdvancedParamsRequest&gt;" />
	[ServiceRegistration]
	public class SetUserAdvancedParametersOperation : DirectoryRequestOperation<SetUserAdvancedParamsRequest>
	{
		/// <summary>
		/// Matched case-insensitively against the expanded home directory, only when no home drive
		/// is given.
		/// </summary>
		private const string LocalDirPattern =
			"^[a-z]:(\\\\(?!\\.)[^\\\\\\/:\\*\\?\"\\<\\>\\|]+(?<!\\.))+(\\\\?)$";

		/// <summary>
		/// Matched case-insensitively against the expanded home directory, only when a home drive
		/// is given.
		/// </summary>
		private const string NetDirPattern =
			"^\\\\\\\\(?!\\.)(?![0-9]+\\\\)[^`~!@#\\$\\^&\\*\\(\\)=\\+\\[\\]\\{\\}\\\\\\|;:'\",\\<\\>\\/\\?]+(?<!\\.)(\\\\(?!\\.)[^\\\\\\/:\\*\\?\"\\<\\>\\|]+(?<!\\.))+(\\\\?)$";

		/// <summary>
		/// Bounds are inclusive: an IPv6 prefix must lie in 1..128, and a metric must be at least
		/// 1, with int.MaxValue shown as the upper bound in the error message.
		/// </summary>
		private const int PrefixMin = 1;
		private const int PrefixMax = 128;
		private const int MetricMin = 1;
		private const int BitCountInByte = 8;

		public SetUserAdvancedParametersOperation(SetUserAdvancedParamsRequest request) : base(request)
		{
		}

		/// <summary>Ensures the operation is allowed.</summary>
		protected override void EnsureOperationIsAllowed() =>
			EnsureOperationIsAllowed(Context.HostAppOperationsSettings.ModifyUserAdvancedParams);

		/// <summary>Executes the operation.</summary>
		/// <param name="obj">The object.</param>
		protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
		{
			ArgumentNullException.ThrowIfNull(obj, nameof(obj));

			IDirectoryUser target = obj.As<IDirectoryUser>();
			// Validation must run before the write: besides throwing, it rewrites
			// Request.Value.RemoteDesktopProfile.HomeDirectory with %username% expanded, so the
			// stored value is the expanded path.
			ValidateValue(Request.Value, target);
			return target.SetUserAdvancedParametersAsync(Request.Value);
		}

		private static void ValidateValue(UserAdvancedParameterSettings value,
			IDirectoryUser user)
		{
			RemoteDesktopProfileSettings settings = value.RemoteDesktopProfile;
			if (settings != null) {
				string homeDirectory = settings.HomeDirectory;
				if (!string.IsNullOrEmpty(homeDirectory)) {
					// If the user has no sAMAccountName, the placeholder is replaced with an empty
					// string. The match ignores case, so with an account name of jdoe,
					// \\srv\%USERNAME% becomes \\srv\jdoe.
					string accName = user.GetPropertyValue<string>("sAMAccountName") ?? string.Empty;
					homeDirectory = Regex.Replace(homeDirectory, "%username%", accName, RegexOptions.IgnoreCase);
				}

				// Without a home drive, the home directory is optional but must match the local
				// pattern. With a home drive, it is required and must match the network pattern.
				if (string.IsNullOrEmpty(settings.HomeDrive)) {
					if (!string.IsNullOrEmpty(homeDirectory) && !new Regex(LocalDirPattern, RegexOptions.IgnoreCase).IsMatch(homeDirectory)) {
						throw new InvalidRequestException(
							string.Format(CultureInfo.CurrentCulture,
								Strings.ErrorUserAdvParamsInvalidLocalPath, homeDirectory));
					}
				} else {
					if (string.IsNullOrEmpty(homeDirectory)) {
						throw InvalidRequestException.CreateFieldEmpty(nameof(settings.HomeDirectory));
					}

					if (!new Regex(NetDirPattern, RegexOptions.IgnoreCase).IsMatch(homeDirectory)) {
						throw new InvalidRequestException(
							string.Format(CultureInfo.CurrentCulture,
								Strings.ErrorUserAdvParamsInvalidNetworkPath, homeDirectory));
					}
				}

				// This is written back even when nothing was expanded, so a null or empty
				// directory stays as it was.
				settings.HomeDirectory = homeDirectory;
			}

			DialInSettings dialInSettings = value.DialIn;
			CallerIdOptions callerIdOptions = dialInSettings?.CallerId;
			// A caller ID is required only when caller ID verification is turned on.
			if (callerIdOptions is { VerifyCallerId: true } && string.IsNullOrEmpty(callerIdOptions.CallerId)) {
				throw InvalidRequestException.CreateFieldEmpty(nameof(callerIdOptions.CallerId));
			}
			CallbackOptions callbackOptions = dialInSettings?.Callback;
			if (callbackOptions != null) {
				// A callback number is required only for CallbackOption.Always; other options
				// accept an empty one.
				if (callbackOptions.CallbackOption == CallbackOption.Always &&
					string.IsNullOrEmpty(callbackOptions.CallbackCaller)) {
					throw InvalidRequestException.CreateFieldEmpty(nameof(callbackOptions.CallbackCaller));
				}
			}
			StaticIpAddressOptions staticIpAddressOptions = dialInSettings?.StaticIpAddress;
			if (staticIpAddressOptions != null) {
				// The IPv4 address is tested only for null, while the IPv6 prefix and interface ID
				// must be non-empty strings.
				if (staticIpAddressOptions.IpV4AddressEnabled && staticIpAddressOptions.IpV4Address == null) {
					throw InvalidRequestException.CreateFieldEmpty(nameof(staticIpAddressOptions.IpV4Address));
				}
				if (staticIpAddressOptions.IpV6PrefixEnabled && string.IsNullOrEmpty(staticIpAddressOptions.IpV6Prefix)) {
					throw InvalidRequestException.CreateFieldEmpty(nameof(staticIpAddressOptions.IpV6Prefix));
				}
				if (staticIpAddressOptions.IpV6InterfaceIdEnabled &&
					string.IsNullOrEmpty(staticIpAddressOptions.IpV6InterfaceId)) {
					throw InvalidRequestException.CreateFieldEmpty(nameof(staticIpAddressOptions.IpV6InterfaceId));
				}
			}
			StaticRoutesOptions staticRoutesOptions = dialInSettings?.StaticRoutes;
			if (staticRoutesOptions != null) {
				// Turning on static routes requires at least one route. Routes that are present
				// are validated even when ApplyStaticRoutes is false.
				if (staticRoutesOptions.ApplyStaticRoutes) {
					if (staticRoutesOptions.Routes == null || staticRoutesOptions.Routes.Count == 0) {
						throw InvalidRequestException.CreateFieldEmpty(nameof(staticRoutesOptions.Routes));
					}
				}
				if (staticRoutesOptions.Routes != null && staticRoutesOptions.Routes.Count > 0) {
					foreach (StaticRouteInfo staticRouteInfo in staticRoutesOptions.Routes) {
						ValidateStaticRoute(staticRouteInfo);
					}
				}
			}
		}

		/// <summary>
		/// Any route type other than IpV4 goes to the IPv6 branch, where the address is only
		/// checked to be non-empty and the prefix to be in range. The metric check applies to both
		/// branches.
		/// </summary>
		private static void ValidateStaticRoute(StaticRouteInfo staticRouteInfo)
		{
			if (staticRouteInfo.Type == StaticRouteType.IpV4) {
				if (string.IsNullOrEmpty(staticRouteInfo.IpV4Destination)) {
					throw InvalidRequestException.CreateFieldEmpty(nameof(staticRouteInfo.IpV4Destination));
				}
				IPAddress ipV4Destination;
				try {
					// Emptiness is checked first, so Parse only ever sees a non-empty string. A
					// malformed string is reported with the destination-specific message.
					ipV4Destination = IPAddress.Parse(staticRouteInfo.IpV4Destination);
				} catch (FormatException) {
					throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorUserAdvParamsInvalidIPTemplate,
									staticRouteInfo.IpV4Destination));
				}
				if (string.IsNullOrEmpty(staticRouteInfo.IpV4Mask)) {
					throw InvalidRequestException.CreateFieldEmpty(nameof(staticRouteInfo.IpV4Mask));
				}
				IPAddress mask;
				try {
					// A malformed mask is mapped to null so that it gets the same invalid-mask
					// message as a non-contiguous one.
					mask = IPAddress.Parse(staticRouteInfo.IpV4Mask);
				} catch (FormatException) {
					mask = null;
				}
				if (mask == null || !MaskIsValid(mask)) {
					throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorUserAdvParamsInvalidRouteMask, staticRouteInfo.IpV4Mask));
				}

				if (!DestinationAddressIsValid(ipV4Destination, mask)) {
					throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorUserAdvParamsInvalidDestinationAddress, staticRouteInfo.IpV4Destination,
						staticRouteInfo.IpV4Mask));
				}
			} else {
				if (string.IsNullOrEmpty(staticRouteInfo.IpV6Address)) {
					throw InvalidRequestException.CreateFieldEmpty(nameof(staticRouteInfo.IpV6Address));
				}

				if (staticRouteInfo.IpV6Prefix < PrefixMin || staticRouteInfo.IpV6Prefix > PrefixMax) {
					throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorUserAdvParamsInvalidRangeValueTemplate, staticRouteInfo.IpV6Prefix,
						PrefixMin, PrefixMax));
				}
			}

			if (staticRouteInfo.Metric < MetricMin)
				throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorUserAdvParamsMetricRange, staticRouteInfo.Metric, MetricMin, int.MaxValue));
		}

		private static bool MaskIsValid(IPAddress mask)
		{
			byte[] bytes = mask.GetAddressBytes();
			bool zeroFound = false;
			for (int i = 0; i < bytes.Length; i++) {
				byte b = bytes[i];
				for (int j = BitCountInByte - 1; j >= 0; j--) {
					int bit = (b >> j) & 1;
					if (zeroFound) {
						if (bit != 0)
							return false;
					} else {
						if (bit == 0) {
							if (i == 0 && j == BitCountInByte - 1)
								return false;
							zeroFound = true;
						}
					}
				}
			}

			return true;
		}

		private static bool DestinationAddressIsValid(IPAddress address, IPAddress mask)
		{
			try {
				byte[] addressBytes = address.GetAddressBytes();
				byte[] maskBytes = mask.GetAddressBytes();
				for (int i = 0; i < addressBytes.Length; i++) {
					if ((addressBytes[i] | maskBytes[i]) != maskBytes[i])
						return false;
				}
				return true;
			} catch (FormatException) {
				return false;
			}
		}
	}

	/// <summary>
	/// Request to set user's advanced parameters
	/// </summary>
	public class SetUserAdvancedParamsRequest : DirectoryObjectOperationRequest
	{
		/// <summary>
		/// The new advanced parameters
		/// </summary>
		[Required]
		public UserAdvancedParameterSettings Value { get; set; }
	}

	/// <summary>
	/// Request handler for <see cref="SetUserAdvancedParamsRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<SetUserAdvancedParamsRequest, OperationResult>))]
	public class SetUserAdvancedParamsRequestHandler : DirectoryObjectRequestHandlerBase,
		IRequestHandler<SetUserAdvancedParamsRequest, OperationResult>
	{
		public SetUserAdvancedParamsRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
		{
		}

		/// <summary>
		/// No checks are done here; the request is passed to the operation executor together with
		/// the operation type that validates and applies it.
		/// </summary>
		public async Task<OperationResult> Handle(SetUserAdvancedParamsRequest request,
			CancellationToken cancellationToken)
		{
			return await Context.OperationExecutor.ExecuteOperationAsync<SetUserAdvancedParamsRequest,
				SetUserAdvancedParametersOperation>(request);
		}
	}
}
