/*
 * Handles a request to change a user's advanced parameters. It first checks that the operation is
 * allowed, then loads the directory user. Next it validates the remote desktop profile and dial-in
 * settings, and only then executes the change through the operation executor. Validation throws
 * InvalidRequestException on the first problem found, so the operation never runs with invalid
 * input. Validation also rewrites the profile home directory in place, replacing %username% with
 * the user's account name, so the executed operation receives the expanded path. Static routes are
 * checked separately: IPv4 routes by address, mask and destination/mask agreement, IPv6 routes by
 * prefix length, and both kinds by metric.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.App.Infrastructure.Directory.Api;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using MediatR;

namespace Daldalio.Adaxes.Web.App.Directory.Api.UserAdvancedParams
{
    /// <summary>
    /// Represents the handler for the <see cref="SetUserAdvancedParamsRequest"/> class.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<SetUserAdvancedParamsRequest, OperationResult>))]
    public class SetUserAdvancedParamsRequestHandler : AppDirectoryObjectRequestHandlerBase, IRequestHandler<SetUserAdvancedParamsRequest, OperationResult>
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SetUserAdvancedParamsRequestHandler"/> class.
        /// </summary>
        /// <param name="context">Request handler context.</param>
        public SetUserAdvancedParamsRequestHandler(IDirectoryObjectRequestHandlerContext context)
            : base(context)
        {
        }

        /// <inheritdoc/>
        public async Task<OperationResult> Handle(
            SetUserAdvancedParamsRequest request,
            CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The permission check comes before any directory lookup, so a disallowed request
            // fails without loading the user.
            EnsureOperationIsAllowed(ConfigurationRestrictor.ModifyUserAdvancedParams);

            // The user is needed before validation because the home path substitution reads its
            // sAMAccountName.
            var directoryUser = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);

            // ValidateValue both checks and mutates request.Value. That is why it runs before the
            // operation is built from the same object.
            ValidateValue(request.Value, directoryUser);

            var setUserAdvancedParamsOperation = new SetUserAdvancedParametersOperation(directoryUser, request.Value);

            var result = await Context.OperationExecutor.ExecuteOperationAsync(setUserAdvancedParamsOperation);

            return result;
        }

        /// <summary>
        /// Validates the specified user advanced parameters value.
        /// </summary>
        /// <param name="value">The user advanced parameters to validate.</param>
        /// <param name="user">The user.</param>
        private static void ValidateValue(UserAdvancedParameterSettings value, IDirectoryUser user)
        {
            // Check the RD Session Host Profile home directory for validity.
            var remoteDesktopProfileSettings = value.RemoteDesktopProfile;

            if (remoteDesktopProfileSettings != null)
            {
                var homePath = remoteDesktopProfileSettings.HomeDirectory;

                if (!string.IsNullOrEmpty(homePath))
                {
                    // A missing account name becomes an empty string, so the placeholder is
                    // removed rather than left in the path.
                    var accountName = user.GetPropertyValue<string>("sAMAccountName") ?? string.Empty;
                    homePath = Regex.Replace(
                        homePath,
                        "%username%",
                        accountName,
                        RegexOptions.IgnoreCase);
                }

                // With no home drive, the home directory must be a local path, and an empty
                // directory is accepted. With a home drive set, it must be a non-empty UNC path.
                if (string.IsNullOrEmpty(remoteDesktopProfileSettings.HomeDrive))
                {
                    if (!string.IsNullOrEmpty(homePath))
                    {
                        var localPathRegex = new Regex(@"^[a-z]:(\\(?!\.)[^\\\/:\*\?""\<\>\|]+(?<!\.))+(\\?)$", RegexOptions.IgnoreCase);
                        if (!localPathRegex.IsMatch(homePath))
                        {
                            var message = string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ErrorUserAdvParamsInvalidLocalPath,
                                homePath);

                            throw new InvalidRequestException(message);
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(homePath))
                    {
                        // A home drive without a home directory is rejected as an empty field.
                        throw InvalidRequestException.CreateFieldEmpty(nameof(remoteDesktopProfileSettings.HomeDirectory));
                    }

                    // Check UNC-path for validity. E.g. \\Server1
                    var networkPathRegex = new Regex(
                        "^\\\\\\\\(?!\\.)(?![0-9]+\\\\)[^`~!@#\\$\\^&\\*\\(\\)=\\+\\[\\]\\{\\}\\\\\\|;:'\",\\<\\>\\/\\?]+(?<!\\.)(\\\\(?!\\.)[^\\\\\\/:\\*\\?\"\\<\\>\\|]+(?<!\\.))+(\\\\?)$",
                        RegexOptions.IgnoreCase);
                    // The server part must not start or end with a dot, must not be all digits,
                    // and must avoid the listed punctuation. At least one share segment must
                    // follow it, following the same segment rules as local paths. So
                    // \\Server1\Home matches and \\123\Home does not.
                    if (!networkPathRegex.IsMatch(homePath))
                    {
                        var message = string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.ErrorUserAdvParamsInvalidNetworkPath,
                            homePath);

                        throw new InvalidRequestException(message);
                    }
                }

                // Update the `RD Session Host Profile Home directory`
                remoteDesktopProfileSettings.HomeDirectory = homePath;
            }

            // Check the DialIn properties for validity.
            var dialInSettings = value.DialIn;

            var callerIdOptions = dialInSettings?.CallerId;
            // A caller ID is required only when caller ID verification is turned on.
            if (callerIdOptions != null &&
                callerIdOptions.VerifyCallerId &&
                string.IsNullOrEmpty(callerIdOptions.CallerId))
            {
                throw InvalidRequestException.CreateFieldEmpty(nameof(callerIdOptions.CallerId));
            }

            var callbackOptions = dialInSettings?.Callback;

            if (callbackOptions != null)
            {
                // Only the SetByCaller callback option requires a CallbackCaller value.
                if (callbackOptions.CallbackOption == CallbackOption.SetByCaller &&
                    string.IsNullOrEmpty(callbackOptions.CallbackCaller))
                {
                    throw InvalidRequestException.CreateFieldEmpty(nameof(callbackOptions.CallbackCaller));
                }
            }

            var staticIpAddressOptions = dialInSettings?.StaticIpAddress;

            if (staticIpAddressOptions != null)
            {
                // Each static address part is required only when its matching Enabled flag is set.
                if (staticIpAddressOptions.IpV4AddressEnabled &&
                    staticIpAddressOptions.IpV4Address == null)
                {
                    throw InvalidRequestException.CreateFieldEmpty(nameof(staticIpAddressOptions.IpV4Address));
                }

                if (staticIpAddressOptions.IpV6PrefixEnabled &&
                    string.IsNullOrEmpty(staticIpAddressOptions.IpV6Prefix))
                {
                    throw InvalidRequestException.CreateFieldEmpty(nameof(staticIpAddressOptions.IpV6Prefix));
                }

                if (staticIpAddressOptions.IpV6InterfaceIdEnabled &&
                    string.IsNullOrEmpty(staticIpAddressOptions.IpV6InterfaceId))
                {
                    throw InvalidRequestException.CreateFieldEmpty(nameof(staticIpAddressOptions.IpV6InterfaceId));
                }
            }

            var staticRoutesOptions = dialInSettings?.StaticRoutes;

            if (staticRoutesOptions != null)
            {
                // Applying static routes requires at least one route.
                if (staticRoutesOptions.ApplyStaticRoutes)
                {
                    if (staticRoutesOptions.Routes == null ||
                        staticRoutesOptions.Routes.Count == 0)
                    {
                        throw InvalidRequestException.CreateFieldEmpty(nameof(staticRoutesOptions.Routes));
                    }
                }

                // Routes that are present are validated even when ApplyStaticRoutes is false.
                if (staticRoutesOptions.Routes != null &&
                    staticRoutesOptions.Routes.Count != 0)
                {
                    foreach (var staticRoute in staticRoutesOptions.Routes)
                    {
                        ValidateStaticRoute(staticRoute);
                    }
                }
            }
        }

        /// <summary>
        /// Any route whose Type is not IpV4 is validated as IPv6. The metric check at the end
        /// applies to both kinds.
        /// </summary>
        private static void ValidateStaticRoute(StaticRouteInfo staticRouteInfo)
        {
            const int MinMetricValue = 1;

            if (staticRouteInfo.Type == StaticRouteType.IpV4)
            {
                if (string.IsNullOrEmpty(staticRouteInfo.IpV4Destination))
                {
                    throw InvalidRequestException.CreateFieldEmpty(nameof(staticRouteInfo.IpV4Destination));
                }

                IPAddress ipV4DestinationValue;
                try
                {
                    // A destination that cannot be parsed becomes a user-facing error message
                    // instead of a FormatException.
                    ipV4DestinationValue = IPAddress.Parse(staticRouteInfo.IpV4Destination);
                }
                catch (FormatException)
                {
                    var message = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorUserAdvParamsInvalidIPTemplate,
                        staticRouteInfo.IpV4Destination);

                    throw new InvalidRequestException(message);
                }

                if (string.IsNullOrEmpty(staticRouteInfo.IpV4Mask))
                {
                    throw InvalidRequestException.CreateFieldEmpty(nameof(staticRouteInfo.IpV4Mask));
                }

                IPAddress ipV4Mask;

                try
                {
                    ipV4Mask = IPAddress.Parse(staticRouteInfo.IpV4Mask);
                }
                catch (FormatException)
                {
                    // An unparseable mask is turned into null so that it falls into the same
                    // invalid-mask error as a non-contiguous mask.
                    ipV4Mask = null;
                }

                if (ipV4Mask == null || !MaskIsValid(ipV4Mask))
                {
                    var message = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorUserAdvParamsInvalidRouteMask,
                        staticRouteInfo.IpV4Mask);

                    throw new InvalidRequestException(message);
                }

                // This runs only after both the destination and the mask have parsed and the mask
                // has passed MaskIsValid.
                if (!DestinationAddressIsValid(ipV4DestinationValue, ipV4Mask))
                {
                    var message = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorUserAdvParamsInvalidDestinationAddress,
                        staticRouteInfo.IpV4Destination,
                        staticRouteInfo.IpV4Mask);

                    throw new InvalidRequestException(message);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(staticRouteInfo.IpV6Address))
                {
                    throw InvalidRequestException.CreateFieldEmpty(nameof(staticRouteInfo.IpV6Address));
                }

                // The IPv6 prefix length must lie in 1 to 128 inclusive. Both bounds are passed
                // into the message.
                if (staticRouteInfo.IpV6Prefix < 1 || staticRouteInfo.IpV6Prefix > 128)
                {
                    var message = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorUserAdvParamsInvalidRangeValueTemplate,
                        staticRouteInfo.IpV6Prefix,
                        1,
                        128);

                    throw new InvalidRequestException(message);
                }
            }

            // The metric must be at least 1. The message reports int.MaxValue as the upper bound.
            if (staticRouteInfo.Metric < MinMetricValue)
            {
                var message = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorUserAdvParamsMetricRange,
                    staticRouteInfo.Metric,
                    MinMetricValue,
                    int.MaxValue);

                throw new InvalidRequestException(message);
            }
        }

        /// <summary>
        /// Determines whether the specified IP address mask is valid.
        /// </summary>
        /// <param name="mask">The IP address mask to validate.</param>
        /// <returns>True if the IP address mask is valid; otherwise, false.</returns>
        private static bool MaskIsValid(IPAddress mask)
        {
            var bytes = mask.GetAddressBytes();

            var unitCheckHasStarted = false;
            for (int i = 0; i < bytes.Length; i++)
            {
                var currentByte = bytes[i];

                for (var byteDigit = 7; byteDigit >= 0; byteDigit--)
                {
                    var currentDigit = (currentByte >> byteDigit) & 1;
                    if (unitCheckHasStarted)
                    {
                        if (currentDigit != 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (currentDigit == 0)
                        {
                            // Only the first bit of the first byte triggers this early rejection.
                            // A later first zero just starts the all-zeros phase.
                            if ((i == 0) && (byteDigit == 7))
                            {
                                // The zero bit was found before any unit. E.g 0.0.0.0
                                return false;
                            }
                            else
                            {
                                // Reached the first zero element in the bit mask.
                                unitCheckHasStarted = true;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified destination IP address and mask are valid.
        /// </summary>
        /// <param name="address">The destination IP address to validate.</param>
        /// <param name="mask">The mask to validate.</param>
        /// <returns>True if the destination IP address and mask are valid; otherwise, false.</returns>
        private static bool DestinationAddressIsValid(IPAddress address, IPAddress mask)
        {
            try
            {
                var addressBytes = address.GetAddressBytes();
                var maskBytes = mask.GetAddressBytes();

                for (var i = 0; i < addressBytes.Length; i++)
                {
                    if ((addressBytes[i] | maskBytes[i]) != maskBytes[i])
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
