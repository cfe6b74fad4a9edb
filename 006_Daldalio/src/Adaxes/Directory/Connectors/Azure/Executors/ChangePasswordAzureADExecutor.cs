/*
 * Changes a user's password through the Graph changePassword action, sending the current and new
 * passwords together. An empty new password is rejected before any request is made. Every failure
 * is rethrown as a DirectoryComException. For a 400 response whose message contains the
 * oldPassword parameter text, only the part of the message before that text is kept.
 */
using Microsoft.Graph.Beta.Users.Item.ChangePassword;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors;

internal class ChangePasswordAzureADExecutor
{
    /// <summary>
    /// In matching error messages this text ends the readable part, and everything before it
    /// becomes the exception message.
    /// </summary>
    private const string errorEndOldPwd = "paramName: oldPassword, paramValue: , objectType: System.String";

    public static void Execute(AdsPath objectPath, string? oldPassword, string? newPassword, AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
    {
        ExceptionHelper.ThrowIfNull(objectPath, nameof(objectPath));

        // A null or empty new password fails here with ERROR_ILL_FORMED_PASSWORD, and no Graph
        // call is made.
        if (string.IsNullOrEmpty(newPassword))
        {
            throw new DirectoryComException(DirectoryStrings.ErrorEmptyPassword, ComHresult.FromWin32(Win32Error.ERROR_ILL_FORMED_PASSWORD));
        }

        AzureADOperationData data = new(objectPath, connector, context);
        // oldPassword can be null and is sent as it is.
        ChangePasswordPostRequestBody body = new() { CurrentPassword = oldPassword, NewPassword = newPassword };

        try
        {
            data.Client.Users[data.ObjectId].ChangePassword.PostAsync(body)
                .ExecuteSync();
        }
        catch (Exception e)
        {
            if (e is Microsoft.Graph.Beta.Models.ODataErrors.ODataError odataError
                && odataError.ResponseStatusCode == 400
                && odataError.Message.Contains(errorEndOldPwd, StringComparison.OrdinalIgnoreCase))
            {
                int endIndex = odataError.Message.IndexOf(errorEndOldPwd, StringComparison.OrdinalIgnoreCase);
                // When the marker sits at index 0 there is no text before it, so the error falls
                // through to the generic conversion below.
                if (endIndex > 0)
                {
                    throw new DirectoryComException(odataError.Message[..endIndex].Trim());
                }
            }

            // This also covers 400 responses that lack the marker text.
            throw AzureADExceptionHelper.ToComException(e);
        }
    }
}
